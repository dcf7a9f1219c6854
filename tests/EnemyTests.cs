using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static LevelPlayTests;

// Level 3's later rows (enemies 5 to 19): each behaviour's path and each weapon's shots, the lasers,
// the kamikaze carrier. The bike's jobs run through the bike double as in LevelPlayTests.
public class EnemyTests
{
    // A pilot with armour and shield at level 3 (110 armour, a 75 shield that regains 4 a second).
    private static void Outfit(GameServer.Pilot pilot)
    {
        pilot.Levels[(int)eAbilityType.EQUIP] = 3;
        pilot.Levels[(int)eAbilityType.SHIELD] = 3;
    }

    // Pedalling under the middle column the ship shoots down the first waves and steps aside from
    // the two asteroids (45 s on), until the level's time.
    private static void PlayUntil(GameRun game, float fTime)
    {
        GameManager gm = GameManager.GetInstance();
        BikeDouble.Speed = 900;
        Chase(game, () => Asteroid != null ? (Asteroid.GetTransform().position.x > 0f ? -3f : 3f) : LevelPlayTests.Warning != null ? 3f : 0f,
            () => gm.GetLevelTime() >= fTime, fTime, "the level's time " + fTime);
        BikeDouble.Speed = 0;
    }

    private struct Spot
    {
        public float x, y, z, t;
    }

    private class Shot
    {
        public int Owner;
        public float Time, Speed;
        public bool Measured;
        public EnemyBullet Bullet;
        public Vector3 From, Later;
    }

    // Each new enemy's path (x, y, z rotation, level time) and the shots leaving it, frame by frame.
    private class Watch
    {
        public readonly Dictionary<int, List<Spot>> Paths = new Dictionary<int, List<Spot>>();
        public readonly List<Shot> Shots = new List<Shot>();
        private List<EnemyBullet> m_last = new List<EnemyBullet>();

        public void Frame()
        {
            float t = GameManager.GetInstance().GetLevelTime();
            foreach (EnemyBehavior e in Enemies)
            {
                if (!Paths.ContainsKey(e.ID))
                    Paths[e.ID] = new List<Spot>();
                Vector3 p = e.GetTransform().position;
                Paths[e.ID].Add(new Spot { x = p.x, y = p.y, z = e.GetTransform().eulerAngles.z, t = t });
            }
            foreach (Shot s in Shots)
            {
                if (!s.Measured && t - s.Time >= 0.2f)
                {
                    s.Measured = true;
                    s.Later = s.Bullet.GetTransform().position;
                    s.Speed = s.Bullet.m_fMoveSpeed;
                }
            }
            List<EnemyBullet> active = new List<EnemyBullet>(EnemyBullet.GetActiveList());
            foreach (EnemyBullet b in active)
            {
                if (m_last.Contains(b) || b is AsteroidBullet)
                    continue;
                Vector3 p = b.GetTransform().position;
                List<EnemyBehavior> near = Enemies.FindAll(e => e.ID >= 5 && (e.GetTransform().position - p).magnitude < 1.5f);
                near.Sort((e1, e2) => (e1.GetTransform().position - p).magnitude.CompareTo((e2.GetTransform().position - p).magnitude));
                EnemyBehavior owner = near.Count > 0 ? near[0] : null;
                if (owner != null)
                    Shots.Add(new Shot { Owner = owner.ID, Time = t, Bullet = b, From = p });
            }
            m_last = active;
        }

        // Where enemy id was dt seconds after it came in.
        public Spot At(int id, float dt)
        {
            List<Spot> path = Paths[id];
            return path.Find(v => v.t >= path[0].t + dt - 0.001f);
        }

        public List<Spot> Between(int id, float dt0, float dt1)
        {
            float t0 = Paths[id][0].t;
            return Paths[id].FindAll(v => v.t >= t0 + dt0 && v.t <= t0 + dt1);
        }

        // The seconds after its entry at which enemy id fired, one entry a shot.
        public List<float> ShotTimes(int id)
        {
            float t0 = Paths[id][0].t;
            return Shots.FindAll(s => s.Owner == id).ConvertAll(s => s.Time - t0);
        }
    }

    private static bool GoesBothWays(List<Spot> path, Func<Spot, float> axis)
    {
        bool bUp = false, bDown = false;
        for (int i = 1; i < path.Count; i++)
        {
            bUp |= axis(path[i]) > axis(path[i - 1]) + 0.001f;
            bDown |= axis(path[i]) < axis(path[i - 1]) - 0.001f;
        }
        return bUp && bDown;
    }

    [Fact]
    public void TheNewRowsComeInEachOnItsPathAndFireTheirWeapons()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            // From 65 s a new enemy every 4 s; the ship waits in the middle without firing.
            EnterLevel(game, 3, Outfit);
            PlayUntil(game, 64f);
            Watch w = new Watch();
            game.Until(() =>
            {
                w.Frame();
                Assert.Equal(Player.EState.Playing, Ship.GetState());
                return GameManager.GetInstance().GetLevelTime() >= 117f;
            }, 60f, "enemy 17");
            for (int id = 5; id <= 17; id++)
                Assert.True(w.Paths.ContainsKey(id) || id == 12, "enemy " + id + " never came");

