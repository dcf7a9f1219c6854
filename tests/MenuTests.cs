/*
 * Logs a pilot prepared on the server into MAIN and walks the level map, the mission briefing, the
 * hangar's weapon and gadget pages and the rank titles, checking what is drawn, what the client
 * sent and what the server holds. Pilot starts the server and returns its record for account
 * "veteran", so a test edits medals, levels, gold, model or stars before ToMain logs in. The
 * helpers find drawn items in GUI.LastFrame by text, kind and rectangle, taking screen areas from
 * GUIManager.getGUIData. Waits go through game.Until with a time limit and a label naming what is
 * awaited.
 */
using UnityEngine;
using Xunit;

// The menus after login, run from the program's start: the level map and the mission briefing,
// the hangar's upgrades and equipment, and the rank titles.
public class MenuTests
{
    /// <summary>
    /// The returned record is the server's own; changes made to it before ToMain are what the login
    /// loads.
    /// </summary>
    private static GameServer.Pilot Pilot(GameRun game, int gold)
    {
        game.StartServer("veteran");
        return game.AddPilot("veteran", "Maverick", gold);
    }

    /// <summary>From the start to MAIN, its buttons revealed.</summary>
    private static void ToMain(GameRun game)
    {
        game.SignIn();
        game.LogInToMain();
    }

    private static void ClickAt(GameRun game, Rect rect)
    {
        // Clicks by position rather than by text, for items such as a level button; two steps let
        // the click be handled.
        Input.QueueClick(rect.center.x, rect.center.y);
        game.Run(2 * GameRun.Step);
    }

    /// <summary>Lets some real time pass, so that anything sent would have reached the server.</summary>
    private static void Settle(GameRun game)
    {
        // The condition bumps its counter on each check and first holds on the 61st check, with
        // five seconds as the cap.
        int frames = 0;
        game.Until(() => ++frames > 60, 5f, "frames");
    }

    private static bool ShowsExactly(string text)
    {
        // Compares whole texts, whereas game.Shows is also used here with partial texts such as
        // "COST".
        return GUI.LastFrame.Exists(d => d.Text == text);
    }

    /// <summary>A text drawn inside the level map.</summary>
    private static DrawnItem OnMap(string text)
    {
        // The map area is the first rectangle of PART_MAP_BASE; a text counts when its center lies
        // inside it, and the result is null when none does.
        Rect map = GUIManager.getGUIData(eGUIType.PART_MAP_BASE)[0].rect;
        return GUI.LastFrame.Find(d => d.Text == text && map.Contains(d.Rect.center));
    }

    /// <summary>The image drawn on a level's button of the map.</summary>
    private static string LevelImage(int iLevel)
    {
        // Levels count from 1, so level 1 is entry 0 of PART_MAP_00; the texture must share the
        // button's rectangle exactly, and its Text is the image name.
        Rect button = GUIManager.getGUIData(eGUIType.PART_MAP_00)[iLevel - 1].rect;
        return GUI.LastFrame.Find(d => d.Kind == "Texture" && d.Rect == button).Text;
    }

    private static void ToHangarPage(GameRun game, string category, string firstItem)
    {
        game.Click("機庫");
        game.UntilScreen(eGUIType.ROOM_HANGER);
        game.Click(category);
        // The page counts as open only once its first item's text is drawn, within five seconds.
        game.Until(() => game.Shows(firstItem), 5f, firstItem);
    }

    [Fact]
    public void TheMapOffersTheOpenLevelsAndOpensTheChosenOnesBriefing()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            GameServer.Pilot pilot = Pilot(game, 1000);
            // HDoor 1 with a record for level 1 (index 0) of 2 medals and a best score of 700.
            pilot.HDoor = 1;
            pilot.Records[0] = new GameServer.Record { Medals = 2, BestScore = 700 };
            ToMain(game);
            game.Click("出擊");
            game.UntilScreen(eGUIType.ROOM_PRESTART);
            game.Until(() => game.Sent<NetProtocol.C2G_EnterRoom>() != null, 2f, "the room's entry at the server");
            // Opening the map sends C2G_EnterRoom with the lobby room type, after which the
            // lobby's records reach the client's player data.
            Assert.Equal((byte)eRoomType.LOBBY, game.Sent<NetProtocol.C2G_EnterRoom>().btRoomType);
            game.Until(() => Main.getMainPlayerData.getMedal(0) == 2, 5f, "the lobby's records");
            Assert.Equal(700, Main.getMainPlayerData.getScore(0));

