using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Examples of some basic creation and setup of main DOTween features.
/// </summary>
public class Basics : MonoBehaviour {

	void Start () {
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
        // SetRelative makes the end value an offset, so each cube shifts by (-2, 2, 0) and back,
        // forever.
        cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetLoops(-1, LoopType.Yoyo).SetRelative();
        DOTween.To(()=> cubeB.position, x=> cubeB.position = x, new Vector3(-2, 2, 0), 1).SetLoops(-1, LoopType.Yoyo).SetRelative();
    }

    public Transform cubeA;
    public Transform cubeB;
}
