// Stand-in for the app services' database: settings, users, contents, documents and bundles from the data folder, plus sessions and the saved per-user state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server
{
    sealed class Settings
    {
        public string Version = "1.0.0", MaintenanceMessage = "", Chat = "true", FileHost = "https://api.contents-service.example";
        public bool Maintenance;
        public int LockTries = 5, LockMinutes = 10;
    }

    sealed class Visit { public string Id, Date; }

    sealed class User
    {
        public string Id, Mail, Pass, DisplayName;
        public bool Icon;
        public List<string> Favorites = new List<string>();
        public List<Visit> History = new List<Visit>();
    }

    sealed class Content
    {
        public string Id, Name, Creator, Description, PostDate, Doc;
        public int Size, Views, Favorites;
        public List<string> Tags = new List<string>();
    }

    sealed class Report { public string User, ContentsId, ReportSbt, Date; }

    // What the requests change; saved to state.json in the data folder (seeded from users.json when absent).
    sealed class State
    {
        public Dictionary<string, List<string>> Favorites = new Dictionary<string, List<string>>();
        public Dictionary<string, List<Visit>> History = new Dictionary<string, List<Visit>>();
        public Dictionary<string, int> Views = new Dictionary<string, int>();
        public List<Report> Reports = new List<Report>();
        // The service's secret key, kept across restarts: the app caches encrypted bundles for every account on the device.
        public string SecretKey;
    }

    sealed class Session { public string Token, Sid, Key; public User User; }

    sealed class Store
    {
        static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true, PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, WriteIndented = true,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };
        const string KeyChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        readonly string dir;
        public readonly Settings Settings;
        public readonly List<User> Users;
        public readonly List<Content> Contents;
        public readonly JsonObject Bundles;
        public readonly State State;
        public readonly Dictionary<string, Session> Tokens = new Dictionary<string, Session>(), Sids = new Dictionary<string, Session>();
        // Guests send no token with their downloads, so every guest shares the guest key.
        public readonly Session Guest;

        public Store(string dataDir)
        {
            dir = dataDir;
            Settings = Load<Settings>("settings.json");
            Users = Load<List<User>>("users.json");
            Contents = Load<List<Content>>("contents.json");
            Bundles = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "bundles.json"))).AsObject();
            var statePath = Path.Combine(dir, "state.json");
            if (File.Exists(statePath)) State = Load<State>("state.json");
            else
            {
                State = new State();
                foreach (var u in Users) { State.Favorites[u.Id] = new List<string>(u.Favorites); State.History[u.Id] = new List<Visit>(u.History); }
            }
            Guest = new Session { Sid = "guest", Key = Secret() };
            Sids[Guest.Sid] = Guest;
        }

        T Load<T>(string name) => JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(dir, name)), Json);

        public void Save()
        {
            var path = Path.Combine(dir, "state.json");
            File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(State, Json));
            File.Move(path + ".tmp", path, true);
        }

        string Secret()
        {
            if (State.SecretKey != null) return State.SecretKey;
            State.SecretKey = RandomNumberGenerator.GetString(KeyChars, 32) + "/" + RandomNumberGenerator.GetString(KeyChars, 16);
            Save();
            return State.SecretKey;
        }

        public Session NewSession(User u)
        {
            var s = new Session { Token = RandomNumberGenerator.GetHexString(40, true), Sid = RandomNumberGenerator.GetHexString(16, true), Key = Secret(), User = u };
            Tokens[s.Token] = s;
            Sids[s.Sid] = s;
            return s;
        }

        public void End(Session s)
        {
            Tokens.Remove(s.Token);
            Sids.Remove(s.Sid);
        }

        public string Url(string path) => Settings.FileHost.TrimEnd('/') + path;
        public Content Find(string id) => Contents.Find(c => c.Id == id);
        public string Doc(Content c) => Path.Combine(dir, "docs", c.Doc + ".json");
        public List<string> Favs(User u) => State.Favorites.TryGetValue(u.Id, out var l) ? l : State.Favorites[u.Id] = new List<string>();
        public List<Visit> Visits(User u) => State.History.TryGetValue(u.Id, out var l) ? l : State.History[u.Id] = new List<Visit>();
        public int ViewNum(Content c) => c.Views + State.Views.GetValueOrDefault(c.Id);
        public int FavNum(Content c) => c.Favorites + State.Favorites.Values.Count(l => l.Contains(c.Id));

        // sort_item postdate | view | favorite | title | date (the list's own order: newest first); sort_type asc | desc.
        public IEnumerable<Content> Sort(IEnumerable<Content> list, string item, string type)
        {
            bool asc = type == "asc";
            return item switch
            {
                "view" or "view_count" => By(list, ViewNum, asc),
                "favorite" or "fav_count" => By(list, FavNum, asc),
                "title" => By(list, c => c.Name, asc, StringComparer.Ordinal),
                "date" => asc ? list.Reverse() : list,
                _ => By(list, c => c.PostDate, asc, StringComparer.Ordinal),
            };
        }

        static IEnumerable<Content> By<T>(IEnumerable<Content> l, Func<Content, T> key, bool asc, IComparer<T> cmp = null) =>
            asc ? l.OrderBy(key, cmp) : l.OrderByDescending(key, cmp);

        public JsonObject Info(Content c) => new JsonObject
        {
            ["contents_id"] = c.Id,
            ["thumb_path"] = Url($"/files/thumb/{c.Id}.png"),
            ["contents_name"] = c.Name,
            ["creator_name"] = c.Creator,
            ["view_num"] = ViewNum(c),
            ["favorite_num"] = FavNum(c),
            ["description"] = c.Description,
            ["post_date"] = c.PostDate,
            ["contents_size"] = c.Size,
            ["tag_info"] = new JsonArray(c.Tags.Select(t => (JsonNode)t).ToArray()),
        };
    }
}
