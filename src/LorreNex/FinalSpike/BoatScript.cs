/*
 * Gives a boat a random look at start and then bobs it up and down. Start loads every sprite under
 * a Resources folder and sorts them by name into sail and body pools. It then walks the direct
 * children: the one named Sail or Body gets a random sprite from its pool, and each of Sail, Mast
 * and Body gets a color sampled at random from its gradient. After a random delay of 0.5 to 1.5
 * seconds, EnableBob sets a flag, and from then on Update moves the local y around its start
 * height by a sine of game time.
 */
using System.Collections.Generic;
using UnityEngine;

using DG.Tweening;

namespace LorreNex.FinalSpike
{
  public class BoatScript : MonoBehaviour
  {
    // Initial y-axis position
    float initYPos;
    bool startBob; // whether or not to bob

    [Header ("Config")]
    public float sinMagnitude = 0.01f; // how much up/down the bob will be

    public Gradient mastColors;
    public Gradient sailColors;
    public Gradient bodyColors;
    private List<Sprite> boatParts;
    private Sprite chosenSail;
    private Sprite chosenBody;

    // Start is called before the first frame update
    void Start()
    {
      DOTween.Init();
      boatParts = new List<Sprite>(Resources.LoadAll<Sprite>("Sprites/Game Objects/BoatParts"));
      // Captured before any bobbing, so the sine swings around the original height instead of
      // drifting.
      initYPos = transform.localPosition.y;

      // call EnableBob() some time from 0.5 to 1.5 seconds
      Invoke("EnableBob", UnityEngine.Random.Range(0.5f, 1.5f));

      // Initialize and separate into proper lists
      List<Sprite> tmpSails = new List<Sprite>();
      List<Sprite> tmpBodies = new List<Sprite>();
      foreach(Sprite s in boatParts){
        // Body is tested first, so a name containing both words counts as a body; sprites matching
        // neither word are ignored.
        if (s.name.Contains("Body")){ tmpBodies.Add(s); }
        else if (s.name.Contains("Sail")){ tmpSails.Add(s); }
      }

      foreach (Transform child in transform)
      {
        SpriteRenderer child_sprRend = child.GetComponent<SpriteRenderer>();
        switch (child.name)
        {
          case "Sail":
            // The integer Random.Range excludes its upper bound, so the index stays inside the
            // pool; an empty pool makes this index throw.
            chosenSail = tmpSails[Random.Range(0, tmpSails.Count)];
            child_sprRend.sprite = chosenSail;
            child_sprRend.color = sailColors.Evaluate(Random.Range(0.0f, 1.0f));
            break;

          case "Mast":
            child.GetComponent<SpriteRenderer>().color = mastColors.Evaluate(Random.Range(0.0f, 1.0f));
            break;

          case "Body":
            chosenBody = tmpBodies[Random.Range(0, tmpBodies.Count)];
            child.GetComponent<SpriteRenderer>().color =  bodyColors.Evaluate(Random.Range(0.0f, 1.0f));
            child_sprRend.sprite = chosenBody;
            break;
        }
      }
    }

    // Update is called once per frame
    void Update()
    {
      if (startBob){
        // Amplitude is sinMagnitude and the period is 2π seconds of scaled time; the phase comes
        // from Time.time, not from when bobbing began.
        transform.localPosition = new Vector3(transform.localPosition.x, initYPos + Mathf.Sin(Time.time) * sinMagnitude, transform.localPosition.z);
      }
    }

    void EnableBob() {
      startBob = true;
    }
  }
}
