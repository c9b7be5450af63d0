// Stand-in for the cross-promo statistics server: TCP on 127.0.0.1, reading the packets that
// GALMEZA.CrossPromo.PromoDirector sends for each banner shown or clicked (CrossPromoRequestStruct:
// u16 length, version, command, application id, u16 id length, banner id in UTF-16BE; lengths in
// network order). Each packet is decoded, logged and kept in Received.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servers
{
    public class StatisticsPacket
    {
        public byte[] Data;
        public int Version;
        public int Command;
        public int ApplicationId;
        public string BannerId;
    }

    public class StatisticsServer
    {
        public const int DefaultPort = 8091;

        private TcpListener _listener;

        public int Port { get; private set; }

        public ConcurrentQueue<StatisticsPacket> Received { get; } = new ConcurrentQueue<StatisticsPacket>();

        public void Start(int port = DefaultPort)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true }.Start(_listener);
            Console.WriteLine("Promo statistics server on 127.0.0.1:" + Port);
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void AcceptLoop(object listener)
        {
            var tcpListener = (TcpListener)listener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcpListener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(Read) { IsBackground = true }.Start(client);
            }
        }

        private void Read(object tcpClient)
        {
            using (var client = (TcpClient)tcpClient)
            {
                var stream = client.GetStream();
                try
                {
                    byte[] lengthBytes;
                    while ((lengthBytes = ReadExactly(stream, 2)) != null)
                    {
                        var rest = ReadExactly(stream, (lengthBytes[0] << 8 | lengthBytes[1]) - 2);
                        if (rest == null)
                        {
                            Console.WriteLine("Promo statistics: packet cut short");
                            return;
                        }
                        Decode(Concat(lengthBytes, rest));
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Promo statistics: bad packet, " + e.Message);
                }
            }
        }

        private void Decode(byte[] data)
        {
            var idLength = data[5] << 8 | data[6];
            var packet = new StatisticsPacket
            {
                Data = data,
                Version = data[2],
                Command = data[3],
                ApplicationId = data[4],
                BannerId = Encoding.BigEndianUnicode.GetString(data, 7, idLength)
            };
            Received.Enqueue(packet);
            Console.WriteLine($"Promo statistics: version {packet.Version}, command {packet.Command}, application {packet.ApplicationId}, banner {packet.BannerId}");
        }

        // Null when the stream ends first.
        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        private static byte[] Concat(byte[] first, byte[] second)
        {
            var all = new byte[first.Length + second.Length];
            first.CopyTo(all, 0);
            second.CopyTo(all, first.Length);
            return all;
        }
    }
}
