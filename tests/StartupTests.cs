/*
 * Runs the game from start with no patch server: the lobby dialog is ignored, start-up goes on to
 * the sign-in screen, and its data comes from the streaming assets.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartupTests
{
    [Fact]
    public void IgnoringTheLobbyDialogLeadsThroughStartUpToTheSignInScreen()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            game.Start();
            game.Until(() => game.Shows("忽略"), 5f, "the lobby dialog");
            Assert.True(game.Shows("安裝"));
            // While the lobby dialog is up, the VersionChecker object carries no Main component.
            Assert.Null(GameObject.Find("VersionChecker").GetComponent<Main>());

            game.Click("忽略");
            game.Until(() => GUIManager.getInstance != null && GUIManager.getInstance.ECurrentGUIType == eGUIType.DORLATRO_LOGIN, 10f, "DORLATRO_LOGIN");
            // The sign-in screen has finished loading its data.
            Assert.False(GUIManager.getInstance.isLoading());
            // The patch server could not be reached, so data is read from the streaming assets.
            Assert.StartsWith(EngineRuntime.StreamingAssetsPath, WWWManager.getWWWLoadingPath(eResourceType.GUI_DATA, "LOGIN", eAssetType.TEXT));
            // The bike input screen's data reads as 17 entries.
            Assert.Equal(17, GUIManager.getGUIData(eGUIType.BIKE_INPUT).Length);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
}
