// Stand-in for the servers the app and its cloud library call: the cloud API (/apiv1 and /test: login, user
// info, user assets with presigned-style upload/download URLs), the licence server (which never grants a
// licence), the shop's product list (WooCommerce v1 form, nothing is ever paid), the content host for the
// Addressables catalogs and bundles, and the sector map poster service (a blank PNG). Loopback only.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandInServers
{
    public sealed class CloudServer : IDisposable
    {
        const float DefaultMinimumGameVersion = 3.0f;

        readonly HttpListener _listener;
        readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();
        readonly ConcurrentDictionary<string, string> _refreshTokens = new ConcurrentDictionary<string, string>();
        readonly ConcurrentDictionary<string, (string user, Guid asset, string sha1)> _uploads =
            new ConcurrentDictionary<string, (string, Guid, string)>();

        public string Url { get; }
        public int Port { get; }
        public string DataFolder { get; }

        CloudServer(HttpListener listener, int port, string dataFolder)
        {
            _listener = listener;
            Port = port;
            Url = "http://127.0.0.1:" + port;
            DataFolder = dataFolder;
            Task.Run(Loop);
        }

        /// <summary>Starts listening on 127.0.0.1:port (0 picks a free port).</summary>
        public static CloudServer Start(int port, string dataFolder)
        {
            dataFolder = Path.GetFullPath(dataFolder ?? DefaultDataFolder());
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    listener.Start();
                    return new CloudServer(listener, p, dataFolder);
                }
                catch (HttpListenerException) when (port == 0 && attempt < 10)
                {
                    listener.Close();
                }
            }
        }

        /// <summary>The data folder shipped next to this source file (stubs/CloudServer/data).</summary>
        public static string DefaultDataFolder() => DataBeside();

        static string DataBeside([CallerFilePath] string source = "")
        {
            var beside = Path.Combine(Path.GetDirectoryName(source) ?? ".", "data");
            return Directory.Exists(beside) ? beside : Path.Combine(AppContext.BaseDirectory, "data");
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        public void Dispose()
        {
            try { _listener.Stop(); _listener.Close(); } catch (Exception) { }
        }

        async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext c;
                try { c = await _listener.GetContextAsync(); }
                catch (Exception) { if (!_listener.IsListening) return; continue; }
                _ = Task.Run(() => Handle(c));
            }
        }

        void Handle(HttpListenerContext c)
        {
            try
            {
                Route(c);
            }
            catch (Exception e)
            {
                try { Error(c, 500, "internal error: " + e.Message); } catch (Exception) { }
            }
        }

        void Route(HttpListenerContext c)
        {
            var method = c.Request.HttpMethod;
            var seg = c.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToArray();
            var q = c.Request.QueryString;

            if (seg.Length > 0 && (seg[0] == "apiv1" || seg[0] == "test"))
            {
                if (string.IsNullOrEmpty(c.Request.Headers["x-api-key"])) { Error(c, 403, "missing x-api-key"); return; }
                CloudApi(c, method, seg.Skip(1).ToArray());
            }
            else if (seg.Length == 3 && seg[0] == "files" && method == "GET")
            {
                if (!Guid.TryParse(seg[2], out var id) || !TokenFor(q["token"], seg[1])) { Error(c, 403, "access denied"); return; }
                var file = AssetFile(seg[1], id);
                if (file == null || !File.Exists(file)) { Error(c, 404, "no such asset"); return; }
                Send(c, 200, File.ReadAllBytes(file), "application/octet-stream");
            }
            else if (seg.Length == 2 && seg[0] == "upload" && method == "PUT")
            {
                Upload(c, seg[1]);
            }
            else if (seg.SequenceEqual(new[] { "wp-json", "wc", "v1", "products" }) && method == "GET")
            {
                Products(c);
            }
            else if (seg.SequenceEqual(new[] { "api", "poster" }) && method == "GET")
            {
                if (string.IsNullOrEmpty(q["sector"])) { Error(c, 400, "sector required"); return; }
                StaticFile(c, Path.Combine(DataFolder, "blank.png"));
            }
            else if (seg.Length == 2 && seg[0] == "images" && method == "GET")
            {
                StaticFile(c, Path.Combine(DataFolder, "blank.png"));
            }
            else if (method == "GET")
            {
                // Content host: bundles under a "licensed" folder need a licence, which is never granted.
                if (seg.Contains("licensed")) { Error(c, 403, "not licensed"); return; }
                var root = Path.GetFullPath(Path.Combine(DataFolder, "addressables"));
                var path = Path.GetFullPath(Path.Combine(root, Path.Combine(seg)));
                if (seg.Length == 0 || !path.StartsWith(root + Path.DirectorySeparatorChar)) { Error(c, 404, "not found"); return; }
                StaticFile(c, path);
            }
            else Error(c, 405, "method not allowed");
        }

        void CloudApi(HttpListenerContext c, string method, string[] s)
        {
            var q = c.Request.QueryString;
            if (s.Length == 1 && s[0] == "users" && (method == "PUT" || method == "GET")) { Login(c, q["username"], q["password"]); return; }
            if (s.Length == 1 && s[0] == "assets" && method == "GET") { Json(c, 200, new JArray()); return; }
            if (s.Length == 2 && s[0] == "assets") { Error(c, 403, "not licensed"); return; }
            if (s.Length < 2 || s[0] != "users") { Error(c, 404, "unknown API path"); return; }

            var userId = s[1];
            if (!TokenFor(q["token"], userId)) { Error(c, 403, "invalid token for this user"); return; }
            if (s.Length == 2 && method == "GET")
            {
                var u = Users().FirstOrDefault(x => (string)x["id"] == userId);
                if (u == null) { Error(c, 404, "no such user"); return; }
                Json(c, 200, UserRecord(u));
                return;
            }
            if (s.Length == 3 && s[2] == "assets" && method == "GET")
            {
                bool urls = string.Equals(q["include-download-urls"], "true", StringComparison.OrdinalIgnoreCase);
                var dir = AssetDir(userId);
                var list = new JArray();
                if (dir != null && Directory.Exists(dir))
                    foreach (var f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                        if (Guid.TryParse(Path.GetFileName(f), out var id))
                            list.Add(Metadata(userId, id, f, urls ? q["token"] : null));
                Json(c, 200, list);
                return;
            }
            if (s.Length == 4 && s[2] == "assets")
            {
                var parts = s[3].Split(':');
                if (!Guid.TryParse(parts[0], out var id)) { Error(c, 400, "bad asset id"); return; }
                var file = AssetFile(userId, id);
                if (method == "PUT")
                {
                    if (parts.Length != 2 || parts[1].Length != 40) { Error(c, 400, "expected {guid}:{sha1}"); return; }
                    var ticket = NewSecret();
                    _uploads[ticket] = (userId, id, parts[1].ToLowerInvariant());
                    Json(c, 200, new JObject { ["UploadURL"] = Url + "/upload/" + ticket });
                    return;
                }
                if (file == null || !File.Exists(file)) { Error(c, 404, "no such asset"); return; }
                if (method == "GET") { Json(c, 200, Metadata(userId, id, file, q["token"])); return; }
                if (method == "DELETE") { File.Delete(file); Json(c, 200, new JObject { ["deleted"] = id.ToString() }); return; }
            }
            Error(c, 405, "method not allowed");
        }

        void Login(HttpListenerContext c, string username, string password)
        {
            var u = Users().FirstOrDefault(x => string.Equals((string)x["username"], username, StringComparison.OrdinalIgnoreCase));
            if (u == null || password == null || (string)u["password"] != password) { Error(c, 401, "wrong username or password"); return; }
            var id = (string)u["id"];
            string access = NewSecret(), refresh = NewSecret();
            _tokens[access] = id;
            _refreshTokens[refresh] = id;
            Json(c, 200, new JObject
            {
                ["access_token"] = access,
                ["refresh_token"] = refresh,
                ["expires_in"] = 3600,
                ["minimum_game_version_supported"] = (float?)u["minimum_game_version_supported"] ?? DefaultMinimumGameVersion,
                ["UserRecord"] = UserRecord(u),
            });
        }

        void Upload(HttpListenerContext c, string ticket)
        {
            if (!_uploads.TryGetValue(ticket, out var t)) { Error(c, 403, "unknown or used upload URL"); return; }
            var ms = new MemoryStream();
            c.Request.InputStream.CopyTo(ms);
            var bytes = ms.ToArray();
            if (Sha1(bytes) != t.sha1) { Error(c, 400, "sha1 of the body does not match the one announced"); return; }
            var file = AssetFile(t.user, t.asset);
            if (file == null) { Error(c, 400, "bad user id"); return; }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            var tmp = file + "." + ticket + ".tmp";
            File.WriteAllBytes(tmp, bytes);
            File.Move(tmp, file, true);
            _uploads.TryRemove(ticket, out _);
            Json(c, 200, new JObject { ["stored"] = t.asset.ToString(), ["sha1"] = t.sha1 });
        }

        void Products(HttpListenerContext c)
        {
            var q = c.Request.QueryString;
            // Any non-empty consumer_key and consumer_secret pass this check, while WooCommerce's
            // REST API checks the pair against its stored API keys and refuses a pair it does not
            // know.
            if (string.IsNullOrEmpty(q["consumer_key"]) || string.IsNullOrEmpty(q["consumer_secret"]))
            { Error(c, 401, "consumer_key and consumer_secret required"); return; }
            var file = Path.Combine(DataFolder, "products.json");
            var all = File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray();
            int perPage = int.TryParse(q["per_page"], out var pp) ? Math.Clamp(pp, 1, 100) : 10;
            int page = int.TryParse(q["page"], out var pg) ? Math.Max(pg, 1) : 1;
            // The page is cut from the data file, but no X-WP-Total or X-WP-TotalPages headers are
            // sent, which WooCommerce's REST API adds to list replies so a client can tell how
            // many pages there are.
            var result = new JArray(all.Skip((page - 1) * perPage).Take(perPage));
            // Relative links in the data file point at this server.
            foreach (var link in result.SelectTokens("[*].permalink").Concat(result.SelectTokens("[*].images[*].src")).ToList())
                if (link.Type == JTokenType.String && ((string)link).StartsWith("/")) ((JValue)link).Value = Url + (string)link;
            Json(c, 200, result);
        }

        JObject Metadata(string userId, Guid id, string file, string tokenForUrl)
        {
            var info = new FileInfo(file);
            var o = new JObject
            {
                ["assetGuid"] = id.ToString(),
                ["lastModified"] = info.LastWriteTimeUtc,
                ["size"] = info.Length,
                ["sha1"] = Sha1(File.ReadAllBytes(file)),
            };
            if (tokenForUrl != null)
                o["downloadUrl"] = Url + "/files/" + Uri.EscapeDataString(userId) + "/" + id + "?token=" + Uri.EscapeDataString(tokenForUrl);
            return o;
        }

        bool TokenFor(string token, string userId) =>
            token != null && _tokens.TryGetValue(token, out var owner) && owner == userId;

        string AssetDir(string userId) =>
            string.IsNullOrEmpty(userId) || userId.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || userId.StartsWith(".")
                ? null : Path.Combine(DataFolder, "assets", userId);

        string AssetFile(string userId, Guid id)
        {
            var dir = AssetDir(userId);
            return dir == null ? null : Path.Combine(dir, id.ToString());
        }

        List<JObject> Users()
        {
            var file = Path.Combine(DataFolder, "users.json");
            return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)).OfType<JObject>().ToList() : new List<JObject>();
        }

        static JObject UserRecord(JObject u) =>
            new JObject { ["ID"] = u["id"], ["Username"] = u["username"], ["Email"] = u["email"] };

        static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

        static string Sha1(byte[] bytes) => Convert.ToHexString(SHA1.HashData(bytes)).ToLowerInvariant();

        static void StaticFile(HttpListenerContext c, string path)
        {
            if (!File.Exists(path)) { Error(c, 404, "not found"); return; }
            var ext = Path.GetExtension(path).ToLowerInvariant();
            var type = ext == ".json" ? "application/json" : ext == ".png" ? "image/png" : "application/octet-stream";
            Send(c, 200, File.ReadAllBytes(path), type);
        }

        static void Error(HttpListenerContext c, int status, string message) =>
            Json(c, status, new JObject { ["errorMessage"] = message });

        static void Json(HttpListenerContext c, int status, JToken body) =>
            Send(c, status, Encoding.UTF8.GetBytes(body.ToString(Formatting.None)), "application/json");

        static void Send(HttpListenerContext c, int status, byte[] body, string type)
        {
            var r = c.Response;
            r.StatusCode = status;
            r.Headers["x-amzn-RequestId"] = Guid.NewGuid().ToString();
            r.ContentType = type;
            r.ContentLength64 = body.Length;
            r.OutputStream.Write(body, 0, body.Length);
            r.Close();
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: CloudServer <port> [dataFolder]   (port 0 picks a free port)");
                return 2;
            }
            using var server = CloudServer.Start(port, args.Length > 1 ? args[1] : null);
            if (!File.Exists(Path.Combine(server.DataFolder, "users.json"))) Console.Error.WriteLine("warning: no users.json in " + server.DataFolder);
            Console.WriteLine("CloudServer listening on " + server.Url + " (data: " + server.DataFolder + ")");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
