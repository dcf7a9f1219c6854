/*
 * Weapon enhance pickup that plays the sound and enhances the player's weapon for entry 1406's
 * fEffectTime, or 10 seconds by default.
 */
using UnityEngine;

public class Item6 : ItemDropDown // 무기강화
{    
    private const float WEAPON_ENHANCE_TIME = 10.0f;  // 유지 시간

    protected override void ApplyEffect(Player player)
    {
        base.ApplyEffect(player);

        float af;

        DropItemInfo itemInfo = DataManager.getItemInfo(1406) as DropItemInfo;
        if (itemInfo != null)
            af = itemInfo.fEffectTime;
        else
            af = WEAPON_ENHANCE_TIME;

        player.StartEnhanceWeapon(af);
    }
}
