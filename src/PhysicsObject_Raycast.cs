using UnityEngine;

[RequireComponent(typeof(Controller2D), typeof(RaycastController))]
public class PhysicsObject_Raycast : MonoBehaviour {

	/// <summary>
	/// Shared by every physics object, in units/second².
	/// </summary>
	public static float gravity = -125; //in units/second^2
	[SerializeField] protected float currentGravityMultiplier = 1;
	protected float defaultGravityMultiplier;
	protected Vector2 previousVelocity;
	protected Vector2 currentVelocity;


	protected RaycastController raycastCont;
	protected Controller2D cont2D;
	
	
	/// <summary>
	/// Default gravity multiplier that the object has.
	/// </summary>
	public float DefaultGravityMultiplier {
		get	{ return defaultGravityMultiplier; }
	}
	
	/// <summary>
	/// The current gravity multiplier that the object has.
	/// </summary>
	public float CurrentGravityMultiplier {
		get	{ return currentGravityMultiplier; }
	}
	
	/// <summary>
	/// The previous velocity that the object had.
	/// </summary>
	public Vector2 PreviousVelocity {
		get	{ return previousVelocity; }
	}
	
	/// <summary>
	/// The current velocity that the object has.
	/// </summary>
	public Vector2 CurrentVelocity {
		get { return currentVelocity; }
	}
	
	
	virtual protected void Awake() {
		cont2D = GetComponent<Controller2D> ();
		raycastCont = GetComponent<RaycastController> ();
		// Taken from the serialized value in Awake, so SetGravityMultiplier never changes the
		// default.
		defaultGravityMultiplier = currentGravityMultiplier;
	}
	
	
	virtual protected void FixedUpdate() {
		//add gravity
		currentVelocity.y += gravity * currentGravityMultiplier * Time.deltaTime;
		
		//make sure this guy doesn't go through the ground
		//(check if the player is hitting the ground)
		if (raycastCont.collisionsInfo.above || raycastCont.collisionsInfo.below) {
			if (raycastCont.collisionsInfo.slidingDownSlope){
				// Adds back gravity scaled by the normal's y. The net pull is gravity × (1 −
				// normal.y), so a 60° slope (normal.y 0.5) gives half gravity.
				currentVelocity.y += raycastCont.collisionsInfo.slopeNormal.y * -((gravity * currentGravityMultiplier)) * Time.deltaTime;
			} else {
				// Touching either ceiling or ground stops all vertical velocity.
				currentVelocity.y = 0;	
			}
		}
		
		
		// Move takes a displacement for this step, not a velocity.
		cont2D.Move (currentVelocity * Time.deltaTime);
	}
	
	
	/// <summary>
	/// Sets the gravity multiplier.
	/// </summary>
	/// <param name="newVal">New value.</param>
	public void SetGravityMultiplier(float newVal) {
		currentGravityMultiplier = newVal;
	}
	
	/// <summary>
	/// Sets the velocity of the physics object.
	/// </summary>
	/// <param name="newVel">New velocity.</param>
	public void SetVelocity (Vector2 newVel) {
		currentVelocity = newVel;
	}
	
	/// <summary>
	/// Sets the velocity of the physics object.
	/// </summary>
	/// <param name="newXVel">New x velocity.</param>
	/// <param name="newYVel">New y velocity.</param>
	public void SetVelocity (float newXVel, float newYVel) {
		// Only this overload records previousVelocity. The other setters leave it as it was.
		previousVelocity = currentVelocity;
		currentVelocity.x = newXVel;
		currentVelocity.y = newYVel;
	}


	/// <summary>
	/// Sets just the x velocity.
	/// </summary>
	/// <param name="newXVel"></param>
	public void SetXVel (float newXVel){
		currentVelocity.x = newXVel;
	}

	/// <summary>
	/// Sets just the y velocity.
	/// </summary>
	/// <param name="newYVel"></param>
	public void SetYVel (float newYVel){
		currentVelocity.y = newYVel;
	}
	
	/// <summary>
	/// Adds the given x velocity
	/// </summary>
	/// <param name="velXToAdd">Vel x to add.</param>
	public void AddXVel (float velXToAdd) {
		currentVelocity.x += velXToAdd;
	}
	
	/// <summary>
	/// Adds the given y velocity
	/// </summary>
	/// <param name="velYToAdd">Vel y to add.</param>
	public void AddYVel (float velYToAdd) {
		currentVelocity.y += velYToAdd;
	}
	
	/// <summary>
	/// Returns just the x velocity.
	/// </summary>
	/// <returns>The x velocity.</returns>
	public float GetXVel () {
		return currentVelocity.x;
	}
	
	/// <summary>
	/// Returns just the y velocity.
	/// </summary>
	/// <returns>The y velocity.</returns>
	public float GetYVel () {
		return currentVelocity.y;
	}
	
}
