/*
 * Attractor pickup that plays the sound and calls StartAttractItem with entry 1407's fEffectTime,
 * or 10 seconds by default, plus the fixed arguments 1 and false.
 */
using UnityEngine;
public class Item7 : ItemDropDown
{
    private const float ATTRACT_ITEM_TIME = 10.0f;

    protected override void ApplyEffect(Player player)
    {
        base.ApplyEffect(player);

        float af;

        DropItemInfo itemInfo = DataManager.getItemInfo(1407) as DropItemInfo;
        if (itemInfo != null)
            af = itemInfo.fEffectTime;
        else
            af = ATTRACT_ITEM_TIME;

        player.StartAttractItem(af, 1, false);
    }

}
