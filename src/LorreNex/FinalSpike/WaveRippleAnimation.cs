/*
 * Plays one wave ripple and then removes it. In Start a DOTween sequence fades the sprite in over
 * a quarter of waveSpeed while moving it to its end position over the full waveSpeed. At the
 * halfway mark it lowers the sprite's sorting order by one, fades it out from three quarters on,
 * and destroys the object when the sequence ends.
 */
using UnityEngine;

using DG.Tweening;

namespace LorreNex.FinalSpike {
  public class WaveRippleAnimation : MonoBehaviour
  {
    Sequence waveSequence;
    Vector3 endPos;
    Vector3 startPos;

    GameObject waveRipplePrefab;

    public float vertOffset;
    static float waveSpeed = 3.0f;

  
    static int currentSortLayer;
    public static int CurrentSortLayer { get { return currentSortLayer; } }
    public static float WaveSpeed { get { return waveSpeed; } }

    // Start is called before the first frame update
    void Start()
    {
      DOTween.Init();
      endPos = transform.localPosition;
      // End y is the current y plus vertOffset minus WaveSpawnerScript.WaveYStart.
      endPos.y += vertOffset + -WaveSpawnerScript.WaveYStart;
      // Static and shared by all ripples: taken from the first ripple that finds it still 0, and
      // taken again if that order was itself 0.
      if (currentSortLayer == 0){
        currentSortLayer = GetComponent<SpriteRenderer>().sortingOrder;
      }
      startPos = Vector3.zero;


      waveSequence = DOTween.Sequence();

      waveSequence.Insert(0, GetComponent<SpriteRenderer>().DOFade(1f, waveSpeed / 4f));
      waveSequence.Insert(0, transform.DOLocalMove(endPos, waveSpeed));
      
      // insert a callback at the halfway point to swap the rendering
      waveSequence.InsertCallback(waveSpeed / 2, () => {
        SpriteRenderer rend = GetComponent<SpriteRenderer>();
        rend.sortingOrder -= 1;
      });

      // With waveSpeed 3 the fade-out runs from 2.25 s to 3.75 s, so the object is destroyed at
      // 3.75 s.
      waveSequence.Insert(waveSpeed * 0.75f, GetComponent<SpriteRenderer>().DOFade(0f, waveSpeed / 2f));
      waveSequence.AppendCallback(() => {
        Destroy(gameObject);
      });
    }
  }
}
