using UnityEngine;

public class SunScript : MonoBehaviour
{
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // 5 degrees per second around z; uses scaled time, so it halts during hit-stop.
        this.transform.Rotate(0, 0, 5f * Time.deltaTime);
	}
}
