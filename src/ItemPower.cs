/*
 * Drop-down pickup that powers up the player's weapon without playing the pickup sound.
 */
using UnityEngine;


public class ItemPower : ItemDropDown  
{   
    protected override void ApplyEffect(Player player)
    {
		player.WeaponPowerUp();
    }
}
