/*
 * Accessory that, once started, heals the player every second by a level-based percentage, topping
 * up armor first and then the first shield layer once armor is full.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//! 修理裝置
public class Repairer : Accessory
{
    private float m_fRepair; // 回復血量數值

    //譔取數值 滴血行為
    private IEnumerator RepairCoroutine()
    {
        while (true) // 不停判斷
        {
            float fMaxHp = m_player.ArmorMaxHP;
            if (fMaxHp > m_player.ArmorHP) // 還沒滿血
            {
                //回血
                m_player.AddArmorHP(fMaxHp / 100.0f * m_fRepair);
            }
            else
            {
                //回盾
                m_player.AddShieldHP(Player.EShiledLayer.Layer1, (m_player.ShieldBaseHP / 100.0f) * m_fRepair);
            }

            yield return new WaitForSeconds(1.0f); //!每秒回一次
        }
    }

    //-----------------------(virtual function)--------------------------//
    //! 使用
    protected override void InnerDoUse()
    {
        if (null != m_player)
        {
            //每秒自動回血
            StartCoroutine(RepairCoroutine());
        }
    }
    //-----------------------(virtual function)--------------------------//

    //! 設定等級 做出修理裝置初次啟動的初始數值
    public override void SetLevel(int iLevel)
    {
        base.SetLevel(iLevel);

        //自動Repair
        FixUpgrade kFixUpgrade = (FixUpgrade)DataManager.getItemInfo(600 + iLevel);
        if (null == kFixUpgrade)
        {
            // Without item info 600 plus the level, the rate falls back to one percent per level.
            m_fRepair = 1.0f * iLevel;
        }
        else
        {
            m_fRepair = kFixUpgrade.fEffRate;
        }
        Debug.LogWarning("Repair " + iLevel + " m_fRepairRate " + m_fRepair);
    }
}
