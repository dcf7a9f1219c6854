/*
 * Rush pickup that plays the sound, starts the player's rush for a set duration and reports the
 * pickup to the server as Rush.
 */
using UnityEngine;
public class Item4 : ItemDropDown  // 무적시간
{    
    private const float RUSH_TIME = 2.0f;          // 무적 유지 시간

    protected override void ApplyEffect(Player player)
    {
        base.ApplyEffect(player);

        float af;

        DropItemInfo itemInfo = DataManager.getItemInfo(1404) as DropItemInfo;
        // Uses fEffectTime from entry 1404 as the duration, or 2 seconds when the entry is
        // missing.
        if (itemInfo != null)
            af = itemInfo.fEffectTime;
        else
            af = RUSH_TIME;


        player.StartRush(af);


        NetProtocol.kC2G_GetItem.btItemType = (byte)EType.Rush;
        Main.m_kNetBase.SendGameMessage( NetProtocol.kC2G_GetItem );
        
    }
}
