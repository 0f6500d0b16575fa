using UnityEngine;

using DG.Tweening;

public class CloudSpawnerScript : MonoBehaviour
{
  GameObject cloudPrefab;

  public float spawnDelay = 4f;

  public Vector2 verticalOffsetRange;
  public Vector3 targetPoint;
  public float cloudSpeed; // speed at which the cloud drifts to the right

  // Start is called before the first frame update
  void Start()
  {
    cloudPrefab = Resources.Load("Prefabs/Game Objects/Cloud") as GameObject;
    // First cloud spawns at once, then every spawnDelay seconds. spawnDelay is read only here, so
    // later edits have no effect.
    InvokeRepeating("SpawnCloud", 0f, spawnDelay);
  }

  // Update is called once per frame
  void Update()
  {
  }

  public void SpawnCloud() {
    Vector3 offset = new Vector3(0, Random.Range(verticalOffsetRange.x, verticalOffsetRange.y), 0);
    GameObject go = Instantiate(cloudPrefab, transform.position + offset, Quaternion.identity, transform);
    Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
    // The cloud prefab must carry a Rigidbody2D. Drift speed is constant at cloudSpeed.
    rb.velocity = Vector3.right * cloudSpeed;

    // apply scale 
    go.transform.localScale = transform.localScale;
  }
}
