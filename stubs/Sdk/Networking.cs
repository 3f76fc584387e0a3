// Stands in for UnityEngine.Networking.UnityWebRequest and UnityEngine.WWW: a real HTTP GET (System.Net.Http) or a file read; env WHALE_HOSTS maps host names to local addresses.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // One fetch: a file read (file://) at once, or an HTTP GET on a worker task.
    internal class WebFetch
    {
        private static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
        internal readonly Task task;
        public long nCode;
        public byte[] data;
        public string szError;

        public WebFetch(string szUrl)
        {
            if (szUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string szPath = szUrl.Substring(7).TrimStart('/');
                if (!(szPath.Length > 1 && szPath[1] == ':')) szPath = "/" + szPath;
                if (File.Exists(szPath)) data = File.ReadAllBytes(szPath);
                else szError = "Cannot open file " + szPath;
                task = Task.CompletedTask;
                return;
            }
            task = Fetch(MapUrl(szUrl));
        }

        public bool bDone { get { return task.IsCompleted; } }

        private async Task Fetch(string szUrl)
        {
            try
            {
                using (HttpResponseMessage res = await s_Client.GetAsync(szUrl).ConfigureAwait(false))
                {
                    nCode = (long)res.StatusCode;
                    data = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (nCode >= 400) szError = "HTTP/1.1 " + nCode + " " + res.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                szError = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
        }

        // WHALE_HOSTS="docs.google.com=127.0.0.1:8765,other.host=127.0.0.1:9000": a mapped host is asked over plain http at that address.
        public static string MapUrl(string szUrl)
        {
            string szHosts = Environment.GetEnvironmentVariable("WHALE_HOSTS");
            Uri uri;
            if (string.IsNullOrEmpty(szHosts) || !Uri.TryCreate(szUrl, UriKind.Absolute, out uri)) return szUrl;
            foreach (string szPair in szHosts.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = szPair.Split('=');
                if (kv.Length != 2 || !string.Equals(kv[0].Trim(), uri.Host, StringComparison.OrdinalIgnoreCase)) continue;
                return "http://" + kv[1].Trim() + uri.PathAndQuery;
            }
            return szUrl;
        }
    }

    // Marked done (through the engine's internal setters) when the fetch ends; a coroutine waits on it.
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(WebFetch fetch)
        {
            fetch.task.ContinueWith(t => { progress = 1f; isDone = true; }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }

    public class DownloadHandler
    {
        internal WebFetch fetch;
        public byte[] data { get { return fetch == null || !fetch.bDone ? null : fetch.data; } }
        public string text { get { byte[] b = data; return b == null ? null : Encoding.UTF8.GetString(b); } }
    }

    public class UnityWebRequest : IDisposable
    {
        private readonly string szUrl;
        private WebFetch fetch;
        public DownloadHandler downloadHandler { get; set; }

        private UnityWebRequest(string _szUrl) { szUrl = _szUrl; downloadHandler = new DownloadHandler(); }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        public AsyncOperation Send()
        {
            fetch = new WebFetch(szUrl);
            fetch.task.Wait(); // the answer comes within the frame that asks, so runs repeat exactly
            downloadHandler.fetch = fetch;
            return new UnityWebRequestAsyncOperation(fetch);
        }

        public string error { get { return fetch != null && fetch.bDone ? fetch.szError : null; } }
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Networking.WebFetch fetch;

        public WWW(string url) { fetch = new Networking.WebFetch(url); }
        public override bool keepWaiting { get { return !fetch.bDone; } }
        public bool isDone { get { return fetch.bDone; } }

        public string error { get { return isDone ? fetch.szError : null; } }

        public AudioClip GetAudioClip()
        {
            if (!isDone || fetch.szError != null || fetch.data == null || fetch.data.Length == 0) return null;
            // Any non-empty download gives an empty AudioClip here, unlike Unity, which decodes
            // the downloaded audio.
            return new AudioClip();
        }

        public void Dispose() { }
    }
}
