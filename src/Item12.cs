/*
 * Pickup that falls straight down at speed 2 and gives the player an option through AddOption,
 * without the pickup sound.
 */
using UnityEngine;
public class Item12 : Item
{
    private const float DEFAULT_MOVE_SPEED = 2.0f;   // 기본 이동 속도

    protected override void ResetData()
    {
        base.ResetData();

        m_fMoveSpeed = DEFAULT_MOVE_SPEED;
        m_vMoveDir = Vector3.down;
    }

    protected override void ApplyEffect(Player player)
    {
        player.AddOption();
    }
}
