/*
 * Pickup that falls straight down at speed 3 and calls AddCollection on the game manager on
 * contact.
 */
using UnityEngine;
public class Item11 : Item
{
    private const float DEFAULT_MOVE_SPEED = 3.0f;   // 기본 이동 속도

    protected override void ResetData()
    {
        base.ResetData();

        m_fMoveSpeed = DEFAULT_MOVE_SPEED;
        m_vMoveDir = Vector3.down;
    }

    /// <summary>
    /// Does not call the base method, so no pickup sound plays.
    /// </summary>
    protected override void ApplyEffect(Player player)
    {
        GameManager gm = GameManager.GetInstance();
        if (gm != null)
        {
            gm.AddCollection();
        }
    }

}
