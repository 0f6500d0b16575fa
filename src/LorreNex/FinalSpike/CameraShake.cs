namespace LorreNex.FinalSpike {

    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class CameraShake : MonoBehaviour {

        public static CameraShake Instance;
        public float shakeAmt = 0.1F;        //	shakes the camera at this value
        public float hitstopDuration = 1f;
        public float shakeDuration = 1F;     // 	Change this to change the length of the shake
        public bool IsShaking;               //	used to check if the camera is shaking

        private Vector3 camPos;              //	Holds the camera's initial position
        private GameObject mainCamera;        // Holds the main camera;

        // Use this for initialization
        void Start() {
            Instance = this;
            mainCamera = gameObject;
            // The shake always ends by snapping back here, not to where the shake began.
            camPos = this.transform.position;   //	saves the camera's initial position
        }

        public void StartShake(bool hitStop) {
            StartCoroutine(ShakeCam(shakeDuration, hitStop));
        }

        public void StartShake(float newDuration, bool hitstop) {
            StartCoroutine(ShakeCam(newDuration, hitstop));
        }

        /// <summary>
        /// Hit-stop freezes scaled time; the timer uses unscaled time so the shake still advances
        /// and ends.
        /// </summary>
        IEnumerator ShakeCam(float shakeDuration, bool doHitstop) {
            float t = 0;
            IsShaking = true;
            if (doHitstop) {
                Time.timeScale = 0.0F;
            }
            while (t < shakeDuration) {
                if (shakeAmt > 0 && GameManager.AllowCamShake) {
                    // One value in [-shakeAmt, shakeAmt] goes on both x and y, so each nudge is
                    // diagonal; 0.1 gives up to ±0.1 per frame. Nudges add up until the final
                    // snap.
                    float quakeAmt = Random.value * shakeAmt * 2 - shakeAmt;
                    Vector3 pp = mainCamera.transform.position;
                    pp.x += quakeAmt;
                    pp.y += quakeAmt;
                    mainCamera.transform.position = pp; // change the camera position to quake
                }
                t += Time.unscaledDeltaTime;
                if (doHitstop) {
                    // Time resumes once hitstopDuration passes; if that is longer than the shake,
                    // StopShaking resumes it.
                    if (t >= hitstopDuration) {
                        Time.timeScale = 1.0F;
                    }
                }
                yield return null;
            }
            // Stop shaking in the event that we were still in hitstop when ending
            if(t >= hitstopDuration) {
                if(Time.timeScale != 1.0F) {
                    Time.timeScale = 1.0F;
                }
            }
            StopShaking();
        }

        /// <summary>
        /// Always sets timeScale to 1, overriding any other scale set meanwhile. Every running shake
        /// ends here, since they were started from an IEnumerator and not by name.
        /// </summary>
        void StopShaking() {
            Time.timeScale = 1.0F;
            StopAllCoroutines();
            mainCamera.transform.position = camPos;
            IsShaking = false;
        }
    }
}
