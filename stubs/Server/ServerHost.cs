// Stand-in for the app's web servers and the Photon chat service: one HttpListener serving every host's paths on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    public static class ServerHost
    {
        // dataDir must be writable: the per-user state (favourites, history, views, reports) is saved there.
        public static IDisposable Start(int port, string dataDir) => new Host(port, dataDir);
    }

    sealed class Host : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Api api;
        readonly Chat chat = new Chat();

        public Host(int port, string dataDir)
        {
            api = new Api(new Store(dataDir));
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(Loop);
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                Reply r = ctx.Request.Url.AbsolutePath.StartsWith("/chat/") ? chat.Handle(new Req(ctx.Request))
                    : api.Handle(new Req(ctx.Request));
                res.StatusCode = r.Status;
                res.ContentType = r.Type;
                res.ContentLength64 = r.Body.Length;
                res.OutputStream.Write(r.Body);
            }
            catch (Exception e)
            {
                try { res.StatusCode = 500; res.OutputStream.Write(Encoding.UTF8.GetBytes(e.Message)); } catch { }
            }
            finally { try { res.Close(); } catch { } }
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch { }
        }
    }

    // A request's path and its form fields (query string, url-encoded or multipart body); repeated names keep every value.
    sealed class Req
    {
        public readonly string Path;
        readonly Dictionary<string, List<string>> fields = new Dictionary<string, List<string>>();

        public Req(HttpListenerRequest r)
        {
            Path = r.Url.AbsolutePath;
            AddEncoded(r.Url.Query.TrimStart('?'));
            if (!r.HasEntityBody) return;
            string body;
            using (var rd = new StreamReader(r.InputStream, Encoding.UTF8)) body = rd.ReadToEnd();
            var type = r.ContentType ?? "";
            var boundary = Regex.Match(type, "boundary=\"?([^\";]+)");
            if (type.StartsWith("multipart/form-data") && boundary.Success) AddMultipart(body, "--" + boundary.Groups[1].Value);
            else AddEncoded(body);
        }

        void Put(string k, string v)
        {
            if (!fields.TryGetValue(k, out var l)) fields[k] = l = new List<string>();
            l.Add(v);
        }

        void AddEncoded(string s)
        {
            foreach (var pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int i = pair.IndexOf('=');
                Put(WebUtility.UrlDecode(i < 0 ? pair : pair[..i]), i < 0 ? "" : WebUtility.UrlDecode(pair[(i + 1)..]));
            }
        }

        void AddMultipart(string body, string boundary)
        {
            foreach (var part in body.Split(boundary))
            {
                int h = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var name = h < 0 ? null : Regex.Match(part[..h], "name=\"([^\"]*)\"");
                if (name == null || !name.Success) continue;
                var v = part[(h + 4)..];
                Put(name.Groups[1].Value, v.EndsWith("\r\n") ? v[..^2] : v);
            }
        }

        public string this[string name] => fields.TryGetValue(name, out var l) ? l[0] : null;
        public List<string> All(string name) => fields.TryGetValue(name, out var l) ? l : new List<string>();
    }

    sealed record Reply(int Status, string Type, byte[] Body)
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        public static Reply Json(JsonNode n, int status = 200) => new Reply(status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(n.ToJsonString(Options)));
        public static Reply Text(int status, string text) => new Reply(status, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(text));
    }

    static class Program
    {
        // dotnet run --project stubs/Server -- [--port N] [--data FOLDER]; the port defaults to env SERVER_PORT or 5080,
        // the data to the copy of data/ beside the built program (so the state file never lands in the source tree).
        static void Main(string[] args)
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("SERVER_PORT"), out var p) ? p : 5080;
            string data = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--data") data = Path.GetFullPath(args[++i]);
            }
            using (ServerHost.Start(port, data))
            {
                Console.WriteLine($"listening on http://127.0.0.1:{port}");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
