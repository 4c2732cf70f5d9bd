/*
 * Drives the home scene end to end through the App harness and checks what its lists, panels and
 * header render, along with the server's saved state. The static Lists helpers find the entries of
 * a shown list by matching each entry's controller label in the Show dump. UntilList, Detail and
 * State build on that so a test can wait for a list, open an entry's detail or read the server's
 * state.json. Each test starts from Home(), which logs in and waits until the home list equals
 * All, so every later expected order is a change from that baseline. Where the app updates
 * asynchronously, tests wait with Until instead of asserting at once.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Extension helpers shared by every test class here. Ids yields an empty string when no entry has
/// its controller label filled, which the guest and empty-search tests rely on to show a blank
/// list.
/// </summary>
static class Lists
{
    // The home list (newest first).
    public const string All = "1010 1007 1004 1009 1006 1003 1008 1002 1005 1001 1012 1011";

    // The content ids a list shows filled in (the controller label is the last one an entry fills), in order.
    public static string Ids(this App app, string list) =>
        string.Join(" ", Regex.Matches(app.Show(list), @"Content\(Clone\)/(\w+)/controller ").Select(m => m.Groups[1].Value));

    /// <summary>
    /// Compares the shown ids with the expected string exactly, so order and spacing both count.
    /// The list name and ids form the description Until reports if the wait gives up, and the app
    /// is returned so calls can chain.
    /// </summary>
    public static App UntilList(this App app, string list, string ids)
    {
        app.Until(() => app.Ids(list) == ids, list + " showing " + ids);
        return app;
    }

    /// <summary>
    /// Opens an entry by clicking its id. It then waits until the detail panel is active and the
    /// second loading panel has closed, so callers read the filled fields and not a half-loaded
    /// panel.
    /// </summary>
    public static App Detail(this App app, string id)
    {
        app.Do("click " + id);
        app.Until(() => App.Active("DetailedPanel") && !App.Active("LoadingPanel2"), "detail of " + id);
        return app;
    }

    /// <summary>
    /// Reads the server's state.json again on every call and throws while the file doesn't exist
    /// yet. That is why waits that can run before the server's first write check File.Exists first.
    /// </summary>
    public static JsonNode State(this App app) => JsonNode.Parse(File.ReadAllText(Path.Combine(app.ServerDir, "state.json")));
}

// The jobs of 02_Home2_PC: lists, search, sort, reload, detail, favourites, block, report, picture quality, controller, menu.
public class HomeTests
{
    const string All = Lists.All;

    /// <summary>
    /// Logs in and waits for the full home list, so every expected order below is relative to All.
    /// </summary>
    static App Home() => new App().Login().UntilList("HomeContent", All);

    [Fact]
    public void HomeList()
    {
        using var app = Home();
        var s = app.Show("HomeContent");
        // These row fields are entry 1009's server data; the view count is shown with a thousands
        // separator.
        Assert.Contains("1009/thumbnail [texture 64x36]", s);
        Assert.Contains("1009/title \"Quiet Forest\"", s);
        Assert.Contains("1009/creator \"Ben\"", s);
        Assert.Contains("1009/views \"1,800\"", s);
        Assert.Contains("1009/favos \"81\"", s);
        Assert.Contains("1009/date_detailed \"2024/12/24 23:00\"", s);
        Assert.Contains("ModeName \"Home\"", app.Show("Header"));
        // The scroll and header click run only after the loading panel has closed, so they act on
        // the settled list.
        app.Until(() => !App.Active("LoadingPanel2"), "loading panel closed");
        app.Do("scroll HomeContent 0.3", "click HeaderWClick"); // the header scrolls back to the top
        // Scroll 1 is the list's top position: after scrolling to 0.3, the header click brings it
        // back to 1.
        Assert.Contains("HomeContent [scroll 1]", app.Show("Lists"));
    }

    [Fact]
    public void Favourites()
    {
        using var app = Home();
        // Only the user's two favourites show, in this order.
        app.Do("click Favo").UntilList("FavoContent", "1009 1001");
        Assert.Contains("ModeName \"お気に入り\"", app.Show("Header"));
    }

    [Fact]
    public void History()
    {
        using var app = Home();
        app.Do("click History").UntilList("HistoryContent", "1001 1004");
        var s = app.Show("Header");
        Assert.Contains("ModeName \"閲覧履歴\"", s);
        // The history header offers no sort control.
        Assert.DoesNotContain("SortButton", s);
        // a content opened from a link is at the top of the history on return
        app.Do("click Home", "send ContentController FromURL2 1002");
        // Built waits for the content scene. Escape then returns to the history list, which now
        // leads with 1002.
        ContentTests.Built(app).Do("key Escape").UntilList("HistoryContent", "1002 1001 1004");
    }

    [Fact]
    public void SearchByTitleTagAndCreator()
    {
        using var app = Home();
        app.Do("click Search");
        Assert.True(App.Active("SearchPanel"));
        // Return runs the title search, closes the search panel and leaves only the one matching
        // entry.
        app.Do("type SearchBox room", "key Return").UntilList("SearchContent", "1007");
        Assert.False(App.Active("SearchPanel"));
        // The sort list's choice changes what the search box matches. After this choice the next
        // search matches by tag, and the later choice makes the search match by creator.
        app.Do("click SortButton", "select SearchContentsSortList タグ", "click OnClick_SortAccept");
        app.Do("type SearchBox 音楽", "key Return").UntilList("SearchContent", "1007 1009");
        app.Do("click SortButton", "select SearchContentsSortList 投稿者", "click OnClick_SortAccept");
        // 1009 and 1008 share the searched creator and show in this order.
        app.Do("type SearchBox Ben", "key Return").UntilList("SearchContent", "1009 1008");
    }

    [Fact]
    public void SortAndFilter()
    {
        using var app = Home();
        // Sorting by view count reorders the whole home list and closes the sort panel.
        app.Do("click SortButton", "select OrderSortList 再生数が多い順", "click OnClick_SortAccept")
            .UntilList("HomeContent", "1003 1009 1001 1002 1004 1008 1006 1010 1005 1007 1012 1011");
        Assert.False(App.Active("SortPanel"));
        // The content filter keeps the sort chosen earlier: the four remaining entries stay in
        // view-count order.
        app.Do("click SortButton", "select ContentsSortList 公式コンテンツ", "click OnClick_SortAccept").UntilList("HomeContent", "1003 1001 1002 1004");
        // One accept can apply both a new order and a new filter; here that is the user's own
        // posts sorted by title.
        app.Do("click SortButton", "select OrderSortList タイトル昇順（A to Z）", "select ContentsSortList 投稿したもの", "click OnClick_SortAccept")
            .UntilList("HomeContent", "1007 1005 1006");
        // a cancelled choice is not applied
        app.Do("click SortButton", "select ContentsSortList すべて", "click OnClick_SortCancel", "click ReloadButton").UntilList("HomeContent", "1007 1005 1006");
    }

    [Fact]
    public void Reload()
    {
        using var app = Home();
        // App.Post registers a view of 1012 on the server directly, so the count shown in the app
        // is stale until the list reloads.
        App.Post("/contents/reg_history", "contents_id", "1012");
        // Pulling the list refreshes it, and the count now includes the new view.
        app.Do("pull HomeContent");
        app.UntilShown("1012/views \"51\"");
        App.Post("/contents/reg_history", "contents_id", "1012");
        // The reload button picks up the second view the same way, and the order afterwards is
        // still All.
        app.Do("click ReloadButton");
        app.UntilShown("1012/views \"52\"");
        app.UntilList("HomeContent", All);
    }

    [Fact]
    public void DetailWithTags()
    {
        using var app = Home().Detail("1006");
        var s = app.Show("DetailedPanel");
        Assert.Contains("detailedTitle \"夕焼けの部屋\"", s);
        Assert.Contains("detailedCreator \"あき\"", s);
        Assert.Contains("detailedDate \"投稿日：2024/11/11 17:45\"", s);
        Assert.Contains("detailedViews \"：300\"", s);
        Assert.Contains("detailedDescription \"\\n夕焼け色の小さな部屋。", s);
        Assert.Contains("detailedController \"：使用可能\"", s);
        Assert.Contains("detailedContentSize \"サイズ：2.1 MB\"", s);
        Assert.Contains("detailedThumbnail [texture 64x36]", s);
        Assert.Contains("TagArea/Tag(Clone)/Text \"#アート\"", s);
        Assert.Contains("TagArea/Tag(Clone)/Text \"#風景\"", s);
        // The menu button holding block and report is not shown on the user's own content.
        Assert.DoesNotContain("ContentMenuButton", s); // own content
        // a tag chip searches by the tag, the creator's name by the creator; return goes back to the detail
        app.Do("click Tag(Clone)").UntilList("SearchByNameContent", "1006 1005 1012 1011");
        Assert.Contains("SearchName \"#アート\"", app.Show("SearchByNameHeader"));
        // Return from the by-name list goes back to the open detail, not to the home list.
        app.Do("click OnClick_ReturnDetailedPanel");
        Assert.True(App.Active("DetailedPanel"));
        app.Do("click detailedCreator").UntilList("SearchByNameContent", "1007 1006 1005");
        Assert.Contains("SearchName \"あき\"", app.Show("SearchByNameHeader"));
        app.Do("click OnClick_ReturnDetailedPanel", "click Onclick_DetailedPanelClose");
        Assert.False(App.Active("DetailedPanel"));
    }

    [Fact]
    public void FavouriteAndUnfavourite()
    {
        using var app = Home().Detail("1012");
        // 1012 starts as not a favourite.
        Assert.Contains("FavoButton [off]", app.Show("DetailedPanel"));
        app.Do("click FavoButton");
        // state.json may not exist before the server's first write, so its existence is checked
        // before State reads it. The new favourite is placed first in the stored array.
        app.Until(() => File.Exists(Path.Combine(app.ServerDir, "state.json")) && app.State()["favorites"]["aki"].ToJsonString() == "[\"1012\",\"1009\",\"1001\"]", "1012 a favourite");
        app.Do("click FavoButton");
        app.Until(() => app.State()["favorites"]["aki"].ToJsonString() == "[\"1009\",\"1001\"]", "1012 no longer a favourite");
    }

    [Fact]
    public void BlockContentAndCreatorThenClear()
    {
        using var app = Home().Detail("1008");
        app.Do("click ContentMenuButton", "click OnClick_BlockMenuOpen");
        // The block menu opens with the content itself as the target.
        Assert.Contains("Content [on]", app.Show("BlockMenu"));
        // Blocking the content takes 1008 out of the home list and closes the detail.
        app.Do("click OnClick_Block").UntilList("HomeContent", "1010 1007 1004 1009 1006 1003 1002 1005 1001 1012 1011");
        Assert.False(App.Active("DetailedPanel"));
        // Choosing User blocks the creator of 1011. Both 1010 and 1011 then drop out, so they
        // share that creator.
        app.Detail("1011").Do("click ContentMenuButton", "click OnClick_BlockMenuOpen", "click User", "click OnClick_Block")
            .UntilList("HomeContent", "1007 1004 1009 1006 1003 1002 1005 1001 1012");
        // The settings screen lists the blocked creators and contents, each loaded asynchronously.
        app.Do("click OnClick_Menu", "click OnClick_toSetting", "click Select_BlockContentList");
        app.UntilShown("BlockUserListNode(Clone)/Text \"Ben's Cube Lab\"");
        app.Do("click Select_BlockUserList");
        app.UntilShown("BlockUserListNode(Clone)/Text \"ちか\"");
        // Clear-all followed by the confirmation closes the confirm panel and empties the block
        // lists. The creator list then shows its empty message, and a reload brings back All.
        app.Do("click Select_AllBlockContentClear", "click yes_button");
        Assert.False(App.Active("BlockContents_ConfirmPanel"));
        app.Do("click Select_BlockUserList");
        app.UntilShown("BlockUserListNode(Clone)/Text \"ブロックしているユーザーは存在しません\"");
        app.Do("click CloseMenu", "click ReloadButton").UntilList("HomeContent", All);
    }

    [Fact]
    public void Report()
    {
        using var app = Home().Detail("1008");
        app.Do("click ContentMenuButton", "click OnClick_ReportMenuOpen");
        // Spam is the reason selected when the report menu opens.
        Assert.Contains("Spam [on]", app.Show("ReportMenu"));
        app.Do("click Violent", "click OnClick_Report");
        app.Until(() => App.Active("ReportConfirmationPanel"), "report confirmation");
        var r = app.State()["reports"].AsArray().Single();
        // The server stores the report with the user, the content id and code 2 for the Violent
        // reason.
        Assert.Equal(("aki", "1008", "2"), ((string)r["user"], (string)r["contents_id"], (string)r["report_sbt"]));
    }

    [Fact]
    public void PictureQuality()
    {
        using var app = Home().Detail("1001");
        Assert.Contains("PS_M [on]", app.Show("PictureSettings"));
        app.Do("click PS_H");
        // PictureLevel is a static value: the clicks show 2 for high and 0 for low, and the
        // reopened detail shows 1 for medium.
        Assert.Equal(2, ContentController.PictureLevel);
        app.Do("click PS_L");
        Assert.Equal(0, ContentController.PictureLevel);
        var s = app.Show("PictureSettings");
        Assert.Contains("PS_L [on]", s);
        Assert.Contains("PS_H [off]", s);
        // every detail opens at medium
        app.Do("click Onclick_DetailedPanelClose").Detail("1002");
        Assert.Contains("PS_M [on]", app.Show("PictureSettings"));
        Assert.Equal(1, ContentController.PictureLevel);
    }

    [Fact]
    public void ControllerChoice()
    {
        using var app = Home();
        app.Do("click OnClick_Menu", "click OnClick_toSetting", "click Select_ControllerSetting");
        Assert.Contains("Controller_Xbox [on]", app.Show("ControllerList"));
        app.Do("click Controller_Sony4");
        // The choice is saved in PlayerPrefs under a key made of the display name followed by
        // ControllerSetting.
        Assert.Equal("Sony4", PlayerPrefs.GetString("あきControllerSetting")); // read by UpDown and Move in 03_Content
        // The choice survives a logout and a new login, and the list then marks only the saved
        // controller as on.
        app.Do("click exec_logout").Until(() => SceneManager.GetActiveScene().name == "01_Login", "login scene");
        app.Login().Do("click OnClick_Menu", "click OnClick_toSetting", "click Select_ControllerSetting");
        var s = app.Show("ControllerList");
        Assert.Contains("Controller_Sony4 [on]", s);
        Assert.Contains("Controller_Xbox [off]", s);
    }

    [Fact]
    public void MenuPanelsAndLogout()
    {
        using var app = Home();
        app.Do("click OnClick_Menu", "click OnClick_toTerm");
        Assert.Contains("TermPanel/TP_scrollRect/Term \"利用規約\\n\\n本アプリは、投稿されたVRコンテンツを閲覧するためのアプリです。", app.Show("MenuPanel"));
        app.Do("click OnClick_PanelClose", "click OnClick_toAbout");
        Assert.False(App.Active("TermPanel"));
        Assert.Contains("AboutPanel/AP_scrollRect/About \"このアプリについて", app.Show("MenuPanel"));
        app.Do("click OnClick_PanelClose", "click Onclick_Contact");
        Assert.Contains("opened https://support.service.example/Faq/inquiry", app.Show());
        // The token is copied before logout so it can be tried again afterward.
        var token = LoginController.token_val;
        // A direct server call with the live token gets the success code 0000.
        Assert.Contains("\"0000\"", App.Post("/contents/favorite", "token", token));
        app.Do("click exec_logout").Until(() => SceneManager.GetActiveScene().name == "01_Login", "login scene");
        Assert.Contains("\"8101\"", App.Post("/contents/favorite", "token", token)); // the session ended on the server
    }
}
