/*
 * Drives a billing exchange over a non-blocking socket, so no call waits on the network. Setup
 * must come first with the endpoint. Connect starts the connect, and the caller polls Update until
 * OnSocketAvailable says the command can be written. Further Update calls collect the answer,
 * strip its header, close the socket and pass the body to OnDataReceived. A failed connect, send
 * or receive, or a close by the peer, releases the socket and raises OnSocketRelease instead.
 * IsBusy reads true from Connect until either kind of release.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace GALMEZA.Billing.Verification
{
    // One TCP connection per command: Connect, Write the command, read its one answer, close.
    // A frame on the wire is a big-endian u16 total length (these two bytes included), then the bytes.
    // Update pumps the socket without blocking and raises the events on the caller's (main) thread.
    public class BillingSocketWrapper
    {
        private const int HEADER_SIZE = 2;

        private ConnectionInfo _connectionInfo;
        private Socket _socket;
        private bool _isConnected;
        private bool _connectFailed;
        /// <summary>
        /// Holds 65535 bytes, the largest total a u16 header can state, so a single frame fits
        /// without growing the buffer.
        /// </summary>
        private byte[] _answerBuffer = new byte[ushort.MaxValue];
        private int _answerLength;

        public event Action<byte[]> OnDataReceived;
        public event Action OnSocketAvailable;
        public event Action OnSocketRelease;

        public bool IsBusy
        {
            get
            {
                return _socket != null;
            }
        }

        public void Setup(ConnectionInfo info)
        {
            _connectionInfo = info;
        }

        public void Connect()
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            _socket.Blocking = false;
            // These are reset on each connection so that flags and received bytes from an earlier
            // command cannot carry over into this one.
            _isConnected = false;
            _connectFailed = false;
            _answerLength = 0;

            try
            {
                _socket.Connect(IPAddress.Parse(_connectionInfo.IPAddress), _connectionInfo.Port);
            }
            catch (SocketException e)
            {
                // A non-blocking connect normally throws WouldBlock or InProgress while it is
                // under way. Only other codes mark it as failed, and the next Update then releases
                // the socket.
                _connectFailed = e.SocketErrorCode != SocketError.WouldBlock && e.SocketErrorCode != SocketError.InProgress;
            }
        }

        public void Write(byte[] data)
        {
            byte[] frame = new byte[data.Length + HEADER_SIZE];
            // The length counts the header itself. For example, a 3-byte command gives a 5-byte
            // frame with header bytes 0x00 and 0x05.
            frame[0] = (byte)(frame.Length >> 8);
            frame[1] = (byte)frame.Length;
            Buffer.BlockCopy(data, 0, frame, HEADER_SIZE, data.Length);

            try
            {
                _socket.Send(frame);
            }
            catch (SocketException)
            {
                // On a send error the socket is closed and OnSocketRelease is raised, so no answer
                // is waited for.
                Release();
            }
        }

        public void CloseSocket()
        {
            if (_socket != null)
            {
                _socket.Close();
            }

            _socket = null;
        }

        public void Update()
        {
            if (_socket == null)
            {
                return;
            }

            if (!_isConnected)
            {
                // Zero-timeout polls never block. An error state means the connect failed, and
                // writability means it completed.
                if (_connectFailed || _socket.Poll(0, SelectMode.SelectError))
                {
                    Release();
                }
                else if (_socket.Poll(0, SelectMode.SelectWrite))
                {
                    _isConnected = true;
                    if (OnSocketAvailable != null)
                    {
                        OnSocketAvailable();
                    }
                }

                return;
            }

            try
            {
                if (!_socket.Poll(0, SelectMode.SelectRead))
                {
                    return;
                }

                // Appends after the bytes already held, so an answer that is split across several
                // reads is reassembled.
                int received = _socket.Receive(_answerBuffer, _answerLength, _answerBuffer.Length - _answerLength, SocketFlags.None);
                // Reading zero bytes from a readable socket means the server closed the
                // connection.
                if (received == 0)
                {
                    Release();
                    return;
                }

                _answerLength += received;
            }
            catch (SocketException)
            {
                Release();
                return;
            }

            // Until both header bytes have arrived, int.MaxValue keeps the completion check false.
            // For example, header 0x00 0x07 means 7 bytes in all, which is a 5-byte body.
            int frameLength = _answerLength < HEADER_SIZE ? int.MaxValue : (_answerBuffer[0] << 8) | _answerBuffer[1];
            if (_answerLength >= frameLength)
            {
                byte[] answer = new byte[frameLength - HEADER_SIZE];
                Buffer.BlockCopy(_answerBuffer, HEADER_SIZE, answer, 0, answer.Length);
                // The socket is released before OnDataReceived runs, so a handler sees IsBusy as
                // false and may Connect for the next command.
                Release();

                if (OnDataReceived != null)
                {
                    OnDataReceived(answer);
                }
            }
        }

        private void Release()
        {
            CloseSocket();

            if (OnSocketRelease != null)
            {
                OnSocketRelease();
            }
        }
    }
}
