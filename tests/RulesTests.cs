/*
 * Covers the error paths and helper rules that the login and home flows depend on: failed and
 * locked logins, an unreachable server, guest limits, block and report defaults, size display,
 * title cutting, encryption and the SimpleJSON reader. Edit lets a data hook rewrite one of the
 * server's data files before the app starts, and the Lists extensions read the shown lists and the
 * server state. Several tests call statics of ContentController and LoginController, or
 * SimpleJSON, directly instead of going through the UI.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using SecurityAES;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The rules and error paths the login and home jobs rest on.
public class RulesTests
{
    /// <summary>
    /// The same message appears for an unknown mail and for a wrong password.
    /// </summary>
    const string WrongPass = "ご登録のメールアドレス、またはパスワードが違います。";
    const string Locked = "ログインの失敗がセキュリティ保護規定の回数に達したため、このアカウントはロックされました。しばらくしてから再度ログインをお試しください。";

    /// <summary>
    /// Parses the file, lets the callback change the tree, then writes it back as compact JSON. It
    /// throws if the file isn't valid JSON.
    /// </summary>
    internal static void Edit(string file, System.Action<JsonNode> edit)
    {
        var n = JsonNode.Parse(File.ReadAllText(file));
        edit(n);
        File.WriteAllText(file, n.ToJsonString());
    }

    /// <summary>
    /// Waits for the error text to appear, since the login reply arrives asynchronously.
    /// </summary>
    static void TryLogin(App app, string mail, string pass, string message)
    {
        app.Do("type mail " + mail, "type pass " + pass, "click LoginButton");
        app.UntilShown("PC_ErrorMessage \"" + message + "\"");
    }

    [Fact]
    public void WrongPasswordAndLockedAccount()
    {
        // With lock_tries at 2, the unknown mail doesn't count against the account. The second
        // wrong password already gets the lock message, and after that even the right password is
        // refused.
        using var app = new App(data: d => Edit(Path.Combine(d, "settings.json"), s => s["lock_tries"] = 2));
        app.UntilShown("LoginButton");
        TryLogin(app, "nobody@example.com", "x", WrongPass);
        TryLogin(app, "aki@example.com", "wrong", WrongPass);
        TryLogin(app, "aki@example.com", "wrong", Locked);
        TryLogin(app, "aki@example.com", "akipass1", Locked);
        Assert.Equal("01_Login", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ServerUnreachable()
    {
        // Without a server the start-up check fails. Retry closes the panel, and a later login
        // fails the same way with no spinner left showing.
        using var app = new App(withServer: false);
        app.Until(() => App.Active("ConnectionErrorPanel"), "connection error at start");
        app.Do("click OnClick_retry");
        Assert.False(App.Active("ConnectionErrorPanel"));
        app.Do("type mail aki@example.com", "type pass akipass1", "click LoginButton");
        app.Until(() => App.Active("ConnectionErrorPanel"), "connection error at login");
        Assert.False(App.Active("loadUICircle"));
        Assert.Equal("01_Login", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void GuestFavouritesAndHistory()
    {
        using var app = new App();
        app.UntilShown("OnClick_woLogin");
        app.Do("click OnClick_woLogin");
        app.UntilShown("Content(Clone)/1001/title");
        app.Do("click Favo");
        // A guest asking for favourites gets the login prompt and an empty list, with no sort or
        // reload in the header.
        app.Until(() => App.Active("LoginErrorPanel"), "login prompt on favourites");
        var s = app.Show("Header");
        Assert.DoesNotContain("SortButton", s);
        Assert.DoesNotContain("ReloadButton", s);
        Assert.Equal("", app.Ids("FavoContent"));
        // Going back home closes the prompt, and history prompts again.
        app.Do("click Home");
        Assert.False(App.Active("LoginErrorPanel"));
        app.Do("click History");
        app.Until(() => App.Active("LoginErrorPanel"), "login prompt on history");
        Assert.Equal("", app.Ids("HistoryContent"));
        app.Do("click OnClick_toLogin");
        app.Until(() => SceneManager.GetActiveScene().name == "01_Login", "login scene");
    }

    [Fact]
    public void EmptySearchWord()
    {
        using var app = new App().Login().UntilList("HomeContent", Lists.All); // a search before the home list arrives gets the home entries
        app.Do("click Search", "type SearchBox room", "key Return").UntilList("SearchContent", "1007");
        // An empty search word clears the results and leaves no loading panel open; the wait lets
        // any request settle before the check.
        app.Do("type SearchBox ", "key Return", "wait 1");
        Assert.Equal("", app.Ids("SearchContent"));
        Assert.False(App.Active("LoadingPanel2"));
    }

    [Fact]
    public void BlockedEntriesLeftOutOfEveryList()
    {
        using var app = new App();
        // The block lists are saved before login under keys that start with the user's display
        // name. Blocking that creator takes 1009 and 1008 out of the list along with 1004.
        PlayerPrefsUtility.SaveList("あきBlockContentIds", new List<string> { "1004" });
        PlayerPrefsUtility.SaveList("あきBlockContentUsers", new List<string> { "Ben" });
        app.Login().UntilList("HomeContent", "1010 1007 1006 1003 1002 1005 1001 1012 1011");
        app.Do("click Favo").UntilList("FavoContent", "1001");
        app.Do("click History").UntilList("HistoryContent", "1001");
        // Search results are filtered in the same way as the other lists.
        app.Do("click Search", "type SearchBox o", "key Return").UntilList("SearchContent", "1007");
        // the lists are the user's own: another user sees everything
        app.Do("click OnClick_Menu", "click exec_logout");
        // The second user's home shows All, since the saved block keys belong to the first user.
        app.Login("ben@example.com", "benpass2").UntilList("HomeContent", Lists.All);
    }

    [Fact]
    public void BlockAndReportMenusOpenOnTheirDefault()
    {
        using var app = new App().Login().UntilList("HomeContent", Lists.All);
        // Blocking 1011's creator also drops 1010.
        app.Detail("1011").Do("click ContentMenuButton", "click OnClick_BlockMenuOpen", "click User", "click OnClick_Block")
            .UntilList("HomeContent", "1007 1004 1009 1006 1003 1008 1002 1005 1001 1012");
        // On a different entry the block menu opens on Content again, not on the User choice made
        // before.
        app.Detail("1008").Do("click ContentMenuButton", "click OnClick_BlockMenuOpen");
        var s = app.Show("BlockMenu");
        Assert.Contains("Content [on]", s);
        Assert.Contains("User [off]", s);
        // Blocking 1008's creator also drops 1009.
        app.Do("click User", "click OnClick_Block").UntilList("HomeContent", "1007 1004 1006 1003 1002 1005 1001 1012");
        app.Detail("1001").Do("click ContentMenuButton", "click OnClick_ReportMenuOpen", "click Copyright", "click OnClick_ReportMenuClose",
            "click ContentMenuButton", "click OnClick_ReportMenuOpen");
        s = app.Show("ReportMenu");
        Assert.Contains("Spam [on]", s);
        Assert.Contains("Copyright [off]", s);
        app.Do("click OnClick_Report");
        app.Until(() => App.Active("ReportConfirmationPanel"), "report confirmation");
        Assert.Equal("8", (string)app.State()["reports"].AsArray().Single()["report_sbt"]);
    }

    [Fact]
    public void ReopenedDetailKeepsTheFavourite()
    {
        using var app = new App().Login().UntilList("HomeContent", Lists.All);
        // Returns an empty string until state.json exists, so the early waits don't throw.
        string Favos() => File.Exists(Path.Combine(app.ServerDir, "state.json")) ? app.State()["favorites"]["aki"].ToJsonString() : "";
        app.Detail("1008").Do("click FavoButton");
        app.Until(() => Favos() == "[\"1008\",\"1009\",\"1001\"]", "1008 a favourite");
        // The wait gives the reopened detail time to load the favourite state before it is read.
        app.Do("click Onclick_DetailedPanelClose").Detail("1008").Do("wait 1");
        Assert.Contains("FavoButton [on]", app.Show("DetailedPanel"));
        Assert.Equal("[\"1008\",\"1009\",\"1001\"]", Favos());
        app.Do("click FavoButton", "wait 1", "click Onclick_DetailedPanelClose").Detail("1008").Do("wait 1");
        Assert.Contains("FavoButton [off]", app.Show("DetailedPanel"));
        Assert.Equal("[\"1009\",\"1001\"]", Favos());
    }

    [Fact]
    public void ContentsSizeDecoding()
    {
        // Before start, the hook sets the size of 1002 to 12000 and the size of 1012 to 3 in the
        // server's contents.
        using var app = new App(data: d => Edit(Path.Combine(d, "contents.json"), cs =>
        {
            foreach (var c in cs.AsArray())
                if ((string)c["id"] == "1002") c["size"] = 12000;
                else if ((string)c["id"] == "1012") c["size"] = 3;
        }));
        app.Login().UntilShown("1011/title");
        // Each tuple holds an id, its controller text and its size text, where null means the size
        // line is absent. With the edits above, 1002 shows 0.01 MB and 1012 shows no size line.
        foreach (var (id, controller, size) in new[] { ("1011", "使用可能", "サイズ：0.05 MB"), ("1009", "使用不可", "サイズ：0.5 MB"), ("1002", "使用不可", "サイズ：0.01 MB"), ("1012", "使用可能", null) })
        {
            var s = app.Detail(id).Show("DetailedPanel");
            Assert.Contains("detailedController \"：" + controller + "\"", s);
            if (size != null) Assert.Contains("detailedContentSize \"" + size + "\"", s);
            else Assert.DoesNotContain("detailedContentSize", s);
            app.Do("click Onclick_DetailedPanelClose");
        }
    }

    [Theory]
    [InlineData("Quiet Forest Walk", "Quiet Forest W")]
    [InlineData("はじめてのVR展示室", "はじめてのVR展")]
    [InlineData("aはじめてのVR展示室", "aはじめてのVR")]
    [InlineData("ｱｷﾉｷﾞｬﾗﾘｰﾉﾍﾔﾃﾞｽ", "ｱｷﾉｷﾞｬﾗﾘｰﾉﾍﾔﾃﾞ")]
    [InlineData("星空の部屋", "星空の部屋")]
    public void ShiftJisTitleCutting(string title, string cut)
    {
        // The code-page provider must be registered before GetByteSubstr can count Shift_JIS
        // bytes.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // The limit is 14 bytes: ASCII and half-width kana count 1 byte each, full-width
        // characters 2. Five kana plus VR plus the next character make 10+2+2=14. A leading a
        // makes 13, so that next character no longer fits.
        Assert.Equal(cut, ContentController.GetByteSubstr(title, 14));
    }

    [Fact]
    public async Task EncryptionRoundTripWithTheServersSecret()
    {
        using var app = new App().Login();
        // The secret has two parts separated by a slash. AES takes the whole string, while
        // SecureBinary takes the two parts as ASCII bytes.
        string key = LoginController.secretKey, token = LoginController.token_val;
        using var http = new HttpClient();
        // Reads a URL out of the reply's result and maps it through Headless.MapUrl before
        // fetching it.
        string Url(string reply, System.Func<JsonNode, JsonNode> at) => Headless.MapUrl((string)at(JsonNode.Parse(reply)["result"]));
        var doc = await http.GetStringAsync(Url(App.Post("/contents/download", "token", token, "contents_id", "1001"), r => r["json_info"][0]));
        // The downloaded document must decrypt to exactly the server's source file.
        Assert.Equal(File.ReadAllText(Path.Combine(app.ServerDir, "docs", "showcase.json")), new AES(key).Decode(doc));
        // The bundle URL sits at sozai_info[0][1][0] in the reply, and the decoded bytes must
        // equal that bundle's JSON.
        var bundle = await http.GetByteArrayAsync(Url(App.Post("/sozai/download", "token", token, "device", "1", "sozai_id[]", "10001"), r => r["sozai_info"][0][1][0]));
        var parts = key.Split('/');
        Assert.True(SecureBinary.Decode(bundle, out var plain, Encoding.ASCII.GetBytes(parts[0]), Encoding.ASCII.GetBytes(parts[1])));
        Assert.True(JsonNode.DeepEquals(JsonNode.Parse(File.ReadAllText(Path.Combine(app.ServerDir, "bundles.json")))["10001"], JsonNode.Parse(plain)));
        // another secret doesn't open it
        Assert.Equal("", new AES(new string('k', 32) + "/" + new string('v', 16)).Decode(doc));
    }

    [Fact]
    public void UnknownContentIdShowsTheErrorAtHome()
    {
        using var app = new App();
        app.UntilShown("LoginButton");
        // The unknown id 9999 arrives as a link before login.
        app.Do("send LoginController FromURL_Login 9999");
        app.Login();
        // After login the app stays at home and shows the content error panel with code 0000.
        app.UntilShown("ContentErrorPanel/CPanel/ErrorCode \"Error code: 0000\"");
        Assert.Contains("CPanel/Text \"このコンテンツは削除されているか、", app.Show("ContentErrorPanel"));
        Assert.Equal("02_Home2_PC", SceneManager.GetActiveScene().name);
        app.Do("click CloseContentErrorPanel");
        Assert.False(App.Active("ContentErrorPanel"));
    }

    [Fact]
    public void SimpleJsonMissingKeysAndKeyOrder()
    {
        using var app = new App();
        var text = App.Post("/contents/contents", "contents_id", "1001");
        var item = JSON.Parse(text)["result"]["contents_info"][0];
        var keys = new List<string>();
        // Iterating a JSONObject yields the keys in the same order that System.Text.Json reads
        // them.
        foreach (var p in (JSONObject)item) keys.Add(p.Key);
        Assert.Equal(JsonNode.Parse(text)["result"]["contents_info"][0].AsObject().Select(p => p.Key), keys);
        Assert.True(JSON.Parse(text)["code"] == "0000");
        // A missing key reads as a null string, 0 as an int and an empty array, even when indexed
        // further, and never throws.
        Assert.Null((string)item["nothing"]);
        Assert.Null((string)item["nothing"]["deeper"][3]);
        Assert.Equal(0, (int)item["nothing"]);
        Assert.Equal(0, item["nothing"].AsArray.Count);
        Assert.Equal(2, item["tag_info"].AsArray.Count);
        // a JSON null reads as no value: ben has no icon
        var login = JSON.Parse(App.Post("/auth/login", "mail", "ben@example.com", "pass", "benpass2"));
        Assert.Null((string)login["result"]["user_info"]["user_icon"]);
        Assert.Equal("Ben", (string)login["result"]["user_info"]["display_name"]);
    }
}
