using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Inside a level: steering, shots and hits, items, the bomb, a boss, and a level without a bike.
// The bike's jobs run behind the developer-key gate with the bike double (BikeDouble.cs).
public class LevelPlayTests
{
    // From the start to the HUD of a level on the bike, as a pilot who has opened it, until the
    // ship has flown in.
    internal static void EnterLevel(GameRun game, int iLevel, Action<GameServer.Pilot> outfit = null)
    {
        BikeDouble.Register();
        BikeDouble.Turn = 300;
        game.StartServer("veteran");
        GameServer.Pilot pilot = game.AddPilot("veteran", "Maverick", 100);
        pilot.HDoor = (ushort)(iLevel - 1);
        if (outfit != null)
            outfit(pilot);
        game.SignInOnBike();
        game.LogInToMain();
        game.Click("出擊");
        game.UntilScreen(eGUIType.ROOM_PRESTART);
        game.Press(BikeDouble.R_RIGHT);
        game.UntilScreen(eGUIType.MISSION_BRIEFING);
        game.Press(BikeDouble.R_RIGHT);
        game.UntilScreen(eGUIType.PROTOTYPE_GAME, 20f);
        Assert.Equal(iLevel, game.Sent<NetProtocol.C2G_ReqEnterMap>().usMapId);
        game.Until(() => Ship != null && Ship.GetState() == Player.EState.Playing, 5f, "the ship's opening");
        // Play repeats from here however long the servers took to answer before.
        UnityEngine.Random.InitState(1);
    }

    internal static Player Ship
    {
        get { return GameManager.GetPlayer(); }
    }

    internal static Vector3 ShipPosition
    {
        get { return GameManager.GetInstance().GetPlayerPosition(); }
    }

    // The ship's travel: the view less its half width and a 0.1 gap on each side.
    private static float MinX
    {
        get { return GameManager.GetInstance().GetCameraViewRect().xMin + HalfWidth + 0.1f; }
    }

    private static float MaxX
    {
        get { return GameManager.GetInstance().GetCameraViewRect().xMax - HalfWidth - 0.1f; }
    }

    private static float HalfWidth
    {
        get { return GameManager.GetInstance().GetPlayerTransform().Find("Mesh").renderer.bounds.extents.x; }
    }

    // The x of a level's column, in percent of the view.
    internal static float Column(int iPercent)
    {
        Rect view = GameManager.GetInstance().GetCameraViewRect();
        return view.xMin + view.width * iPercent / 100f;
    }

    // The handlebar reading that sends the ship to x: a level loads the steering range 200..400,
    // which spans the ship's travel.
    internal static void SteerTo(float x)
    {
        BikeDouble.Turn = 200 + (int)Math.Round(200f * Mathf.Clamp((x - MinX) / (MaxX - MinX), 0f, 1f));
    }

    // Runs while steering after a moving target until the condition holds.
    internal static void Chase(GameRun game, Func<float> targetX, Func<bool> done, float maxSeconds, string what)
    {
        game.Until(() =>
        {
            SteerTo(targetX());
            return done();
        }, maxSeconds, what);
    }

    private static void AssertNear(float expected, float actual)
    {
        Assert.True(Math.Abs(expected - actual) < 0.01f, "expected " + expected + ", was " + actual);
    }

    internal static List<EnemyBehavior> Enemies
    {
        get { return EnemyBehavior.GetActiveList(); }
    }

    private static EnemyBehavior EnemyAt(float x)
    {
        return Enemies.Find(e => Math.Abs(e.GetTransform().position.x - x) < 0.1f);
    }

    // The digits the HUD draws in the row of an entry of its table (PROTOTYPE_GAME), left to right.
    private static string HudDigits(int iEntry, string digitPrefix)
    {
        float y = GUIManager.getGUIData(eGUIType.PROTOTYPE_GAME)[iEntry].rect.y;
        List<DrawnItem> digits = GUI.LastFrame.FindAll(d => d.Text.StartsWith(digitPrefix) && d.Rect.y == y);
        digits.Sort((a, b) => a.Rect.x.CompareTo(b.Rect.x));
        return string.Concat(digits.ConvertAll(d => d.Text.Substring(digitPrefix.Length))).Replace("colon", ":");
    }

    // Entries of that table: the shield's and the armour's percent digits, the time left.
    private const int SHIELD_DIGITS = 10, ARMOR_DIGITS = 11, TIME_LEFT_DIGITS = 19;

