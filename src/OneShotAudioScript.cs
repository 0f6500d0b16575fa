/*
 * Removes its GameObject 2.5 seconds after Start.
 */
using UnityEngine;

public class OneShotAudioScript : MonoBehaviour{
    void Start() {
        Invoke("DestroySelf", 2.5f);
    }
    void Update() {
        
    }

    private void DestroySelf() {
        Destroy(gameObject);
    }
}
