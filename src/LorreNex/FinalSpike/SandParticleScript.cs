/*
 * Gives each particle system a random start color, sampled once on Start from the level's sand
 * gradient. All particles of one system share that color.
 */
using UnityEngine;

namespace LorreNex.FinalSpike {
    public class SandParticleScript : MonoBehaviour {
        #region Fields

        ParticleSystem particleSys;
        ParticleSystem.MainModule mainModule;

        #endregion Fields

        #region Methods

        // Use this for initialization
        void Start() {
            particleSys = GetComponent<ParticleSystem>();
            mainModule = particleSys.main;
            mainModule.startColor = LevelManager.instance.sandColorGradient.Evaluate(Random.Range(0f, 1f));
        }

        // Update is called once per frame
        void Update() {

        }
        #endregion Methods

    }
}
