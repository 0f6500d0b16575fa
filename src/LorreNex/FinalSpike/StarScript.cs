using UnityEngine;

namespace LorreNex.FinalSpike {
    public class StarScript : MonoBehaviour {
        // Use this for initialization
        void Start() {
            this.GetComponent<Animator>().enabled = false;
            // A random 0.25–0.5 s delay keeps stars created together from animating in step.
            Invoke("StartAnim", Random.Range(0.25f, 0.5f));
        }

        // Update is called once per frame
        void Update() {

        }

        void StartAnim() {
            this.GetComponent<Animator>().enabled = true;
        }
    }
}
