/*
 * Moves target up while turning it, then squashes its Y scale; an X move inserted at zero spans
 * those 2 seconds, and the whole thing plays yoyo four times.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Animates a GameObject using a Sequence
/// </summary>
public class Sequences : MonoBehaviour
{
	public Transform target;

	#region Unity Methods

	void Start()
	{
        Sequence mySequence = DOTween.Sequence();

        mySequence.Append(target.DOMoveY(2, 1)).Join(target.DORotate(new Vector3(0, 135, 0), 1)).Append(target.DOScaleY(0.2f, 1)).Insert(0, target.DOMoveX(4, mySequence.Duration()).SetRelative()).SetLoops(4, LoopType.Yoyo);
	}

	#endregion
}
