/*
 * Accessory that raises the player's nuclear bomb capacity and refills it when it starts.
 */
using UnityEngine;

//! 炸弹升级
public class NuclearBombLauncher : Accessory
{
    //-----------------------(virtual function)--------------------------//
    //! 使用
    protected override void InnerDoUse()
    {
        if (null != m_player)
        {
            SetPlayerNuclearBombMaxCount();
        }
    }
    //-----------------------(virtual function)--------------------------//

    //! 設定玩家核彈的最大容量
    private void SetPlayerNuclearBombMaxCount()
    {
        int iBomb = 0;

        BombUpgrade kBombUpgrade = (BombUpgrade)DataManager.getItemInfo(400 + m_iLevel);
        if (null == kBombUpgrade)
        {
            iBomb = 1;
        }
        else
        {
            iBomb = kBombUpgrade.iExtraBomb;
        }
        // Capacity is one plus the extra bombs from item info 400 plus the level, so an entry with
        // 2 extra gives 3, and a missing entry gives 2.
        m_player.SetNuclearBombMaxCount(iBomb + 1);
        m_player.SetNuclearBombRestCount(iBomb + 1);
    }
}
