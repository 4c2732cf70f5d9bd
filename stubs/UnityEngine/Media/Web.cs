// Stand-in for the Unity engine (headless): WWWForm and UnityWebRequest (real HTTP to the hosts mapped by Headless.MapUrl)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in fields) sb.Append(sb.Length > 0 ? "&" : "").Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        volatile byte[] bytes;
        public byte[] data => bytes;
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        internal virtual void Complete(byte[] b) { bytes = b; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D tex;
        /// <summary>
        /// The readable flag is ignored.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }
        public Texture2D texture => tex;
        public static Texture2D GetContent(UnityWebRequest www) => ((DownloadHandlerTexture)www.downloadHandler).texture;

        // Size from the PNG IHDR or the JPEG SOF header; other data gives the engine's 8x8 "bad image" texture.
        internal override void Complete(byte[] b)
        {
            // Only the width and height come from the bytes, and the texture holds no decoded
            // pixels. Unity decodes the image into the texture.
            tex = ImageSize(b, out int w, out int h) ? new Texture2D(w, h) : new Texture2D(8, 8);
            tex.name = "";
            base.Complete(b);
        }

        internal static bool ImageSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b == null) return false;
            int U16(int i) => b[i] << 8 | b[i + 1];
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G' && b[12] == 'I' && b[13] == 'H' && b[14] == 'D' && b[15] == 'R')
            {
                w = U16(16) << 16 | U16(18); h = U16(20) << 16 | U16(22);
                return w > 0 && h > 0;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            for (int i = 2; i + 3 < b.Length;)
            {
                if (b[i] != 0xFF) return false;
                int m = b[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                if (m == 0xD9 || m == 0xDA) return false;
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    if (i + 8 >= b.Length) return false;
                    h = U16(i + 5); w = U16(i + 7);
                    return w > 0 && h > 0;
                }
                i += 2 + U16(i + 2);
            }
            return false;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.isDone ? 1 : webRequest.downloadProgress;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture(true) };
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };

        public string url, method;
        public int timeout; // seconds, 0 = none
        public DownloadHandler downloadHandler;
        byte[] body;
        string contentType;
        readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
        volatile Dictionary<string, string> responseHeaders;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        long received, expected = -1, code;
        volatile bool done;
        volatile string err;
        UnityWebRequestAsyncOperation op;

        public UnityWebRequest(string url) : this(url, kHttpVerbGET) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, kHttpVerbPOST)
        { downloadHandler = new DownloadHandlerBuffer(), body = formData.data, contentType = formData.headers["Content-Type"] };

        public void SetRequestHeader(string name, string value)
        {
            if (op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be altered");
            if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = value;
            else requestHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        public bool isDone => done;
        public string error => done ? err : null;
        public Result result => !done ? Result.InProgress : err == null ? Result.Success : code >= 400 ? Result.ProtocolError : Result.ConnectionError;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public long responseCode => Interlocked.Read(ref code);
        public ulong downloadedBytes => (ulong)Interlocked.Read(ref received);
        public float downloadProgress
        {
            get
            {
                if (done) return 1;
                long e = Interlocked.Read(ref expected);
                return e > 0 ? Math.Min(1f, (float)Interlocked.Read(ref received) / e) : 0;
            }
        }

        public string GetResponseHeader(string name)
        {
            var h = responseHeaders;
            return h != null && h.TryGetValue(name, out var v) ? v : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            string mapped = url == null ? null : Headless.MapUrl(url);
            if (mapped == null) Finish(url == null ? "Malformed URL" : "Cannot resolve destination host", null);
            else Task.Run(() => Run(url, mapped));
            return op;
        }

        async Task Run(string logical, string target)
        {
            byte[] got = null;
            string m = method;
            byte[] b = body;
            try
            {
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token);
                if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
                for (int redirects = 0; ; redirects++)
                {
                    var req = new HttpRequestMessage(new HttpMethod(m), target);
                    foreach (var h in requestHeaders) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    if (b != null || m == kHttpVerbPOST)
                    {
                        req.Content = new ByteArrayContent(b ?? new byte[0]);
                        if (contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    using var resp = await client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cts.Token);
                    int status = (int)resp.StatusCode;
                    // Redirects are followed here, each hop through the host map, so nothing leaves this machine.
                    if (status >= 300 && status < 400 && resp.Headers.Location != null && redirects < 32)
                    {
                        logical = new Uri(new Uri(logical), resp.Headers.Location).ToString();
                        target = Headless.MapUrl(logical);
                        if (target == null) { Finish("Cannot resolve destination host", null); return; }
                        if (status == 303 || ((status == 301 || status == 302) && m == kHttpVerbPOST)) { m = kHttpVerbGET; b = null; }
                        continue;
                    }
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    responseHeaders = headers;
                    Interlocked.Exchange(ref code, status);
                    Interlocked.Exchange(ref expected, resp.Content.Headers.ContentLength ?? -1);
                    var ms = new MemoryStream();
                    using (var s = await resp.Content.ReadAsStreamAsync(cts.Token))
                    {
                        var buf = new byte[16384];
                        for (int n; (n = await s.ReadAsync(buf, 0, buf.Length, cts.Token)) > 0;) { ms.Write(buf, 0, n); Interlocked.Add(ref received, n); }
                    }
                    got = ms.ToArray();
                    Finish(status >= 400 ? $"HTTP/{resp.Version.Major}.{resp.Version.Minor} {status} {resp.ReasonPhrase}" : null, got);
                    return;
                }
            }
            catch (OperationCanceledException) { Finish(cancel.IsCancellationRequested ? "Request aborted" : "Request timeout", got); }
            catch (Exception) { Finish("Cannot connect to destination host", got); }
        }

        void Finish(string error, byte[] data)
        {
            if (done) return;
            err = error;
            downloadHandler?.Complete(data ?? new byte[0]);
            done = true;
        }

        public void Abort() { if (!done) cancel.Cancel(); }
        public void Dispose() { Abort(); downloadHandler?.Dispose(); }
    }
}
