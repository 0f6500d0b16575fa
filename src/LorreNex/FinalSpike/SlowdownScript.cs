/*
 * Plays a short slow-motion effect when a player near the ball presses Spike or Set while spiking,
 * air-spiking or holding a charged ball. FixedUpdate scans a circle around the ball and starts the
 * Slowdown coroutine. That coroutine lowers Time.timeScale, drains color saturation through the
 * effects camera's post-processing profile and zooms both cameras in, then restores them.
 * isSlowedDown and canStartSlowdown stop the effect from restarting while it runs.
 * ForceStopSlowdown resets the same state early when the last scan found nothing or the
 * application quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.PostProcessing;
namespace LorreNex.FinalSpike {
  public class SlowdownScript : MonoBehaviour
  {
    PostProcessingBehaviour ppb;
    ColorGradingModel.Settings settings;
    /// <summary>
    /// Zooming stops before the orthographic size would fall below this.
    /// </summary>
    float targetCamOrthoSize = 14f;
    float currentCamSize;
    float defaultCamOrthoSize;
    /// <summary>
    /// Radius of the circle scanned for players around the ball.
    /// </summary>
    float slowdownDetectionSize = 5.5f;
    float slowdownTimeScale = 0.3f;
    float duration = 0.6f;
    public bool isSlowedDown;
    public bool canStartSlowdown = true;

    /// <summary>
    /// Set in Start, so the last instance to start is the one exposed.
    /// </summary>
    public static SlowdownScript Instance;

    Collider2D[] colliders;
    // Start is called before the first frame update
    void Start()
    {
      Instance = this;

      defaultCamOrthoSize = Camera.main.orthographicSize;
      ppb = GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<PostProcessingBehaviour>();
      // A copy of the settings; changes only take effect once assigned back to the profile, which
      // the coroutine does every frame.
      settings = ppb.profile.colorGrading.settings;
    }

    void FixedUpdate() {
      if (!GetComponentInParent<BallScript>().HasScored && GetComponentInParent<BallScript>().CurrentState != BallStates.WAITING)
      {
        // check for player around the ball
        colliders = Physics2D.OverlapCircleAll(transform.position, slowdownDetectionSize, Physics2D.GetLayerCollisionMask(gameObject.layer));
        for (int i = 0; i < colliders.Length; i++)
        {
          if (colliders[i].GetComponent<PlayerInput_State>()){
            PlayerInput_State pInput = colliders[i].GetComponent<PlayerInput_State>();
            
            if (pInput.ThisPlayer.GetButtonDown("Spike") || pInput.ThisPlayer.GetButtonDown("Set")){
              // check if player is already spiking OR if player has their arm up to spike
              // that way, the player can perform the combo to do a sick save
              if (!isSlowedDown && !pInput.GetComponentInChildren<PlayerSpike>().HandSwingUp && canStartSlowdown){
                
                if (pInput.CurrentState == PlayerStates.SPIKING || pInput.CurrentState == PlayerStates.AIRSPIKING || GetComponentInParent<BallScript>().BallCharged){
                  // go into slow-mo
                  StartCoroutine("Slowdown");
                        
                  // quickly zoom the camera in 
                  // wait until slowmo is over
                  // then zoom the camera out
                }
              }
            }
          }
        }
      }

      // force stop slowdown if there are no players around the ball
      if (isSlowedDown && colliders.Length == 0){
        ForceStopSlowdown();
      }
    }

    public IEnumerator Slowdown()
    {            
        float t = 0;
        Time.timeScale = slowdownTimeScale;
        isSlowedDown = true;

        currentCamSize = Camera.main.orthographicSize;
        canStartSlowdown = false;


        Debug.Log("Starting slowdown");
        // Uses unscaled time so the 0.6 s lasts in real time despite a time scale of 0.3, and time
        // does not count while paused.
        while (t < duration)
        {       
          if (!PauseManager.IsPaused){
            t += Time.unscaledDeltaTime;
            // Saturation drops by one per real second, about 0.6 over the full duration.
            settings.basic.saturation -= Time.unscaledDeltaTime;
            ppb.profile.colorGrading.settings = settings;

            // Zooms at 2 units per real second, so at most about 1.2 units over 0.6 s.
            if (currentCamSize - Time.unscaledDeltaTime > targetCamOrthoSize){
              currentCamSize -= Time.unscaledDeltaTime * 2;
              Camera.main.orthographicSize -= Time.unscaledDeltaTime * 2;
              GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<Camera>().orthographicSize -= Time.unscaledDeltaTime * 2;
            }
          }

          yield return null;
        }

        settings.basic.saturation = 1;
        ppb.profile.colorGrading.settings = settings;
        Camera.main.orthographicSize = defaultCamOrthoSize;
        GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<Camera>().orthographicSize = defaultCamOrthoSize;
        Time.timeScale = 1f;
        isSlowedDown = false;
        // By now time scale is 1, so this waits 0.2 s of game time before another slowdown may
        // start.
        yield return new WaitForSeconds(0.2f);
        canStartSlowdown = true;
    }

    public void ForceStopSlowdown() {
      StopCoroutine("Slowdown");
      isSlowedDown = false;
      canStartSlowdown = true;
      settings.basic.saturation = 1;
      ppb.profile.colorGrading.settings = settings;
      Camera.main.orthographicSize = defaultCamOrthoSize;
      GameObject.FindGameObjectWithTag("EffectsCamera").GetComponent<Camera>().orthographicSize = defaultCamOrthoSize;
      // Time scale is restored only when CameraShake reports no shake in progress.
      if (!CameraShake.Instance.IsShaking){
        Time.timeScale = 1f;
      }
    }

    void OnApplicationQuit() {
      ForceStopSlowdown();
    }
  }
}