            // Levels 1 and 2 are open, 3 is locked; the map starts on the last open level.
            Assert.NotNull(OnMap("1"));
            Assert.NotNull(OnMap("2"));
            Assert.Null(OnMap("3"));
            Assert.True(game.Shows("上一關"));
            Assert.False(game.Shows("下一關"));

            // Moving back to level 1 swaps which of the two arrows is shown.
            game.Click("上一關");
            Assert.False(game.Shows("上一關"));
            Assert.True(game.Shows("下一關"));

            // Clicking locked level 3's button (entry 2) leaves level 1 selected, so 上一關 stays
            // hidden.
            ClickAt(game, GUIManager.getGUIData(eGUIType.PART_MAP_00)[2].rect);
            Assert.False(game.Shows("上一關"));

            // Clicking the "2" drawn on the map selects level 2 again.
            ClickAt(game, OnMap("2").Rect);
            Assert.True(game.Shows("上一關"));
            Assert.False(game.Shows("下一關"));

            game.Click("bike_btn_yes");
            game.UntilScreen(eGUIType.MISSION_BRIEFING);
            // The briefing names the level with a two-digit number and a dot, "02. ", then text
            // 2101; the target's icon is waited on and " x 10" is drawn with it.
            Assert.True(game.Shows("02. " + Language.getString(2101)));
            Assert.True(game.Shows(Language.getString(2111)));
            game.Until(() => game.Shows("icon_collection"), 5f, "the target's icon");
            Assert.True(game.Shows(" x 10"));

