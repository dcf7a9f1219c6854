using UnityEngine;
using Xunit;
using static LevelPlayTests;

// The bomb carrier and the bosses of levels 5 to 7, met on the bike (LevelPlayTests' helpers).
public class BossTests
{
    [Fact]
    public void ABombCarrierLeftAloneLaunchesItsBombWhenItsCountdownEndsAndTheLevelIsLost()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            // Level 5: shoot down two of enemy 50002 (behaviour 101) before a bomb goes off. The
            // first comes in at 2 s with the bomb under it and a countdown of a minute.
            EnterLevel(game, 5);
            SteerTo(Column(90));
            game.Until(() => Enemies.Exists(e => e.ID == 50002), 3f, "the carrier");
            EnemyBehavior carrier = Enemies.Find(e => e.ID == 50002);
            EnemyNuclearBomb bomb = carrier.GetComponentInChildren<EnemyNuclearBomb>();
            Assert.Equal(carrier.GetTransform(), bomb.transform.parent);

            // Past its flight the bomb leaves it, runs its launch and goes off: the level is lost.
            game.Until(() => bomb.transform.parent == null, 65f, "the launch");
            Assert.True(GameManager.GetInstance().GetLevelTime() > 62f);
            game.Until(() => GameObject.Find("ExplosionNuclear(Clone)") != null, 3f, "the bomb's blast");
            Assert.False(bomb.gameObject.activeSelf);
            Assert.True(GameManager.GetInstance().GetPlayerArmorHP() > 0);
            game.Until(() => game.Shows("再玩一次"), 20f, "the failed result");
            Assert.True(game.Shows("ui_result_failed"));
            Assert.Equal(0, game.Sent<NetProtocol.C2G_GameOver>().btFinished);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void ShootingDownBothBombCarriersBeforeTheirBombsWinsTheLevel()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            // Each carrier shot down counts toward the mission's two.
            EnterLevel(game, 5);
            GameManager gm = GameManager.GetInstance();
            BikeDouble.Speed = 900;
            for (int i = 1; i <= 2; i++)
            {
                game.Until(() => Enemies.Exists(e => e.ID == 50002), 25f, "a carrier");
                EnemyBehavior carrier = Enemies.Find(e => e.ID == 50002);
                Chase(game, () => carrier.GetTransform().position.x, () => !Enemies.Contains(carrier), 15f, "the carrier's end");
                Assert.Equal(1000 * i, gm.GetScore());
            }

            // The second kill wins the mission; 2000 points reach all three medals and level 6
            // opens.
            game.Until(() => game.Shows("再玩一次"), 20f, "the result");
            Assert.True(game.Shows("ui_result_complete"));
            Assert.Equal(1, game.Sent<NetProtocol.C2G_GameOver>().btFinished);
            Assert.Equal(3, NetProtocol.kG2C_GameResult.btMedal);
            Assert.True(game.Shows("下一關"));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    // From the start of the boss's level until its first phase, with the ship under it.
    private static EnemyBehavior MeetBoss(GameRun game, int iLevel, int iID)
    {
        EnterLevel(game, iLevel);
        game.Until(() => Enemies.Exists(e => e.ID == iID), 3f, "the boss");
        EnemyBehavior boss = Enemies.Find(e => e.ID == iID);
        game.Until(() => Ship.GetState() == Player.EState.WaitCutscene, 1f, "the cutscene");
        Chase(game, () => boss.GetTransform().position.x, () => boss.GetArmorHPRatio() > 1f, 20f, "the first phase");
        Assert.Equal(Player.EState.Playing, Ship.GetState());
        Assert.Equal(300f, boss.ArmorHP);
        return boss;
    }

    private static Transform Part(EnemyBehavior boss, string path)
    {
        return boss.GetTransform().Find(path);
    }

    [Fact]
    public void TheTwinPodBossFollowsTheShipFiresInBothPhasesAndItsDeathWinsTheLevel()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            // Level 6: destroy enemy 50003 (behaviour 1002: 300 armour in each of two phases).
            EnemyBehavior boss = MeetBoss(game, 6, 50003);
            GameManager gm = GameManager.GetInstance();

