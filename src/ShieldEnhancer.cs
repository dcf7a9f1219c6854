/*
 * Accessory that attaches a second shield layer sized by level while it exists, and removes that
 * layer when destroyed.
 */
using UnityEngine;

//!配件:盾牌(輔導套件)
public class ShieldEnhancer : Accessory
{
    private float m_fEffRate; //回復血量數值

    //---------------------(virtual function)---------------------//
    //! 物件消滅前
    void OnDestroy()
    {
        //移除加裝 攜帶配件要求回復的盾
        if (null != m_player)
            m_player.DetachShild(Player.EShiledLayer.Layer2); // 第二層 加裝配件盾牌
    }

    //! 使用
    protected override void InnerDoUse()
    {
        if (null != m_player)
        {
            //附加增強盾至玩家
            m_player.AttachShield(Player.EShiledLayer.Layer2, (m_player.ShieldBaseHP / 100.0f) * m_fEffRate, m_iLevel);
        }
    }
    //---------------------(virtual function)---------------------//

    //! 設定等級
    public override void SetLevel(int iLevel)
    {
        base.SetLevel(iLevel);

        //附加增強盾至玩家
        ShieldUpgrade kShieldUpgrade = (ShieldUpgrade)DataManager.getItemInfo(500 + iLevel);
        if (null == kShieldUpgrade)
        {
            // Item info 500 plus the level supplies the rate; a missing entry uses 20 percent.
            m_fEffRate = 20.0f;
        }
        else
        {
            m_fEffRate = kShieldUpgrade.fEffRate;
        }
        Debug.LogWarning("shield " + iLevel + " m_fEffRate " + m_fEffRate);
    }
}
