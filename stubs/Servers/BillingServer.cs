// Stand-in for the billing verification server: TCP on 127.0.0.1, one frame in and one frame out per command
// (GALMEZA.Billing.Verification.BillingSocketWrapper's framing). A registration answers a new payment id, or -1
// when it cannot be read or names no token. A verification answers Error for an unknown payment and TryAgain
// (not paid) otherwise; only a test's own MarkPaid call makes it answer Success.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GALMEZA.Billing.Verification;

namespace Servers
{
    public class BillingServer
    {
        public const int DefaultPort = 9096;

        private readonly Dictionary<long, bool> _paidByPaymentId = new Dictionary<long, bool>();
        private readonly Dictionary<long, string> _tokenByPaymentId = new Dictionary<long, string>();
        private TcpListener _listener;
        private long _lastPaymentId;
        private int _rejected;

        public int Port { get; private set; }

        // Registrations answered -1 so far.
        public int Rejected
        {
            get
            {
                return _rejected;
            }
        }

        public void Start(int port = DefaultPort)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start(_listener);
            Console.WriteLine("Billing server on 127.0.0.1:" + Port);
        }

        public void Stop()
        {
            _listener.Stop();
        }

        // The token that the payment was registered for.
        public string TokenOf(long paymentId)
        {
            lock (_paidByPaymentId)
            {
                return _tokenByPaymentId[paymentId];
            }
        }

        // For tests only: the store has confirmed this payment.
        public void MarkPaid(long paymentId)
        {
            lock (_paidByPaymentId)
            {
                _paidByPaymentId[paymentId] = true;
            }
        }

        private void AcceptLoop(object listener)
        {
            try
            {
                while (true)
                {
                    TcpClient client = ((TcpListener)listener).AcceptTcpClient();
                    new Thread(Serve) { IsBackground = true }.Start(client);
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(object tcpClient)
        {
            using (TcpClient client = (TcpClient)tcpClient)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] header = new byte[2];
                    while (true)
                    {
                        stream.ReadExactly(header);
                        byte[] command = new byte[((header[0] << 8) | header[1]) - header.Length];
                        stream.ReadExactly(command);

                        // The request encoding is its own inverse.
                        byte[] answer = Answer(Utils.EncryptCommand(command));
                        if (answer == null)
                        {
                            return;
                        }

                        int length = answer.Length + header.Length;
                        stream.Write(new byte[] { (byte)(length >> 8), (byte)length });
                        stream.Write(answer);
                    }
                }
                catch (Exception)
                {
                    // The client closed the connection (one command per connection) or broke the framing.
                }
            }
        }

        private byte[] Answer(byte[] command)
        {
            List<byte> answer = new List<byte>();
            switch ((Commands)command[0])
            {
                case Commands.RegisterTransactionAndReturnPaymentID:
                case Commands.RegisterSubscriptionAndReturnPaymentID:
                    answer.Add((byte)Commands.RegisterTransactionAndReturnPaymentID);
                    answer.AddRange(ConversionRules.LongToBytes(Register(command)));
                    break;
                case Commands.VerifyTransactionCommand:
                case Commands.VerifySubscription:
                    long paymentId = ConversionRules.GetLongFromBytes(command, 1);
                    answer.Add((byte)Commands.VerifyTransactionCommand);
                    answer.Add((byte)Verify(paymentId));
                    answer.AddRange(ConversionRules.LongToBytes(paymentId));
                    break;
                default:
                    return null;
            }

            return answer.ToArray();
        }

        // [cmd][email length][email][token length u16][token][product id length][product id][app id][consumable][store]
        private long Register(byte[] command)
        {
            int emailAt = 1;
            int tokenAt = emailAt + 1 + command[emailAt];
            int tokenLength = tokenAt + 1 < command.Length ? (command[tokenAt] << 8) | command[tokenAt + 1] : 0;
            int productAt = tokenAt + 2 + tokenLength;
            if (tokenLength == 0 || productAt >= command.Length || productAt + 1 + command[productAt] + 3 != command.Length)
            {
                Interlocked.Increment(ref _rejected);
                return -1;
            }

            lock (_paidByPaymentId)
            {
                _paidByPaymentId[++_lastPaymentId] = false;
                _tokenByPaymentId[_lastPaymentId] = Encoding.UTF8.GetString(command, tokenAt + 2, tokenLength);
                return _lastPaymentId;
            }
        }

        private VerificationResult Verify(long paymentId)
        {
            lock (_paidByPaymentId)
            {
                bool paid;
                if (!_paidByPaymentId.TryGetValue(paymentId, out paid))
                {
                    return VerificationResult.Error;
                }

                return paid ? VerificationResult.Success : VerificationResult.TryAgain;
            }
        }
    }
}
