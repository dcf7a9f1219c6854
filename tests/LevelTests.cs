/*
 * Drives a full game run from the local server's start through the level map and briefing into a
 * level, then checks the HUD, the messages sent to the server, the level clock and the result
 * screen. PlayFirstLevel is the shared route into the first level. DigitsAt and Drawn read what
 * the GUI drew in its last frame. Each test finishes with no engine exceptions recorded.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Levels from the briefing to the result: play to a win, leave for a loss, pause and resume.
public class LevelTests
{
    // From the start to the HUD of the first level, as a known pilot: MAIN, the level map, the
    // briefing and its Play.
    private static void PlayFirstLevel(GameRun game)
    {
        game.StartServer("veteran");
        game.AddPilot("veteran", "Maverick", 100);
        game.SignIn();
        game.LogInToMain();
        game.Click("出擊");
        game.UntilScreen(eGUIType.ROOM_PRESTART);
        // Before any win the map draws no "2" inside the second level's button area; the win test
        // checks that it appears after returning.
        Assert.False(Drawn("2", LevelTwoOnTheMap));
        // On the map this button opens the briefing; on the bike the R_RIGHT press does the same.
        game.Click("bike_btn_yes");
        game.UntilScreen(eGUIType.MISSION_BRIEFING);
        game.Click("出擊");
        // Loading the game screen is given up to 20 s.
        game.UntilScreen(eGUIType.PROTOTYPE_GAME, 20f);
    }

    // Where the level map draws the second level's button (PART_MAP_00 LEVEL_02).
    private static readonly Rect LevelTwoOnTheMap = new Rect(312, 120, 100, 100);

    // The number drawn in the white digit textures on one row of the screen, left to right.
    private static string DigitsAt(float y)
    {
        // Only digit textures on exactly this row count, so numbers drawn on other rows at any
        // height are left out.
        List<DrawnItem> digits = GUI.LastFrame.FindAll(d => d.Kind == "Texture" && d.Text.StartsWith("ui_numrw_") && d.Rect.y == y);
        digits.Sort((a, b) => a.Rect.x.CompareTo(b.Rect.x));
        // Each texture name minus its prefix is one digit, so ui_numrw_1, ui_numrw_2 and
        // ui_numrw_0 at x 10, 20 and 30 read "120".
        return string.Concat(digits.ConvertAll(d => d.Text.Substring("ui_numrw_".Length)));
    }

    /// <summary>
    /// True when any item in the last frame has exactly this text and the centre of its rectangle
    /// falls inside the area, so a label that only partly overlaps the area still counts.
    /// </summary>
    private static bool Drawn(string text, Rect within)
    {
        return GUI.LastFrame.Exists(d => d.Text == text && within.Contains(d.Rect.center));
    }

    [Fact]
    public void SurvivingTheFirstLevelWinsItsMedalAndNextOpensTheUnlockedSecond()
    {
        // When Fresh.Isolate returns true, nothing more of this test runs here.
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            PlayFirstLevel(game);
            Assert.True(game.Shows("分數") && game.Shows("暫停"));
            // The first level is entered as map 1; the collect test expects map 2.
            Assert.Equal(1, game.Sent<NetProtocol.C2G_ReqEnterMap>().usMapId);
            // The clock must pass 5 s within 10 s before waiting for the end.
            game.Until(() => GameManager.GetInstance().GetLevelTime() > 5f, 10f, "the level clock");

            // The survive mission ends at its End time, 20 s; the result stamps its seal last.
            game.Until(() => game.Shows("下一關"), 40f, "the result's buttons");
            // Within the second above the 20 s end, the result and all its buttons have been
            // drawn.
            Assert.InRange(GameManager.GetInstance().GetLevelTime(), 21f, 22f);
            Assert.True(game.Shows("ui_result_complete"));
            // A win reports btFinished as 1; leaving or running out of time reports 0.
            Assert.Equal(1, game.Sent<NetProtocol.C2G_GameOver>().btFinished);
            NetProtocol.G2C_GameResult result = NetProtocol.kG2C_GameResult;
            Assert.Equal(1, result.btMedal);
            // The score row is at y 338, so a total of 1520 must be drawn there as "1520".
            Assert.Equal(result.uiTotalScore.ToString(), DigitsAt(338));
            // One badge texture is drawn for each medal, so one medal shows exactly one.
            Assert.Equal(result.btMedal, GUI.LastFrame.FindAll(d => d.Text == "ui_badge2").Count);

            game.Click("下一關");
            game.UntilScreen(eGUIType.MISSION_BRIEFING);
            Assert.True(game.Shows("02. "));
            // After the win HDoor holds 1, the value the collect test sets on the pilot to start
            // at the second level.
            Assert.Equal(1, Main.getMainPlayerData.HDoor);
            game.Click("返回");
            game.UntilScreen(eGUIType.ROOM_PRESTART);
            Assert.True(Drawn("2", LevelTwoOnTheMap));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void LeavingFromThePauseLosesAgainReplaysAndExitReturnsToTheMap()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            PlayFirstLevel(game);
            // Three seconds of play come before the pause.
            game.Run(3f);
            game.Click("暫停");
            game.Click("結束遊戲");
            game.Until(() => game.Shows("ui_result_failed") && game.Shows("再玩一次"), 20f, "the failed result");
            Assert.Equal(0, game.Sent<NetProtocol.C2G_GameOver>().btFinished);
            // Only one enter request so far; the replay must add a second.
            Assert.Equal(1, game.Count<NetProtocol.C2G_ReqEnterMap>());

            game.Click("再玩一次");
            game.UntilScreen(eGUIType.PROTOTYPE_GAME, 20f);
            game.Until(() => game.Count<NetProtocol.C2G_ReqEnterMap>() == 2, 2f, "the map entered again");
            Assert.Equal(1, game.Sent<NetProtocol.C2G_ReqEnterMap>().usMapId);
            // The replay restarts the level clock from zero.
            Assert.True(GameManager.GetInstance().GetLevelTime() < 1f);

            game.Run(2f);
            game.Click("暫停");
            game.Click("結束遊戲");
            game.Until(() => game.Shows("離開"), 20f, "the result's buttons");
            game.Click("離開");
            game.UntilScreen(eGUIType.ROOM_PRESTART);
            // Leaving returns to the "main" scene as well as the map screen.
            Assert.Equal("main", Application.loadedLevelName);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void PauseStopsTheLevelClockAndResumeRunsItOn()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            PlayFirstLevel(game);
            game.Until(() => GameManager.GetInstance().GetLevelTime() > 2f, 5f, "the level clock");
            game.Click("暫停");
            // Req_Quit carries the pause state to the server: btState 2 for a pause, 3 for a
            // resume.
            game.Until(() => game.Sent<NetProtocol.Req_Quit>() != null, 2f, "the pause at the server");
            Assert.Equal(2, game.Sent<NetProtocol.Req_Quit>().btState);
            Assert.Equal(0f, Time.timeScale);
            // With the time scale at 0 the clock must read the same after 3 s more of running.
            float fPaused = GameManager.GetInstance().GetLevelTime();
            game.Run(3f);
            Assert.Equal(fPaused, GameManager.GetInstance().GetLevelTime());

            game.Click("繼續遊戲");
            game.Until(() => game.Sent<NetProtocol.Req_Quit>().btState == 3, 2f, "the resume at the server");
            Assert.Equal(1f, Time.timeScale);
            game.Run(2f);
            // Two seconds of running add 2 s within 0.2 s, so a pause at 2.4 must read 4.2 to 4.6.
            Assert.InRange(GameManager.GetInstance().GetLevelTime(), fPaused + 1.8f, fPaused + 2.2f);
            Assert.True(game.Shows("暫停"));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void ACollectMissionShowsItsGoalAndIsLostWhenItsEndTimeRunsOut()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            game.StartServer("veteran");
            // With HDoor set to 1 the briefing opens on level "02. " and the level is entered as
            // map 2.
            game.AddPilot("veteran", "Maverick", 100).HDoor = 1;
            game.SignIn();
            game.LogInToMain();
            game.Click("出擊");
            game.UntilScreen(eGUIType.ROOM_PRESTART);
            game.Click("bike_btn_yes");
            game.UntilScreen(eGUIType.MISSION_BRIEFING);
            Assert.True(game.Shows("02. "));
            game.Click("出擊");
            game.UntilScreen(eGUIType.PROTOTYPE_GAME, 20f);
            Assert.Equal(2, game.Sent<NetProtocol.C2G_ReqEnterMap>().usMapId);
            Assert.True(game.Shows("收集"));

            // Nothing is collected without a bike; past its End time, 60 s, the level is lost.
            game.Until(() => game.Shows("再玩一次"), 90f, "the result's buttons");
            // The end comes within the second or two after the 60 s End time.
            Assert.InRange(GameManager.GetInstance().GetLevelTime(), 61f, 62f);
            Assert.True(game.Shows("ui_result_failed"));
            // A lost level offers no next level.
            Assert.False(game.Shows("下一關"));
            Assert.Equal(0, game.Sent<NetProtocol.C2G_GameOver>().btFinished);
            Assert.Equal(0, NetProtocol.kG2C_GameResult.btMedal);
            Assert.False(game.Shows("ui_badge2"));
            // Losing leaves HDoor at 1.
            Assert.Equal(1, Main.getMainPlayerData.HDoor);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void TheHandlebarPausesResumesAndLeaves()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            BikeDouble.Register();
            BikeDouble.Turn = 300;
            game.StartServer("veteran");
            game.AddPilot("veteran", "Maverick", 100);
            game.SignInOnBike();
            game.LogInToMain();
            game.Click("出擊");
            game.UntilScreen(eGUIType.ROOM_PRESTART);
            // R_RIGHT confirms on the map and again on the briefing, where PlayFirstLevel clicks.
            game.Press(BikeDouble.R_RIGHT);
            game.UntilScreen(eGUIType.MISSION_BRIEFING);
            game.Press(BikeDouble.R_RIGHT);
            game.UntilScreen(eGUIType.PROTOTYPE_GAME, 20f);
            game.Until(() => GameManager.GetInstance().GetLevelTime() > 2f, 5f, "the level clock");

            // R_LEFT pauses. While the fixed steps stand still the pause reads the handlebar
            // itself (L_RIGHT resumes); the HUD passes R_DOWN on to it, which leaves the level.
            game.Press(BikeDouble.R_LEFT);
            game.Until(() => game.Sent<NetProtocol.Req_Quit>() != null, 2f, "the pause at the server");
            Assert.Equal(0f, Time.timeScale);
            Assert.True(game.Shows("繼續遊戲"));
            game.Press(BikeDouble.L_RIGHT);
            game.Until(() => game.Sent<NetProtocol.Req_Quit>().btState == 3, 2f, "the resume at the server");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(game.Shows("繼續遊戲"));
            game.Press(BikeDouble.R_LEFT);
            // A second pause sends btState 2 again.
            game.Until(() => game.Sent<NetProtocol.Req_Quit>().btState == 2, 2f, "the second pause");
            game.Press(BikeDouble.R_DOWN);
            game.Until(() => game.Shows("再玩一次"), 20f, "the failed result");
            Assert.True(game.Shows("ui_result_failed"));

            // On the result R_DOWN is Exit.
            game.Press(BikeDouble.R_DOWN);
            game.UntilScreen(eGUIType.ROOM_PRESTART);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
}
