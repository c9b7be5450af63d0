// Stand-in for the game's web server: HTTP on 127.0.0.1, serving the files under its root folder
// (WebRoot beside the binaries by default): the server config "RaftConfig" read by Verify, the
// cross-promo configs under CrossPromo/ and their banner images. A missing file answers 404.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Servers
{
    public class WebServer
    {
        public const int DefaultPort = 8080;

        private readonly string _root;
        private HttpListener _listener;

        public WebServer(string root = null)
        {
            _root = root ?? Path.Combine(AppContext.BaseDirectory, "WebRoot");
        }

        public int Port { get; private set; }

        // The paths asked for, in order, e.g. "/CrossPromo/island.png".
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        // Port 0 takes a free port.
        public void Start(int port = DefaultPort)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            _listener = new HttpListener();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            Port = port;
            new Thread(ServeLoop) { IsBackground = true }.Start(_listener);
            Console.WriteLine($"Web server on 127.0.0.1:{Port}, serving {_root}");
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void ServeLoop(object listener)
        {
            var httpListener = (HttpListener)listener;
            while (httpListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = httpListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                Serve(context);
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            Requests.Enqueue(path);
            var file = Path.Combine(_root, path.TrimStart('/'));
            using (var response = context.Response)
            {
                if (!File.Exists(file))
                {
                    response.StatusCode = 404;
                    Console.WriteLine($"Web server: {path} not found");
                    return;
                }
                var body = File.ReadAllBytes(file);
                response.ContentType = file.EndsWith(".png") ? "image/png" : "text/plain";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                Console.WriteLine($"Web server: {path} ({body.Length} bytes)");
            }
        }
    }
}
