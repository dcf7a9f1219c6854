using System;
using UnityEngine;
using Xunit;

// Level 2's items on the bike: the drone, and what four carrier enemies leave where they ram the
// ship in the right column. The bike's jobs run with the bike double (BikeDouble.cs).
public class ItemTests
{
    // Waits in the right column for an item of a kind, then takes it.
    private static void Take<T>(GameRun game, float maxSeconds) where T : Item
    {
        LevelPlayTests.Chase(game, () => LevelPlayTests.Column(90), () => Item.GetActiveList().Exists(i => i is T), maxSeconds, typeof(T).Name);
        Item item = Item.GetActiveList().Find(i => i is T);
        LevelPlayTests.Chase(game, () => item.GetTransform().position.x, () => !item.gameObject.activeSelf, 8f, typeof(T).Name + " taken");
    }

    private static bool EnemyAlive(int iID)
    {
        return EnemyBehavior.GetActiveList().Exists(e => e.ID == iID);
    }

    [Fact]
    public void TheDroneFiresWithTheShipAndBonusEnhanceRushAndAttractorTakeEffect()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            LevelPlayTests.EnterLevel(game, 2);
            GameManager gm = GameManager.GetInstance();
            Player ship = LevelPlayTests.Ship;

            // The drone (item 12, at 17 s) takes the left holder with half the ship's shield and,
            // without pedalling, its homing shots (weapon level 1: 8) wear enemy 4 in column 70.
            Take<Item12>(game, 20f);
            PlayerOption drone = ship.transform.Find("Mesh/OptionLeftHolder").GetComponentInChildren<PlayerOption>();
            Assert.NotNull(drone);
            Assert.Equal(15, drone.ShieldHP);
            game.Until(() => GameObject.Find("PlayerOptionBullet(Clone)") != null, 2f, "the drone's shot");
            game.Until(() => EnemyBehavior.GetActiveList().Exists(e => e.ID == 4 && e.ArmorHP == 12f), 2f, "the drone's hit");

            // Bonus (5): the next kill, carrier 1406's ram, scores twice its 100 under an x2 sign.
            Take<Item5>(game, 10f);
            int iScore = gm.GetScore();
            game.Until(() => !EnemyAlive(1406), 6f, "carrier 1406's ram");
            Assert.Equal(iScore + 200, gm.GetScore());
            game.Until(() => GameObject.Find("Bonusx2(Clone)") != null, 0.5f, "the x2 sign");

            // Enhance (6): a shot of double power (20) brings carrier 1404 down at once.
            Take<Item6>(game, 3f);
            Assert.True(ship.WeaponEnhanced);
            BikeDouble.Speed = 900;
            game.Until(() => GameObject.Find("PlayerBulletEnhanced(Clone)") != null, 1.5f, "an enhanced shot");
            BikeDouble.Speed = 0;
            Assert.Equal(20f, GameObject.Find("PlayerBulletEnhanced(Clone)").GetComponent<PlayerBullet>().m_fDamage);
            game.Until(() => !EnemyAlive(1404), 1f, "carrier 1404's fall");

            // Rush (4): for 2 s the ship dashes ahead, untouchable, and enemy 1 behind the carrier
            // dies on its way down; then the ship is back where it was.
            Take<Item4>(game, 5f);
            Assert.Equal(Player.EState.Rush, ship.GetState());
            Vector3 vShip = LevelPlayTests.ShipPosition;
            int iShield = gm.GetPlayerShieldHP(), iArmor = gm.GetPlayerArmorHP();
            float fTop = vShip.y;
            game.Until(() =>
            {
                fTop = Math.Max(fTop, LevelPlayTests.ShipPosition.y);
                return ship.GetState() == Player.EState.Playing;
            }, 2.2f, "the end of the rush");
            Assert.True(fTop > vShip.y + 2.5f);
            Assert.False(EnemyAlive(1));
            Assert.True(gm.GetPlayerShieldHP() >= iShield);
            Assert.Equal(iArmor, gm.GetPlayerArmorHP());
            Assert.Equal(vShip, LevelPlayTests.ShipPosition);

            // Attractor (7): the supply of column 50 (47 s), passing 1.6 beside the ship, is
            // pulled in and taken.
            Take<Item7>(game, 15f);
            Item supply = Item.GetActiveList().Find(i => i is Item11 && Math.Abs(i.GetTransform().position.x) < 0.1f);
            int iCollected = gm.GetAchieveCollection();
            LevelPlayTests.Chase(game, () => supply.GetTransform().position.x - 1.6f, () => supply.AttractorTransform != null, 5f, "the pull");
            Assert.Equal(ship.transform, supply.AttractorTransform);
            Assert.True(Math.Abs(supply.GetTransform().position.x - LevelPlayTests.ShipPosition.x) > 1.5f);
            game.Until(() => gm.GetAchieveCollection() == iCollected + 1, 1f, "the pulled supply");
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
}
