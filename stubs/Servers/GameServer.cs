// Stand-in for the game's own server (cloud save), over LiteNetLib on 127.0.0.1. It answers the
// game's NetworkManager requests from what it was sent and what it stored, in memory:
// DateTimeSync its clock, Registration a token (the device's own, or the social account's when a
// social id comes with it; a new one the first time), LoadData the token's save (empty for a new
// player), SaveData stores the save under the token. Only a test's own setting (Unanswered) leaves a
// request without an answer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using LiteNetLib;
using LiteNetLib.Utils;
using Networking;

namespace Servers
{
    public class GameServer
    {
        private readonly EventBasedNetListener _listener = new EventBasedNetListener();
        private readonly NetManager _server;
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _deviceTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _socialTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> _saves = new Dictionary<string, byte[]>();

        public GameServer()
        {
            _server = new NetManager(_listener) { UnsyncedEvents = true, IPv6Enabled = false };
            _listener.ConnectionRequestEvent += request => request.AcceptIfKey(NetworkManager.ConnectionKey);
            _listener.NetworkReceiveEvent += OnReceive;
        }

        // The next request of this code gets no answer, as from a server too busy to answer in time.
        public CommandsCodes? Unanswered;

        public int Port
        {
            get { return _server.LocalPort; }
        }

        public void Start(int port)
        {
            if (!_server.Start(IPAddress.Loopback, IPAddress.IPv6Loopback, port))
                throw new InvalidOperationException("Game server could not listen on port " + port);
            Console.WriteLine("Game server on 127.0.0.1:" + Port);
        }

        public void Stop()
        {
            _server.Stop();
        }

        private void OnReceive(NetPeer peer, NetPacketReader reader, byte channel, DeliveryMethod method)
        {
            var code = (CommandsCodes)reader.GetByte();
            int id = reader.GetInt();
            string token = reader.GetString();
            byte[] data = reader.GetBytesWithLength();
            reader.Recycle();
            if (code == Unanswered)
            {
                Unanswered = null;
                return;
            }

            byte[] reply;
            bool ok;
            lock (_lock)
                ok = Answer(code, token, data, out reply);

            var writer = new NetDataWriter();
            writer.Put(id);
            writer.Put(ok);
            writer.PutBytesWithLength(reply ?? new byte[0]);
            peer.Send(writer, DeliveryMethod.ReliableOrdered);
        }

        private bool Answer(CommandsCodes code, string token, byte[] data, out byte[] reply)
        {
            reply = null;
            switch (code)
            {
                case CommandsCodes.DateTimeSync:
                    reply = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                    return true;
                case CommandsCodes.Registration:
                    string deviceUid, socialId;
                    using (var dataReader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
                    {
                        deviceUid = dataReader.ReadString();
                        socialId = dataReader.ReadString();
                    }
                    reply = Encoding.UTF8.GetBytes(socialId.Length > 0
                        ? TokenOf(_socialTokens, socialId)
                        : TokenOf(_deviceTokens, deviceUid));
                    return true;
                case CommandsCodes.LoadData:
                    if (!_saves.TryGetValue(token, out reply))
                        reply = new byte[0];
                    return true;
                case CommandsCodes.SaveData:
                    if (!_deviceTokens.ContainsValue(token) && !_socialTokens.ContainsValue(token))
                        return false;
                    _saves[token] = data;
                    return true;
                default:
                    return false;
            }
        }

        private static string TokenOf(Dictionary<string, string> tokens, string key)
        {
            string token;
            if (!tokens.TryGetValue(key, out token))
            {
                token = Guid.NewGuid().ToString("N");
                tokens[key] = token;
            }
            return token;
        }
    }
}
