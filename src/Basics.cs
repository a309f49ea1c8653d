/*
 * Moves two cubes back and forth forever by the same offset, one through the DOMove shortcut and
 * one through a generic DOTween.To getter/setter tween.
 */
using DG.Tweening;
using UnityEngine;

public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    private void Start()
    {
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        // SetRelative makes the end point an offset from the start, and -1 loops endlessly.
        cubeA.DOMove(new Vector3(-2f, 2f, 0f), 1f)
            .SetRelative()
            .SetLoops(-1, LoopType.Yoyo);

        DOTween.To(() => cubeB.position , x => cubeB.position = x, new Vector3(-2f, 2f, 0f), 1f)
            .SetRelative()
            .SetLoops(-1, LoopType.Yoyo);
    }
}
