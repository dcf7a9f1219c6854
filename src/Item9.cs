/*
 * Gold pickup that plays the sound, adds gold from entry 1409 or 10 by default, and reports the
 * pickup to the server as Goldx10.
 */
using UnityEngine;
public class Item9 : ItemDropDown
{
    private const int ADD_GOLD = 10;

    protected override void ApplyEffect(Player player)
    {
        base.ApplyEffect(player);

        int gold;

        DropItemInfo dropItem = DataManager.getItemInfo(1409) as DropItemInfo;
        // fEffectValue is truncated to int, so 10.7 gives 10 gold.
        if (dropItem != null )
            gold = (int)dropItem.fEffectValue;
        else
            gold = ADD_GOLD;


        GameManager gm = GameManager.GetInstance ();
        if (gm != null) 
        {
            gm.AddGold(gold);
        }

        NetProtocol.kC2G_GetItem.btItemType = (byte)EType.Goldx10;
        Main.m_kNetBase.SendGameMessage( NetProtocol.kC2G_GetItem );
    }
}
