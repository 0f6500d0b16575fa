using UnityEngine;

/// <summary>
/// This handles the logic for sending out rays to see if they collide with anything.
/// Then, it returns whether the object has collided with anything and updates its
/// ray to see if it needs to keep moving.
/// </summary>
[RequireComponent(typeof (BoxCollider2D))]
public class RaycastController : MonoBehaviour {


	/// <summary>
	/// Target spacing between neighbouring rays; the actual spacing is computed from the collider
	/// size.
	/// </summary>
	const float distBetweenRays = .25f;

	/// <summary>
	/// Rays start this far inside the collider so they still hit surfaces the box is flush against.
	/// </summary>
	private float skinWidth = .015f;

	int hRayCount;
	int vRayCount;

	float hRaySpacing;
	float vRaySpacing;

	public RaycastOrigins raycastOrigins;
	public CollisionInfo collisionsInfo;

	public LayerMask collMask;	//the layers that the guy can collide with

	BoxCollider2D coll;


	/// <summary>
	/// Gets the amount of the width that should be ignored in calculations.
	/// </summary>
	/// <value>The width of the skin.</value>
	public float SkinWidth {
		get { return skinWidth; }
	}
	
	/// <summary>
	/// Gets the amount of horizontal rays being used.
	/// </summary>
	/// <value>The h ray count.</value>
	public int HRayCount {
		get { return hRayCount; }
	}
	
	/// <summary>
	/// Gets the amount of vertical rays being used.
	/// </summary>
	/// <value>The v ray count.</value>
	public int VRayCount {
		get { return vRayCount; }
	}
	
	/// <summary>
	/// Gets the size of the spaces between the rays.
	/// </summary>
	/// <value>The size of the h ray spac.</value>
	public float HRaySpacing {
		get { return hRaySpacing; }
	}

	public float VRaySpacing {
		get { return vRaySpacing; }
	}


	private void Awake() {
		coll = GetComponent<BoxCollider2D> ();
		// Uses the physics collision matrix for this object's layer. Call
		// UpdateRaycastCollisionMask after a layer change.
		collMask = Physics2D.GetLayerCollisionMask (gameObject.layer);

	}


	private void Start() {
		// Counts and spacing are set once here. Ray counts stay 0 until Start, and a resized
		// collider needs another call.
		CalculateRaySpacing ();
	}


	/// <summary>
	/// This updates the corners of the base of the object so we can cast rays from them.
	/// </summary>
	public void UpdateRaycastOrigins() {
		Bounds bounds = coll.bounds;
		// Shrinks each side by one skin width.
		bounds.Expand(skinWidth * -2);
		
		raycastOrigins.bottomLeft = new Vector2 (bounds.min.x, bounds.min.y);
		raycastOrigins.bottomRight = new Vector2 (bounds.max.x, bounds.min.y);
		raycastOrigins.topLeft = new Vector2 (bounds.min.x, bounds.max.y);
		raycastOrigins.topRight = new Vector2 (bounds.max.x, bounds.max.y);
	}


	/// <summary>
	/// Calculates the spacing between the rays
	/// </summary>
	public void CalculateRaySpacing() {
		Bounds bounds = coll.bounds;
		bounds.Expand (skinWidth * -2);
		
		float boundsWidth = bounds.size.x;
		float boundsHeight = bounds.size.y;
		
		// Height 1 shrinks to 0.97, which gives round(3.88) = 4 rays spaced 0.323 apart. The
		// spacing is finite only with at least 2 rays.
		hRayCount = Mathf.RoundToInt (boundsHeight / distBetweenRays);
		vRayCount = Mathf.RoundToInt (boundsWidth / distBetweenRays);
		
		hRaySpacing = bounds.size.y / (hRayCount - 1);
		vRaySpacing = bounds.size.x / (vRayCount - 1);
	}


	/// <summary>
	/// This updates the collision layers we don't go through.
	/// </summary>
	public void UpdateRaycastCollisionMask () {
		collMask = Physics2D.GetLayerCollisionMask (gameObject.layer);
	}


	/// <summary>
	/// Used to store the collision detection points for the player.
	/// </summary>
	public struct RaycastOrigins {
		public Vector2 topLeft, topRight;
		public Vector2 bottomLeft, bottomRight;
	}

	/// <summary>
	/// Used to store information about any collisions that have occurred.
	/// </summary>
	public struct CollisionInfo {
		public int facingDir;
		public bool above, below;
		public bool left, right;

		public bool climbingSlope;
		public bool descendingSlope;
		public bool slidingDownSlope;
		public float slopeAngle, slopeAngleOld;
		public Vector2 slopeNormal;
		public Vector2 oldDeltaMovement;

		/// <summary>
		/// facingDir and oldDeltaMovement survive the reset. slopeAngle moves into slopeAngleOld so
		/// a new slope can be detected.
		/// </summary>
		public void Reset(){
			above = below = false;
			left = right = false;

			climbingSlope = false;
			descendingSlope = false;
			slidingDownSlope = false;
			slopeNormal = Vector2.zero;

			slopeAngleOld = slopeAngle;
			slopeAngle = 0;
		}
	}
}
