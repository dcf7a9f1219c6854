/*
 * Gold pickup that plays the sound, adds gold from entry 1408 or 1 by default, and reports the
 * pickup to the server as Gold.
 */
using UnityEngine;
public class Item8 : ItemDropDown
{
    private const int ADD_GOLD = 1;

    protected override void ApplyEffect(Player player)
    {
        base.ApplyEffect(player);

        int gold;

        DropItemInfo dropItem = DataManager.getItemInfo(1408) as DropItemInfo;
        if (dropItem != null )
            gold = (int)dropItem.fEffectValue;
        else
            gold = ADD_GOLD;


        GameManager gm = GameManager.GetInstance ();
        if (gm != null) 
        {
            gm.AddGold(gold);
        }

        // The shared kC2G_GetItem message is filled in just before sending, so its item type is
        // overwritten on each pickup.
        NetProtocol.kC2G_GetItem.btItemType = (byte)EType.Gold;
        Main.m_kNetBase.SendGameMessage( NetProtocol.kC2G_GetItem );
    }
}