            // 5 (behaviour 0: its three legs): down 1.5 s, 3 to the right in 2 s, down again.
            Assert.Equal(w.At(5, 0f).x, w.At(5, 1.4f).x, 2);
            Assert.InRange(w.At(5, 3.6f).x - w.At(5, 0f).x, 2.8f, 3.2f);
            Assert.Equal(w.At(5, 3.6f).x, w.At(5, 4.5f).x, 2);

            // 6 and 7 (behaviours 2 and 3) come down, hold 3 s and leave below to the right and
            // to the left; 6 fires fans of five (weapon 2), 7 bursts of three shots 0.3 s apart
            // that speed up as they go (weapon 3, bullet 3).
            foreach (int id in new[] { 6, 7 })
            {
                Assert.Equal(w.At(id, 2.2f).y, w.At(id, 4.8f).y, 2);
                Assert.True(w.At(id, 6.5f).y < w.At(id, 5.5f).y - 1f);
            }
            Assert.True(w.At(6, 6.5f).x > w.At(6, 5.5f).x + 1f);
            Assert.True(w.At(7, 6.5f).x < w.At(7, 5.5f).x - 1f);
            List<float> fan = w.ShotTimes(6);
            Assert.Contains(fan, t => fan.FindAll(u => u == t).Count == 5);
            List<Shot> burst = w.Shots.FindAll(s => s.Owner == 7);
            Assert.All(burst, s => Assert.IsType<EnemyAccelBullet>(s.Bullet));
            Assert.InRange(burst[1].Time - burst[0].Time, 0.29f, 0.34f);
            Assert.InRange(burst[2].Time - burst[1].Time, 0.29f, 0.34f);
            Assert.InRange(burst[3].Time - burst[2].Time, 1.5f, 3f);
            Assert.True(burst[0].Speed > 2f);

            // 8 (behaviour 4) wanders this way and that, then leaves upwards; its shots (weapon 4)
            // head for the ship.
            Assert.True(GoesBothWays(w.Between(8, 2f, 10f), v => v.x));
            Assert.True(w.At(8, 11.5f).y > w.At(8, 10.5f).y + 1f);
            List<Shot> aimed = w.Shots.FindAll(s => s.Owner == 8 && s.Measured);
            Assert.NotEmpty(aimed);
            Assert.All(aimed, s => Assert.True(Math.Abs(s.Later.x - ShipPosition.x) < Math.Abs(s.From.x - ShipPosition.x) + 0.01f));

            // 9 and 10 (behaviours 5 and 6) come in from the sides turned towards the middle and
            // hold fire (weapons 1 and 2, three at a time) until they sweep round, 4 s, and leave
            // back the way they came.
            Assert.Equal(90f, w.At(9, 1f).z, 1);
            Assert.Equal(270f, w.At(10, 1f).z, 1);
            foreach (int id in new[] { 9, 10 })
            {
                Assert.All(w.ShotTimes(id), t => Assert.InRange(t, 2f, 6.1f));
                Assert.True(w.At(id, 6.5f).z != w.At(id, 1f).z);
            }
            Assert.True(w.At(9, 7.5f).x < w.At(9, 6.2f).x - 2f);
            Assert.True(w.At(10, 7.5f).x > w.At(10, 6.2f).x + 2f);
            List<float> threes = w.ShotTimes(10);
            Assert.True(threes.Count >= 9 && threes.TrueForAll(t => threes.FindAll(u => u == t).Count == 3));
            Assert.True(w.ShotTimes(9).Count >= 6);

            // 11 (behaviour 7) falls 1.5 a second swinging from side to side.
            Assert.Equal(-1.5f, w.At(11, 2f).y - w.At(11, 1f).y, 1);
            Assert.True(GoesBothWays(w.Between(11, 0f, 5f), v => v.x));

            // 13 and 14 (behaviours 9 and 10) swing in from the sides and turn back upwards.
            Assert.True(w.At(13, 0.5f).x > w.At(13, 0f).x + 1f);
            Assert.True(w.At(14, 0.5f).x < w.At(14, 0f).x - 1f);
            foreach (int id in new[] { 13, 14 })
                Assert.True(w.At(id, 3.75f).y > w.At(id, 3.45f).y + 0.6f);

            // 15 and 16 (behaviours 11 and 12) zigzag, down and up, towards the other side.
            Assert.True(GoesBothWays(w.Between(15, 0f, 4f), v => v.y));
            Assert.True(w.At(15, 3.5f).x > w.At(15, 0f).x + 2f);
            Assert.True(GoesBothWays(w.Between(16, 0f, 4f), v => v.y));
            Assert.True(w.At(16, 3.5f).x < w.At(16, 0f).x - 2f);

