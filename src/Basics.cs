using UnityEngine;
using DG.Tweening;

/// <summary>
/// Very basic DOTween animations
/// </summary>
public class Basics : MonoBehaviour
{
	public Transform cubeA;
    public Transform cubeB;

	#region Unity Methods

	void Start()
	{
        // Setup DOTween (optional)
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        // Animate CubeA's position by (-2, 2, 0)
        cubeA.DOMove(new Vector3(-2, 2, 0), 1)
            .SetLoops(-1, LoopType.Yoyo)
            .SetRelative();

        // Use DOTween's format to animate CubeB's position by (-2, 2, 0)
        DOTween.To(()=> cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1)
            .SetLoops(-1, LoopType.Yoyo)
            .SetRelative();
	}

	#endregion
}
