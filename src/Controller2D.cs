/*
 * Moves an object by a requested displacement for one step, stopping it against colliders found by
 * raycasts and bending the motion along walkable slopes. Move refreshes the RaycastController's
 * ray origins and resets its shared collision record. It then clamps the x part in HoriCollisions
 * before the y part in VertCollisions, and translates the transform by what is left. The collision
 * record and the dirX/dirY fields carry results between these steps and out to other components;
 * PhysicsObject_Raycast, for example, reads the above and below flags every physics step.
 */
using UnityEngine;

/// <summary>
/// This is a base class for all player controllers.
/// </summary>
[RequireComponent(typeof(RaycastController), typeof(PhysicsObject_Raycast))]
public class Controller2D : MonoBehaviour {

	/// <summary>
	/// Supplies ray origins, ray counts, spacing, skin width and the layer mask, and holds the
	/// collisionsInfo record that every method here reads and writes.
	/// </summary>
	protected RaycastController raycastCont;
	protected PhysicsObject_Raycast physCtrl;
	/// <summary>
	/// In degrees. A surface whose normal is at most this far from straight up counts as walkable;
	/// anything steeper is treated as a wall, or as a slide by SlideDownSlope.
	/// </summary>
	[SerializeField] private float maxSlopeAngle;
	/// <summary>
	/// Sign of the last horizontal and vertical cast. They are fields so that overrides in
	/// subclasses can reuse them.
	/// </summary>
	protected float dirX;
	protected float dirY;

	/// <summary>
	/// Gets the max slope angle that can be climbed.
	/// </summary>
	/// <value>The max slope angle.</value>
	public float MaxSlopeAngle {
		get { return maxSlopeAngle; }
	}


	virtual protected void Awake() {
		raycastCont = GetComponent<RaycastController> ();
		physCtrl = GetComponent<PhysicsObject_Raycast>();
	}

 	virtual public void Move(Vector2 _deltaMov, bool onPlatform = false) {
		raycastCont.UpdateRaycastOrigins ();
		// Reset has to run before any collision check: it clears the flags and copies slopeAngle
		// into slopeAngleOld, which HoriCollisions compares against to spot a new slope.
		raycastCont.collisionsInfo.Reset ();
		// Keeps the unclamped request so a later step can restore it.
		raycastCont.collisionsInfo.oldDeltaMovement = _deltaMov;

		// update facing position
		if(_deltaMov.x != 0) {
			// Facing only changes on nonzero x, so with no horizontal input the rays still probe
			// the side last faced.
			raycastCont.collisionsInfo.facingDir = (int)Mathf.Sign(_deltaMov.x);
		}

		// Horizontal runs first because climbing raises y, and VertCollisions then checks that y
		// with its rays shifted by the final x.
		HoriCollisions (ref _deltaMov);
		if (_deltaMov.y != 0) {
			VertCollisions (ref _deltaMov);
		}

		transform.Translate (_deltaMov);
	}