            // 17 (behaviour 13) swoops to the right, then dives at the ship, faster and faster.
            Assert.True(w.At(17, 0.75f).x > w.At(17, 0f).x + 2f);
            Spot last = w.Paths[17][w.Paths[17].Count - 1];
            Assert.True(Math.Abs(last.x - ShipPosition.x) < 1.5f);
            Assert.True(last.y < ShipPosition.y + 2f);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
    private static LineRenderer Beam(EnemyBehavior enemy)
    {
        return enemy.GetComponentInChildren<EnemyLineLaser>().transform.Find("MeshHolder/Line").GetComponent<LineRenderer>();
    }

    [Fact]
    public void LaserShipsBeamDownAtTheShipAndTheCarriersKamikazesDiveUntilItIsShotDown()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            EnterLevel(game, 3, Outfit);
            GameManager gm = GameManager.GetInstance();
            PlayUntil(game, 93.1f);

            // 12 (behaviour 8) flies a figure eight, its laser (weapon 9, EnemyLineLaser2) firing
            // down for 2.25 s after a 0.75 s charge; under it the beam wears the shield and its
            // trail spans 90% of the beam's 20.
            EnemyBehavior enemy = Enemies.Find(e => e.ID == 12);
            Assert.IsType<EnemyLineLaser2>(enemy.GetComponentInChildren<EnemyLineLaser>());
            Watch w = new Watch();
            int iShield = 0;
            Chase(game, () => enemy.GetTransform().position.x, () =>
            {
                w.Frame();
                iShield = gm.GetPlayerShieldHP();
                return Beam(enemy).enabled;
            }, 3f, "the beam");
            game.Run(0.5f);
            Assert.True(gm.GetPlayerShieldHP() <= iShield - 5);
            Mesh mesh = GameObject.Find("SimpleTrail").GetComponent<MeshFilter>().mesh;
            game.Until(() => { w.Frame(); return mesh.vertices.Length >= 4; }, 1.5f, "the trail");
            Vector3[] trail = mesh.vertices;
            Assert.Equal(18f, trail[trail.Length - 2].y - trail[trail.Length - 1].y, 1);
            game.Until(() => { w.Frame(); return !Beam(enemy).enabled; }, 3f, "the beam's end");
            game.Until(() => { w.Frame(); return gm.GetLevelTime() > 107f; }, 15f, "the figure eight");
            Assert.True(GoesBothWays(w.Between(12, 2.5f, 13f), v => v.x) && GoesBothWays(w.Between(12, 2.5f, 13f), v => v.y));

            // 18 comes down and holds 6 s (behaviour 0) with a plain laser (EnemyLineLaser).
            game.Until(() => Enemies.Exists(e => e.ID == 18), 11f, "enemy 18");
            enemy = Enemies.Find(e => e.ID == 18);
            Assert.Equal(typeof(EnemyLineLaser), enemy.GetComponentInChildren<EnemyLineLaser>().GetType());
            Chase(game, () => enemy.GetTransform().position.x, () => Beam(enemy).enabled, 4f, "the second beam");
            Vector3 vHold = enemy.GetTransform().position;
            iShield = gm.GetPlayerShieldHP();
            game.Run(0.5f);
            Assert.True(gm.GetPlayerShieldHP() <= iShield - 5);
            Assert.Equal(vHold, enemy.GetTransform().position);

            // The carrier, 19, stops in the middle and releases kamikazes (weapon 11) from its
            // two muzzles, two waves of pairs that swoop apart and then dive at the ship.
            SteerTo(0f);
            game.Until(() => Enemies.Exists(e => e.ID == 0), 8f, "the kamikazes");
            EnemyBehavior carrier = Enemies.Find(e => e.ID == 19);
            List<EnemyBehavior> kamikazes = Enemies.FindAll(e => e.ID == 0);
            Assert.Equal(4, kamikazes.Count);
            Assert.All(kamikazes, k => Assert.IsType<EnemyBehavior13>(k));
            List<float> xs = kamikazes.ConvertAll(k => k.GetTransform().position.x);
            game.Run(0.3f);
            int iApart = 0;
            for (int i = 0; i < kamikazes.Count; i++)
                iApart += Math.Sign(kamikazes[i].GetTransform().position.x - xs[i]);
            Assert.Equal(0, iApart);
            game.Until(() => Enemies.FindAll(e => e.ID == 0).Count >= 8, 0.5f, "the second wave");

            // Shot down, it scores its 500 and counts one kill.
            int iScore = 0, iKills = 0;
            BikeDouble.Speed = 900;
            Chase(game, () => carrier.GetTransform().position.x, () =>
            {
                if (!Enemies.Contains(carrier))
                    return true;
                iScore = gm.GetScore();
                iKills = gm.GetShootDown();
                return false;
            }, 10f, "the carrier's end");
            Assert.Equal(iScore + 500, gm.GetScore());
            Assert.Equal(iKills + 1, gm.GetShootDown());
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
}