            // Back on the map, built after the records came: an open level shows the badge of its
            // medals (level 1: two, level 2: none yet), a locked one the lock.
            game.Click("返回");
            game.UntilScreen(eGUIType.ROOM_PRESTART);
            // Badge names carry the medal count, so two medals give "ui_level_badge2".
            Assert.Equal("ui_level_badge2", LevelImage(1));
            Assert.Equal("ui_level_badge0", LevelImage(2));
            Assert.Equal("ui_level_locked", LevelImage(3));
        }
    }

    [Fact]
    public void AnUpgradeRaisesTheLevelAndLowersTheGoldOnScreen()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            Pilot(game, 1000);
            ToMain(game);
            ToHangarPage(game, "武器", Language.getString(220));
            game.Until(() => game.Sent<NetProtocol.C2G_EnterRoom>() != null, 2f, "the room's entry at the server");
            Assert.Equal((byte)eRoomType.HANGER, game.Sent<NetProtocol.C2G_EnterRoom>().btRoomType);

            game.Click("bike_btn_down");
            game.Until(() => game.Shows(Language.getString(221)), 5f, "the second weapon");
            // The second weapon starts at level 1 with an upgrade cost of 300.
            Assert.True(game.Shows("LV : 1"));
            Assert.True(game.Shows("COST : 300"));

            game.Click("升級");
            // The confirm text is format string 309 filled with the cost and the weapon's name.
            game.Until(() => game.Shows(string.Format(Language.getString(309), 300, Language.getString(221))), 5f, "the confirm");
            game.Click("確定");
            // The new level and the lower gold appear only after the server's answer: 1000 − 300 =
            // 700, and the next cost shown is 800.
            game.Until(() => game.Shows("LV : 2") && game.DrawnNumber("ui_numrw_") == "700", 10f, "the server's answer");
            Assert.True(game.Shows("COST : 800"));
            NetProtocol.C2G_Upgrade upgrade = game.Sent<NetProtocol.C2G_Upgrade>();
            // The request names item 1202 and the level asked for, 2, not the current one.
            Assert.Equal(1202, upgrade.usItem);
            Assert.Equal(2, upgrade.btLv);
        }
    }

    [Fact]
    public void AnUpgradeNotPaidOrAlreadyAtMaxAsksTheServerNothing()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            GameServer.Pilot pilot = Pilot(game, 100);
            // The first weapon is set to level 3, shown as its maximum, and the pilot has only 100
            // gold.
            pilot.Levels[(int)eAbilityType.ATT1_LV] = 3;
            ToMain(game);
            ToHangarPage(game, "武器", Language.getString(220));

            Assert.True(game.Shows("LV : 3 ( MAX ) "));
            Assert.False(game.Shows("COST"));
            // At the maximum no cost is drawn, and 升級 opens neither alert 452 nor the confirm.
            game.Click("升級");
            Settle(game);
            Assert.False(game.Shows(Language.getString(452)));
            Assert.False(game.Shows("要花費"));

            game.Click("bike_btn_down");
            game.Until(() => game.Shows("COST : 300"), 5f, "the second weapon");
            // The second weapon's cost, 300, is above the 100 gold, so 升級 shows alert 452 and no
            // confirm; Settle then leaves time for any request, and none may have arrived.
            game.Click("升級");
            game.Until(() => game.Shows(Language.getString(452)), 5f, "alert 452");
            Settle(game);
            Assert.False(game.Shows("要花費"));
            Assert.Null(game.Sent<NetProtocol.C2G_Upgrade>());
        }
    }

    [Fact]
    public void AnUpgradeTheServerRefusesChangesNothingAndCanBeAskedAgain()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            GameServer.Pilot pilot = Pilot(game, 1000);
            ToMain(game);
            // The client loaded 1000 gold at login; the server's gold drops to 100 afterwards,
            // under the lock on its Pilots, so the client still offers the upgrade and the server
            // refuses it.
            lock (game.Server.Pilots)
                pilot.Gold = 100;
            ToHangarPage(game, "武器", Language.getString(220));

            game.Click("升級");
            game.Until(() => game.Shows("要花費"), 5f, "the confirm");
            game.Click("確定");
            // The refusal alert is string 399 − NoGold, matched as whole text.
            game.Until(() => ShowsExactly(Language.getString(399 - (int)eErrCode.NoGold)), 5f, "the server's refusal");
            Assert.Equal(1102, game.Sent<NetProtocol.C2G_Upgrade>().usItem);
            // The refusal changes nothing: level 1 and 1000 gold on screen, level 1 on the server.
            Assert.True(game.Shows("LV : 1"));
            Assert.Equal("1000", game.DrawnNumber("ui_numrw_"));
            Assert.Equal(1, pilot.Levels[(int)eAbilityType.ATT1_LV]);

            // After the alert is closed, 升級 must reach the confirm again, so a refusal leaves the
            // page ready for a new request.
            game.Click("確定");
            game.Until(() => !ShowsExactly(Language.getString(399 - (int)eErrCode.NoGold)), 5f, "the alert to close");
            game.Click("升級");
            game.Until(() => game.Shows("要花費"), 5f, "the confirm again");
        }
    }

    [Fact]
    public void AnotherWeaponAndGadgetAreStoredAndComeBackAtTheNextLogin()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            GameServer.Pilot pilot = Pilot(game, 1000);
            // DOUBLE_SHIELD at level 1 lets the second gadget page show the shield enhancer.
            pilot.Levels[(int)eAbilityType.DOUBLE_SHIELD] = 1;
            ToMain(game);
            // The hangar shows a stored model below 10 with the first gadget (model 11).
            ToHangarPage(game, "武器", Language.getString(220));
            game.Click("bike_btn_down");
            game.Until(() => game.Shows(Language.getString(221)), 5f, "the second weapon");
            game.Click("返回");
            // Leaving the weapon page with the second weapon stores model 12, and the gadget page
            // then stores 22; the numbers fit a tens digit for the gadget and a units digit for
            // the weapon.
            game.Until(() => pilot.Model == 12, 5f, "the weapon at the server");
            Assert.Equal(12, game.Sent<NetProtocol.C2G_SetWeapon>().usModel);
            game.Until(() => Main.getMainPlayerData.Model == 12, 5f, "the server's answer");

            game.Click("特殊裝置");
            game.Until(() => game.Shows(Language.getString(32)), 5f, "the bomb launcher");
            game.Click("bike_btn_down");
            game.Until(() => game.Shows(Language.getString(33)), 5f, "the shield enhancer");
            game.Click("返回");
            game.Until(() => pilot.Model == 22, 5f, "the gadget at the server");

            // Leaving through text 71 to MAIN, then logging out and in, must bring back model 22,
            // and the hangar must open on the stored gadget and weapon.
            game.Click(Language.getString(71));
            game.UntilScreen(eGUIType.MAIN);
            game.Run(1f);
            game.Click("bike_btn_back");
            game.UntilScreen(eGUIType.LOGIN);
            game.Click("登入");
            game.UntilScreen(eGUIType.MAIN);
            game.Run(1f);
            Assert.Equal(22, Main.getMainPlayerData.Model);
            ToHangarPage(game, "特殊裝置", Language.getString(33));
            game.Click("武器");
            game.Until(() => game.Shows(Language.getString(221)), 5f, "the second weapon");
        }
    }

    [Fact]
    public void AGadgetNotBoughtRevertsWhenItsPageCloses()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            GameServer.Pilot pilot = Pilot(game, 1000);
            // Model 11 is stored; the second gadget is not owned here, so its page shows text 234.
            pilot.Model = 11;
            ToMain(game);
            ToHangarPage(game, "特殊裝置", Language.getString(32));
            game.Click("bike_btn_down");
            game.Until(() => game.Shows(Language.getString(234)), 5f, "the gadget not bought");
            game.Click("返回");
            game.Until(() => game.Shows(Language.getString(71)), 5f, "the page to close");
            Settle(game);
            // Closing the page with that gadget selected sends no C2G_SetWeapon and keeps model 11
            // on the client.
            Assert.Null(game.Sent<NetProtocol.C2G_SetWeapon>());
            Assert.Equal(11, Main.getMainPlayerData.Model);
        }
    }

    [Fact]
    public void TheRankTitlesShowEveryTitleWithThePilotsOwnMarked()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            GameServer.Pilot pilot = Pilot(game, 1000);
            pilot.Star = 10;
            ToMain(game);
            game.Click("成就");
            game.UntilScreen(eGUIType.ROOM_ACHIEVE);
            game.Until(() => game.Sent<NetProtocol.C2G_EnterRoom>() != null, 2f, "the room's entry at the server");
            Assert.Equal((byte)eRoomType.ACHIEVE, game.Sent<NetProtocol.C2G_EnterRoom>().btRoomType);
            // All five titles, 1200 to 1204, must be drawn once the last appears, and the star
            // count follows text 2067 on a new line.
            game.Until(() => game.Shows(Language.getString(1204)), 5f, "the titles");
            for (int id = 1200; id <= 1204; id++)
                Assert.True(game.Shows(Language.getString(id)));
            Assert.True(game.Shows(Language.getString(2067) + "\n10"));

            // 10 stars reach the third title (8 stars): the markers stand on its row.
            Rect own = game.Drawn(Language.getString(1202)).Rect;
            // Both markers must share the row's vertical center, compared to one decimal place.
            Assert.Equal(own.center.y, game.Drawn("▶").Rect.center.y, 1);
            Assert.Equal(own.center.y, game.Drawn("◀").Rect.center.y, 1);

            game.Click("bike_btn_back");
            game.UntilScreen(eGUIType.MAIN);
        }
    }

    [Fact]
    public void TheBriefingLeadsToTheHangarAndBackToTheMap()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            Pilot(game, 1000);
            ToMain(game);
            game.Click("出擊");
            game.UntilScreen(eGUIType.ROOM_PRESTART);
            game.Click("bike_btn_yes");
            game.UntilScreen(eGUIType.MISSION_BRIEFING);
            string name = "01. " + Language.getString(2100);
            Assert.True(game.Shows(name));
            // A survival level has no target to show.
            Assert.False(game.Shows(Language.getString(2014)));

            game.Click("機庫");
            game.UntilScreen(eGUIType.ROOM_HANGER);
            // The hangar reached from the briefing sends the hangar room type; after text 6 leads
            // back, the last C2G_EnterRoom is still the hangar's.
            Assert.Equal((byte)eRoomType.HANGER, game.Sent<NetProtocol.C2G_EnterRoom>().btRoomType);
            game.Click(Language.getString(6));
            game.UntilScreen(eGUIType.MISSION_BRIEFING);
            Assert.True(game.Shows(name));
            Assert.Equal((byte)eRoomType.HANGER, game.Sent<NetProtocol.C2G_EnterRoom>().btRoomType);

            game.Click("返回");
            game.UntilScreen(eGUIType.ROOM_PRESTART);
            // Only on 返回 to the map must the lobby's room entry follow, within a second.
            game.Until(() => game.Sent<NetProtocol.C2G_EnterRoom>().btRoomType == (byte)eRoomType.LOBBY, 1f, "the lobby's room");
        }
    }
}
