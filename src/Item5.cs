/*
 * Score bonus pickup that plays the sound and starts a timed score multiplier on the game manager.
 */
using UnityEngine;
public class Item5 : ItemDropDown
{
    private const float SCORE_BONUS_TIME = 10.0f;  // 점수 보너스 유지 시간
    private const int SCORE_BONUS_MULTIPLE = 2;    // 점수 보너스 2배

    protected override void ApplyEffect(Player player)
    {
        base.ApplyEffect(player);

        int iMultiple;
        float af;

        DropItemInfo itemInfo = DataManager.getItemInfo(1405) as DropItemInfo;
        // Entry 1405 supplies both the time and the multiple, with the multiple truncated to int;
        // without the entry, the bonus is 2x for 10 seconds.
        if (itemInfo != null)
        {
            af = itemInfo.fEffectTime;
            iMultiple = (int)itemInfo.fEffectValue;
        }
        else
        {
            af = SCORE_BONUS_TIME;
            iMultiple = SCORE_BONUS_MULTIPLE;
        }

        GameManager gm = GameManager.GetInstance();
        if (gm != null)
        {
            gm.StartScoreBonus(iMultiple,af);
        }
    }
}
