/*
 * Accessory that makes the player pull items in from a level-based distance while it exists, and
 * stops the pull when destroyed.
 */
using UnityEngine;

//! 吃道具輔助
public class ItemDetector : Accessory
{
    private int m_iEffDist; //吸引距离

    //----------------------------(virtual function)---------------------------//
    //! 使用
    protected override void InnerDoUse()
    {
        if (null != m_player)
        {
            //設定玩家吸引道具最远距离 
            m_player.StartAttractItem(-1.0f, m_iEffDist, true);
        }
    }

    //! 關掉物件
    void OnDestroy()
    {
        if (null != m_player)
            m_player.StopAttractItem();
    }
    //----------------------------(virtual function)---------------------------//

    //! 設定等級
    public override void SetLevel(int iLevel)
    {
        base.SetLevel(iLevel);

        //吸引道具
        GoldUpgrade kGoldUpgrade = (GoldUpgrade)DataManager.getItemInfo(700 + iLevel);
        if (null == kGoldUpgrade)
        {
            m_iEffDist = 1;
        }
        else
        {
            // Item info 700 plus the level holds the distance, truncated to an int; without that
            // entry the distance is 1.
            m_iEffDist = (int)kGoldUpgrade.fEffDist;
        }
        Debug.LogWarning("gold " + iLevel + " fEffDist " + m_iEffDist);
    }

}
