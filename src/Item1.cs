/*
 * Armor pickup that plays the pickup sound, restores armor by a ratio of maximum armor HP and
 * shows an edge hint.
 */
using UnityEngine;
public class Item1 : ItemDropDown
{
    private const float ARMORHP_ADD_RATIO = 0.25f;   // 회복량 : 25%


    protected override void ApplyEffect(Player player)
    {
        base.ApplyEffect(player);

        float ratio;

        // Table entry 1401 overrides the 25% default when present; with a ratio of 0.25 and a
        // maximum of 200, the player gains 50.
        DropItemInfo itemInfo = DataManager.getItemInfo(1401) as DropItemInfo;
        if (itemInfo != null)
            ratio = itemInfo.fEffectValue;
        else
            ratio = ARMORHP_ADD_RATIO;

        player.AddArmorHP(player.ArmorMaxHP * ratio);

		GameManager gameManager = GameManager.GetInstance();
		if(gameManager != null)
		{
			gameManager.ShowUIEdgeHint(new Color(0.47f,1f,0f), ARMORHP_ADD_RATIO, 3, false);
		}
    }
}
