/*
 * Checks the login scene's start-up checks, form behaviour and settings kept between starts, each
 * test driving a fresh App. Some tests pass a data hook that sets Headless values or writes the
 * server's settings.json before the app starts. Restart starts the app again over the same
 * persistent PlayerPrefs, which is how the remembered-login and terms tests see what outlives a
 * start.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The jobs of 01_Login: version and maintenance check, log in, guest entry, remembered login, show password, terms, Tab, the mobile data notice, links.
public class LoginTests
{
    /// <summary>
    /// A successful login moves to 02_Home2_PC, so the scene name tells whether a login went
    /// through.
    /// </summary>
    static bool AtHome() => SceneManager.GetActiveScene().name == "02_Home2_PC";

    [Theory]
    [InlineData("1.0.0", "1.0.1")]
    [InlineData("1.2.10", "1.3.0")] // each part compares as a number
    [InlineData("1.0.0", "1.1")]    // a missing part counts as 0
    public void VersionAndMaintenanceCheck(string version, string store)
    {
        // The hook runs before start: it sets the app's own version and writes the store version
        // and maintenance flag the server returns.
        using var app = new App(data: d =>
        {
            Headless.Version = version;
            File.WriteAllText(Path.Combine(d, "settings.json"),
                "{\"version\": \"" + store + "\", \"maintenance\": true, \"maintenance_message\": \"只今メンテナンス中\"}");
        });
        app.UntilShown("MaintenanceNotificationPanel/Window/Message \"只今メンテナンス中\"");
        // In every case the store version is higher, for example 1.0.0 against 1.1, read as 1.1.0,
        // so the update notice shows as well.
        Assert.True(App.Active("UpdateNotificationPanel"));
        // a newer version in the store blocks the login
        app.Do("type mail aki@example.com", "type pass akipass1", "click LoginButton", "wait 1");
        Assert.False(AtHome());
        Assert.False(App.Active("loadUICircle"));
        app.Do("click OnClick_OpenStore");
        Assert.Contains("opened https://www.viewer-portal.example/Tool/Viewer?mainmenu=tools_view", app.Show());
    }

    [Fact]
    public void LogIn()
    {
        using var app = new App().Login();
        app.Do("click OnClick_Menu");
        // The user's icon arrives after the menu opens, so the test waits for it.
        app.UntilShown("Usericon [texture 32x32]");
        Assert.Contains("MenuPanel/DisplayNameField \"あき\"", app.Show());
    }

    [Fact]
    public void GuestEntry()
    {
        using var app = new App();
        app.UntilShown("OnClick_woLogin");
        app.Do("click OnClick_woLogin");
        app.Until(AtHome, "home scene");
        app.UntilShown("Content(Clone)/1001/title \"はじめてのVR展示室\"");
        app.Do("click OnClick_Menu");
        var s = app.Show("MenuPanel");
        Assert.Contains("DisplayNameField \"ゲストさん\"", s);
        Assert.Contains("LogoutField \"ログイン\"", s);
        // Opening settings as a guest shows no block item.
        Assert.DoesNotContain("SettingItem_Block", app.Do("click OnClick_toSetting").Show("SettingPanel"));
    }

    [Fact]
    public void RememberedLogin()
    {
        using var app = new App();
        app.UntilShown("recoedToggle [off]");
        app.Do("click recoedToggle");
        // The login made with the toggle on is what gets remembered.
        app.Login("ben@example.com", "benpass2");
        using var again = app.Restart();
        again.UntilShown("mail [input focused] \"ben@example.com\""); // the form starts at the mail field
        Assert.Contains("recoedToggle [on]", again.Show());
        Assert.Contains("pass [input] \"********\"", again.Show());
        var prefs = File.ReadAllText(Path.Combine(again.Dir, "persistent", "playerprefs.json"));
        Assert.DoesNotContain("benpass2", prefs);
        Assert.DoesNotContain("loginInfo", prefs); // nor the key that opens it
        // the saved password logs in; with the toggle off the login is forgotten
        again.Do("click recoedToggle", "click LoginButton");
        again.Until(AtHome, "home scene");
        using var third = again.Restart();
        third.UntilShown("recoedToggle [off]");
        Assert.Contains("mail [input focused] \"\"", third.Show());
    }

    [Fact]
    public void ShowPassword()
    {
        using var app = new App();
        app.UntilShown("pass [input]");
        app.Do("type pass akipass1");
        // The typed password is masked by default, and each click of the show button toggles
        // between plain and masked text.
        Assert.Contains("pass [input focused] \"********\"", app.Show());
        app.Do("click OnClick_ShowPassword");
        Assert.Contains("pass [input focused] \"akipass1\"", app.Show());
        app.Do("click OnClick_ShowPassword");
        Assert.Contains("pass [input focused] \"********\"", app.Show());
    }

    [Fact]
    public void TabMovesToTheNextField()
    {
        using var app = new App();
        app.UntilShown("mail [input focused]");
        app.Do("key Tab");
        Assert.Contains("pass [input focused]", app.Show());
    }

    [Fact]
    public void MobileDataNotice()
    {
        // Mobile data reachability makes the login scene show the Wi-Fi notice, which its close
        // button dismisses.
        using var app = new App(data: _ => Headless.Reachability = NetworkReachability.ReachableViaCarrierDataNetwork);
        app.UntilShown("WiFiConnectionPanel");
        app.Do("click OnClick_WiFiConnectionClose");
        Assert.False(App.Active("WiFiConnectionPanel"));
    }

    [Fact]
    public void LinkBeforeLogin_OpensTheContent()
    {
        using var app = new App();
        app.UntilShown("LoginButton");
        app.Do("send LoginController FromURL_Login 1002"); // as the OS passes a link
        // The link is held until login succeeds, and then the linked content opens.
        ContentTests.Built(app.Do("type mail aki@example.com", "type pass akipass1", "click LoginButton"));
        Assert.Contains("NormalMode/contentTitle \"クリックで動く部屋\"", app.Show());
    }

    [Fact]
    public void Terms()
    {
        using var app = new App();
        app.UntilShown("TermPanel_PC/Term_PC \"利用規約");
        // The panel shows the bundled terms file; the line at index 2 serves as a sample of its
        // text.
        Assert.Contains(File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Resources", "CalbeLioTerm.txt"))[2], app.Show("Term_PC"));
        app.Do("click Bool_TermAgreement", "click OnClick_Close");
        Assert.False(App.Active("TermPanel_PC"));
        // "don't show again" holds at the next start, until it is reset
        using var again = app.Restart();
        again.UntilShown("LoginButton");
        Assert.False(App.Active("TermPanel_PC"));
        // Resetting the agreement clears the don't-show choice, so the third start shows the terms
        // again.
        again.Do("click OnClick_TermAgreementRest");
        using var third = again.Restart();
        third.UntilShown("TermPanel_PC/Term_PC \"利用規約");
    }
}
