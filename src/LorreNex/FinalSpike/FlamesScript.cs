/*
 * Keeps a flame sprite on the ball held by GameManager. It flips the sprite at start when the ball
 * moves left, trails the ball each frame, and destroys itself once the ball is gone.
 */
using UnityEngine;

namespace LorreNex.FinalSpike
{
  public class FlamesScript : MonoBehaviour
  {
    private void Start() {
      // Mathf.Sign returns 1 for zero, so a ball with no x velocity counts as moving right and
      // stays unflipped.
      GetComponent<SpriteRenderer>().flipX = Mathf.Sign(GameManager.Instance.Ball.GetComponent<PhysicsObject_Raycast>().CurrentVelocity.x) == 1 ? false : true;
    }
  
    private void Update() {
      if (GameManager.Instance.Ball != null)  {
        // Sits 0.4 units behind the ball on x every frame, against its x velocity.
        transform.position = new Vector3(GameManager.Instance.Ball.transform.position.x - 0.4f * Mathf.Sign(GameManager.Instance.Ball.GetComponent<PhysicsObject_Raycast>().CurrentVelocity.x), GameManager.Instance.Ball.transform.position.y, GameManager.Instance.Ball.transform.position.z);
      }else{
        Destroy(gameObject);
      }
    }
  }
}
