/*
 * Drives the game from its start with a bike double in place of the handlebar hardware, pressing
 * its buttons and setting its Turn value, then checks the screens reached, what the server was
 * sent and what the calibration file holds. Each test builds its run through OnBike, which
 * registers the double and sets its bike id before the server starts, and CaliFile names the file
 * after that id. Calibration and remapping both end on LOGIN, where the tests check that steering
 * lean and button handling follow the values just saved.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The bike's jobs in the menus, run from the program's start with a bike double registered
// behind the developer-key gate (see BikeDouble.cs).
public class BikeTests
{
    /// <summary>
    /// The default id "B1" is the one the remapping test reads back; account "veteran" gets pilot
    /// Maverick with 10 gold, so LogInToMain can reach MAIN.
    /// </summary>
    private static GameRun OnBike(string szBikeID = "B1")
    {
        GameRun game = new GameRun();
        BikeDouble.Register();
        // BikeId is set right after Register, so a caller's id such as "B7" is in place before the
        // server starts and before any sign-in.
        BikeDouble.BikeId = szBikeID;
        game.StartServer("veteran");
        game.AddPilot("veteran", "Maverick", 10);
        return game;
    }

    private static string CaliFile(GameRun game, string szBikeID)
    {
        // For id "B7" this is DataPath/caliB7.dat; the tests split its text on '\n' and read one
        // value per line.
        return Path.Combine(game.DataPath, "cali" + szBikeID + ".dat");
    }

    /// <summary>The selection box (an empty label of the skin's selectionBox style) drawn over a
    /// screen's selected entry holds the entry's text.</summary>
    private static bool Selected(GameRun game, string text)
    {
        Vector2 c = game.Drawn(text).Rect.center;
        // Only the entry's center point is tested, so a box that merely touches the entry's edge
        // does not count, and labels with any text are ignored.
        return GUI.LastFrame.Exists(d => d.Kind == "Label" && d.Text.Length == 0 && d.Rect.Contains(c));
    }

    [Fact]
    public void HandlebarButtonsDriveTheMainMenu()
    {
        // Every test returns at once when Fresh.Isolate returns true, so its body runs only on a
        // false result.
        if (Fresh.Isolate(this)) return;
        using (GameRun game = OnBike())
        {
            game.SignInOnBike();
            game.LogInToMain();
            // On MAIN, L_DOWN followed by R_RIGHT must land on the hangar; R_DOWN there must lead
            // back to MAIN.
            game.Press(BikeDouble.L_DOWN);
            game.Press(BikeDouble.R_RIGHT);
            game.UntilScreen(eGUIType.ROOM_HANGER);
            // Reaching the hangar screen is not enough: within two seconds the server must also
            // see C2G_EnterRoom with the hangar room type.
            game.Until(() => game.Sent<NetProtocol.C2G_EnterRoom>() != null, 2f, "the room's entry at the server");
            Assert.Equal((byte)eRoomType.HANGER, game.Sent<NetProtocol.C2G_EnterRoom>().btRoomType);
            game.Press(BikeDouble.R_DOWN);
            game.UntilScreen(eGUIType.MAIN);
        }
    }

    [Fact]
    public void CalibrationIsSavedForTheBikeAndSteersWithItsRange()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = OnBike("B7"))
        {
            game.SignInOnBike();
            // On LOGIN, R_UP opens calibration, which shows three prompts in turn (3001, 3002,
            // 3003), each answered by R_RIGHT.
            game.Press(BikeDouble.R_UP);
            game.UntilScreen(eGUIType.BIKE_CALIBRATE);
            Assert.True(game.Shows(Language.getString(3001)));
            BikeDouble.Turn = 150;
            // The 0.2 s run lets frames pass with the new Turn before R_RIGHT records it; no
            // frames pass between setting 500 and the third press.
            game.Run(0.2f);
            game.Press(BikeDouble.R_RIGHT);
            Assert.True(game.Shows(Language.getString(3002)));
            BikeDouble.Turn = 850;
            game.Run(0.2f);
            game.Press(BikeDouble.R_RIGHT);
            Assert.True(game.Shows(Language.getString(3003)));
            BikeDouble.Turn = 500;
            game.Press(BikeDouble.R_RIGHT);
            game.UntilScreen(eGUIType.LOGIN);

            string[] lines = File.ReadAllText(CaliFile(game, "B7")).Split('\n');
            // The first two lines must hold the values set at the first and second prompts, 150
            // and 850.
            Assert.Equal(new[] { "150", "850" }, new[] { lines[0], lines[1] });
            game.Run(0.1f);
            // The expected leans fit lean = (Turn − 500) / (max − min), 500 being the range's
            // midpoint: Turn 500 gives 0, Turn 850 gives (850 − 500) / 700 = 0.5. The last
            // argument, 3, is the number of decimal places compared.
            Assert.Equal(0f, Main.g_bikeInput.GetStemLean(), 3);
            BikeDouble.Turn = 850;
            game.Run(0.1f);
            Assert.Equal(0.5f, Main.g_bikeInput.GetStemLean(), 3);
            // No exception may have been recorded by the engine during the whole run.
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    // LOGIN's R_LEFT opens the options, whose second entry is the button remapping.
    private static void ToRemapping(GameRun game)
    {
        game.SignInOnBike();
        game.Press(BikeDouble.R_LEFT);
        game.UntilScreen(eGUIType.SYS_OPTION);
        game.Click(Language.getString(3014));
        game.UntilScreen(eGUIType.INPUT_CORRECTION_KEYBOARD);
    }

    [Fact]
    public void ButtonsRemappedThroughTheOptionsAreAppliedAndSaved()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = OnBike())
        {
            ToRemapping(game);
            // New ids 21..28 for L_UP, L_LEFT, L_RIGHT, L_DOWN, R_UP, R_LEFT, R_RIGHT, R_DOWN.
            for (int i = 0; i < 8; i++)
            {
                // Each button's prompt (3031 + i) must be up before its id is pressed; two presses
                // of the same id bind it, since a differing second press restarts the button.
                Assert.True(game.Shows(Language.getString(3031 + i)));
                game.Press(21 + i);
                game.Press(21 + i);
            }
            // After the eighth button, remapping moves on to calibration, finished here by three
            // presses of 27, the new R_RIGHT.
            game.UntilScreen(eGUIType.BIKE_CALIBRATE);
            for (int i = 0; i < 3; i++)
                game.Press(27);
            game.UntilScreen(eGUIType.LOGIN);

            string[] lines = File.ReadAllText(CaliFile(game, "B1")).Split('\n');
            // lines[4..12] takes values 4 to 11: the eight button ids, in the order L_UP to
            // R_DOWN, follow the steering range and two further values.
            Assert.Equal(new[] { "21", "22", "23", "24", "25", "26", "27", "28" }, lines[4..12]);
            // The old R_UP no longer opens calibration from LOGIN; 25, the new R_UP, does.
            game.Press(BikeDouble.R_UP);
            game.Run(0.5f);
            Assert.Equal(eGUIType.LOGIN, game.Screen);
            game.Press(25);
            game.UntilScreen(eGUIType.BIKE_CALIBRATE);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void TheOptionsMoveBetweenTheirEntriesAndTheManualTurnsItsSheetThenReturns()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = OnBike())
        {
            game.SignInOnBike();
            game.Press(BikeDouble.R_LEFT);
            game.UntilScreen(eGUIType.SYS_OPTION);
            // Selection starts on 3013; L_DOWN moves it to 3014, and a second L_DOWN wraps back to
            // 3013.
            Assert.True(Selected(game, Language.getString(3013)));
            game.Press(BikeDouble.L_DOWN);
            Assert.True(Selected(game, Language.getString(3014)));
            game.Press(BikeDouble.L_DOWN);
            Assert.True(Selected(game, Language.getString(3013)));
            // R_RIGHT on 3013 opens the manual on its first sheet, 3020, with 3021 not drawn yet.
            game.Press(BikeDouble.R_RIGHT);
            game.UntilScreen(eGUIType.SYS_MANUAL);
            Assert.True(game.Shows(Language.getString(3020)));
            Assert.False(game.Shows(Language.getString(3021)));
            game.Press(BikeDouble.L_DOWN);
            Assert.True(game.Shows(Language.getString(3021)));
            // An L_DOWN on the last sheet leaves the manual for LOGIN, not for the options.
            game.Press(BikeDouble.L_DOWN);
            game.UntilScreen(eGUIType.LOGIN);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void TheCalibrationSavedForThisBikeIsReadBackAtTheStart()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = OnBike("B7"))
        {
            // This bike's file: steering 300..700 and R_UP on id 31; another key's file: 100..900.
            File.WriteAllText(CaliFile(game, "B7"), "300\n700\n0\n100\n16\n15\n13\n14\n31\n11\n9\n10");
            // This file is named for another id and must not be used: with 100..900, Turn 600
            // would give (600 − 500) / 800 = 0.125 instead of the (600 − 500) / 400 = 0.25 that
            // 300..700 gives.
            File.WriteAllText(CaliFile(game, "0000"), "100\n900\n0\n100\n16\n15\n13\n14\n12\n11\n9\n10");
            game.SignInOnBike();
            BikeDouble.Turn = 600;
            game.Run(0.1f);
            Assert.Equal(0.25f, Main.g_bikeInput.GetStemLean(), 3);

            // The default R_UP is not bound here, so LOGIN stays on screen; id 31 from the file
            // opens calibration.
            game.Press(BikeDouble.R_UP);
            game.Run(0.5f);
            Assert.Equal(eGUIType.LOGIN, game.Screen);
            game.Press(31);
            game.UntilScreen(eGUIType.BIKE_CALIBRATE);
        }
    }

    [Fact]
    public void ASecondPressOfAnotherButtonStartsThatButtonAgain()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = OnBike())
        {
            ToRemapping(game);
            Assert.True(game.Shows(Language.getString(3040)));
            // A first press of 21 turns prompt 3040 into 3041; a differing press of 22 brings back
            // 3040 for the same button, 3031, and only two presses of 22 bind it and move on to
            // 3032.
            game.Press(21);
            Assert.True(game.Shows(Language.getString(3041)));
            game.Press(22);
            Assert.True(game.Shows(Language.getString(3040)));
            Assert.True(game.Shows(Language.getString(3031)));
            game.Press(22);
            game.Press(22);
            Assert.True(game.Shows(Language.getString(3032)));
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
}
