/*
 * Starts a LocalServer for each job, points the game at it, and checks what the game fetched or
 * showed. StartToSignIn is the shared route to a loaded sign-in screen. The music test runs two
 * isolated game starts that share one data folder through AppContext, and checks the server's
 * request log afterwards.
 */
using System;
using System.IO;
using focus.game.libbtandroid;
using UnityEngine;
using Xunit;

// The jobs that reach the vendor's servers, each against a server on this machine: the patch
// server, the music download server, the version check; and the speech plug-in.
public class UpdateTests
{
    /// <summary>
    /// Key under which AppContext hands the data folder to each isolated StartWithMusic run.
    /// </summary>
    private const string DataKey = "UpdateTests.PersistentDataPath";

    private static void StartToSignIn(GameRun game)
    {
        game.Start();
        game.Until(() => game.Shows("忽略"), 5f, "the lobby dialog");
        game.Click("忽略");
        // Up to 30 s, since patch downloads may run before the screen finishes loading.
        game.Until(() => GUIManager.getInstance != null && GUIManager.getInstance.ECurrentGUIType == eGUIType.DORLATRO_LOGIN && !GUIManager.getInstance.isLoading(), 30f, "DORLATRO_LOGIN");
    }

    [Fact]
    public void ANewerScreenTableOnThePatchServerIsDownloadedAtStartUpAndShown()
    {
        if (Fresh.Isolate(this)) return;
        using (LocalServer ftp = LocalServer.Ftp())
        using (GameRun game = new GameRun())
        {
            // The patch server holds the game's data, each folder with its version list, and a
            // manual screen table with an image that the streaming assets do not have.
            string upload = Path.Combine(ftp.Root, "Upload");
            string gui = Path.Combine(upload, "GUIData");
            Directory.CreateDirectory(gui);
            // Tab-separated rows; the first row names the image patched_manual, which the served
            // image folder holds.
            File.WriteAllText(Path.Combine(gui, "SYS_MANUAL.txt"), "BG_CTR\t100\t50\t800\t600\t\t\t\tpatched_manual\nBG_CTRGAME\t100\t50\t800\t600\n");
            Directory.CreateDirectory(Path.Combine(upload, "image"));
            File.WriteAllText(Path.Combine(upload, "image", "patched_manual.assetbundle"), "Texture2D 800 600\n");
            // For each resource type, the shipped files are copied to the server and a version
            // list written over all that folder holds.
            for (eResourceType type = 0; type < eResourceType.NUM; type++)
            {
                string dir = WWWManager.getResourceDirPath(type);
                string served = Directory.CreateDirectory(Path.Combine(upload, Util.ExtractFolderName(dir))).FullName;
                string shipped = Path.Combine(GameRun.Root, "StreamingAssets" + dir);
                foreach (string file in Directory.Exists(shipped) ? Directory.GetFiles(shipped) : new string[0])
                {
                    // Files already written above, such as the patched SYS_MANUAL.txt, are not
                    // overwritten by the shipped copies.
                    if (!File.Exists(Path.Combine(served, Path.GetFileName(file))))
                        File.Copy(file, Path.Combine(served, Path.GetFileName(file)));
                }
                string[] names = Array.ConvertAll(Directory.GetFiles(served), f => Path.GetFileName(f) + ",1\n");
                // The list is "1", the file count, then one "name,1" line per file; two files
                // a.txt and b.txt give "1\n2\na.txt,1\nb.txt,1\n".
                File.WriteAllText(Path.Combine(served, Util.ExtractFolderName(dir) + "VersionInfo.txt"), "1\n" + names.Length + "\n" + string.Concat(names));
            }

            StartToSignIn(game);
            // After the download the table loads from the data folder, not from the streaming
            // assets.
            Assert.Equal("file://" + game.DataPath + "/gui/GUIData/SYS_MANUAL.txt", WWWManager.getWWWLoadingPath(eResourceType.GUI_DATA, "SYS_MANUAL", eAssetType.TEXT));
            GUIManager.getInstance.enableGUI(eGUIType.SYS_MANUAL);
            game.Until(() => game.Shows("patched_manual"), 5f, "the patched manual screen");
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    [Fact]
    public void TheMainMusicDownloadsOnceAndPlaysAtEachStart()
    {
        using (LocalServer server = LocalServer.Http())
        {
            string bundles = Directory.CreateDirectory(Path.Combine(server.Root, "interstellar_war/android/musicBundles")).FullName;
            // The list offers music_main at version 3.
            File.WriteAllText(Path.Combine(bundles, "musicBundlesVersionInfo.txt"), "1\n1\nmusic_main.assetbundle,3\n");
            File.WriteAllText(Path.Combine(bundles, "music_main.assetbundle"), "AudioClip 3.5\n");
            // The player's data folder, kept from the first start to the second.
            string data = Directory.CreateDirectory(Path.Combine(server.Root, "player")).FullName;
            Environment.SetEnvironmentVariable("DOWNLOAD_SERVER_URL", server.Url);
            AppContext.SetData(DataKey, data);
            try
            {
                // Two starts in turn, both with the same data folder.
                Fresh.Isolate(this, null, nameof(StartWithMusic));
                Fresh.Isolate(this, null, nameof(StartWithMusic));
            }
            finally
            {
                // The variable is cleared even if a start fails, so later tests do not reach this
                // server.
                Environment.SetEnvironmentVariable("DOWNLOAD_SERVER_URL", null);
            }
            // The version list is fetched on each start; the bundle is fetched only on the first,
            // as the list saved on quitting lets the second start skip it.
            Assert.Equal(2, server.Requests("musicBundlesVersionInfo.txt"));
            Assert.Equal(1, server.Requests("music_main.assetbundle"));
        }
    }

    // One start of the game, with its data in the folder the test gave; quitting saves the list
    // of downloaded music.
    private void StartWithMusic()
    {
        using (GameRun game = new GameRun())
        {
            // The data folder must be set before the game starts.
            EngineRuntime.PersistentDataPath = (string)AppContext.GetData(DataKey);
            StartToSignIn(game);
            game.Until(() => AudioSource.PlayedClips.Contains("music_main"), 5f, "the main music");
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }

    private static GameRun StartVersionCheck(LocalServer server, int iVersion)
    {
        // The server answers the check with this file's content; http.server ignores the query
        // string when finding it.
        File.WriteAllText(Path.Combine(server.Root, "check"), iVersion.ToString());
        GameRun game = new GameRun();
        // Set before Start, since the check runs during start-up.
        VersionChecker.VERSION_CHECK_URL = server.Url + "/check?gameid=";
        game.Start();
        return game;
    }

    [Fact]
    public void AHigherVersionShowsTheUpdateWindowWhoseButtonQuitsThroughTheLobby()
    {
        if (Fresh.Isolate(this)) return;
        using (LocalServer server = LocalServer.Http())
        using (GameRun game = StartVersionCheck(server, GameBundleVersion.version + 1))
        {
            game.Until(() => game.Shows("確認"), 5f, "the update window");
            game.Click("確認");
            Assert.True(dorlatro.login.unity.LoginAPI.LobbyStarted);
            Assert.True(EngineRuntime.QuitRequested);
            // After the update button no BikeServiceChecker is added.
            Assert.Null(GameObject.Find("VersionChecker").GetComponent<BikeServiceChecker>());
        }
    }

    [Fact]
    public void AnEqualVersionLetsTheGameStart()
    {
        if (Fresh.Isolate(this)) return;
        using (LocalServer server = LocalServer.Http())
        using (GameRun game = StartVersionCheck(server, GameBundleVersion.version))
        {
            // The check fails open on errors too: the server must have answered.
            game.Until(() => game.Shows("忽略") && server.Requests("GET /check?gameid=" + GameBundleVersion.BundleID + "&") == 1, 5f, "the lobby dialog after the answer");
            Assert.False(game.Shows("確認"));
        }
    }

    [Fact]
    public void ARecordAndAPlayThroughSpeechManagerReachThePlugIn()
    {
        if (Fresh.Isolate(this)) return;
        using (GameRun game = new GameRun())
        {
            StartToSignIn(game);
            SpeechManager speech = Main.m_pkSpeechManager;
            speech.StartRecord("to the team");
            speech.StopRecord();
            SpeechManager.SpeechUploadInfo info = speech.ProcessSpeech();
            Assert.Equal("to the team", info.m_szAttachInfo);
            // The recording is written as a file under the game's data folder.
            Assert.True(File.Exists(Path.Combine(game.DataPath, info.m_szFileName)));
            speech.PlaySpeech(0, info.m_szFileName);
            // The plug-in played exactly the file that was recorded, once.
            Assert.Equal(new[] { info.m_szFileName }, SpeechTaskManager.PlayedFiles);
            Assert.Empty(EngineRuntime.Exceptions);
        }
    }
}
