/*
 * Sends store purchases to a billing server for verification over a socket wrapper and reports
 * results through OnVerificationResult. A purchase goes into _writeQueue and becomes a register
 * command in the message queue. The payment ID the server returns then triggers a verify command,
 * and each reply is matched to the head of the message queue. Three timers keep things moving: one
 * re-pumps the queues, one closes a stalled connection, and one re-verifies payments told to try
 * again. Pending purchases and known payment IDs are saved to PlayerPrefs and restored on enable.
 */
using LiteNetLib;
using LiteNetLib.Utils;
using GALMEZA.Billing.Verification;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    public class BillingVerificator : MonoBehaviour, IVerificator
    {
        public const StoreType ActiveStore = StoreType.GooglePlay;
        /// <summary>
        /// Seconds a connection attempt may go without a reply before it is closed and retried.
        /// </summary>
        private const float CHECK_RECONNECT_TIME = 5f;
        /// <summary>
        /// Seconds between passes of the command check timer.
        /// </summary>
        private const float CHECK_MESSAGE_QUEUE_TIME = 1.5f;
        /// <summary>
        /// PlayerPrefs key holding the XML snapshot of pending and registered purchases.
        /// </summary>
        private const string MESSAGE_KEY = "BillingMessageQueue";

        /// <summary>
        /// Set only in Setup, in the same call that creates the timers, so a non-null value also
        /// means the timers exist.
        /// </summary>
        private ConnectionInfo _connectionInfo;
        private Timer _reconnectionTimer;
        private Timer _cmdTimer;
        private Timer _delayedPaymentsTimer;

        /// <summary>
        /// Payment IDs answered with TryAgain or restored from storage; each tick of the
        /// delayed-payments timer re-verifies them.
        /// </summary>
        private List<long> _delayedPaymentIdList = new List<long>();
        /// <summary>
        /// Purchases still waiting for the server to return a payment ID; replies are matched back
        /// to them by Token.
        /// </summary>
        private Queue<IPurchaseData> _writeQueue = new Queue<IPurchaseData>();
        /// <summary>
        /// Defaults until Setup runs; only FirstMinuteVerifyTime is read here, as the
        /// delayed-payments period.
        /// </summary>
        private VerificationTimers _timersConfig = new VerificationTimers(1f, 10 * 60, 60);

        /// <summary>
        /// Outgoing commands. Only the head is sent and each reply dequeues it, so replies must
        /// arrive in send order.
        /// </summary>
        private Queue<PaymentNetData> _messageDataQueue = new Queue<PaymentNetData>(10);
        private byte _applicationID = 3;
        /// <summary>
        /// Registered purchases keyed by server payment ID, waiting for a final result.
        /// </summary>
        private Dictionary<long, IPurchaseData> _purchaseResultsDictionary = new Dictionary<long, IPurchaseData>();

        private BillingSocketWrapper _socketWrapper = new BillingSocketWrapper();

        public event VerificationResultDelegate OnVerificationResult;

        public StoreType StoreType
        {
            get
            {
                return ActiveStore;
            }
        }

        /// <summary>
        /// Restores saved purchases into the queues first; nothing connects until Setup supplies
        /// connection info.
        /// </summary>
        private void OnEnable()
        {
            DeserializeMessageQueue();
            Verify.OnJsonLoaded += OnServersLoaded;

            _socketWrapper.OnDataReceived += OnDataReceivedHandler;
            _socketWrapper.OnSocketAvailable += OnSocketAvailableHandler;
            _socketWrapper.OnSocketRelease += OnSocketReleaseHandler;
        }

        /// <summary>
        /// Saves pending work before unsubscribing, so it survives the component being disabled or
        /// destroyed.
        /// </summary>
        private void OnDisable()
        {
            SerializeMessageQueue();
            Verify.OnJsonLoaded -= OnServersLoaded;

            _socketWrapper.OnDataReceived -= OnDataReceivedHandler;
            _socketWrapper.OnSocketAvailable -= OnSocketAvailableHandler;
            _socketWrapper.OnSocketRelease -= OnSocketReleaseHandler;
        }

        /// <summary>
        /// Duplicates are detected by PaymentNetData ID (a token or payment ID text), so queuing
        /// the same register or verify request again is ignored while one is pending.
        /// </summary>
        public void AddCommand(PaymentNetData data)
        {
            if (data == null)
            {
                return;
            }

            if (!_messageDataQueue.Contains(data))
            {
                _messageDataQueue.Enqueue(data);
            }
        }

        /// <summary>
        /// Skips a purchase that is already queued, whether by reference or by Token. The command
        /// is built from the queue head via Peek, which is the new entry only when the queue was
        /// empty beforehand. The message queue then dedupes by that head's token. Each accepted
        /// write is persisted and triggers a connection attempt.
        /// </summary>
        public void WritePurchaseData(IPurchaseData data)
        {
            if (data == null)
            {
                Debug.Log("CAN'T WRITE EMPTY DATA!");
                return;
            }

            var queueList = _writeQueue.ToList();

            if (!_writeQueue.Contains(data) && queueList.Find(d => d.Token.Equals(data.Token)) == null)
            {
                _writeQueue.Enqueue(data);

                var purchaseData = _writeQueue.Peek();
                byte[] commandBytes = purchaseData.ToBytes(_applicationID);
                PaymentNetData writeData = new PaymentNetData(purchaseData.Token, commandBytes);

                AddCommand(writeData);

                Debug.Log("###### [BillingManager] -> WritePurchaseData messageQueue length : " + _messageDataQueue.Count);
                SerializeMessageQueue();
                RequestVerification();
            }
        }

        /// <summary>
        /// Replaces the timers and the server address, and closes a socket still busy with the
        /// previous connection.
        /// </summary>
        public void Setup(byte applicationID, VerificationTimers timersConfig, ConnectionInfo info)
        {
            _timersConfig = timersConfig;
            _connectionInfo = info;
            _applicationID = applicationID;
            _socketWrapper.Setup(info);

            SetupTimers();

            if (_socketWrapper.IsBusy)
            {
                _socketWrapper.CloseSocket();
            }
        }

        // The server config names the billing server and the verification timers.
        private void OnServersLoaded(bool isLoaded)
        {
            // A failed load keeps the current setup, and the existing application ID is reused.
            if (isLoaded)
            {
                var timers = Verify.Instance.Timers;
                var server = Verify.Instance.PrimaryBillingServer;
                Setup(_applicationID, new VerificationTimers(timers.VerifyPaymentTime, timers.VerifyDelayPaymentTime, timers.FirstMinuteVerifyTime), new ConnectionInfo(server.IPAdress, server.Port));
            }
        }

        /// <summary>
        /// Stops the old timers before replacing them so no earlier coroutine keeps calling back.
        /// The reconnect timer is one-shot and is started only by RequestVerification; the other
        /// two repeat from this point on.
        /// </summary>
        private void SetupTimers()
        {
            if (_reconnectionTimer != null)
            {
                _reconnectionTimer.Stop();
            }
            if (_cmdTimer != null)
            {
                _cmdTimer.Stop();
            }
            if (_delayedPaymentsTimer != null)
            {
                _delayedPaymentsTimer.Stop();
            }

            _reconnectionTimer = new BasicTimer(this, OnReconnectTimer, false, CHECK_RECONNECT_TIME);
            _cmdTimer = new BasicTimer(this, OnCMDCheckTimer, true, CHECK_MESSAGE_QUEUE_TIME);
            _delayedPaymentsTimer = new BasicTimer(this, OnDelayedPaymentsTimer, true, _timersConfig.FirstMinuteVerifyTime);

            _cmdTimer.Run();
            _delayedPaymentsTimer.Run();
        }

        /// <summary>
        /// Connects only when the socket is idle, a message is pending and Setup has run. The
        /// one-shot reconnect timer starts alongside, so a silent connection is closed and retried
        /// after 5 seconds.
        /// </summary>
        private void RequestVerification()
        {
            if (!_socketWrapper.IsBusy)
            {
                if (_messageDataQueue != null && _messageDataQueue.Count > 0)
                {
                    if (_connectionInfo != null)
                    {
                        _reconnectionTimer.Run();
                        _socketWrapper.Connect();
                    }
                }
            }
        }

        /// <summary>
        /// Advances the socket wrapper once per frame.
        /// </summary>
        private void Update()
        {
            _socketWrapper.Update();
        }

        private void OnSocketReleaseHandler()
        {
        }

        /// <summary>
        /// Sends the head message without removing it; it leaves the queue only when a reply
        /// arrives.
        /// </summary>
        private void OnSocketAvailableHandler()
        {
            if (_messageDataQueue != null && _messageDataQueue.Count > 0)
            {
                var data = _messageDataQueue.Peek();
                if (data != null)
                {
                    _socketWrapper.Write(data.CommandData);
                }
            }
        }

        /// <summary>
        /// Every reply, even a null one, consumes the head message, since that is the command it
        /// answers. Byte 0 is the command code. A register reply carries the payment ID from byte
        /// 1. A verify reply carries the status at byte 1 and the payment ID from byte 2.
        /// </summary>
        private void OnDataReceivedHandler(byte[] answerDataBytes)
        {
            // A reply arrived, so the pending reconnect is cancelled.
            _reconnectionTimer.Stop();
            var sentData = _messageDataQueue.Dequeue();

            if (answerDataBytes != null)
            {
                byte commandCode = answerDataBytes[0];
                Debug.Log("###### [BillingManager] -> SendPaymentRequest commandCode : " + commandCode);

                if (commandCode == (byte)Commands.RegisterTransactionAndReturnPaymentID)
                {
                    long paymentID = ConversionRules.GetLongFromBytes(answerDataBytes, 1);

                    Debug.Log("###### [BillingManager] -> SendPaymentRequest paymentId : " + paymentID);

                    // For register commands sentData.ID is the purchase token, which is used to
                    // find the purchase.
                    OnServerRegisterTransactionCallback(paymentID, sentData.ID);
                }
                else if (commandCode == (byte)Commands.VerifyTransactionCommand)
                {
                    byte purchaseStatus = answerDataBytes[1];
                    long paymentID = ConversionRules.GetLongFromBytes(answerDataBytes, 2);

                    Debug.Log("###### [BillingManager] -> SendPaymentRequest purchaseStatus : " + purchaseStatus);

                    OnServerVerificationResultCallback(paymentID, purchaseStatus);
                }
            }
        }

        /// <summary>
        /// Re-verifies every registered payment as a non-subscription.
        /// </summary>
        public void VerifyProducts()
        {
            foreach (var v in _purchaseResultsDictionary.Keys)
            {
                VerifyProduct(v, false);
            }
        }

        /// <summary>
        /// Builds one command byte (subscription or transaction verify) followed by the payment ID
        /// bytes. It queues the command with the payment ID text as its ID, so repeat requests for
        /// the same payment collapse, and then tries to connect.
        /// </summary>
        public void VerifyProduct(long paymentId, bool isSubscription)
        {
            Debug.Log("###### [BillingManager] -> VerifyProduct paymentId : " + paymentId);

            int dataLength = 1;
            byte[] idBytes = ConversionRules.LongToBytes(paymentId);
            dataLength += idBytes.Length;

            byte[] sendData = null;

            using (MemoryStream stream = new MemoryStream(dataLength))
            {
                stream.WriteByte((isSubscription ? (byte)Commands.VerifySubscription : 
                    (byte)Commands.VerifyTransactionCommand));
                stream.Write(idBytes, 0, idBytes.Length);
                sendData = Utils.EncryptCommand(stream.GetBuffer());
            }
            if (sendData != null)
            {
                PaymentNetData writeData = new PaymentNetData(paymentId.ToString(), sendData);
                AddCommand(writeData);
            }

            RequestVerification();
        }

        /// <summary>
        /// Takes the purchase out of the write queue by token; First throws if none matches. A
        /// negative payment ID resubmits the purchase for registration. Otherwise the ID is stored
        /// on the purchase, recorded in the dictionary, and a verify command follows.
        /// </summary>
        private void OnServerRegisterTransactionCallback(long paymentID, string token)
        {
            var purchaseData = _writeQueue.First(d => d.Token == token);
            _writeQueue = new Queue<IPurchaseData>(_writeQueue.Where(d => d != purchaseData));

            if (paymentID < 0)
            {
                WritePurchaseData(purchaseData);
            }
            else
            {
                purchaseData.PaymentID = paymentID;

                if (!_purchaseResultsDictionary.ContainsKey(paymentID))
                {
                    _purchaseResultsDictionary.Add(paymentID, purchaseData);
                }

                VerifyProduct(paymentID, purchaseData.Type == PurchaseType.Subscription);
            }
        }

        /// <summary>
        /// The purchase is looked up before the result handlers run, so the event still carries it
        /// after Error or Success removes it. Unknown payment IDs raise no event. Status values
        /// outside the three cases reach only the event.
        /// </summary>
        private void OnServerVerificationResultCallback(long paymentID, byte purchaseStatus)
        {
            IPurchaseData purchaseData = null;
            if (_purchaseResultsDictionary.ContainsKey(paymentID))
            {
                purchaseData = _purchaseResultsDictionary[paymentID];
            }

            switch ((VerificationResult)purchaseStatus)
            {
                case VerificationResult.Error:
                {
                    VerificationError(paymentID);
                    break;
                }
                case VerificationResult.TryAgain:
                {
                    VerificationTryAgain(paymentID, purchaseData);
                    break;
                }
                case VerificationResult.Success:
                {
                    VerificationSuccess(paymentID, purchaseData);
                    break;
                }
            }

            RaiseOnVerificationResult((VerificationResult)purchaseStatus, purchaseData);
        }

        /// <summary>
        /// Ends tracking of the payment and saves the smaller snapshot.
        /// </summary>
        private void VerificationSuccess(long paymentID, IPurchaseData purchaseData)
        {
            _delayedPaymentIdList.Remove(paymentID);
            _purchaseResultsDictionary.Remove(paymentID);

            SerializeMessageQueue();
        }

        /// <summary>
        /// Only records the ID; the delayed-payments timer sends the next verify.
        /// </summary>
        private void VerificationTryAgain(long paymentID, IPurchaseData purchaseData)
        {
            if (!_delayedPaymentIdList.Contains(paymentID))
            {
                _delayedPaymentIdList.Add(paymentID);
            }
        }

        /// <summary>
        /// The error is logged and the payment is then dropped from tracking like a success, so it
        /// is not retried.
        /// </summary>
        private void VerificationError(long paymentID)
        {
            Debug.LogError("###### Verify error payment id : " + paymentID);

            VerificationSuccess(paymentID, null);
        }

        /// <summary>
        /// Saves pending purchases and registered ones in a single list; the restore step tells
        /// them apart by PaymentID.
        /// </summary>
        private void SerializeMessageQueue()
        {
            var snapshotList = new List<IPurchaseData>(_writeQueue);
            foreach (var val in _purchaseResultsDictionary.Values)
            {
                snapshotList.Add(val);
            }

            BillingVerificatorSnapshot snap = new BillingVerificatorSnapshot(snapshotList);

            if (snap != null)
            {
                try
                {
                    string rawData = snap.SerializeToString();

                    PlayerPrefs.SetString(MESSAGE_KEY, rawData);
                }
                catch (Exception e)
                {
                    Debug.LogError("ERROR WITH SAVING:" + e.Message);
                }
            }
        }

        /// <summary>
        /// Entries with a positive PaymentID were already registered, so they go back into tracking
        /// and the delayed list for re-verification. The rest, including repeats of a known ID, are
        /// resubmitted through WritePurchaseData.
        /// </summary>
        private void DeserializeMessageQueue()
        {
            var rawData = PlayerPrefs.GetString(MESSAGE_KEY);
            var snap = BillingVerificatorSnapshot.From(rawData);

            foreach (var item in snap.Data)
            {
                if (item.PaymentID > 0 && !_purchaseResultsDictionary.ContainsKey(item.PaymentID))
                {
                    _purchaseResultsDictionary.Add(item.PaymentID, item);

                    if (!_delayedPaymentIdList.Contains(item.PaymentID))
                    {
                        _delayedPaymentIdList.Add(item.PaymentID);
                    }
                }
                else
                {
                    WritePurchaseData(item);
                }
            }
        }

        /// <summary>
        /// Each tick passes the oldest pending purchase through WritePurchaseData, which moves it
        /// to the back of the write queue and queues a register command for the new head. It then
        /// retries connecting.
        /// </summary>
        private void OnCMDCheckTimer(Timer timer)
        {
            if (_writeQueue != null)
            {
                if (_writeQueue.Count > 0)
                {
                    WritePurchaseData(_writeQueue.Dequeue());
                }
            }

            RequestVerification();
        }

        /// <summary>
        /// Fires 5 seconds after a connection attempt that got no reply: it drops the busy socket
        /// and starts over.
        /// </summary>
        private void OnReconnectTimer(Timer timer)
        {
            if (_socketWrapper.IsBusy)
            {
                _socketWrapper.CloseSocket();
            }

            RequestVerification();
        }

        /// <summary>
        /// Sends a non-subscription verify for each delayed payment; AddCommand skips IDs already
        /// waiting.
        /// </summary>
        private void OnDelayedPaymentsTimer(Timer timer)
        {
            foreach (var v in _delayedPaymentIdList)
            {
                VerifyProduct(v, false);
            }
        }

        /// <summary>
        /// Results for payments with no known purchase are dropped here.
        /// </summary>
        public void RaiseOnVerificationResult(VerificationResult result, IPurchaseData data)
        {
            if (data == null)
            {
                return;
            }

            if (OnVerificationResult != null)
            {
                OnVerificationResult(result, data);
            }
        }
    }

    /// <summary>
    /// An XML-serializable list of purchases. Only VerificationData items carry over; other
    /// IPurchaseData types become null entries.
    /// </summary>
    [Serializable]
    public class BillingVerificatorSnapshot
    {
        public List<VerificationData> Data;

        public BillingVerificatorSnapshot(List<IPurchaseData> data)
        {
            Data = new List<VerificationData>();

            foreach (var d in data)
            {
                Data.Add(d as VerificationData);
            }
        }

        /// <summary>
        /// Returns the UTF-8 XML text, or an empty string if serialization throws.
        /// </summary>
        public string SerializeToString()
        {
            try
            {
                string rawResult = string.Empty;

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    XmlSerializer ser = new XmlSerializer(typeof(List<VerificationData>));
                    ser.Serialize(memoryStream, Data);
                    rawResult = Encoding.UTF8.GetString(memoryStream.ToArray());
                }

                return rawResult;
            }
            catch (Exception e)
            {
                Debug.Log("serialization err:" + e);
                return string.Empty;
            }
        }

        /// <summary>
        /// Empty, null or unreadable text yields an empty snapshot, so callers always get a
        /// non-null Data list.
        /// </summary>
        public static BillingVerificatorSnapshot From(string rawData)
        {
            if (!string.IsNullOrEmpty(rawData))
            {
                try
                {
                    byte[] byteArray = Encoding.UTF8.GetBytes(rawData);
                    XmlSerializer ser = new XmlSerializer(typeof(List<VerificationData>));

                    using (MemoryStream memoryStream = new MemoryStream(byteArray))
                    {
                        List<VerificationData> result = ser.Deserialize(memoryStream) as List<VerificationData>;
                        var listPurchaseData = new List<IPurchaseData>();
                        foreach (var val in result)
                        {
                            listPurchaseData.Add(val);
                        }

                        return new BillingVerificatorSnapshot(listPurchaseData);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("deserialization err:" + e);
                }
            }

            return new BillingVerificatorSnapshot(new List<IPurchaseData>());
        }
    }
}
