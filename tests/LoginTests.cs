/*
 * Runs the game against a local server from its start and follows sign-in, login and pilot
 * creation up to MAIN, checking what is drawn, what the server was sent and what it stored. Each
 * test creates its GameRun, starts the server (some with an account whose pilot is added
 * beforehand) and signs in. Whether the server already holds a pilot for the account decides
 * between pilot creation and a direct login to MAIN. Server errors and a lost server end on a
 * login screen with an alert.
 */
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void SignInPassesToLoginAndUnlocksSends()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            game.StartServer();
            game.SignIn();
            Assert.True(game.Shows("登入"));
            // A game message sent right after sign-in must reach the server within two seconds.
            Main.m_kNetBase.SendGameMessage(NetProtocol.kC2G_Signal);
            game.Until(() => game.Sent<NetProtocol.C2G_Signal>() != null, 2f, "a message at the server");
        }
    }

    [Fact]
    public void AnAuthorisedAccountLogsInWithTheBikeIdTypedInTheNameField()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            game.StartServer();
            game.SignIn();
            // The click at (512, 230) needs two steps to be handled before the on-screen keyboard
            // can take the typed bike id.
            Input.QueueClick(512f, 230f);
            game.Run(2 * GameRun.Step);
            Assert.True(TouchScreenKeyboard.Type("bike-7"));
            game.Run(0.2f);
            // The account-state answer, with state eAuthOK, is placed straight into
            // m_kNetBase.m_msg instead of coming from the server.
            NetProtocol.ResAccState state = new NetProtocol.ResAccState();
            state.btState = (byte)eLoginState.eAuthOK;
            Main.m_kNetBase.m_msg = state;
            game.Until(() => game.Sent<NetProtocol.C2L_Login>() != null, 2f, "the login-server login");
            // The C2L_Login then sent must carry the text typed in the name field as its bike id.
            Assert.Equal("bike-7", game.Sent<NetProtocol.C2L_Login>().szBikeId);
        }
    }

    [Theory]
    [InlineData("Ace Pilot!", "AcePilot")]
    [InlineData("王牌 飛行員", "王牌飛行員")]
    public void FirstLoginCreatesAPilotUnderTheNameTheScreenKeeps(string typed, string kept)
    {
        // The theory's arguments are passed to Fresh.Isolate together with the test object.
        if (Fresh.Isolate(this, new object[] { typed, kept })) return;
        using (GameRun game = new GameRun())
        {
            game.StartServer("new-rider");
            game.SignIn();
            game.Click("登入");
            game.UntilScreen(eGUIType.CREATE_AVATAR_NAME);
            // The name field is found by the device name drawn in it.
            game.Click(SystemInfo.deviceName);
            Assert.True(TouchScreenKeyboard.Type(typed));
            game.Run(0.2f);
            game.Click("確認");
            game.UntilScreen(eGUIType.MAIN);

            // Spaces and "!" are dropped from the typed name, so "Ace Pilot!" becomes "AcePilot";
            // the server stores and the screen shows that kept form.
            Assert.Equal(kept, game.Server.Pilots["new-rider"].Name);
            Assert.True(game.Shows(kept));
            // The gold is read from digit images under the "ui_numrw_" prefix and must equal
            // START_GOLD for a new pilot.
            Assert.Equal(GameServer.START_GOLD.ToString(), game.DrawnNumber("ui_numrw_"));
        }
    }

    [Fact]
    public void AKnownPilotLogsInStraightToMain()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            game.StartServer("veteran");
            game.AddPilot("veteran", "Maverick", 4321);
            game.SignIn();
            game.Click("登入");
            game.UntilScreen(eGUIType.MAIN);
            Assert.True(game.Shows("Maverick"));
            // The gold set on the server, 4321, is what MAIN draws.
            Assert.Equal("4321", game.DrawnNumber("ui_numrw_"));
        }
    }

    [Fact]
    public void BackOnMainLogsOut()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            game.StartServer("veteran");
            game.AddPilot("veteran", "Maverick", 10);
            game.SignIn();
            game.LogInToMain();
            game.Click("bike_btn_back");
            game.UntilScreen(eGUIType.LOGIN);
            // The quit request sent by the back button carries state 0.
            Assert.Equal(0, game.Sent<NetProtocol.Req_Quit>().btState);
        }
    }

    [Fact]
    public void AServerErrorShowsItsAlertAndReturnsToLogin()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            game.StartServer("second");
            // Account "second" picks the name already held by account "first"'s pilot, so creation
            // must fail.
            game.AddPilot("first", "Taken", 10);
            game.SignIn();
            game.Click("登入");
            game.UntilScreen(eGUIType.CREATE_AVATAR_NAME);
            game.Click(SystemInfo.deviceName);
            TouchScreenKeyboard.Type("Taken");
            game.Run(0.2f);
            game.Click("確認");
            game.UntilScreen(eGUIType.LOGIN);
            // Error codes map to string ids as 399 − code; after the failure no pilot exists for
            // "second".
            Assert.True(game.Shows(Language.getString(399 - (int)eErrCode.CREATE_FAIL)));
            Assert.False(game.Server.Pilots.ContainsKey("second"));
        }
    }

    [Fact]
    public void WithTheServerGoneTwoTimeoutsAlertAndReturnToSignIn()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            game.StartServer();
            game.SignIn();
            // With the server disposed after sign-in, the login click gets no answer; alert 499
            // must appear within ten seconds and the run must end on DORLATRO_LOGIN.
            game.Server.Dispose();
            game.Click("登入");
            game.Until(() => game.Shows(Language.getString(499)), 10f, "alert 499");
            game.UntilScreen(eGUIType.DORLATRO_LOGIN);
        }
    }
}
