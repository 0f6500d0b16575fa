using UnityEngine;

namespace LorreNex.FinalSpike {
    public class FootstepSound : MonoBehaviour {
        // Use this for initialization
        void Start() {
            
        }

        // Update is called once per frame
        void Update() {

        }

        public void PlayStepSound() {
            int range_max = LevelManager.instance.footstepSounds.Count;
            // Int Random.Range excludes the max, so every clip can play; the list must be
            // non-empty and each clip name must be an SFX key in AudioManager.
            AudioManager.instance.PlaySFX(LevelManager.instance.footstepSounds[Random.Range(0, range_max)].name, 0.5f);
        }
    }
}
