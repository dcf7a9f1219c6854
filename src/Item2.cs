/*
 * Shield pickup that plays the sound, restores the first shield layer by a ratio of maximum shield
 * HP and shows an edge hint.
 */
using UnityEngine;
public class Item2 : ItemDropDown
{
    private const float SHIELDHP_ADD_RATIO = 0.25f;   // 회복량 : 25%

    protected override void ApplyEffect(Player player)
    {
        base.ApplyEffect(player);

        float ratio;

        // Table entry 1402 overrides the 25% default; a ratio of 0.5 on a maximum of 100 adds 50.
        DropItemInfo itemInfo = DataManager.getItemInfo(1402) as DropItemInfo;
        if (itemInfo != null)
            ratio = itemInfo.fEffectValue;
        else
            ratio = SHIELDHP_ADD_RATIO;

        player.AddShieldHP(Player.EShiledLayer.Layer1, player.ShieldMaxHP * ratio);

		GameManager gameManager = GameManager.GetInstance();
		if(gameManager != null)
		{
			gameManager.ShowUIEdgeHint(new Color(0.23f,0.92f,1f), SHIELDHP_ADD_RATIO, 3, false);
		}
    }

}
