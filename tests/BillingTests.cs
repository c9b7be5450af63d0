/*
 * Drives BillingVerificator against a BillingServer on a free loopback port, moving engine time
 * forward with EngineHost.Frame while giving the real sockets a moment to work. Each test creates
 * a verificator, writes purchases and then watches three things: the results raised through
 * OnVerificationResult, the server's counters and the queue saved in PlayerPrefs. xUnit builds a
 * new instance for each test, so every test gets its own server, whose payment ids start again at
 * 1, and that server is stopped after the base disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GALMEZA.Billing.Verification;
using Servers;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BillingTests : EngineTest
{
    /// <summary>
    /// Simulated seconds per frame. Run's time limits are counted in these steps, so 4f allows
    /// about 200 frames.
    /// </summary>
    private const float Step = 0.02f;

    private readonly BillingServer _server = new BillingServer();
    /// <summary>
    /// Every result that any verificator raises, in order. Tests count these and check which
    /// purchase object each one carries.
    /// </summary>
    private readonly List<KeyValuePair<VerificationResult, IPurchaseData>> _results = new List<KeyValuePair<VerificationResult, IPurchaseData>>();

    public BillingTests()
    {
        // Port 0 lets the listener pick a free port, which _server.Port reads back.
        _server.Start(0);
    }

    public override void Dispose()
    {
        base.Dispose();
        _server.Stop();
    }

    /// <summary>
    /// The string the verificator keeps under this PlayerPrefs key. Tests check that the token of a
    /// finished payment no longer appears in it.
    /// </summary>
    private static string SavedQueue
    {
        get { return PlayerPrefs.GetString("BillingMessageQueue"); }
    }

    private BillingVerificator Create(int port)
    {
        var verificator = new GameObject("Billing").AddComponent<BillingVerificator>();
        verificator.OnVerificationResult += (result, data) => _results.Add(new KeyValuePair<VerificationResult, IPurchaseData>(result, data));
        Setup(verificator, port);
        return verificator;
    }

    private static void Setup(BillingVerificator verificator, int port)
    {
        // These timer values are the same ones the config test writes into RaftConfig as
        // VerifyPaymentTime, VerifyDelayPaymentTime and FirstMinuteVerifyTime.
        verificator.Setup(3, new VerificationTimers(1f, 600f, 2f), new ConnectionInfo("127.0.0.1", port));
    }

    private static VerificationData Purchase(string token)
    {
        // Every purchase except the one in the length test uses this product, email and store, so
        // only the token tells them apart.
        return new VerificationData("gold_pack", token, "transaction", "player@example.com", true, PurchaseType.Consumable, BillingVerificator.ActiveStore);
    }

    // Frames of simulated time, each with a moment of real time for the sockets.
    private static bool Run(Func<bool> until, float seconds)
    {
        for (float time = 0f; time < seconds && !until(); time += Step)
        {
            EngineHost.Frame(Step);
            Thread.Sleep(2);
        }

        // The condition is checked once more after the loop, so one met on the last frame still
        // counts. A timeout returns false rather than throwing, which lets a test assert that
        // something did not happen.
        return until();
    }

    [Fact]
    public void PurchaseIsRegisteredAndVerifiedAgainUntilTheServerSaysPaid()
    {
        var purchase = Purchase("token-paid");
        Create(_server.Port).WritePurchaseData(purchase);

        Assert.True(Run(() => _results.Count == 1, 4f));
        Assert.Equal(VerificationResult.TryAgain, _results[0].Key);
        Assert.Same(purchase, _results[0].Value);
        // The server's payment ids start at 1, so a positive id shows that the registration answer
        // was stored in the purchase.
        Assert.True(purchase.PaymentID > 0);

        // A second TryAgain shows that verification repeats while the payment is unpaid.
        Assert.True(Run(() => _results.Count == 2, 4f));
        Assert.Equal(VerificationResult.TryAgain, _results[1].Key);

        _server.MarkPaid(purchase.PaymentID);
        Assert.True(Run(() => _results.Count == 3, 4f));
        Assert.Equal(VerificationResult.Success, _results[2].Key);

        // Five more seconds with no new result, and the token gone from the saved queue, show that
        // Success ends verification of the payment.
        Run(() => false, 5f);
        Assert.Equal(3, _results.Count);
        Assert.DoesNotContain("token-paid", SavedQueue);
    }

    [Fact]
    public void ServerConfigPointsTheVerificatorAtItsBillingServer()
    {
        var root = Path.Combine(Application.persistentDataPath, "web");
        Directory.CreateDirectory(root);
        // Uses the same timer values as Setup, with the billing address pointing at this test's
        // server.
        File.WriteAllText(Path.Combine(root, "RaftConfig"), "{\"Timers\": {\"VerifyPaymentTime\": 1, \"VerifyDelayPaymentTime\": 600, \"FirstMinuteVerifyTime\": 2}, " +
            "\"Servers\": {\"Billings\": {\"JsonDict\": {\"Primary\": {\"IPAdress\": \"127.0.0.1\", \"Port\": " + _server.Port + "}}}}}");
        var web = new WebServer(root);
        web.Start(0);
        // Cleared in finally so that later tests in the collection do not read this config.
        Environment.SetEnvironmentVariable("VERIFY_CONFIG_URL", "http://127.0.0.1:" + web.Port + "/RaftConfig");
        try
        {
            var verificator = new GameObject("Billing").AddComponent<BillingVerificator>();
            verificator.OnVerificationResult += (result, data) => _results.Add(new KeyValuePair<VerificationResult, IPurchaseData>(result, data));
            verificator.WritePurchaseData(Purchase("token-config"));
            // The verificator never got a Setup call, so a TryAgain from the test server shows
            // that the address came from the config.
            new GameObject("Verify").AddComponent<Verify>();

            Assert.True(Run(() => _results.Count == 1, 4f));
            Assert.Equal(VerificationResult.TryAgain, _results[0].Key);
        }
        finally
        {
            Environment.SetEnvironmentVariable("VERIFY_CONFIG_URL", null);
            web.Stop();
        }
    }

    [Fact]
    public void PaymentUnknownToTheServerIsForgotten()
    {
        var verificator = Create(_server.Port);
        verificator.WritePurchaseData(Purchase("token-unknown"));
        Assert.True(Run(() => _results.Count == 1, 4f));

        var otherServer = new BillingServer();
        otherServer.Start(0);
        try
        {
            // otherServer has registered nothing, so its Verify finds no entry for this payment id
            // and answers Error.
            Setup(verificator, otherServer.Port);
            Assert.True(Run(() => _results.Count == 2, 4f));
            Assert.Equal(VerificationResult.Error, _results[1].Key);

            Run(() => false, 5f);
            Assert.Equal(2, _results.Count);
            Assert.DoesNotContain("token-unknown", SavedQueue);
        }
        finally
        {
            otherServer.Stop();
        }
    }

    [Fact]
    public void RejectedRegistrationIsQueuedAgain()
    {
        Create(_server.Port).WritePurchaseData(Purchase(""));

        // An empty token makes the server's Register answer -1 and count a rejection. Two
        // rejections show the registration was sent again, and no result is raised for it.
        Assert.True(Run(() => _server.Rejected >= 2, 4f));
        Assert.Empty(_results);
    }

    [Fact]
    public void LengthsAreByteCountsForALongTokenAndNonAsciiText()
    {
        // 'ö' takes two bytes in UTF-8, so the 150-character token is 300 bytes, more than one
        // length byte can hold. The server decodes the token as UTF-8 and accepts the command only
        // when its length fields add up to the command's size, so zero rejections show the lengths
        // are byte counts.
        Create(_server.Port).WritePurchaseData(new VerificationData("gold_pack_ö", new string('ö', 150), "transaction", "jörg@example.org", true, PurchaseType.Consumable, BillingVerificator.ActiveStore));

        Assert.True(Run(() => _results.Count == 1, 4f));
        Assert.Equal(0, _server.Rejected);
    }

    [Fact]
    public void TwoPurchasesWithOneTokenAreWrittenOnce()
    {
        var verificator = Create(_server.Port);
        var first = Purchase("token-twice");
        verificator.WritePurchaseData(first);
        // A second object with the same token. Every result carrying the first object shows that
        // this second write was dropped.
        verificator.WritePurchaseData(Purchase("token-twice"));

        Run(() => false, 4f);
        Assert.NotEmpty(_results);
        Assert.All(_results, r => Assert.Same(first, r.Value));
    }

    [Fact]
    public void QueueAndRegisteredPaymentsSurviveRestart()
    {
        var verificator = Create(_server.Port);
        var registered = Purchase("token-registered");
        verificator.WritePurchaseData(registered);
        Assert.True(Run(() => _results.Count == 1, 4f));

        verificator.WritePurchaseData(Purchase("token-queued"));
        // Destroy takes effect only at the end of the frame in Unity. Deactivating first stops the
        // old verificator before the new one is created.
        verificator.gameObject.SetActive(false);
        UnityEngine.Object.Destroy(verificator.gameObject);
        _results.Clear();

        // The new verificator gets back both purchases: the registered one keeps its payment id,
        // and the queued one is registered now.
        Create(_server.Port);

        Assert.True(Run(() => _results.Count >= 2, 4f));
        var restored = _results.Select(r => r.Value).ToList();
        Assert.Contains(restored, d => d.Token == "token-registered" && d.PaymentID == registered.PaymentID);
        Assert.Contains(restored, d => d.Token == "token-queued" && d.PaymentID > 0);
    }

    [Fact]
    public void TwoPurchasesWaitingAtRestartEachGetTheirOwnPaymentIdAndResults()
    {
        // This verificator is never set up, so neither purchase can reach a server and both stay
        // waiting.
        var verificator = new GameObject("Billing").AddComponent<BillingVerificator>();
        verificator.WritePurchaseData(Purchase("token-first"));
        verificator.WritePurchaseData(Purchase("token-second"));
        verificator.gameObject.SetActive(false);
        UnityEngine.Object.Destroy(verificator.gameObject);

        Create(_server.Port);

        Assert.True(Run(() => _results.Select(r => r.Value.Token).Distinct().Count() == 2, 6f));
        // TokenOf throws for an id the server never issued. Otherwise it proves each purchase's id
        // was registered for that purchase's own token, not swapped with the other's.
        Assert.All(_results, r => Assert.Equal(r.Value.Token, _server.TokenOf(r.Value.PaymentID)));
    }

    [Fact]
    public void WithNoAnswerTheReconnectTimerClosesTheSocketAndTriesAgain()
    {
        // Accepts connections but never answers, so every request the verificator sends goes
        // unanswered.
        var silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        var clients = new List<TcpClient>();
        Func<int> accepted = () =>
        {
            // Checking Pending avoids blocking: only connections already waiting are accepted. The
            // count returned covers every connection accepted so far.
            while (silent.Pending())
            {
                clients.Add(silent.AcceptTcpClient());
            }
            return clients.Count;
        };
        try
        {
            Create(((IPEndPoint)silent.LocalEndpoint).Port).WritePurchaseData(Purchase("token-silent"));

            // One connection within the first second, no other in the next four, then a second
            // within two more. The reconnect falls between these marks.
            Assert.True(Run(() => accepted() == 1, 1f));
            Assert.False(Run(() => accepted() > 1, 4f));
            Assert.True(Run(() => accepted() == 2, 2f));
            Assert.True(Run(() => clients[1].Available > 0, 1f));

            Func<TcpClient, byte[]> received = c =>
            {
                var buffer = new byte[4096];
                c.Client.ReceiveTimeout = 1000;
                return buffer.Take(c.Client.Receive(buffer)).ToArray();
            };
            // Both sockets got the same bytes, so the same request was sent again. The second read
            // of clients[0] can return empty only when the peer has closed it; a socket still open
            // but silent would throw at the one-second timeout. An empty read therefore shows the
            // first socket was closed.
            Assert.Equal(received(clients[0]), received(clients[1]));
            Assert.Empty(received(clients[0]));
        }
        finally
        {
            // Closes every accepted client and the listener even when an assert fails.
            clients.ForEach(c => c.Close());
            silent.Stop();
        }
    }
}