            // It follows the ship's x and fires: its main gun on a timer, its centre gun with each
            // first attack animation.
            SteerTo(Column(70));
            game.Run(3f);
            Assert.InRange(boss.GetTransform().position.x, 1.5f, ShipPosition.x);
            Assert.NotEmpty(EnemyBullet.GetActiveList());

            // Its first phase shot through, its pods fall away; the second phase's attack
            // animation fires curved shots.
            BikeDouble.Speed = 900;
            Chase(game, () => boss.GetTransform().position.x, () => boss.GetArmorHPRatio() <= 1f, 20f, "the end of the first phase");
            Assert.False(Part(boss, "MeshHolder/Mesh/Left_1").gameObject.activeSelf);
            Assert.True(Part(boss, "Phase1Explosion").gameObject.activeSelf);
            BikeDouble.Speed = 0;
            game.Until(() => EnemyBullet.GetActiveList().Exists(b => b is EnemyBezierBullet), 10f, "a curved shot");
            BikeDouble.Speed = 900;
            Chase(game, () => boss.GetTransform().position.x, () => boss.GetArmorHPRatio() < 0f, 20f, "the boss's end");
            // The ship slips aside from the shots still in flight.
            BikeDouble.Speed = 0;
            SteerTo(Column(10));
            Assert.Equal(6000, gm.GetScore());
            game.Until(() => game.Shows("再玩一次"), 40f, "the result's buttons");
            Assert.True(game.Shows("ui_result_complete"));
            Assert.Equal(3, NetProtocol.kG2C_GameResult.btMedal);
            Assert.True(game.Shows("下一關"));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void TheDashingBossRamsTheShipWithSparksThenFiresMissilesAndItsDeathWinsTheLastLevel()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            // Level 7: destroy enemy 50004 (behaviour 1003: 300 armour in each of two phases).
            EnemyBehavior boss = MeetBoss(game, 7, 50004);
            GameManager gm = GameManager.GetInstance();
            Transform mesh = Part(boss, "MeshHolder/Mesh");

            // Under it, the ship waits for its dash: the mesh comes down, and the first touch
            // costs the ship a quarter of its armour and shield (50 + 30), throws sparks and sends
            // the mesh back up.
            int iLast = 80, iHit = 0;
            game.Until(() =>
            {
                int iNow = gm.GetPlayerShieldHP() + gm.GetPlayerArmorHP();
                iHit = iLast - iNow;
                iLast = iNow;
                return GameObject.Find("Spark(Clone)") != null;
            }, 10f, "the dash");
            Assert.Equal(20, iHit);
            Assert.True(mesh.localPosition.y < -5f);
            game.Until(() => mesh.localPosition.y == 0f, 1.5f, "the way back");
            game.Until(() => GameObject.Find("Spark(Clone)") == null, 0.5f, "the sparks' end");

            // Its first phase shot through, it backs off to 2.5 high and fires missiles as it moves.
            BikeDouble.Speed = 900;
            Chase(game, () => boss.GetTransform().position.x, () => boss.GetArmorHPRatio() <= 1f, 20f, "the end of the first phase");
            Assert.False(Part(boss, "MeshHolder/Mesh/Object019").gameObject.activeSelf);
            BikeDouble.Speed = 0;
            game.Until(() => EnemyBullet.GetActiveList().Exists(b => b is EnemyBezierBullet), 10f, "a missile");
            Assert.Equal(2.5f, boss.GetTransform().position.y, 2);
            BikeDouble.Speed = 900;
            Chase(game, () => boss.GetTransform().position.x, () => boss.GetArmorHPRatio() < 0f, 30f, "the boss's end");
            BikeDouble.Speed = 0;
            Assert.Equal(7000, gm.GetScore());
            game.Until(() => game.Shows("再玩一次"), 40f, "the result's buttons");
            Assert.True(game.Shows("ui_result_complete"));
            Assert.Equal(1, game.Sent<NetProtocol.C2G_GameOver>().btFinished);
            Assert.False(game.Shows("下一關"));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
}
