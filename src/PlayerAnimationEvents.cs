/*
 * Gets animation events on a child of the player and passes them on: the kick start plays the
 * sound, and each kick event calls Kick toward its side.
 */
using UnityEngine;

/// <summary>
/// アニメーションの同期
/// </summary>
public class PlayerAnimationEvents : MonoBehaviour
{
    private Player player;

    void Awake()
    {
        player = GetComponentInParent<Player>();
    }

    private void AnimEvent_StartKick()
    {
        player.PlayKickSound();
    }

    private void AnimEvent_RightKick()
    {
        player.Kick(player.transform.right);
    }

    private void AnimEvent_LeftKick()
    {
        player.Kick(-player.transform.right);
    }
}
