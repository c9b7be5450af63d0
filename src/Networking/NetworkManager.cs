/*
 * Client side of the game's request and reply protocol over LiteNetLib. Send gives each request a
 * fresh id, records it with its deadline in a pending table and writes it to the server. OnReceive
 * runs from PollEvents on LiteNetLib's event queue, matches a reply by id and removes the entry
 * before calling back. PollEvents also expires overdue entries, and a disconnect fails every
 * pending one, so each request ends in at most one callback. ServerIp and ServerPort must be set
 * before Init, and PollEvents must be called regularly for any callback or timeout to happen.
 */
using System;
using System.Collections.Generic;
using LiteNetLib;
using LiteNetLib.Utils;
using UnityEngine;

namespace Networking
{
    /// <summary>
    /// The game's connection to its server over LiteNetLib. Init starts connecting to
    /// ServerIp:ServerPort without blocking; PollEvents, called from the main thread, delivers
    /// each reply to the request it answers. A request carries [code, id, token, data] and its
    /// reply [id, ok, data]; a request with no reply within its timeout, a refused one and the
    /// ones pending when the connection drops go to their onFail, if they have one.
    /// </summary>
    public class NetworkManager
    {
        public const string ConnectionKey = "GameServer";

        public static string ServerIp;
        public static int ServerPort;

        private class PendingRequest
        {
            public CmdRequest Cmd;
            public Action<byte[]> OnResult;
            public Action<string> OnFail;
            public DateTime Deadline;
        }

        private readonly EventBasedNetListener _listener = new EventBasedNetListener();
        private readonly NetManager _client;
        /// <summary>
        /// Keyed by request id; an entry leaves exactly once, on reply, refusal, timeout or
        /// disconnect.
        /// </summary>
        private readonly Dictionary<int, PendingRequest> _pending = new Dictionary<int, PendingRequest>();
        private NetPeer _server;
        private int _lastRequestId;

        public NetworkManager()
        {
            _client = new NetManager(_listener);
            _listener.NetworkReceiveEvent += OnReceive;
            _listener.PeerDisconnectedEvent += (peer, info) => FailAll("Disconnected: " + info.Reason);
            if (!_client.Start())
                throw new Exception("Failed to start the network");
        }

        public void Init()
        {
            Debug.Log($"Connecting to {ServerIp}:{ServerPort}");
            _server = _client.Connect(ServerIp, ServerPort, ConnectionKey);
        }

        public ConnectionState GetConnectionState()
        {
            return _server?.ConnectionState ?? ConnectionState.Disconnected;
        }

        public void PollEvents()
        {
            _client.PollEvents();
            var now = DateTime.UtcNow;
            // Iterates over a copy because Fail removes entries, which would break enumeration of
            // the live dictionary.
            foreach (var pair in new List<KeyValuePair<int, PendingRequest>>(_pending))
            {
                if (pair.Value.Deadline < now)
                    Fail(pair.Key, "Timed out: " + pair.Value.Cmd.Code);
            }
        }

        public void Send(CmdRequest cmd, Action<byte[]> onResult, Action<string> onFail)
        {
            // Ids start at 1 and grow with each Send; replies are matched to requests only by this
            // id.
            int id = ++_lastRequestId;
            _pending[id] = new PendingRequest
            {
                Cmd = cmd,
                OnResult = onResult,
                OnFail = onFail,
                Deadline = DateTime.UtcNow.AddSeconds(cmd.TimeoutSeconds)
            };
            var writer = new NetDataWriter();
            writer.Put((byte)cmd.Code);
            writer.Put(id);
            writer.Put(cmd.Token);
            writer.PutBytesWithLength(cmd.Data);
            // When not connected the request is failed at once, so onFail runs before Send
            // returns.
            if (GetConnectionState() == ConnectionState.Connected)
                _server.Send(writer, DeliveryMethod.ReliableOrdered);
            else
                Fail(id, "Not connected");
        }

        private void OnReceive(NetPeer peer, NetPacketReader reader, byte channel, DeliveryMethod method)
        {
            int id = reader.GetInt();
            bool ok = reader.GetBool();
            byte[] data = reader.GetBytesWithLength();
            reader.Recycle();
            PendingRequest request;
            // A reply whose id is no longer pending, such as one arriving after its timeout, is
            // dropped.
            if (!_pending.TryGetValue(id, out request))
                return;
            // A refusal goes through Fail, which removes the entry and calls onFail instead of
            // onResult.
            if (!ok)
            {
                Fail(id, request.Cmd.Code + " refused");
                return;
            }
            // Removed before onResult runs, so a later timeout or disconnect cannot fail the same
            // request too.
            _pending.Remove(id);
            request.OnResult?.Invoke(data);
        }

        private void Fail(int id, string reason)
        {
            PendingRequest request;
            if (!_pending.TryGetValue(id, out request))
                return;
            _pending.Remove(id);
            Debug.LogWarning(reason);
            request.OnFail?.Invoke(reason);
        }

        private void FailAll(string reason)
        {
            foreach (var id in new List<int>(_pending.Keys))
                Fail(id, reason);
        }
    }
}
