using UnityEngine;
using DG.Tweening;

/// <summary>
/// Example of usage of sequences.
/// </summary>
public class Sequences : MonoBehaviour
{
	public Transform target;

	void Start()
	{
		// Create a DOTween sequence and set it up
		Sequence s = DOTween.Sequence();
		s.Append(target.DOMoveY(2, 1));
		s.Join(target.DORotate(new Vector3(0, 135, 0), 1));
		s.Append(target.DOScaleY(0.2f, 1));
		// Duration() is 2 here, so the X move spans both steps; four yoyo loops take 8 seconds.
		s.Insert(0, target.DOMoveX(4, s.Duration()).SetRelative());
		s.SetLoops(4, LoopType.Yoyo);
	}
}
