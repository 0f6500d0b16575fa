/*
 * While enabled, this repeatedly copies the object's current sprite, flip and sorting layer into a
 * new unparented object at the same position, which leaves a trail. Each copy gets a dimmer tint
 * and is destroyed after lifetime seconds. Enabling starts the repeat and disabling cancels it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AfterimageScript : MonoBehaviour
{
    public float spawnInterval = 0.1f;
    public float lifetime = 0.25f;

    void Start()
    {
        StartSpawnTrail();
    }

    void OnEnable()
    {
        StartSpawnTrail();
    }

    void OnDisable()
    {
        StopSpawnTrail();
    }

    void SpawnTrail()
    {
        GameObject trailPart = new GameObject();
        trailPart.name = name + "'s Afterimage";

        SpriteRenderer trailPartRenderer = trailPart.AddComponent<SpriteRenderer>();
        trailPartRenderer.sprite = GetComponent<SpriteRenderer>().sprite;
        trailPartRenderer.flipX = GetComponent<SpriteRenderer>().flipX;

        trailPart.transform.position = transform.position;
        // The copy has no parent, so it takes the parent's scale when there is one to match
        // on-screen size.
        trailPart.transform.localScale = (transform.parent != null) ? transform.parent.localScale : transform.localScale;
        trailPartRenderer.sortingLayerName = GetComponent<SpriteRenderer>().sortingLayerName;
        // One order lower keeps the copy drawn behind the original.
        trailPartRenderer.sortingOrder = (GetComponent<SpriteRenderer>().sortingOrder) - 1;

        // With the defaults, copies spawned at 0, 0.1 and 0.2 seconds all exist at 0.2 seconds, so
        // about three show at once.
        Destroy(trailPart, lifetime);
        StartCoroutine("FadeTrailPart", trailPartRenderer);
    }

    IEnumerator FadeTrailPart(SpriteRenderer trailPartRenderer)
    {
        Color color = GetComponent<SpriteRenderer>().color;
        // An alpha of 1 becomes 0.25.
        color.a -= 0.75f;
        trailPartRenderer.color = color;
        yield return new WaitForEndOfFrame();
    }

    void StartSpawnTrail()
    {
        // The first enable runs OnEnable and then Start; only one repeat may run.
        if (!IsInvoking("SpawnTrail"))
            InvokeRepeating("SpawnTrail", 0f, spawnInterval);
    }

    void StopSpawnTrail()
    {
        CancelInvoke("SpawnTrail");
        StopCoroutine("FadeTrailPart");
    }
}
