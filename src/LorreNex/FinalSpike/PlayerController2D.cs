/*
 * Player version of Controller2D. Its Move does not update the facing direction, and its vertical
 * pass also reports landings on layer 12 to the player's PlayerInput_State.
 */
using UnityEngine;

namespace LorreNex.FinalSpike {
	public class PlayerController2D : Controller2D {

		/// <summary>
		/// Unlike the base Move, facingDir is not set here, so the horizontal rays follow whatever
		/// facingDir already holds.
		/// </summary>
		public override void Move(Vector2 _deltaMov, bool onPlatform = false) {
			raycastCont.UpdateRaycastOrigins ();
			raycastCont.collisionsInfo.Reset ();
			raycastCont.collisionsInfo.oldDeltaMovement = _deltaMov;

			HoriCollisions (ref _deltaMov);
			if (_deltaMov.y != 0) {
				VertCollisions (ref _deltaMov);
			}

			transform.Translate (_deltaMov);
		}
	
		/// <summary>
		/// Same vertical clamp as the base class, without the slope-change probe after the loop.
		/// </summary>
		protected override void VertCollisions(ref Vector2 _deltaMov) {
			dirY = Mathf.Sign (_deltaMov.y);
			float rayLength = Mathf.Abs (_deltaMov.y) + raycastCont.SkinWidth;

			for (int i = 0; i < raycastCont.VRayCount; i++) {
				Vector2 ray = (dirY == -1) ? raycastCont.raycastOrigins.bottomLeft : raycastCont.raycastOrigins.topLeft;
				ray += Vector2.right * (raycastCont.VRaySpacing * i + _deltaMov.x);
				
				RaycastHit2D hit = Physics2D.Raycast (ray, Vector2.up * dirY, rayLength, raycastCont.collMask);
				Debug.DrawRay (ray, Vector2.up * dirY, Color.red);
				
				//if we heat it
				if (hit) {
					_deltaMov.y = (hit.distance - raycastCont.SkinWidth) * dirY;
					rayLength = hit.distance;
					
					if (raycastCont.collisionsInfo.climbingSlope) {
						_deltaMov.x = _deltaMov.y / Mathf.Tan (raycastCont.collisionsInfo.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign (_deltaMov.x);
					}
					
					raycastCont.collisionsInfo.below = dirY == -1;

					// Only ever sets isGrounded to true, on a downward hit against an object on
					// layer 12.
					if (raycastCont.collisionsInfo.below && hit.transform.gameObject.layer == 12) {
						GetComponent<PlayerInput_State>().isGrounded = true;
					}
					
					raycastCont.collisionsInfo.above = dirY == 1;
				}
			}
		}
	}

}
