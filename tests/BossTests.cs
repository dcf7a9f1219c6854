using System;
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
    public void ShootingDownBothBombCarriersStopsTheirCountdownsAndWinsTheLevel()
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

            // The second kill wins the mission; 2000 points reach all three medals and level 6 opens.
            game.Until(() => game.Shows("再玩一次"), 20f, "the result");
            Assert.True(game.Shows("ui_result_complete"));
            Assert.Equal(1, game.Sent<NetProtocol.C2G_GameOver>().btFinished);
            Assert.Equal(3, NetProtocol.kG2C_GameResult.btMedal);
            Assert.True(game.Shows("下一關"));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
}
