/*
 * Runs the startup promo scene against a local web server and a local statistics server, and
 * checks Verify's loading of the server config. Each test gets its own copy of WebRoot, served on
 * a port the OS picks, and environment variables point the game at both servers. The constructor
 * copies the files, starts the servers, sets the variables, hooks OnBannerLoad and registers the
 * scene builder. Dispose undoes these steps in reverse. Run loads the scene, and _loaded records
 * the reported result. Tests check that privacy consent gates both showing a banner and sending
 * packets, caching across runs, the byte layout of a packet and how Verify reports success or
 * failure.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Core.PrivacyPolicy;
using GALMEZA.CrossPromo;
using GALMEZA.CrossPromo.UI;
using Servers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The startup promo (BannerController) against the web and statistics stand-ins, and Verify's server config.
[Collection("Engine")]
public class PromoTests : EngineTest
{
    /// <summary>
    /// A copy for each instance, so WriteConfig can overwrite files without touching the shared
    /// WebRoot.
    /// </summary>
    private readonly string _webRoot = Path.Combine(Path.GetTempPath(), "promo-web-" + Guid.NewGuid().ToString("N"));
    private readonly WebServer _web;
    private readonly StatisticsServer _statistics = new StatisticsServer();
    /// <summary>
    /// Null until the controller reports; Run clears it so a result from an earlier run is never
    /// read.
    /// </summary>
    private bool? _loaded;
    private PrivacyPolicyController _privacy;
    private BannerView _view;

    public PromoTests()
    {
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "WebRoot"), "*", SearchOption.AllDirectories))
        {
            // The relative path keeps the folder layout, so each file is served under the same
            // path as in WebRoot.
            var copy = Path.Combine(_webRoot, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "WebRoot"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        _web = new WebServer(_webRoot);
        // Port 0 lets the OS choose a free port, which is then read back from Port.
        _web.Start(0);
        _statistics.Start(0);
        SetAddresses($"http://127.0.0.1:{_web.Port}", "127.0.0.1", _statistics.Port.ToString(), $"http://127.0.0.1:{_web.Port}/RaftConfig");
        // The event is static, so Dispose must detach the handler, or a later controller would
        // still call into this disposed instance.
        BannerController.OnBannerLoad += OnBannerLoad;
        EngineHost.RegisterScene("Promo", BuildScene);
    }

    public override void Dispose()
    {
        // Unhook first, stop both servers, clear the variables, let the base dispose, then delete
        // the copied files.
        BannerController.OnBannerLoad -= OnBannerLoad;
        _web.Stop();
        _statistics.Stop();
        SetAddresses(null, null, null, null);
        base.Dispose();
        Directory.Delete(_webRoot, true);
    }

    private static void SetAddresses(string promoServer, string statisticsIP, string statisticsPort, string verifyConfig)
    {
        // Passing null to SetEnvironmentVariable removes the variable, which is how Dispose clears
        // all four.
        Environment.SetEnvironmentVariable("PROMO_SERVER_URL", promoServer);
        Environment.SetEnvironmentVariable("PROMO_STATISTICS_IP", statisticsIP);
        Environment.SetEnvironmentVariable("PROMO_STATISTICS_PORT", statisticsPort);
        Environment.SetEnvironmentVariable("VERIFY_CONFIG_URL", verifyConfig);
    }

    private void OnBannerLoad(bool isSuccess)
    {
        _loaded = isSuccess;
    }

    // The startup scene as the game holds it: the privacy dialog, the banner view and the controller.
    private void BuildScene()
    {
        _privacy = BuildPrivacyDialog();
        _view = new GameObject("Banner").AddComponent<BannerView>();
        _view.BannerImage = Child<Image>(_view, "Image");
        _view.BannerButton = Child<Button>(_view, "Open");
        _view.CloseButton = Child<Button>(_view, "Close");
        new GameObject("Promo").AddComponent<BannerController>();
    }

    private static PrivacyPolicyController BuildPrivacyDialog()
    {
        var privacy = new GameObject("PrivacyPolicy").AddComponent<PrivacyPolicyController>();
        privacy.AcceptButton = Child<Button>(privacy, "Accept");
        privacy.DeclineButton = Child<Button>(privacy, "Decline");
        return privacy;
    }

    private static T Child<T>(Component parent, string name) where T : Component
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child.AddComponent<T>();
    }

    // A new run of the startup scene.
    private void Run()
    {
        // _loaded is cleared before loading, and one frame lets the scene's objects start.
        _loaded = null;
        SceneManager.LoadScene("Promo");
        EngineHost.Frame();
    }

    private static void AgreeInEarlierRun()
    {
        // A separate dialog is accepted one frame after it is built, so the agreement is already
        // recorded when Run loads the promo scene.
        var privacy = BuildPrivacyDialog();
        EngineHost.Frame();
        EngineHost.Click(privacy.AcceptButton.gameObject);
    }

    private string SceneName => SceneManager.GetActiveScene().name;

    private StatisticsPacket Packet(int index)
    {
        // Packets arrive on the server's side, not through engine frames, so the wait uses real
        // time: up to 5000 ms. The message names the index on failure.
        Assert.True(SpinWait.SpinUntil(() => _statistics.Received.Count > index, 5000), "statistics packet " + index);
        return _statistics.Received.ElementAt(index);
    }

    private static string Banner(string id, string file, int percent)
    {
        // Doubled braces are literal braces inside the interpolated string; the banner file sits
        // under CrossPromo.
        return $"{{\"Active\":true,\"Banner_ID\":\"{id}\",\"Banner_File\":\"CrossPromo/{file}\",\"Banner_Link\":\"http://promo.example/apps/{id}\",\"Percent\":{percent}}}";
    }

    private void WriteConfig(int version, int applicationId, params string[] banners)
    {
        // Overwrites the config that the web server hands to the next run.
        File.WriteAllText(Path.Combine(_webRoot, "CrossPromo", "RaftBannerConfig.txt"),
            $"{{\"Version\":{version},\"Application_ID\":{applicationId},\"Banners\":[{string.Join(",", banners)}]}}");
    }

    private string[] TakeImageRequests()
    {
        // Only .png requests, sorted. The list is then cleared so the next run's requests start
        // from empty.
        var images = _web.Requests.Where(r => r.EndsWith(".png")).OrderBy(r => r).ToArray();
        _web.Requests.Clear();
        return images;
    }

    [Fact]
    public void AgreedPlayerSeesACachedBannerWhoseShowAndClickAreReportedAndCloseMovesOn()
    {
        AgreeInEarlierRun();
        Run();
        Assert.True(EngineHost.RunUntil(() => _view.BannerImage.sprite != null, 300));
        Assert.True(_loaded);

        // Both images are cached under their banner ids, with the pixel sizes recorded for each.
        Assert.Equal(new[] { "island", "ocean" }, BannersCache.GetCachedFilesNames().OrderBy(n => n));
        Assert.Equal(64, CachedTexturesData.GetTextureData("island").Width);
        Assert.Equal(36, CachedTexturesData.GetTextureData("island").Height);
        Assert.Equal(48, CachedTexturesData.GetTextureData("ocean").Height);

        // The first packet reports the show as command 1. The width of the displayed sprite shows
        // which banner was chosen: 64 for island, 48 otherwise.
        var show = Packet(0);
        Assert.Equal(1, show.Command);
        Assert.Equal(show.BannerId == "island" ? 64 : 48, _view.BannerImage.sprite.texture.width);

        // Clicking opens that banner's link and sends command 2 with the same id.
        EngineHost.Click(_view.BannerButton.gameObject);
        Assert.Equal(new[] { "http://promo.example/apps/" + show.BannerId }, EngineHost.OpenedUrls);
        Assert.Equal(2, Packet(1).Command);
        Assert.Equal(show.BannerId, Packet(1).BannerId);

        EngineHost.Click(_view.CloseButton.gameObject);
        EngineHost.Frame();
        Assert.Equal("SceneLoader", SceneName);
    }

    [Fact]
    public void StatisticsPacketHoldsLengthsInNetworkOrderOneByteFieldsAndUtf16Id()
    {
        // 130 UTF-16 characters take 260 bytes. 0x01 0x0B read big-endian is 267, the whole packet
        // length; 3 and 7 are the config's version and application id; 0x01 0x04 read big-endian
        // is 260, the id's byte count.
        var id = new string('b', 130);
        WriteConfig(3, 7, Banner(id, "island.png", 10));
        AgreeInEarlierRun();
        Run();

        var idBytes = Encoding.BigEndianUnicode.GetBytes(id);
        var expected = new byte[] { 0x01, 0x0B, 3, 1, 7, 0x01, 0x04 }.Concat(idBytes).ToArray();
        Assert.Equal(267, expected.Length);
        Assert.True(EngineHost.RunUntil(() => _view.BannerImage.sprite != null, 300));
        Assert.Equal(expected, Packet(0).Data);
    }

    [Fact]
    public void WithoutAgreementBannersLoadHiddenUntilThePlayerAgrees()
    {
        // Without prior agreement the load still succeeds, yet 10 further frames show no sprite
        // and no packet. Accepting then shows the banner within 10 frames, and the scene stays on
        // Promo.
        Run();
        Assert.True(EngineHost.RunUntil(() => _loaded == true, 300));
        EngineHost.Frames(10);
        Assert.Null(_view.BannerImage.sprite);
        Assert.Empty(_statistics.Received);
        Assert.False(_privacy.IsAgreementConfirmed);

        EngineHost.Click(_privacy.AcceptButton.gameObject);
        Assert.True(EngineHost.RunUntil(() => _view.BannerImage.sprite != null, 10));
        Assert.Equal(1, Packet(0).Command);
        Assert.True(_privacy.IsAgreementConfirmed);
        Assert.Equal("Promo", SceneName);
    }

    [Fact]
    public void DecliningThePolicyShowsNoBannerSendsNoPacketAndMovesOn()
    {
        Run();
        Assert.True(EngineHost.RunUntil(() => _loaded == true, 300));
        // Declining moves on to SceneLoader with no sprite, and 500 ms of waiting finds no packet.
        EngineHost.Click(_privacy.DeclineButton.gameObject);
        EngineHost.Frames(10);
        Assert.Null(_view.BannerImage.sprite);
        Assert.Equal("SceneLoader", SceneName);
        Assert.False(SpinWait.SpinUntil(() => !_statistics.Received.IsEmpty, 500));
        Assert.False(_privacy.IsAgreementConfirmed);
    }

    [Fact]
    public void ConfigWithoutBannersOrServerDownFailsTheLoadAndMovesOn()
    {
        // A config with no banners, and then a stopped web server, each report a failed load and
        // move on.
        WriteConfig(1, 1);
        Run();
        Assert.True(EngineHost.RunUntil(() => SceneName == "SceneLoader", 300));
        Assert.False(_loaded);

        _web.Stop();
        Run();
        Assert.True(EngineHost.RunUntil(() => SceneName == "SceneLoader", 300));
        Assert.False(_loaded);
    }

    [Fact]
    public void BannerWhoseImageFailedIsNeverPicked()
    {
        // The missing image fails, so that banner is never picked despite its weight of 1000
        // against 1, and only island gets cached.
        WriteConfig(1, 1, Banner("missing", "missing.png", 1000), Banner("island", "island.png", 1));
        AgreeInEarlierRun();
        Run();
        Assert.True(EngineHost.RunUntil(() => _view.BannerImage.sprite != null, 300));
        Assert.Equal("island", Packet(0).BannerId);
        Assert.Equal(new[] { "island" }, BannersCache.GetCachedFilesNames());
    }

    [Fact]
    public void LaterRunsFetchOnlyUncachedBannersDropRemovedOnesAndRefetchAllOnNewVersion()
    {
        // The first run uses the config copied from WebRoot and fetches both images.
        Run();
        Assert.True(EngineHost.RunUntil(() => _loaded == true, 300));
        Assert.Equal(new[] { "/CrossPromo/island.png", "/CrossPromo/ocean.png" }, TakeImageRequests());

        // The second run keeps island and renames the other banner to reef, using the same file.
        // Only ocean.png is fetched, because the cache is keyed by banner id.
        WriteConfig(1, 1, Banner("island", "island.png", 50), Banner("reef", "ocean.png", 50));
        Run();
        Assert.True(EngineHost.RunUntil(() => _loaded == true, 300));
        Assert.Equal(new[] { "/CrossPromo/ocean.png" }, TakeImageRequests());
        Assert.Equal(new[] { "island", "reef" }, BannersCache.GetCachedFilesNames().OrderBy(n => n));
        Assert.Equal(48, CachedTexturesData.GetTextureData("reef").Width);
        Assert.Equal(1280, CachedTexturesData.GetTextureData("ocean").Width);

        // Raising the version to 2 makes the run fetch every image again, cached or not.
        WriteConfig(2, 1, Banner("island", "island.png", 50), Banner("reef", "ocean.png", 50));
        Run();
        Assert.True(EngineHost.RunUntil(() => _loaded == true, 300));
        Assert.Equal(new[] { "/CrossPromo/island.png", "/CrossPromo/ocean.png" }, TakeImageRequests());
    }

    [Fact]
    public void VerifyTakesServersVersionsAndTimersFromTheServerConfig()
    {
        bool? result = null;
        // The delegate is kept in a variable so the same one can be detached in finally from the
        // static event.
        Action<bool> handler = ok => result = ok;
        Verify.OnJsonLoaded += handler;
        try
        {
            // Nothing is called before the wait, so reading Instance alone must start the load.
            var verify = Verify.Instance;
            Assert.True(EngineHost.RunUntil(() => result != null, 300));
            Assert.True(result);
            Assert.True(verify.JsonLoaded);
            Assert.Equal("127.0.0.1", verify.PrimaryMultiplayerServer.IPAdress);
            Assert.Equal(BillingServer.DefaultPort, verify.SecondaryBillingServer.Port);
            Assert.Equal(10f, verify.Timers.FirstMinuteVerifyTime);
            Assert.NotNull(verify.SupportedAppVersions);
        }
        finally
        {
            Verify.OnJsonLoaded -= handler;
        }
    }

    [Fact]
    public void VerifyReportsAMissingOrUnreadableConfig()
    {
        bool? result = null;
        Action<bool> handler = ok => result = ok;
        Verify.OnJsonLoaded += handler;
        try
        {
            // Pointing the URL at a path that is not served makes the load report false.
            Environment.SetEnvironmentVariable("VERIFY_CONFIG_URL", $"http://127.0.0.1:{_web.Port}/NoConfig");
            var verify = Verify.Instance;
            Assert.True(EngineHost.RunUntil(() => result != null, 300));
            Assert.False(result);

            // A truncated JSON text at that path also fails, and JsonLoaded stays false.
            File.WriteAllText(Path.Combine(_webRoot, "NoConfig"), "{\"Timers\": [");
            // Cleared so the wait sees the report from the new StartVerify call.
            result = null;
            verify.StartVerify();
            Assert.True(EngineHost.RunUntil(() => result != null, 300));
            Assert.False(result);
            Assert.False(verify.JsonLoaded);
        }
        finally
        {
            Verify.OnJsonLoaded -= handler;
        }
    }
}
