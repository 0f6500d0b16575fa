/*
 * Spawns numReflections copies of the WaterReflection prefab from Resources as children of this
 * object. They form a row starting yOffset above this object and spaced xOffset apart.
 */
using UnityEngine;

public class WaterReflectionSpawnerScript : MonoBehaviour
{
    GameObject waterReflectionPrefab;
    [SerializeField]
    int numReflections;
    [SerializeField]
    float xOffset;
    [SerializeField]
    float yOffset;
    Vector3 localPos;
    // Use this for initialization
    void Start()
    {
        localPos = Vector3.up * yOffset;
        waterReflectionPrefab = Resources.Load("Prefabs/Game Objects/WaterReflection") as GameObject;
        for(int i = 0; i < numReflections; i++) {
            GameObject go = Instantiate(waterReflectionPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(transform);
            // Example: yOffset 1 and xOffset 2 give local positions (0,1,0), (2,1,0) and (4,1,0)
            // for three copies.
            go.transform.localPosition = localPos + Vector3.right * xOffset * i;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