    // A probe across the ship's column that counts the player's bullets flying through it.
    private class ShotCounter : MonoBehaviour
    {
        public int Shots;

        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<PlayerBullet>() != null)
                Shots++;
        }

        public static ShotCounter Above(Vector3 vShip)
        {
            GameObject probe = new GameObject("ShotCounter");
            probe.transform.position = vShip + new Vector3(0f, 2f, 0f);
            BoxCollider box = probe.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(2f, 1f, 2f);
            probe.AddComponent<Rigidbody>().isKinematic = true;
            return probe.AddComponent<ShotCounter>();
        }
    }

    [Fact]
    public void TurnValuesSteerTheShipAcrossThePlayAreaWithinItsBounds()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            EnterLevel(game, 1);
            Assert.Equal(0f, ShipPosition.x, 2);
            Assert.Equal(GameManager.GetInstance().GetCameraViewRect().xMax - 0.9f, MaxX, 3);

            // The top of the range takes the ship to its right edge, banking on the way.
            BikeDouble.Turn = 400;
            game.Run(0.1f);
            Assert.True(ShipPosition.x > 0.5f);
            Assert.NotEqual(0f, Ship.transform.eulerAngles.y);
            game.Run(1f);
            AssertNear(MaxX, ShipPosition.x);

            BikeDouble.Turn = 200;
            game.Run(1f);
            AssertNear(MinX, ShipPosition.x);

            // A reading past the range (1000 is not learnt as a new end) still stops at the edge.
            BikeDouble.Turn = 1000;
            game.Run(1f);
            AssertNear(MaxX, ShipPosition.x);

            BikeDouble.Turn = 250;
            game.Run(1f);
            AssertNear(MinX + (MaxX - MinX) * 0.25f, ShipPosition.x);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void PedallingFiresAtTheWeaponsIntervalAndAKillScoresCountsAndDrops()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            // Between two columns of enemies, the shots fly clear.
            EnterLevel(game, 3);
            SteerTo(Column(20));
            game.Run(1f);
            ShotCounter counter = ShotCounter.Above(ShipPosition);

            // No pedalling, no shots. The gun's timer starts at the prefab's interval (1 s) and
            // then reloads the straight gun's 0.15 s, drained at the wheel rate: at full speed
            // (900) a shot each 5 frames of 1/30 s, at half speed each 9 to 10.
            game.Run(0.5f);
            Assert.Equal(0, counter.Shots);
            BikeDouble.Speed = 900;
            game.Until(() => counter.Shots == 1, 1.2f, "the first shot");
            counter.Shots = 0;
            game.Run(2f);
            Assert.Equal(12, counter.Shots);
            BikeDouble.Speed = 450;
            counter.Shots = 0;
            game.Run(3f);
            Assert.InRange(counter.Shots, 9, 10);
            BikeDouble.Speed = 0;
            counter.Shots = 0;

            // The first wave's middle enemy (id 1: 20 armour, 100 points) comes down; fire at it
            // from under it when it is well inside the view.
            SteerTo(0f);
            game.Until(() => EnemyAt(0f) != null && EnemyAt(0f).GetTransform().position.y < 3f, 10f, "the middle enemy");
            EnemyBehavior enemy = EnemyAt(0f);
            Assert.Equal(20f, enemy.ArmorHP);
            BikeDouble.Speed = 900;
            game.Until(() => enemy.ArmorHP < 20f, 1f, "a hit");
            Assert.Equal(10f, enemy.ArmorHP);
            Vector3 vDeath = enemy.GetTransform().position;
            game.Until(() => !Enemies.Contains(enemy), 1f, "the kill");
            BikeDouble.Speed = 0;
            Assert.Equal(100, GameManager.GetInstance().GetScore());
            Assert.Equal(1, GameManager.GetInstance().GetShootDown());
            Assert.Equal(1, GameManager.GetInstance().GetAchieveEnemySlain());

            // Its reward 0 drops gold where it fell.
            Item drop = Item.GetActiveList().Find(i => i is Item8);
            Assert.NotNull(drop);
            Assert.True((drop.GetTransform().position - vDeath).magnitude < 1f);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void RamsAndShotsWearTheShieldThenTheArmourAndTheWreckLosesTheLevel()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            // No pedalling: nothing is shot down but what rams the ship (30 shield, 50 armour).
            EnterLevel(game, 3);
            GameManager gm = GameManager.GetInstance();

            // The HUD: full gauges (their first images, 100 percent) and the time left to the End
            // (160 s), which counts down.
            Assert.True(game.Shows("ui_armored_0") && game.Shows("ui_armor_0"));
            Assert.Equal("100", HudDigits(SHIELD_DIGITS, "ui_nume_"));
            Assert.Equal("100", HudDigits(ARMOR_DIGITS, "ui_nume_"));
            Assert.Equal("2:40", HudDigits(TIME_LEFT_DIGITS, "ui_numrr_big_"));
            // The kill target the HUD counts towards (47) is the one the briefing stated.
            Assert.Equal(47, gm.GetAchieveEnemySlainTotal());
            Assert.Equal(47, DataManager.getQuizData(3).iTargetNum);
            Assert.Contains(" 47 ", Language.getString(2112));

            game.Until(() => gm.GetPlayerShieldHP() < 30, 10f, "the middle enemy's ram");
            Assert.Equal(10, gm.GetPlayerShieldHP());
            Assert.Equal(50, gm.GetPlayerArmorHP());
            Assert.Equal(1, gm.GetShootDown());
            game.Until(() => game.Shows("ui_armored_1"), 1f, "the shield's second image");
            Assert.Equal("33", HudDigits(SHIELD_DIGITS, "ui_nume_"));
            Assert.StartsWith("2:3", HudDigits(TIME_LEFT_DIGITS, "ui_numrr_big_"));

            // Under the shooters' column (two id 2 a second apart: 10-point shots) the armour only
            // wears while the shield is down. The shield regains 1 a second, so a shot then costs
            // the armour 9; until then it is off and the ship's hull colliders take a shot whole.
            int iLastArmor = 50;
            bool bHullWasOn = false;
            GameObject hull = Ship.transform.Find("Mesh/ColliderHolder").gameObject;
            List<int> throughShield = new List<int>(), onHull = new List<int>();
            Chase(game, () => Column(30), () =>
            {
                int iArmor = gm.GetPlayerArmorHP();
                if (iArmor < iLastArmor)
                {
                    Assert.Equal(0, gm.GetPlayerShieldHP());
                    (bHullWasOn ? onHull : throughShield).Add(iLastArmor - iArmor);
                }
                iLastArmor = iArmor;
                bHullWasOn = hull.activeSelf;
                return Ship.GetState() == Player.EState.Destroying;
            }, 20f, "the ship's destruction");
            Assert.Equal(0, gm.GetPlayerArmorHP());
            Assert.Contains(9, throughShield);
            Assert.Contains(10, onHull);
            game.Until(() => game.Shows("ui_armor_2"), 1f, "the armour's last image");
            Assert.Equal("0", HudDigits(ARMOR_DIGITS, "ui_nume_"));

            // The wreck falls out of the view, and the level is lost before its End time.
            game.Until(() => game.Shows("再玩一次"), 20f, "the failed result");
            Assert.True(game.Shows("ui_result_failed"));
            Assert.True(gm.GetLevelTime() < 30f);
            Assert.Equal(0, game.Sent<NetProtocol.C2G_GameOver>().btFinished);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void TheBombTakesOneFromTheStockKillsEveryEnemyAndClearsTheirShotsCurvedOnesToo()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            EnterLevel(game, 3);
            List<int> stock = new List<int>();
            Ship.AddNuclearBombChangedDelegate((iCount, iMax) => stock.Add(iCount));
            SteerTo(Column(90));

            // Enemy 3 charges and fires a shot that curves down at the ship (weapon 10).
            GameManager gm = GameManager.GetInstance();
            game.Until(() => EnemyBullet.GetActiveList().Exists(b => b is EnemyBezierBullet), 25f, "a curved shot");
            Vector3 vShip = ShipPosition;

            // R_UP: one bomb of one (the HUD's bomb button turns empty); the ship loops for 1.5 s
            // and halfway the blast (weapon power 10 times bomb power 5) kills them all and clears
            // every enemy shot.
            Assert.True(game.Shows("ui_bomb_0"));
            game.Press(BikeDouble.R_UP);
            Assert.Equal(new[] { 0 }, stock.ToArray());
            Assert.True(game.Shows("ui_bomb_1") && !game.Shows("ui_bomb_0"));
            Assert.Equal(Player.EState.LaunchNuclear, Ship.GetState());
            int iKills = 0;
            List<int> ids = null;
            game.Until(() =>
            {
                if (Enemies.Count == 0)
                    return true;
                iKills = gm.GetShootDown();
                ids = Enemies.ConvertAll(e => e.ID);
                return false;
            }, 1f, "the blast");
            Assert.Contains(3, ids);
            Assert.True(ids.Count > 1);
            Assert.Equal(iKills + ids.Count, gm.GetShootDown());
            Assert.Empty(EnemyBullet.GetActiveList());
            game.Until(() => Ship.GetState() == Player.EState.Playing, 1.5f, "the end of the loop");
            Assert.Equal(vShip, ShipPosition);

            // With the stock empty R_UP does nothing.
            game.Press(BikeDouble.R_UP);
            Assert.Equal(Player.EState.Playing, Ship.GetState());
            Assert.Single(stock);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void TheShieldEnhancersOuterShieldTakesAHitFirstAndPassesTheRestInward()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            // Gadget 2, the shield enhancer, at level 3 adds an outer shield of 30% of the 30.
            EnterLevel(game, 3, pilot =>
            {
                pilot.Model = 21;
                pilot.Levels[(int)eAbilityType.DOUBLE_SHIELD] = 3;
            });
            GameManager gm = GameManager.GetInstance();
            Assert.Equal(9, gm.GetPlayerShieldDxMaxHP());
            Assert.Equal(9, gm.GetPlayerShieldDxHP());

            // The middle enemy's ram (20) empties it and the rest (11) goes to the inner shield.
            game.Until(() => gm.GetPlayerShieldDxHP() < 9, 10f, "the ram");
            Assert.Equal(0, gm.GetPlayerShieldDxHP());
            Assert.Equal(19, gm.GetPlayerShieldHP());
            Assert.Equal(50, gm.GetPlayerArmorHP());
            Assert.Equal(1, gm.GetShootDown());

            // It comes back by its level + 1 each second.
            game.Until(() => gm.GetPlayerShieldDxHP() > 0, 1.1f, "the outer shield's recovery");
            Assert.Equal(4, gm.GetPlayerShieldDxHP());
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    // The x of the first active item of a kind, or where the ship is when there is none.
    internal static float ItemX<T>() where T : Item
    {
        Item item = Item.GetActiveList().Find(i => i is T);
        return item != null ? item.GetTransform().position.x : ShipPosition.x;
    }

    [Fact]
    public void GoldRepairAndBombItemsAreTakenByTheShip()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            EnterLevel(game, 2);
            GameManager gm = GameManager.GetInstance();
            List<int> stock = new List<int>();
            Ship.AddNuclearBombChangedDelegate((iCount, iMax) => stock.Add(iCount));

            // The one bomb goes first, so that a bomb item has room.
            game.Press(BikeDouble.R_UP);
            Assert.Equal(new[] { 0 }, stock.ToArray());

            // Without pedalling the ship waits under the left shooter (id 2: 10-point shots,
            // 30 armour, reward 2) for its ram, which breaks through the shield into the armour.
            Chase(game, () => Column(30), () => gm.GetShootDown() == 1, 15f, "the ram");
            int iArmor = gm.GetPlayerArmorHP();
            Assert.True(iArmor < 50);
            Assert.Equal(0, gm.GetPlayerShieldHP());

            // Its reward, gold of 1, 10 or 20 (items 8, 9, 10), pops out of the wreck.
            Item gold = Item.GetActiveList().Find(i => i is Item8 || i is Item9 || i is Item10);
            Assert.NotNull(gold);
            int iType = gold is Item8 ? 8 : gold is Item9 ? 9 : 10;
            int iGold = gold is Item8 ? 1 : gold is Item9 ? 10 : 20;
            Chase(game, () => gold.GetTransform().position.x, () => !gold.gameObject.activeSelf, 5f, "the gold");
            Assert.Equal(iGold, gm.GetGold());
            game.Until(() => game.Sent<NetProtocol.C2G_GetItem>() != null, 1f, "the pick-up at the server");
            Assert.Equal(iType, game.Sent<NetProtocol.C2G_GetItem>().btItemType);
            Assert.Equal(1, game.Count<NetProtocol.C2G_GetItem>());
            Assert.Equal(100 + iGold, game.Server.Pilots["veteran"].Gold);

            // A repair item (1), dropped as a wreck drops its reward, gives back a quarter of the
            // armour.
            iArmor = gm.GetPlayerArmorHP();
            gm.DropItem((int)Item.EType.Armor, ShipPosition + new Vector3(0f, 2f, 0f));
            Chase(game, ItemX<Item1>, () => !Item.GetActiveList().Exists(i => i is Item1), 5f, "the repair item");
            Assert.InRange(gm.GetPlayerArmorHP(), iArmor + 12, iArmor + 13);

            // The bomb item (3) falls down the right column at 13 s.
            Chase(game, ItemX<Item3>, () => stock.Count == 2, 15f, "the bomb item");
            Assert.Equal(new[] { 0, 1 }, stock.ToArray());
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void TheFlagshipComesInTakesDamageInBothPhasesAndItsDeathWinsTheLevel()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            // Level 4: destroy enemy 50001 (behaviour 1001: 300 armour in each of two phases).
            EnterLevel(game, 4);
            GameManager gm = GameManager.GetInstance();
            game.Until(() => Enemies.Exists(e => e.ID == 50001), 3f, "the flagship");
            EnemyBehavior boss = Enemies.Find(e => e.ID == 50001);

            // Its warning and entrance hold the ship still and unarmed.
            game.Until(() => Ship.GetState() == Player.EState.WaitCutscene, 1f, "the cutscene");
            BikeDouble.Speed = 900;
            game.Until(() => boss.GetArmorHPRatio() > 1f, 20f, "the first phase");
            Assert.Equal(Player.EState.Playing, Ship.GetState());
            Assert.Equal(300f, boss.ArmorHP);
            Assert.True(boss.GetTransform().position.y < GameManager.GetInstance().GetCameraViewRect().yMax);

            // Shot through its first phase it breaks up; between the phases shots do nothing.
            Chase(game, () => boss.GetTransform().position.x, () => boss.GetArmorHPRatio() <= 1f, 15f, "the end of the first phase");
            float fBroken = boss.ArmorHP;
            Assert.True(fBroken <= 0f);
            Collider firstCollider = boss.GetTransform().Find("ColliderHolder/Collider1").GetComponent<Collider>();
            Assert.False(firstCollider.enabled);
            Chase(game, () => boss.GetTransform().position.x, () =>
            {
                if (boss.ArmorHP <= 0f)
                    Assert.Equal(fBroken, boss.ArmorHP);
                return boss.GetArmorHPRatio() < 1f;
            }, 5f, "the second phase");
            Assert.True(boss.ArmorHP < 300f);

            // Its second phase ends it: the score and the kill count at once, the mission when
            // its slow explosion and shower of gold are over.
            Chase(game, () => boss.GetTransform().position.x, () => boss.GetArmorHPRatio() < 0f, 15f, "the flagship's end");
            BikeDouble.Speed = 0;
            Assert.Equal(5000, gm.GetScore());
            Assert.Equal(1, gm.GetShootDown());
            Assert.True(Time.timeScale < 1f);
            Assert.False(game.Shows("ui_result_complete"));
            game.Until(() => game.Shows("再玩一次"), 40f, "the result's buttons");
            Assert.Equal(1f, Time.timeScale);
            Assert.True(game.Shows("ui_result_complete"));
            Assert.Equal(1, game.Sent<NetProtocol.C2G_GameOver>().btFinished);
            Assert.DoesNotContain(boss, Enemies);

            // 5000 points reach the level's second medal (3000), which opens level 5.
            Assert.Equal(2, NetProtocol.kG2C_GameResult.btMedal);
            Assert.True(game.Shows("下一關"));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void WithoutABikeTheFirstLevelsEnemiesComeDownAndLeaveAndTheLevelEnds()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            game.StartServer("veteran");
            game.AddPilot("veteran", "Maverick", 100);
            game.SignIn();
            game.LogInToMain();
            game.Click("出擊");
            game.UntilScreen(eGUIType.ROOM_PRESTART);
            game.Click("bike_btn_yes");
            game.UntilScreen(eGUIType.MISSION_BRIEFING);
            game.Click("出擊");
            game.UntilScreen(eGUIType.PROTOTYPE_GAME, 20f);
            GameManager gm = GameManager.GetInstance();
            Rect view = gm.GetCameraViewRect();

            // At 2 s two enemies come in above the view, over the outer columns.
            game.Until(() => Enemies.Count == 2, 5f, "the first enemies");
            List<EnemyBehavior> first = new List<EnemyBehavior>(Enemies);
            Assert.All(first, e => Assert.True(e.GetTransform().position.y > view.yMax));
            AssertNear(Column(10), first[0].GetTransform().position.x);
            AssertNear(Column(90), first[1].GetTransform().position.x);
            float fStartY = first[0].GetTransform().position.y;
            game.Run(3f);
            Assert.InRange(fStartY - first[0].GetTransform().position.y, 5.9f, 6.1f);

            // Without a bike the steering reads 0, below its range, and the ship rests at the left
            // edge: the left enemy rams it (20 off the shield, and it counts as shot down), the
            // right one leaves the view at the bottom and goes back to its pool.
            Assert.True(ShipPosition.x < Column(10));
            game.Until(() => gm.GetShootDown() == 1, 10f, "the left enemy's ram");
            Assert.InRange(gm.GetPlayerShieldHP(), 10, 11);
            Assert.Equal(50, gm.GetPlayerArmorHP());
            game.Until(() => !Enemies.Contains(first[1]), 10f, "the right enemy's exit");
            Assert.False(first[1].gameObject.activeSelf);
            Assert.True(first[1].GetTransform().position.y < gm.GetCamerViewBiggerRect().yMin);
            Assert.Equal(1, gm.GetShootDown());

            // At 9 s the level's warning sounds (effect 12) and flashes; its music (command 9)
            // plays from the start.
            game.Until(() => game.Shows(Language.getString(4005)), 5f, "the warning");
            Assert.Contains("sound12", AudioSource.PlayedClips);
            Assert.Contains("BGM01", AudioSource.PlayedClips);

            // The shooters' shots and the later waves pass beside the ship, and at its End time
            // (20 s) the survival level is won.
            game.Until(() => game.Shows("下一關"), 40f, "the result's buttons");
            Assert.True(game.Shows("ui_result_complete"));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    internal static GameObject Warning
    {
        get { return GameObject.Find("Warning(Clone)"); }
    }

    internal static AsteroidBullet Asteroid
    {
        get { return EnemyBullet.GetActiveList().Find(b => b is AsteroidBullet) as AsteroidBullet; }
    }

    [Fact]
    public void AnAsteroidFallsWhereItsWarningTracedTheShipAndBreaksItThroughItsShield()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            // Pedalling in the middle column the ship shoots down what comes at it until the
            // level's asteroids (from 45 s: one column, two rounds aimed at the ship).
            EnterLevel(game, 3);
            GameManager gm = GameManager.GetInstance();
            BikeDouble.Speed = 900;
            game.Until(() => Warning != null, 50f, "the first warning");
            Assert.True(gm.GetLevelTime() >= 45f);
            AssertNear(ShipPosition.x, Warning.transform.position.x);
            Assert.Equal(30, gm.GetPlayerShieldHP());

            // The warning follows the ship for a while, then the asteroid falls where it stood.
            SteerTo(3f);
            float fWarningX = 0f;
            game.Until(() =>
            {
                if (Warning != null)
                    fWarningX = Warning.transform.position.x;
                return Asteroid != null;
            }, 6f, "the first asteroid");
            Assert.InRange(fWarningX, 2f, 3f);
            AssertNear(fWarningX, Asteroid.GetTransform().position.x);

            // Out of its way it passes by.
            AsteroidBullet first = Asteroid;
            SteerTo(-3f);
            game.Until(() => Asteroid == null, 5f, "the first asteroid's fall");
            Assert.True(first.GetTransform().position.y < ShipPosition.y);
            Assert.Equal(30, gm.GetPlayerShieldHP());
            Assert.Equal(Player.EState.Playing, Ship.GetState());

            // The next one, waited for, breaks the ship whatever its shield holds.
            game.Until(() => Warning != null, 10f, "the second warning");
            Assert.Equal(30, gm.GetPlayerShieldHP());
            game.Until(() => Ship.GetState() == Player.EState.Destroying, 8f, "the second asteroid's hit");
            Assert.Equal(0, gm.GetPlayerArmorHP());
            game.Until(() => game.Shows("再玩一次"), 20f, "the failed result");
            Assert.Equal(0, game.Sent<NetProtocol.C2G_GameOver>().btFinished);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
}
