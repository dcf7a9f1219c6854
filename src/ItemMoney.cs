/*
 * Drop-down pickup that adds m_iMoney gold, 10 unless set otherwise, without the pickup sound.
 */
using UnityEngine;


public class ItemMoney : ItemDropDown  
{
    public int m_iMoney = 10;
    
    protected override void ApplyEffect(Player player)
    {
        GameManager.GetInstance().AddGold(m_iMoney);
        
    }
}
