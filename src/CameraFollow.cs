using UnityEngine;

public class CameraFollow : MonoBehaviour
{
	#region Properties
	public Vector3 offset;
	public Transform target;
	public float dampTime = 0.25f;
	private Vector3 velocity = Vector3.zero;
	#endregion

	void Start () {
	}
	
	// Update is called once per frame
	void LateUpdate () {
        // Only follow if we have a target
		if (target)
		{
			Vector3 point = Camera.main.WorldToViewportPoint(target.position);

			// The camera moves by the target's offset from the view centre, measured at the
			// target's depth.
			Vector3 delta = target.position - Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, point.z));
			Vector3 destination = transform.position + delta + offset;
			// velocity carries over between frames; dampTime is roughly how long the catch-up
			// takes.
			transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, dampTime);
		} else {
            // Looks for an object named "Player" each frame until one is found.
            target = GameObject.Find("Player")?.transform;
        }
	}
}
