/*
 * Plays a yoyo sequence four times on target: rise while rotating, then squash, with a relative X
 * move spanning the whole sequence.
 */
using DG.Tweening;
using UnityEngine;

public class Sequences : MonoBehaviour
{
    public Transform target;
    
    private void Start()
    {
        // Sequenceオブジェクトを作る
        Sequence sequence = DOTween.Sequence();
        
        // Sequenceにアニメーションを追加
        sequence.Append(target.DOMoveY(2f, 1f));
        sequence.Join(target.DORotate(new Vector3(0f, 135f, 0f), 1f)); // 上と同時に実行する
        sequence.Append(target.DOScaleY(0.2f, 1f));
        // Duration() here is 2 seconds, from the two 1-second appends.
        sequence.Insert(0f, target.DOMoveX(4f, sequence.Duration()).SetRelative()); // 0秒地点から再生を開始する
        sequence.SetLoops(4, LoopType.Yoyo);
    }
}