	/// <summary>
	/// Collides the player with objects in their horizontal direction
	/// </summary>
	/// <param name="deltaMov">Delta mov.</param>
	virtual protected void HoriCollisions(ref Vector2 _deltaMov) {
		dirX = raycastCont.collisionsInfo.facingDir;
		// Origins are inset by the skin, so rays must reach the travel distance plus the skin.
		float rayLength = Mathf.Abs (_deltaMov.x) + raycastCont.SkinWidth;
		
		// When nearly still, rays still reach twice the skin, so touching walls are found: with
		// SkinWidth 0.015 and x = 0, rayLength is 0.03.
		if (Mathf.Abs(_deltaMov.x) < raycastCont.SkinWidth) {
			rayLength = raycastCont.SkinWidth * 2;
		}
		
		for (int i = 0; i < raycastCont.HRayCount; i++) {
			// Rays are stacked upward from the bottom corner on the facing side, one every
			// HRaySpacing.
			Vector2 ray = (dirX == -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.bottomRight;
			ray += Vector2.up * (raycastCont.HRaySpacing * i);
			
			RaycastHit2D hit = Physics2D.Raycast (ray, Vector2.right * dirX, rayLength, raycastCont.collMask);
			Debug.DrawRay (ray, Vector2.right * dirX, Color.yellow);
			
			//if we heat it
			if (hit) {
				// A zero-distance hit means the ray starts inside a collider; it is skipped so it
				// does not clamp the motion to zero.
				if (hit.distance == 0) {
					continue; 
				} else {
					float slopeAngle = Vector2.Angle (hit.normal, Vector2.up);
					// Only the lowest ray can start a climb, since it meets the foot of the slope
					// first.
					if (i == 0 && slopeAngle <= maxSlopeAngle) {
						if (raycastCont.collisionsInfo.descendingSlope) {
							raycastCont.collisionsInfo.descendingSlope = false;
							_deltaMov = raycastCont.collisionsInfo.oldDeltaMovement;
						}
						
						float climbXOffset = 0;
						
						// On a slope angle different from last step's, the gap up to the slope's
						// foot is removed before ClimbSlope and added back after, so only the rest
						// is bent: x 0.5, distance 0.2, skin 0.015 gives an offset of 0.185, and
						// 0.315 is climbed.
						if (slopeAngle != raycastCont.collisionsInfo.slopeAngleOld) {
							climbXOffset = hit.distance - raycastCont.SkinWidth;
							_deltaMov.x -= climbXOffset * dirX;
						}
						
						ClimbSlope (ref _deltaMov, slopeAngle, hit.normal);
						
						_deltaMov.x += climbXOffset * dirX;
					}

					// Blocked by a wall or an over-steep slope: x stops at the hit minus the skin,
					// and shortening rayLength makes later rays accept only nearer hits, so the
					// nearest obstacle wins.
					if (!raycastCont.collisionsInfo.climbingSlope || slopeAngle > maxSlopeAngle) {
						_deltaMov.x = (hit.distance - raycastCont.SkinWidth) * dirX;
						rayLength = hit.distance;
						
						if (raycastCont.collisionsInfo.climbingSlope) {
							// While climbing, y is rederived from the clamped x along the slope: y
							// = tan(angle) * |x|.
							_deltaMov.y = Mathf.Tan (raycastCont.collisionsInfo.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs (_deltaMov.x);
						}
						
						raycastCont.collisionsInfo.left = dirX == -1;
						raycastCont.collisionsInfo.right = dirX == 1;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Collides the player with objects in their vertical direction
	/// </summary>
	/// <param name="deltaMov">Delta mov.</param>
	virtual protected void VertCollisions(ref Vector2 _deltaMov) {
		// Move only calls this when y is nonzero, so dirY is -1 or 1.
		dirY = Mathf.Sign (_deltaMov.y);
		float rayLength = Mathf.Abs (_deltaMov.y) + raycastCont.SkinWidth;

		for (int i = 0; i < raycastCont.VRayCount; i++) {
			// Rays run along the bottom or top edge, shifted by the already clamped x so they test
			// where the object will be after its horizontal move.
			Vector2 ray = (dirY == -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.topLeft;
			ray += Vector2.right * (raycastCont.VRaySpacing * i + _deltaMov.x);
			
			RaycastHit2D hit = Physics2D.Raycast (ray, Vector2.up * dirY, rayLength, raycastCont.collMask);
			Debug.DrawRay (ray, Vector2.up * dirY, Color.red);
			
			//if we heat it
			if (hit) {
				// Same nearest-hit clamp as the horizontal pass.
				_deltaMov.y = (hit.distance - raycastCont.SkinWidth) * dirY;
				rayLength = hit.distance;
				
				if (raycastCont.collisionsInfo.climbingSlope) {
					// Hitting a ceiling mid-climb: x is recomputed from the clamped y as y /
					// tan(angle), keeping its direction.
					_deltaMov.x = _deltaMov.y / Mathf.Tan (raycastCont.collisionsInfo.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign (_deltaMov.x);
				}
				
				raycastCont.collisionsInfo.below = dirY == -1;
				raycastCont.collisionsInfo.above = dirY == 1;
			}
		}

		// While climbing, a horizontal ray from the raised position looks for a change of slope
		// within this step; if one is found, x stops at the new slope and its angle and normal are
		// stored.
		if (raycastCont.collisionsInfo.climbingSlope) {
			dirX = Mathf.Sign (_deltaMov.x);
			rayLength = Mathf.Abs (_deltaMov.x) + raycastCont.SkinWidth;
			Vector2 ray = ((dirX == -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.bottomRight) + Vector2.up * _deltaMov.y;
			
			RaycastHit2D hit = Physics2D.Raycast (ray, Vector2.right * dirX, rayLength, raycastCont.collMask);
			
			if (hit) {
				float slopeAngle = Vector2.Angle (hit.normal, Vector2.up);
				if (slopeAngle != raycastCont.collisionsInfo.slopeAngle) {
					_deltaMov.x = (hit.distance - raycastCont.SkinWidth) * dirX;
					raycastCont.collisionsInfo.slopeAngle = slopeAngle;
					raycastCont.collisionsInfo.slopeNormal = hit.normal;
				}
			}
		}
	}
	
	/// <summary>
	/// Makes the player climb the slope
	/// </summary>
	/// <param name="deltaMov">Delta mov.</param>
	/// <param name="slopeAngle">Slope angle.</param>
	/// <param name="_slopeNormal">Slope normal.</param>
	virtual protected void ClimbSlope(ref Vector2 _deltaMov, float slopeAngle, Vector2 _slopeNormal) {
		// Splits the move along the slope so its length stays |x|: at 30° with |x| = 1, y = 0.5
		// and x ≈ 0.866.
		float moveDist = Mathf.Abs (_deltaMov.x);
		float climbVel = Mathf.Sin (slopeAngle * Mathf.Deg2Rad) * moveDist;
		
		// A larger upward y, such as a jump, is left untouched.
		if (_deltaMov.y <= climbVel) { //make sure we aren't trying to intentionally fly up slopes
			_deltaMov.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDist * Mathf.Sign(_deltaMov.x);
			_deltaMov.y = climbVel;

			// Marking below lets PhysicsObject_Raycast zero the fall velocity while climbing.
			raycastCont.collisionsInfo.below = true;
			raycastCont.collisionsInfo.climbingSlope = true;
			raycastCont.collisionsInfo.slopeAngle = slopeAngle;
			raycastCont.collisionsInfo.slopeNormal = _slopeNormal;
		}
	}
	
	/// <summary>
	/// Makes the player slide down the slope they just came down.
	/// </summary>
	/// <param name="_deltaMov">Delta mov.</param>
	virtual protected void DescendSlope(ref Vector2 _deltaMov) {
		RaycastHit2D hitLeft = Physics2D.Raycast (raycastCont.raycastOrigins.bottomLeft, Vector2.down, Mathf.Abs (_deltaMov.y) + raycastCont.SkinWidth, raycastCont.collMask);
		RaycastHit2D hitRight = Physics2D.Raycast (raycastCont.raycastOrigins.bottomRight, Vector2.down, Mathf.Abs (_deltaMov.y) + raycastCont.SkinWidth, raycastCont.collMask);
		
		// XOR is true when exactly one bottom corner finds ground, as on an edge; each call
		// handles its own hit and does nothing for a miss.
		if (hitLeft ^ hitRight) {
			SlideDownSlope(hitLeft, ref _deltaMov);
			SlideDownSlope(hitRight, ref _deltaMov);
		}
		
		// Otherwise it casts down without limit from the trailing corner, bottomRight when moving
		// left.
		if (!raycastCont.collisionsInfo.slidingDownSlope) {
			float dirX = Mathf.Sign (_deltaMov.x);
			Vector2 ray = (dirX == -1) ? raycastCont.raycastOrigins.bottomRight : raycastCont.raycastOrigins.bottomLeft;
			
			RaycastHit2D hit = Physics2D.Raycast (ray, -Vector2.up, Mathf.Infinity, raycastCont.collMask);
			
			if (hit) {
				float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
				if (slopeAngle != 0 && slopeAngle <= maxSlopeAngle) {
					if (Mathf.Sign(hit.normal.x) == dirX) {
						// Descends only on a nonzero, walkable slope whose normal leans the way of
						// travel (downhill) and whose surface lies within tan(angle) * |x| below,
						// so the object follows the ground rather than stepping off it.
						if (hit.distance - raycastCont.SkinWidth <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(_deltaMov.x)) {
							float moveDist = Mathf.Abs (_deltaMov.x);
							// Same split as ClimbSlope, but y is lowered, keeping any existing
							// fall.
							float descendVel = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDist;
							_deltaMov.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDist * Mathf.Sign (_deltaMov.x);
							_deltaMov.y -= descendVel;
							
							raycastCont.collisionsInfo.slopeAngle = slopeAngle;
							raycastCont.collisionsInfo.descendingSlope = true;
							raycastCont.collisionsInfo.below = true;
							raycastCont.collisionsInfo.slopeNormal = hit.normal;
						}
					}
				}
			}
		}
	}
	
	virtual protected void SlideDownSlope(RaycastHit2D currentHit, ref Vector2 _deltaMov){
		if (currentHit){
			float slopeAngle = Vector2.Angle(currentHit.normal, Vector2.up);
			if (slopeAngle > maxSlopeAngle){
				// x is set from how far the fall overshoots the hit, divided by tan(angle), toward
				// the normal's x side: |y| 0.5, distance 0.1 and 60° give x ≈ 0.231.
				_deltaMov.x = (Mathf.Abs(_deltaMov.y) - currentHit.distance) / Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(currentHit.normal.x);
				raycastCont.collisionsInfo.slopeAngle = slopeAngle;
				raycastCont.collisionsInfo.slidingDownSlope = true;
				raycastCont.collisionsInfo.slopeNormal = currentHit.normal;
			}
		}
	}

}
