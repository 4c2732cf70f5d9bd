/*
 * Drives the main menu UI: the terms, about and settings panels, the per-content menu with its
 * block and report choices, the controller preference and logout. Start copies login results from
 * LoginController's static fields into this class's statics. It switches to a guest presentation
 * when no display name is present, hides every panel, finds the first block and report choices by
 * path and restores the saved controller choice. The button handlers mostly toggle panel
 * visibility. Logout either returns a guest straight to the login scene or posts the token for
 * sign-out and then loads that scene whatever the reply.
 */
using System.Collections;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class MenuController : MonoBehaviour
{
    // パネル類
    public GameObject TermPanel;             // 利用規約パネル
    public Text Term;
    public GameObject AboutPanel;            // ABOUTパネル
    public Text About;
    public GameObject SettingPanel;          // 設定パネル
    public Text DisplayNameField;            // 表示名テキスト
    public RawImage Usericon;                // ユーザアイコンテキスト
    public Text LogoutField;                 // ログアウトボタンテキスト
    public GameObject ConnectionErrorPanel;  // ネット接続エラーパネル
    public GameObject MenuPanel;             // メニューパネル
    // コンテンツ内メニュー
    public GameObject ContentPanel;          // メニューパネル
    public GameObject ContentMenu;           // メニューパネル
    public GameObject BlockMenu;             // ブロック選択パネル
    public GameObject ReportMenu;            // 通報選択パネル
    /// <summary>
    /// Both first choices are found by hierarchy path in Start and turned on whenever their menu
    /// opens, so renaming those children breaks the lookup.
    /// </summary>
    GameObject BlockFirstChoice;             // ブロック選択「処分したい」
    GameObject ReportFirstChoice;            // 通報選択「スパム・宣伝」

    // ブロック・通報選択ごとのそれぞれのトグルグループ
    public ToggleGroup BCtoggle;            // ブロック選択するやつ
    public ToggleGroup REtoggle;            // 通報選択するやつ

    // API用
    readonly string postURL_sign_out = "https://api.service.example/auth/sign_out";
    /// <summary>
    /// Copied from LoginController in Start and sent as the form field of the sign-out request.
    /// </summary>
    string token_val;

    public static string usericonPath;

    public static Dictionary<string, string> headers;
    public static string displayName;

    public static bool FAQFlag = false;

    public ScrollRect AP_scrollRect;
    public ScrollRect TP_scrollRect;

    public GameObject SettingItem_Block;
    public GameObject BlockContentsList;             // ブロック管理モーダル
    public GameObject BlockContents_ConfirmPanel;    // ブロック管理モーダル利用エラーパネル
    public Text SettingTitle;
    public GameObject SettingReturnButton;

    public GameObject ReportConfirmationPanel;       // 通報送信結果モーダル

    public GameObject ControllerList;
    public Toggle Controller_Xbox;
    public Toggle Controller_Sony4;
    public Toggle Controller_Sony5;
    private string ControllerName;

    void Start()
    {
        // These are read from LoginController's statics, so they reflect whatever the last login
        // left there; a null display name means nobody is logged in.
        headers = LoginController.headers;
        token_val = LoginController.token_val;
        displayName = LoginController.displayName;
        usericonPath = LoginController.usericonPath;

        Debug.Log(displayName);
        // Guest mode: the label replaces the null name, the logout button reads as login and block
        // management is hidden. Later code compares against this same label to detect guests.
        if (displayName == null) {
            displayName = "ゲストさん";
            LogoutField.text = "ログイン";
            SettingItem_Block.SetActive(false);
        }
        DisplayNameField.text = displayName;

        Debug.Log(displayName);

        if (usericonPath != null) {
            // The icon is fetched only when a path exists; otherwise the RawImage keeps its
            // current texture.
            StartCoroutine("get_usericon");
        }

        // Start also closes every settings view, so the scene opens with none of them showing.
        OnClick_PanelClose();

        FAQFlag = false;

        MenuPanel.SetActive(false);

        ContentPanel.SetActive(false);
        BlockMenu.SetActive(false);
        ReportMenu.SetActive(false);
        ReportConfirmationPanel.SetActive(false);

        // 各メニュー個別（ブロックメニュー、通報メニュー）
        BlockFirstChoice = BlockMenu.transform.Find("ScrollArea/Toggle/Content").gameObject;
        ReportFirstChoice = ReportMenu.transform.Find("ScrollArea/Toggle/Spam").gameObject;

        // コントローラー設定
        ControllerName = PlayerPrefs.GetString(displayName + "ControllerSetting", "Xbox");
        if (ControllerName == "Sony4")
        {
            Controller_Sony4.isOn = true;
        }
        else if(ControllerName == "Sony5")
        {
            Controller_Sony5.isOn = true;
        }
        else
        {
            Controller_Xbox.isOn = true;
        }
        // Listeners are added after the initial toggle is set, so restoring the choice does not
        // write it back. Each saves only when its toggle turns on, since the one turning off also
        // fires with false. The key uses displayName at click time.
        Controller_Xbox.onValueChanged.AddListener(on => { if (on) PlayerPrefs.SetString(displayName + "ControllerSetting", "Xbox"); });
        Controller_Sony4.onValueChanged.AddListener(on => { if (on) PlayerPrefs.SetString(displayName + "ControllerSetting", "Sony4"); });
        Controller_Sony5.onValueChanged.AddListener(on => { if (on) PlayerPrefs.SetString(displayName + "ControllerSetting", "Sony5"); });
    }

    IEnumerator get_usericon()
    {
        using (UnityWebRequest wwwPath = new UnityWebRequest(usericonPath))
        {
            DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
            wwwPath.downloadHandler = texDl;

            yield return wwwPath.SendWebRequest();

            // On failure only the error is logged and the icon keeps its current texture.
            if (wwwPath.isNetworkError || wwwPath.isHttpError)
            {
                Debug.Log(wwwPath.error);
            }
            else
            {
                Usericon.texture = texDl.texture;
            }
        }
    }

    public void OnClick_Menu()
    {
        MenuPanel.SetActive(true);
    }

    public void OnClick_toTerm()
    {
        TermPanel.SetActive(true);
        // 1 is the top of a vertical ScrollRect, so the text always opens at its start.
        TP_scrollRect.verticalNormalizedPosition = 1;

        // The text is loaded again from a Resources text asset each time the panel opens.
        Term.text = (Resources.Load("VRerTerm") as TextAsset).text;
    }

    public void OnClick_toAbout()
    {
        AboutPanel.SetActive(true);
        // Same top-of-scroll reset and per-open load as the terms panel.
        AP_scrollRect.verticalNormalizedPosition = 1;

        About.text = (Resources.Load("AboutVRer") as TextAsset).text;
    }

    public void OnClick_toSetting()
    {
        SettingPanel.SetActive(true);
    }

    public void OnClick_PanelClose()
    {
        // Also restores the settings panel to its top level: default title, no return button, and
        // the block and controller lists hidden.
        TermPanel.SetActive(false);
        AboutPanel.SetActive(false);
        SettingPanel.SetActive(false);
        BlockContentsList.SetActive(false);
        BlockContents_ConfirmPanel.SetActive(false);
        SettingTitle.text = "設定";
        SettingReturnButton.SetActive(false);
        ControllerList.SetActive(false);
    }

    public void OnClick_toLogin()
    {
        // The current window size is stored before the scene change so it survives it; PlayerPrefs
        // keeps both values as strings.
        PlayerPrefs.SetString("nowWidth", Screen.width.ToString());
        PlayerPrefs.SetString("nowHeight", Screen.height.ToString());
        SceneManager.LoadScene("01_Login");
    }

    public void exec_logout()
    {
        PlayerPrefs.SetString("nowWidth", Screen.width.ToString());
        PlayerPrefs.SetString("nowHeight", Screen.height.ToString());
        // Guests have no session to end, so they skip the sign-out call.
        if (displayName == "ゲストさん")
        {
            displayName = null;
            SceneManager.LoadScene("01_Login");
        }
        else
        {
            StartCoroutine(exec_api_logout());
        }
    }

    public void OKPush(string message) {
        // Only the exact message OK starts the sign-out; any other reply does nothing.
        if (message == "OK")
        {
            StartCoroutine(exec_api_logout());
        }
    }

    IEnumerator exec_api_logout()
    {
        WWWForm postData = new WWWForm();
        postData.AddField("token", token_val);
        // The token goes as a form field, with the OS description as User-Agent. The login scene
        // loads on every outcome: a transport or HTTP error, the success code or any other code.
        using (UnityWebRequest post = UnityWebRequest.Post(postURL_sign_out, postData))
        {
            post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            yield return post.SendWebRequest();

            if (!string.IsNullOrEmpty(post.error))
            {
                Debug.Log("Error during upload: " + post.error);

                SceneManager.LoadScene("01_Login");
            }
            else
            {
                var res = JSON.Parse(post.downloadHandler.text);
                if (res["code"] == "0000") {
                    SceneManager.LoadScene("01_Login");
                }
                else {
                    // ログアウトは処理を継続するのでとりま何も管理者に返さなくていい
                    SceneManager.LoadScene("01_Login");
                }
            }
            // LoadScene does not stop this coroutine at once, so this line still runs and clears
            // the name after the scene change is requested.
            displayName = null;
        }
    }

    public void Onclick_Contact()
    {
        OpenLink("https://support.service.example/Faq/inquiry");
    }

    // リンク開く共通化
    private void OpenLink(string url)
    {
        // guestの場合表示の変更
        if (displayName == "ゲストさん")
        {
            // Guests are always sent to the fixed inquiry page, whatever url was passed; other
            // users go to url.
            Application.OpenURL("https://support.service.example/Faq/inquiry");
        }
        else
        {
            Application.OpenURL(url);
        }
    }

    public void OnClick_ContentPanelOpen()
    {
        // Opening always starts at the top-level content menu with both choice menus hidden.
        ContentPanel.SetActive(true);

        ContentMenu.SetActive(true);
        BlockMenu.SetActive(false);
        ReportMenu.SetActive(false);
    }

    public void OnClick_ContentPanelClose()
    {
        // While the top-level menu still shows, the panel is hidden at once and the sub-menus one
        // frame later; otherwise all are hidden in this same call.
        if (ContentMenu.activeSelf) {
            StartCoroutine(ContentPanelCloseFadeOut());
        } else {
            ContentPanel.SetActive(false);

            BlockMenu.SetActive(false);
            ReportMenu.SetActive(false);
            ReportConfirmationPanel.SetActive(false);
        }
    }

    IEnumerator ContentPanelCloseFadeOut() {
        ContentPanel.SetActive(false);

        yield return null;

        BlockMenu.SetActive(false);
        ReportMenu.SetActive(false);
        ReportConfirmationPanel.SetActive(false);
    }

    public void OnClick_ContentMenuClose()
    {
        // Both choice-menu openers call this to hide the top-level menu behind them.
        ContentMenu.SetActive(false);
    }

    // ブロックメニュー押したとき
    public void OnClick_BlockMenuOpen()
    {
        // Passing true includes inactive toggles, so choices on hidden children are cleared too;
        // then the first choice alone is turned on as the default.
        foreach (var tgl in BCtoggle.GetComponentsInChildren<Toggle>(true))
        {
            if (tgl.isOn)
            {
                tgl.isOn = false;
            }
        }
        BlockFirstChoice.GetComponent<Toggle>().isOn = true;
        ReportMenu.SetActive(false);
        ReportConfirmationPanel.SetActive(false);
        BlockMenu.SetActive(true);
        OnClick_ContentMenuClose();
    }

    public void OnClick_BlockMenuClose()
    {
        // Closing either choice menu goes through the panel close, which hides the whole content
        // panel and every sub-menu.
        OnClick_ContentPanelClose();
    }

    // 通報メニュー押したとき
    public void OnClick_ReportMenuOpen()
    {
        // 初期化
        ReportMenu.transform.Find("ScrollArea").gameObject.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        // Same reset as the block menu, after the choice list has been scrolled back to the top.
        foreach (var tgl in REtoggle.GetComponentsInChildren<Toggle>(true))
        {
            if (tgl.isOn)
            {
                tgl.isOn = false;
            }
        }
        ReportFirstChoice.GetComponent<Toggle>().isOn = true;
        ReportMenu.SetActive(true);
        OnClick_ContentMenuClose();
    }

    public void OnClick_ReportMenuClose()
    {
        OnClick_ContentPanelClose();
    }
}
