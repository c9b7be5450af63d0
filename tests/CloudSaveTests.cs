/*
 * Drives the game's save and sync lifecycle end to end: each test launches the game component,
 * runs engine frames until a condition holds, then checks log lines, the token, the player level
 * and any visible dialog. The constructor starts an in-process game server and writes a config
 * naming its port, so every launch connects to it. A launch with restart resets the engine but
 * keeps persistentDataPath, so only what was stored there carries into the next start. Tests stop
 * the server, leave one command unanswered, or edit files on disk to reach the offline and failure
 * paths.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using LiteNetLib;
using Managers;
using Networking;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.Extensions;
using SharedLogic.Models;
using SharedLogic.SharedLogic.src.Core;
using SimpleUI.YesNoDialog;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// UnitySharedLogic on a GameObject, frames run, the game server stand-in in-process on a free port,
// serverConfigProd.json in the test's persistentDataPath.
[Collection("Engine")]
public class CloudSaveTests : EngineTest
{
    /// <summary>
    /// One server per test instance; offline tests stop it and start it again on the same port, so
    /// the address written in the config stays valid.
    /// </summary>
    private readonly Servers.GameServer _server = new Servers.GameServer();
    /// <summary>
    /// Reset by each Launch and set by that launch's OnSlInitialized handler, so it shows whether
    /// the latest game raised the event.
    /// </summary>
    private bool _initialized;

    public CloudSaveTests()
    {
        // Port 0 asks for any free port; the chosen one is read back from _server.Port just below.
        _server.Start(0);
        // Written before any launch because the game reads it at startup; the test that deletes it
        // shows the game then never connects.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "serverConfigProd.json"),
            "{\"ip\": \"127.0.0.1\", \"port\": \"" + _server.Port + "\"}");
    }

    public override void Dispose()
    {
        // UseLocalState is static and outlives the test, so the value set in the local-mode test
        // would otherwise reach later tests in the collection.
        UnitySharedLogic.UseLocalState = false;
        _server.Stop();
        base.Dispose();
    }

    // Frames while the network answers in real time.
    private static bool Run(Func<bool> condition)
    {
        // Time is measured on the wall clock rather than in frames, since network replies arrive
        // in real time; callers wrap the result in Assert.True, so a 10-second timeout fails the
        // test instead of hanging it.
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed > TimeSpan.FromSeconds(10))
                return false;
            EngineHost.Frame();
            // Sleeping between frames keeps the loop from spinning while it waits on real network
            // replies.
            Thread.Sleep(1);
        }
        return true;
    }

    // A launch: after a restart the engine keeps only persistentDataPath (PlayerPrefs, files).
    private UnitySharedLogic Launch(bool restart = false, bool waitInitialized = true)
    {
        // Without restart, a second UnitySharedLogic GameObject is added beside any earlier one;
        // with it, the engine is cleared except for persistentDataPath.
        if (restart)
            EngineHost.Reset(Application.persistentDataPath);
        var game = new GameObject("UnitySharedLogic").AddComponent<UnitySharedLogic>();
        _initialized = false;
        game.OnSlInitialized += () => _initialized = true;
        // Tests that expect the start to stall on a dialog or a timeout pass false and then wait
        // on something else.
        if (waitInitialized)
            Assert.True(Run(() => game.IsInitialized));
        return game;
    }

    private static int Level(UnitySharedLogic game) => game.SharedLogic.Get<ExperienceModule>().GetLvl();

    /// <summary>
    /// Counts every log line containing the text since the last engine reset; a restart launch
    /// clears the log, which is why a restart with a stored token counts one StartRegistration
    /// where the first start counted two.
    /// </summary>
    private static int Logged(string line) => EngineHost.LogLines.Count(l => l.Contains(line));

    private static void SaveAndWait(UnitySharedLogic game)
    {
        // The count is taken before saving, so the wait ends only on a new line: with 1 "Save
        // done" logged, it waits for a second one.
        int done = Logged("Save done");
        game.Save();
        Assert.True(Run(() => Logged("Save done") > done));
    }

    private static YesNoDialog Dialog()
    {
        var dialog = SimpleUI.SimpleUI.Instance.Get<YesNoDialog>();
        // A dialog that exists but is hidden counts as none, so Assert.Null(Dialog()) means
        // nothing is on screen.
        return dialog != null && dialog.gameObject.activeSelf ? dialog : null;
    }

    private static string DialogText(string child) => Child(child).GetComponent<Text>().text;

    /// <summary>
    /// Inactive children are searched too, so a hidden button such as the cheat dialog's "No" can
    /// still be found; with no visible dialog this throws.
    /// </summary>
    private static GameObject Child(string name) =>
        Dialog().GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

    [Fact]
    public void FirstStartRegistersTwiceAndStartsAFreshGame()
    {
        // An empty token shows that no registration from an earlier test survived the engine
        // reset.
        Assert.Equal("", TokenManager.Token);

        var game = Launch();

        Assert.True(_initialized);
        Assert.True(game.CanSave);
        Assert.Equal(ConnectionState.Connected, game.GetConnectionState());
        Assert.Equal(2, Logged("StartRegistration"));
        Assert.NotEqual("", TokenManager.Token);
        Assert.True(SharedTime.IsSynced);
        Assert.Equal(1, Level(game));
        Assert.Null(Dialog());
    }

    [Fact]
    public void SavedChangeComesBackAfterRestartAndUnchangedStateIsNotSentAgain()
    {
        var game = Launch();
        string token = TokenManager.Token;
        game.SharedLogic.Get<ExperienceModule>().AddExp(100);
        SaveAndWait(game);
        // No change since the last save, so the game logs that it skips sending instead of
        // uploading again.
        game.Save();
        Assert.Equal(1, Logged("not need to send save nothing change"));

        // Level 2 after the restart must come from the saved state, and the single registration
        // line shows the stored token was reused.
        game = Launch(restart: true);

        Assert.Equal(token, TokenManager.Token);
        Assert.Equal(2, Level(game));
        Assert.Equal(1, Logged("StartRegistration"));
    }

    // Levels up, then saves while the server is down: only the local delta gets the change.
    private void LevelUpAndSaveOffline(UnitySharedLogic game)
    {
        game.SharedLogic.Get<ExperienceModule>().AddExp(100);
        // The port is kept so the server can come back on the address the config names.
        int port = _server.Port;
        _server.Stop();
        // Save is called only after the game sees the disconnect, so the change goes to the local
        // delta file instead of the server.
        Assert.True(Run(() => game.GetConnectionState() != ConnectionState.Connected));
        game.Save();
        _server.Start(port);
    }

    [Fact]
    public void ChangeSavedOfflineIsAppliedOnTheNextStart()
    {
        LevelUpAndSaveOffline(Launch());

        var game = Launch(restart: true);

        Assert.Equal(2, Level(game));
        // The next start applies the stored delta on top of the server's save, logging the patch
        // once.
        Assert.Equal(1, Logged("Patch succesfull aplied"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LocalDeltaAlteredOrOnAnotherBaseIsIgnored(bool alterData)
    {
        LevelUpAndSaveOffline(Launch());
        var path = Path.Combine(Application.persistentDataPath, "localData.d");
        var delta = Serializer.Deserialize<SaveDeltaStruct>(File.ReadAllBytes(path));
        // Flipping all bits of the last data byte breaks the content; the other case swaps
        // HashAppliedTo for the hash of a different array, so the delta claims a base the server
        // save lacks. Either way level stays 1 and no patch is logged.
        if (alterData)
            delta.Data[delta.Data.Length - 1] ^= 0xFF;
        else
            delta.HashAppliedTo = new byte[] { 1 }.ComputeHash();
        File.WriteAllBytes(path, Serializer.Serialize(delta));

        var game = Launch(restart: true);

        Assert.Equal(1, Level(game));
        Assert.Equal(0, Logged("Patch succesfull aplied"));
    }

    [Fact]
    public void ServerSaveWithBadHashShowsTheErrorAndQuits()
    {
        Launch();
        // A fresh state is serialized and sent under the current token with a DataHash one greater
        // than the real hash, through a separate NetworkManager.
        var state = ConcreteSLCreater.CreateNewSharedLogic(null);
        state.UpdateSerializedState();
        var bad = new StructSaveData { DataByteArray = state.SerializedState, DataHash = state.SerializesHash + 1 };
        var cmd = new CmdRequest();
        cmd.Init(CommandsCodes.SaveData, TokenManager.Token, 5, Serializer.Serialize(bad));
        var network = new NetworkManager();
        network.Init();
        bool stored = false;
        Assert.True(Run(() => network.GetConnectionState() == ConnectionState.Connected));
        network.Send(cmd, d => stored = true, null);
        // This manager's reply callback is raised from PollEvents, so the wait loop polls it
        // itself.
        Assert.True(Run(() => { network.PollEvents(); return stored; }));

        // The restart downloads the bad save and never finishes initializing, so waitInitialized
        // is false.
        var game = Launch(restart: true, waitInitialized: false);
        Assert.True(Run(() => Dialog() != null));
        // Extra frames show the error dialog stays and initialization does not complete meanwhile.
        EngineHost.Frames(10);

        Assert.Equal(GameLocalization.Localize("server_interaction_error_title"), DialogText("Title"));
        Assert.False(game.IsInitialized);
        Assert.False(_initialized);
        EngineHost.Click(Child("Yes"));
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void DeleteSaveAsksThenUploadsAFreshSaveResetsTheTokenOnlyWhenTheServerConfirmsAndQuits()
    {
        var game = Launch();
        game.SharedLogic.Get<ExperienceModule>().AddExp(100);
        SaveAndWait(game);
        string token = TokenManager.Token;

        // The first request is refused with No, which only closes the dialog.
        game.DeleteSave();
        Assert.Equal(GameLocalization.Localize("delete_save_title"), DialogText("Title"));
        EngineHost.Click(Child("No"));
        Assert.Null(Dialog());

        // The upload goes unanswered: the token stays and the game goes on.
        _server.Unanswered = CommandsCodes.SaveData;
        game.DeleteSave();
        EngineHost.Click(Child("Yes"));
        // The upload's timeout is logged exactly once, and without a reply neither the token nor
        // the running game changes.
        Assert.True(Run(() => Logged("Timed out: " + CommandsCodes.SaveData) == 1));
        Assert.Equal(token, TokenManager.Token);
        Assert.False(EngineHost.QuitRequested);

        game.DeleteSave();
        EngineHost.Click(Child("Yes"));
        // Saving stops as soon as Yes is pressed, before the server replies; the token is cleared
        // and the quit requested only once the reply arrives.
        Assert.False(game.CanSave);
        Assert.True(Run(() => EngineHost.QuitRequested));
        Assert.Equal("", TokenManager.Token);

        // The restart registers anew and loads the fresh uploaded save, so level is back to 1.
        game = Launch(restart: true);
        Assert.Equal(1, Level(game));
    }

    // The loader scene, which FullReload loads again.
    private static void RegisterLoaderScene() => EngineHost.RegisterScene(Core.SceneLoader.LoaderScene, () =>
    {
        var loader = new GameObject("Loader");
        loader.AddComponent<UnitySharedLogic>();
        loader.AddComponent<Core.SceneLoader>();
    });

    [Fact]
    public void SocialSignInAndOutRegisterAgainAndCompareSavesAndATakenAccountIsSignedInAgainAfterRestart()
    {
        // Registered before the first launch because the sign-in choice later triggers a full
        // reload into this scene.
        RegisterLoaderScene();
        var game = Launch();
        string deviceToken = TokenManager.Token;
        game.SharedLogic.Get<ExperienceModule>().AddExp(100);
        SaveAndWait(game);

        // A new account has no save: the current progress (level 2) stays and goes up to it.
        EngineHost.SignInSocial("player-1");
        game.ProceedSocialConnection();
        Assert.True(Run(() => game.CanSave));
        Assert.Null(Dialog());
        // Signing in switches to the social account's own token.
        Assert.NotEqual(deviceToken, TokenManager.Token);
        SaveAndWait(game);

        // Back to the device's account (level 2) at level 3: the player keeps the current save.
        game.SharedLogic.Get<ExperienceModule>().AddExp(100);
        EngineHost.SignOutSocial();
        game.ProceedSocialSignOut();
        Assert.True(Run(() => Dialog() != null));
        // Saving is blocked from sign-out until the player picks a save, and the device token is
        // back in place.
        Assert.False(game.CanSave);
        Assert.Equal(deviceToken, TokenManager.Token);
        Assert.Equal(GameLocalization.Localize("save_difference_signout_title"), DialogText("Title"));
        Assert.Contains("level 3", DialogText("Text"));
        Assert.Contains("level 2", DialogText("Text"));
        EngineHost.Click(Child("Yes"));
        Assert.True(game.CanSave);
        // Three "Save done" lines: the device save, the social account's save, and the level 3
        // save kept here.
        Assert.True(Run(() => Logged("Save done") == 3));

        // The social account's save (level 2) is taken: the game reloads into it.
        EngineHost.SignInSocial("player-1");
        game.ProceedSocialConnection();
        Assert.True(Run(() => Dialog() != null));
        Assert.Equal(GameLocalization.Localize("save_difference_signin_title"), DialogText("Title"));
        // No takes the account's level 2 save: the game reloads into a new instance, then the game
        // scene becomes active.
        EngineHost.Click(Child("No"));
        Assert.True(Run(() => UnitySharedLogic.Instance != game && UnitySharedLogic.Instance.IsInitialized));
        Assert.Equal(2, Level(UnitySharedLogic.Instance));
        Assert.True(Run(() => ActiveSceneName() == Core.SceneLoader.GameScene));

        // The next start signs in again (the sign-in stand-in refuses until the player signs in) and loads the account's save.
        Launch(restart: true, waitInitialized: false);
        Assert.True(Run(() => Dialog() != null));
        // The restart cannot sign in silently, so it shows the sign-in failure dialog; signing in
        // and pressing Yes retries and loads the account's level 2 save.
        Assert.Equal(GameLocalization.Localize("gp_failed_title"), DialogText("Title"));
        EngineHost.SignInSocial("player-1");
        EngineHost.Click(Child("Yes"));
        Assert.True(Run(() => UnitySharedLogic.Instance.IsInitialized));
        Assert.Equal(2, Level(UnitySharedLogic.Instance));
    }

    // A returning player whose save download goes unanswered waits at the start; going to the
    // background uploads nothing, and the next start loads the account's save.
    [Fact]
    public void UnansweredSaveDownloadLeavesTheAccountsSaveAsItWas()
    {
        var game = Launch();
        game.SharedLogic.Get<ExperienceModule>().AddExp(100);
        SaveAndWait(game);

        // The server ignores save downloads, so the restarted game waits without initializing.
        _server.Unanswered = CommandsCodes.LoadData;
        game = Launch(restart: true, waitInitialized: false);
        Assert.True(Run(() => Logged("Timed out: " + CommandsCodes.LoadData) == 1));
        EngineHost.ApplicationPause(true);
        EngineHost.Frames(10);
        Assert.False(game.IsInitialized);
        // No "Sending save" line means the uninitialized state was never uploaded, which the level
        // 2 after the next start confirms.
        Assert.Equal(0, Logged("Sending save"));

        game = Launch(restart: true);
        Assert.Equal(2, Level(game));
    }

    [Fact]
    public void UnansweredTimeSyncIsSentOnceMoreAndTheGameStarts()
    {
        _server.Unanswered = CommandsCodes.DateTimeSync;

        Launch();

        // The unanswered sync is retried once with the "[last]" marker, and the game still ends up
        // synced.
        Assert.Equal(1, Logged("Syncing time [last]"));
        Assert.True(SharedTime.IsSynced);
    }

    [Fact]
    public void ConnectionLostForTheRestartTimeSavesAndRestartsTheGameWhichComesBackWithTheServer()
    {
        RegisterLoaderScene();
        var game = Launch();
        int port = _server.Port;
        _server.Stop();
        Assert.True(Run(() => game.GetConnectionState() != ConnectionState.Connected));
        // The change is made while offline and must survive the forced restart.
        game.SharedLogic.Get<PlayerInventoryModule>().Add("res_wood", 5);

        // Frames of one second each: after TimeToRestartWithoutInternet - 1 seconds the game is
        // the same instance; two more seconds cross the limit and the loader scene replaces it.
        EngineHost.Frames(UnitySharedLogic.TimeToRestartWithoutInternet - 1, 1f);
        Assert.Equal(game, UnitySharedLogic.Instance);
        EngineHost.Frames(2, 1f);
        Assert.NotEqual(game, UnitySharedLogic.Instance);

        _server.Start(port);
        Assert.True(Run(() => UnitySharedLogic.Instance.IsInitialized));
        // Five wood after reconnecting shows the change was saved before the restart and restored
        // afterwards.
        Assert.Equal(5, UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Count("res_wood"));
    }

    private static string ActiveSceneName() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    [Fact]
    public void WithoutServerConfigTheGameStaysOfflineAndCheatOrClockDialogsStopSaving()
    {
        // Without the config there is no server address, so the game never connects or
        // initializes.
        File.Delete(Path.Combine(Application.persistentDataPath, "serverConfigProd.json"));
        var game = Launch(waitInitialized: false);
        EngineHost.Frames(5);
        Assert.Equal(ConnectionState.Disconnected, game.GetConnectionState());
        Assert.False(game.IsInitialized);
        Assert.Equal(GameLocalization.Localize("no_internet_warning"), SimpleUI.StatusesShower.Instance.GetComponent<Text>().text);

        CryptoData.OnCheatDetect();
        Assert.False(game.CanSave);
        Assert.Equal(GameLocalization.Localize("cheater_title"), DialogText("Title"));
        // The cheat dialog hides its No button, leaving Yes, which requests quitting.
        Assert.False(Child("No").activeSelf);
        EngineHost.Click(Child("Yes"));
        Assert.True(EngineHost.QuitRequested);

        // CanSave is turned back on by hand so the time check can be seen turning it off again.
        game.CanSave = true;
        SharedTime.UnsyncTimeDetect();
        Assert.False(game.CanSave);
        Assert.Equal(GameLocalization.Localize("time_bug_title"), DialogText("Title"));
    }

    [Fact]
    public void LocalModeHelpersWriteAndDeleteTheLocalSave()
    {
        var game = Launch();
        game.SharedLogic.Get<ExperienceModule>().AddExp(100);
        UnitySharedLogic.UseLocalState = true;
        UnitySharedLogic.PrintSavePath();
        UnitySharedLogic.PrintToken();
        // Each helper logs its value exactly once.
        Assert.Equal(1, Logged(UnitySharedLogic.GetSavePath()));
        Assert.Equal(1, Logged(TokenManager.Token));

        game.Save();
        var bytes = File.ReadAllBytes(UnitySharedLogic.GetSavePath());
        // In local mode Save writes the state to GetSavePath, and those bytes load straight into a
        // new state at level 2.
        Assert.Equal(2, ConcreteSLCreater.CreateNewSharedLogic(bytes).Get<ExperienceModule>().GetLvl());

        UnitySharedLogic.DeleteLocalSave();
        Assert.False(File.Exists(UnitySharedLogic.GetSavePath()));
    }
}
