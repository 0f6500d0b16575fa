using UnityEngine;

public class CloudScript : MonoBehaviour
{
  public bool moveOnStart;

  // Start is called before the first frame update
  void Start()
  {
  }

  // Update is called once per frame
  void Update()
  {
    // Removed once it is half a screen width past the right edge (viewport x above 1.5).
    if(Camera.main.WorldToViewportPoint(transform.position).x > 1.5f) {
      Destroy(gameObject);
    }
  }
}
