// Stand-in for the app's portal and contents-service APIs (information, auth, contents lists, favourites, history, reports, downloads) and the files they hand out.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Server
{
    sealed class ApiError : Exception
    {
        public readonly string SubCode;
        public ApiError(string subCode) : base(subCode) { SubCode = subCode; }
    }

    sealed class Api
    {
        static readonly Dictionary<string, string> Messages = new Dictionary<string, string>
        {
            ["8100"] = "login required", ["8101"] = "invalid token", ["8102"] = "missing or invalid parameter",
            ["8103"] = "wrong mail address or password", ["8104"] = "invalid key", ["8200"] = "account locked",
            ["8301"] = "unknown contents_id",
        };

        readonly Store s;
        readonly Dictionary<string, int> failures = new Dictionary<string, int>();
        readonly Dictionary<string, DateTime> lockedUntil = new Dictionary<string, DateTime>();

        public Api(Store store) { s = store; }

        public Reply Handle(Req q)
        {
            lock (s)
            {
                try
                {
                    return q.Path switch
                    {
                        "/information" => Information(),
                        "/auth/login" => Login(q),
                        "/auth/auth_no_login" => GuestLogin(q),
                        "/auth/sign_out" => SignOut(q),
                        "/contents/contents" => ContentList(q),
                        "/contents/favorite" => Favorites(q),
                        "/contents/reg_mycontents" => RegFavorite(q),
                        "/contents/view_history" => History(q),
                        "/contents/reg_history" => RegHistory(q),
                        "/contents/report_contents" => ReportContent(q),
                        "/contents/download" => Download(q),
                        "/sozai/download" => Sozai(q),
                        _ => Files(q),
                    };
                }
                catch (ApiError e) { return Error(e.SubCode); }
            }
        }

        static string Now() => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

        static Reply Ok(JsonObject result = null) => Reply.Json(new JsonObject { ["code"] = "0000", ["result"] = result ?? new JsonObject() });

        static Reply Error(string sub) => Reply.Json(new JsonObject
        {
            ["code"] = "8000",
            ["errors"] = new JsonObject { ["sub_code"] = sub, ["message"] = Messages.GetValueOrDefault(sub, "error") },
        });

        // No token: a guest (null), unless the call needs a login. A token the server didn't issue (or that signed out) fails.
        Session Auth(Req q, bool required)
        {
            var token = q["token"];
            if (string.IsNullOrEmpty(token)) return required ? throw new ApiError("8100") : null;
            return s.Tokens.TryGetValue(token, out var ses) ? ses : throw new ApiError("8101");
        }

        Content Target(Req q) => s.Find(q["contents_id"] ?? "") ?? throw new ApiError("8301");

        Reply Information() => Reply.Json(new JsonObject
        {
            ["code"] = "0000",
            ["Viewer"] = new JsonObject
            {
                ["Version"] = new JsonObject { ["Windows"] = new JsonObject { ["ver"] = s.Settings.Version } },
                ["Maintenance"] = new JsonObject
                {
                    ["OS"] = new JsonObject { ["Windows"] = s.Settings.Maintenance ? "true" : "false" },
                    ["message"] = s.Settings.MaintenanceMessage,
                },
                ["OtherSettings"] = new JsonObject { ["Chat"] = s.Settings.Chat },
            },
        });

        Reply Login(Req q)
        {
            var user = s.Users.Find(u => string.Equals(u.Mail, q["mail"], StringComparison.OrdinalIgnoreCase));
            if (user != null && lockedUntil.TryGetValue(user.Id, out var until) && until > DateTime.Now) return Error("8200");
            if (user == null || user.Pass != q["pass"])
            {
                if (user == null) return Error("8103");
                failures[user.Id] = failures.GetValueOrDefault(user.Id) + 1;
                if (failures[user.Id] < s.Settings.LockTries) return Error("8103");
                failures.Remove(user.Id);
                lockedUntil[user.Id] = DateTime.Now.AddMinutes(s.Settings.LockMinutes);
                return Error("8200");
            }
            failures.Remove(user.Id);
            var ses = s.NewSession(user);
            return Ok(new JsonObject
            {
                ["token"] = ses.Token,
                ["user_info"] = new JsonObject { ["display_name"] = user.DisplayName, ["user_icon"] = user.Icon ? s.Url($"/files/icon/{user.Id}.png") : null },
                ["secret_key"] = ses.Key,
            });
        }

        Reply GuestLogin(Req q)
        {
            var key = q["key"] ?? "";
            if (key.Length != 64 || !key.All(Uri.IsHexDigit)) return Error("8104");
            return Ok(new JsonObject { ["secret_key"] = s.Guest.Key });
        }

        Reply SignOut(Req q)
        {
            s.End(Auth(q, true));
            return Ok();
        }

        Reply List(IEnumerable<Content> list, Req q, string defaultSort = "postdate") =>
            Ok(new JsonObject { ["contents_info"] = new JsonArray(s.Sort(list, q["sort_item"] ?? defaultSort, q["sort_type"]).Select(c => (JsonNode)s.Info(c)).ToArray()) });

        static IEnumerable<Content> ByCreator(IEnumerable<Content> list, Req q) =>
            string.IsNullOrEmpty(q["creator_name"]) ? list : list.Where(c => c.Creator == q["creator_name"]);

        Reply ContentList(Req q)
        {
            Auth(q, false);
            IEnumerable<Content> list = ByCreator(s.Contents, q);
            if (q["contents_id"] != null) list = list.Where(c => c.Id == q["contents_id"]);
            if (!string.IsNullOrEmpty(q["title"])) list = list.Where(c => c.Name.Contains(q["title"], StringComparison.OrdinalIgnoreCase));
            foreach (var tag in q.All("tag_info[]").Select(t => t.TrimStart('#')))
                list = list.Where(c => c.Tags.Any(t => t.Equals(tag, StringComparison.OrdinalIgnoreCase)));
            return List(list.ToList(), q);
        }

        Reply Favorites(Req q)
        {
            var ses = Auth(q, true);
            return List(ByCreator(s.Favs(ses.User).Select(s.Find).Where(c => c != null), q).ToList(), q);
        }

        Reply RegFavorite(Req q)
        {
            var ses = Auth(q, true);
            var c = Target(q);
            var favs = s.Favs(ses.User);
            if (q["function"] != "1" || (q["mode"] != "0" && q["mode"] != "1")) throw new ApiError("8102");
            favs.Remove(c.Id);
            if (q["mode"] == "1") favs.Insert(0, c.Id);
            s.Save();
            return Ok(new JsonObject { ["favorite_num"] = s.FavNum(c) });
        }

        Reply History(Req q)
        {
            var ses = Auth(q, true);
            return List(s.Visits(ses.User).Select(v => s.Find(v.Id)).Where(c => c != null).ToList(), q, "date");
        }

        Reply RegHistory(Req q)
        {
            var ses = Auth(q, false);
            var c = Target(q);
            s.State.Views[c.Id] = s.State.Views.GetValueOrDefault(c.Id) + 1;
            if (ses != null)
            {
                var visits = s.Visits(ses.User);
                visits.RemoveAll(v => v.Id == c.Id);
                visits.Insert(0, new Visit { Id = c.Id, Date = Now() });
            }
            s.Save();
            return Ok(new JsonObject { ["view_num"] = s.ViewNum(c) });
        }

        Reply ReportContent(Req q)
        {
            var ses = Auth(q, true);
            var c = Target(q);
            if (!int.TryParse(q["report_sbt"], out var kind) || kind < 1 || kind > 8) throw new ApiError("8102");
            s.State.Reports.Add(new Report { User = ses.User.Id, ContentsId = c.Id, ReportSbt = kind.ToString(), Date = Now() });
            s.Save();
            return Ok();
        }

        // The document and bundle URLs name the session whose secret key encrypts them (guests share the guest key).
        Reply Download(Req q)
        {
            var ses = Auth(q, false) ?? s.Guest;
            var c = Target(q);
            return Ok(new JsonObject { ["json_info"] = new JsonArray(s.Url($"/files/doc/{c.Id}?k={ses.Sid}")) });
        }

        Reply Sozai(Req q)
        {
            var ses = Auth(q, false) ?? s.Guest;
            var info = q.All("sozai_id[]").Distinct().Where(s.Bundles.ContainsKey)
                .Select(id => (JsonNode)new JsonArray(id, new JsonArray(s.Url($"/files/sozai/{id}?k={ses.Sid}"))));
            return Ok(new JsonObject { ["sozai_info"] = new JsonArray(info.ToArray()) });
        }

        Reply Files(Req q)
        {
            var parts = q.Path.Trim('/').Split('/');
            if (parts.Length != 3 || parts[0] != "files") return Reply.Text(404, "not found");
            string name = parts[2], id = Path.GetFileNameWithoutExtension(name);
            Session ses = s.Sids.GetValueOrDefault(q["k"] ?? "");
            switch (parts[1])
            {
                case "thumb" when s.Find(id) != null:
                    return new Reply(200, "image/png", Png(64, 36, id));
                case "icon" when s.Users.Any(u => u.Id == id && u.Icon):
                    return new Reply(200, "image/png", Png(32, 32, id));
                case "doc" when s.Find(name) is Content c:
                    if (ses == null) return Reply.Text(403, "unknown session");
                    return Reply.Text(200, Convert.ToBase64String(Encrypt(File.ReadAllBytes(s.Doc(c)), ses.Key)));
                case "sozai" when s.Bundles[name] is JsonNode bundle:
                    if (ses == null) return Reply.Text(403, "unknown session");
                    return new Reply(200, "application/octet-stream", Encrypt(Encoding.UTF8.GetBytes(bundle.ToJsonString()), ses.Key));
            }
            return Reply.Text(404, "not found");
        }

        // AES-256-CBC, PKCS7; key = ASCII of the secret key's part before '/', IV = the part after it.
        static byte[] Encrypt(byte[] plain, string secretKey)
        {
            var parts = secretKey.Split('/');
            using var aes = Aes.Create();
            aes.Key = Encoding.ASCII.GetBytes(parts[0]);
            return aes.EncryptCbc(plain, Encoding.ASCII.GetBytes(parts[1]), PaddingMode.PKCS7);
        }

        // A blank placeholder image of one colour picked from the name.
        static byte[] Png(int w, int h, string name)
        {
            var rgb = SHA256.HashData(Encoding.UTF8.GetBytes(name));
            var raw = new byte[(w * 3 + 1) * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    Array.Copy(rgb, 0, raw, y * (w * 3 + 1) + 1 + x * 3, 3);
            var zipped = new MemoryStream();
            using (var z = new ZLibStream(zipped, CompressionLevel.Optimal, true)) z.Write(raw);
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, w);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
            header[8] = 8; header[9] = 2;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", zipped.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var word = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
            png.Write(word);
            png.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0u - (crc & 1)));
            }
            BinaryPrimitives.WriteUInt32BigEndian(word, ~crc);
            png.Write(word);
        }
    }
}
