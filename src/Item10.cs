/*
 * Gold pickup that plays the sound, adds gold from table entry 1410 or 20 by default, and reports
 * the pickup to the server as Goldx20.
 */
using UnityEngine;
public class Item10 : ItemDropDown
{
    private const int ADD_GOLD = 20;


    protected override void ApplyEffect(Player player)
    {
        base.ApplyEffect(player);

        int gold;

        DropItemInfo dropItem = DataManager.getItemInfo(1410) as DropItemInfo;
        // fEffectValue is truncated to int, so 20.9 gives 20 gold.
        if (dropItem != null )
            gold = (int)dropItem.fEffectValue;
        else
            gold = ADD_GOLD;


        GameManager gm = GameManager.GetInstance ();
        if (gm != null) 
        {
            gm.AddGold(gold);
        }

        NetProtocol.kC2G_GetItem.btItemType = (byte)EType.Goldx20;
        Main.m_kNetBase.SendGameMessage( NetProtocol.kC2G_GetItem );
    }
}
