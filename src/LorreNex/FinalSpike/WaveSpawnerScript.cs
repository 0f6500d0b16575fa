namespace LorreNex.FinalSpike {
    using UnityEngine;

    public class WaveSpawnerScript : MonoBehaviour{

        #region Fields

        private static float waveYStart = .15f;

        public Transform waterTransform;
        public GameObject wavePrefab;
        public float waveYOffset;

        #endregion Fields

        #region Properties
        public static float WaveYStart {
            get {
                return waveYStart;
            }
        }
        #endregion Properties

        #region Methods

        #region Monobehavior

        // Use this for initialization
        void Start() {
            // First wave spawns at once, then every WaveSpeed × 0.6 s; WaveSpeed 2 gives one every
            // 1.2 s. SpawnWave is invoked by name, so a rename breaks it.
            InvokeRepeating("SpawnWave", 0f, WaveRippleAnimation.WaveSpeed * 0.6f);
        }
        #endregion Monobehavior

        private void SpawnWave() {
            // false keeps the prefab's local position under this spawner; a prefab at local y 0
            // with waveYOffset 0.05 ends at 0.10.
            GameObject newWave = GameObject.Instantiate(wavePrefab, transform, false);

            // Both the spawner and the prefab need a SpriteRenderer; each wave copies the
            // spawner's tint.
            newWave.GetComponent<SpriteRenderer>().color = GetComponent<SpriteRenderer>().color;

            // change the y pos since we can't inherit it and we want it to be very specific if we update anything
            newWave.transform.localPosition = new Vector3(newWave.transform.localPosition.x, newWave.transform.localPosition.y + waveYStart + -waveYOffset, newWave.transform.localPosition.z);
        }
        #endregion Methods
    }
}
