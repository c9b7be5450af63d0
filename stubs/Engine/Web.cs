// Stands in for the Unity engine's web requests (UnityEngine.Networking and WWW): each request goes through
// HttpClient in the background and is polled through isDone; EngineHost.Frame gives pending requests time to finish.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public partial class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient s_client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private volatile bool _done;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => _done;
        public bool isNetworkError { get; private set; }
        public bool isHttpError => _done && responseCode >= 400;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            EngineHost.TrackWeb(Task.Run(Send));
            return new UnityWebRequestAsyncOperation(this);
        }

        private async Task Send()
        {
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(method), url))
                using (var cancel = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromSeconds(100)))
                {
                    using (var response = await s_client.SendAsync(request, cancel.Token))
                    {
                        responseCode = (long)response.StatusCode;
                        var data = await response.Content.ReadAsByteArrayAsync();
                        if (downloadHandler != null)
                        {
                            downloadHandler._data = data;
                        }
                        if (!response.IsSuccessStatusCode)
                        {
                            error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host: " + e.Message;
            }
            _done = true;
        }

        public void Dispose()
        {
        }
    }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }

        internal override bool IsDone()
        {
            return webRequest.isDone;
        }
    }

    public partial class DownloadHandler : IDisposable
    {
        internal volatile byte[] _data;

        public byte[] data => _data;
        public string text => _data == null ? null : Encoding.UTF8.GetString(_data);

        public void Dispose()
        {
        }
    }

    public sealed partial class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed partial class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture()
        {
        }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                return data != null && t.LoadImage(data) ? t : null;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return (www.downloadHandler as DownloadHandlerTexture)?.texture;
        }
    }

    public static partial class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly UnityWebRequest _request;

        public WWW(string url)
        {
            _request = UnityWebRequest.Get(url);
            _request.SendWebRequest();
        }

        public bool isDone => _request.isDone;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? _request.error : null;
        public string text => isDone ? _request.downloadHandler.text ?? "" : "";

        public void Dispose()
        {
        }
    }
}
