/*
 * Runs the home screen of the content browser: it posts forms to a contents API for home,
 * favourite, history and search lists, parses the SimpleJSON replies, drops entries blocked by
 * content ID or creator, and builds either one Node2 list clone in normal mode or a
 * two-card-per-column VR grid that pauses every 24 cards. Selecting a card copies its child texts
 * into a detail panel, and starting it loads "03_Content" additively and makes it active. Static
 * fields such as contentId, Mode and fromURL carry state between calls, and the activeSceneChanged
 * callback restores the home UI and reports errors on return.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.Networking;
using System.Linq;
using Google.XR.Cardboard;

/// <summary>
/// Component placed in the home scene. Most public methods are UI event handlers, and each network
/// call is a coroutine that posts a WWWForm, adds the token only when one exists, and sends the
/// operating system name as User-Agent.
/// </summary>
public class ContentController : MonoBehaviour
{
    /*各シーンのカメラやUIを含んだパネル*/
    public GameObject Root;                           //ロード完了後にRootのパネルを非アクティブ
    public GameObject Ccamera;                        //未使用
    /// <summary>
    /// Start sets this camera's clear flags to SolidColor, so the background is a plain colour
    /// rather than the skybox.
    /// </summary>
    public GameObject MainCamera;                     //リロード時にカメラをコントローラーにするスクリプト用
    /// <summary>
    /// Start hides this panel, and the VR branch of Onclick_toNext hides it again before the
    /// content scene loads.
    /// </summary>
    public GameObject RayControllerObject;            //WebGL用のコントローラーパネル
    public GameObject NormalMode;                     //ロード完了後にNormalModeのパネルをアクティブ
    public GameObject VRMode;                         //ロード完了後にVRModeのパネルをアクティブ
    /// <summary>
    /// Shown by LoadingContent while the content scene loads, and hidden once LoadData finishes or
    /// finds no network; its slider shows load progress.
    /// </summary>
    public GameObject LoadingPanel;                   // 通常コンテンツ1ロードパネル
    /// <summary>
    /// Shown while lists, details, tag data and block lists load; each list loader hides it when
    /// its cards are placed or when it finds nothing to show.
    /// </summary>
    public GameObject LoadingPanel2;                  // 通常コンテンツ1ロードパネル
    /// <summary>
    /// Start hides this panel; OnClick_WiFiConnectionClose hides a notice found by path under the
    /// ROOT object instead.
    /// </summary>
    public GameObject WiFiConnectionPanel;            // WiFi接続パネル（WebGL用）

    /*エラー（通信）*/
    public GameObject ContentErrorPanel;              // コンテンツエラーパネル
    /// <summary>
    /// The second panel pair is opened by OpenContentErrorPanel2 when a list or favourite reply
    /// carries a code other than "0000"; the first pair belongs to single-content lookups.
    /// </summary>
    public GameObject ContentErrorPanel2;             // コンテンツエラーパネル
    public GameObject ContentErrorPanelVR;            // コンテンツエラーパネル
    public GameObject ContentErrorPanel2VR;           // コンテンツエラーパネル
    /// <summary>
    /// Hidden by OnClick_retry after it re-runs the reload button and by CloseContentErrorPanel.
    /// </summary>
    public GameObject TimeoutPanel;                   // Timeoutパネル

    /*フェード*/
    [SerializeField] private Slider slider;
    /// <summary>
    /// The inspector value is divided by ten in Start and then used as the wait between each of the
    /// fade's alpha steps.
    /// </summary>
    [SerializeField] private float fadeInTime;
    [SerializeField] private GameObject FadeInPanel;
    private Image image;

    /*シーン*/
    private AsyncOperation async;  // シーン遷移用
    /// <summary>
    /// Copied from LoginController in Start; null means no one is logged in, which hides
    /// favourites, history and the content menu and skips block filtering.
    /// </summary>
    private string token_val;

    /*API*/
    private string secretKey;

    // APIスクリプト変数
    //   ソート条件
    private string sort_item = "postdate";  //postdate(投稿日)、fav_count(いいね数)、view_count(閲覧数)、info(新着情報?)
    /// <summary>
    /// getContentList resets this to "desc" on every home load, and getViewed sends whatever value
    /// it holds at that time.
    /// </summary>
    private string sort_type = "desc";      //asc(昇順)、desc(降順)

    //   POST URL
    readonly string postURL_contents = "https://api.contents-service.example/contents/contents";
    /// <summary>
    /// Endpoint that returns the user's favourite list; createFavocontentlist reads it to mark
    /// which cards are already favourites.
    /// </summary>
    readonly string postURL_favo = "https://api.contents-service.example/contents/favorite";
    /// <summary>
    /// Endpoint for the viewed-history list, requested by getViewed with sort_item set to "date".
    /// </summary>
    readonly string postURL_viewed = "https://api.contents-service.example/contents/view_history";
    /// <summary>
    /// Endpoint shared by regFavo and removeFavo; the two requests differ only in the "mode" field
    /// they send.
    /// </summary>
    readonly string postURL_registerFavo = "https://api.contents-service.example/contents/reg_mycontents";
    /// <summary>
    /// Endpoint that receives a report for the current contentId and the numbered reason chosen in
    /// OnClick_Report.
    /// </summary>
    readonly string postURL_report = "https://api.contents-service.example/contents/report_contents";
    /// <summary>
    /// Scroll content chosen from Mode by HeaderWClick; if Mode matches none of its cases, the
    /// previous choice stays.
    /// </summary>
    GameObject Pcontent;

    /*変数*/
    private DateTime postDate;

    /*詳細パネル*/
    public RawImage detailedThumbnail;
    /// <summary>
    /// Detail texts filled by LoadDetailed from the card the user selected; the VR counterparts
    /// below are filled by Onclick_toSelect_VR from a card passed in.
    /// </summary>
    public Text detailedTitle;
    public Text detailedCreator;
    public Text detailedDate;
    public Text detailedViews;
    public Text detailedFavos;
    public Text detailedDescription;
    public Text detailedController;
    public Text detailedContentSize;

    /*VR用詳細パネル*/
    public RawImage detailedThumbnailVR;
    public Text detailedTitleVR;
    public Text detailedCreatorVR;
    public Text detailedDateVR;
    public Text detailedViewsVR;
    public Text detailedFavosVR;
    public Text detailedDescriptionVR;
    public Text detailedControllerVR;
    public Text detailedContentSizeVR;
    /// <summary>
    /// List prefab cloned once per normal-mode list; each loader writes the item count into its
    /// ItemControllerLimited.max before cloning, so the clone starts with that value.
    /// </summary>
    public GameObject Node2;
    /// <summary>
    /// Detail panel opened at the end of LoadDetailed and closed by the back key,
    /// Onclick_DetailedPanelClose and the block actions.
    /// </summary>
    public GameObject DetailedPanel;
    /// <summary>
    /// Shown when a list has no displayable entries after block filtering.
    /// </summary>
    public GameObject ErrorPanel;
    /// <summary>
    /// Shown when history or favourites are asked for without a token, or when LoadingContent finds
    /// no secretKey.
    /// </summary>
    public GameObject LoginErrorPanel;
    /// <summary>
    /// Shown on any failed list, detail, tag, report or scene-load request.
    /// </summary>
    public GameObject ConnectionErrorPanel;
    public GameObject ErrorPanelVR;
    public GameObject ConnectionErrorPanelVR;

    /*コンテンツ検索用*/
    private string SearchMode;                          //searchmode(検索モード)、リクエストパラメータｔｙｐｅに対応
    /// <summary>
    /// SearchContents and getSearchContents take parameters with the same names as these fields and
    /// use the parameters, not the fields.
    /// </summary>
    private string searchword;                          //searchparm(検索パラメータ)

    /*コンテンツ一覧コンテンツ*/
    public GameObject HomeContent;                      // ホームスクロールビューのコンテント
    /// <summary>
    /// The favourites, history and search list contents each receive the Node2 clone in normal mode
    /// and are emptied when their list comes back empty.
    /// </summary>
    public GameObject FavoContent;                      // お気に入りスクロールビューのコンテント
    public GameObject HistoryContent;                   // 最近見たスクロールビューのコンテント
    public GameObject SearchContent;                    // 検索結果スクロールビューのコンテント
    /// <summary>
    /// Used instead of SearchContent when SearchcontentsLoad is called with Mode "SearchByName".
    /// </summary>
    public GameObject SearchByNameContent;              // 検索結果スクロールビューのコンテント
    /// <summary>
    /// Card prefab for the VR grid and the VR search list; loaders and detail methods address its
    /// parts by child index 0 to 14.
    /// </summary>
    public GameObject NodeVR;

    /*VR*/
    public static Dictionary<string, string> headers;   // 認証情報
    /// <summary>
    /// Static and shared: set from the selected card's name, a link ID or FromURL, then read by
    /// tag, favourite, block, report and content-lookup requests.
    /// </summary>
    public static string contentId;                     // コンテンツID
    /// <summary>
    /// Set from the card title, or from the lookup reply when a content is opened by ID.
    /// </summary>
    public static string contentName;                   // コンテンツID
    /// <summary>
    /// True when the card's controller text reads "使用可能", which is itself derived from one digit of
    /// contents_size.
    /// </summary>
    public static bool controller;                      // コントローラー
    /// <summary>
    /// Holds "Home", "Favo", "History", "Search" or "SearchByName"; HeaderWClick, OnClick_LoadMore
    /// and the block refresh branch on it.
    /// </summary>
    public static string Mode;                          //モード格納用
    /// <summary>
    /// VRCheck always sets this to false; only ChangedActiveScene sets it from the "VRMode"
    /// PlayerPrefs value.
    /// </summary>
    private bool isVR = false;

    //ヌルポ検知用
    private IEnumerator Homecoroutine;
    /// <summary>
    /// The list enumerators are kept so OnClick_LoadMore can pass the same object back to
    /// StartCoroutine; an enumerator keeps its position, so a paused VR list resumes rather than
    /// starting over.
    /// </summary>
    private IEnumerator Favocoroutine;
    private IEnumerator Historycoroutine;
    private IEnumerator Searchcoroutine;

    //コンテンツ情報読み込み中
    public GameObject target;
    /// <summary>
    /// Its Toggle state shows whether contentId is in Favocontentlist, and OnClick_regF reads it to
    /// decide between registering and removing.
    /// </summary>
    public GameObject FavoButton;
    public GameObject FavoButtonVR;
    /// <summary>
    /// Copy of the favourite toggle's state at click time: true sends regFavo, false sends
    /// removeFavo.
    /// </summary>
    private bool Favomode;              //コンテンツIDを送るときのお気に入り判定用変数
    /// <summary>
    /// Scratch value for each ID read while createFavocontentlist fills the list.
    /// </summary>
    private string regFavocontentId;
    /// <summary>
    /// Replaced by a new list on each createFavocontentlist run and edited locally by OnClick_regF,
    /// so the toggle state holds without a refetch.
    /// </summary>
    private List<string> Favocontentlist;
    /// <summary>
    /// While false, OnClick_regF returns at once; detail setup clears it before setting the toggle
    /// in code and sets it again afterwards.
    /// </summary>
    private bool FavoPush = true;

    //メニューボタン
    public GameObject ContentMenuButton;
    /// <summary>
    /// Hidden along with the detail panel once a block has been applied.
    /// </summary>
    public GameObject ContentMenuPanel;

    //エラー
    public Text ShowErrorCode;
    /// <summary>
    /// Receives "Error code: " plus the reply code when a list reply is not "0000";
    /// CloseContentErrorPanel and CloseContentErrorPanel2 clear it.
    /// </summary>
    public Text ShowErrorCode2;

    /*外部リンク*/
    public static string fromURL = "0";

    //Tag生成
    public GameObject Tag;
    /// <summary>
    /// Holds the tag currently being turned into a button inside GetContentTagsById.
    /// </summary>
    private string TagName;
    /// <summary>
    /// Parent for the tag buttons; LoadDetailed destroys its children before fetching the new
    /// content's tags.
    /// </summary>
    public GameObject TagArea;
    /// <summary>
    /// Blocks a second LoadDetailed while one is running: Onclick_toSelect clears it and
    /// LoadDetailed sets it again only at its end.
    /// </summary>
    private bool FirstClick = true;

    /*データリロード（ソート）*/
    public GameObject ReloadButton;
    /// <summary>
    /// Hidden together with the reload button by HeaderButtonHide when a list needs a login.
    /// </summary>
    public GameObject SortButton;

    /*フェードインなんとか*/
    private bool FadeInCheck = false;

    /*ContentVRPrefab*/
    public GameObject ContentVRParent;
    /// <summary>
    /// Parent of the VR grid: each column object and the load-more buttons are added to it in
    /// order.
    /// </summary>
    public GameObject CCHome;
    /// <summary>
    /// Four clones are appended to the grid each time a VR list pauses; OnClick_LoadMore removes
    /// them by their "(Clone)" name.
    /// </summary>
    public GameObject LoadMoreVR;
    /// <summary>
    /// Hidden when a VR list has fewer than 9 real cards, so it fits in the first block of eight.
    /// </summary>
    public GameObject Arrow_R;
    /// <summary>
    /// Placeholder card put in the grid's padding slots past the last real item; its fields are not
    /// filled.
    /// </summary>
    public GameObject NullObject;
    /// <summary>
    /// Reused for each column while the VR grid is built; the other three are not written in the
    /// shown code.
    /// </summary>
    private GameObject Collumn;
    private GameObject Collumn2;
    private GameObject Collumn3;
    private GameObject Collumn4;
    /// <summary>
    /// Static flag set once a padding card has been placed; loaders reset it at start and skip the
    /// field-filling step while it is true.
    /// </summary>
    public static bool VRDummy;
    /// <summary>
    /// Set to the real item count in the VR branches and to 7 in Start.
    /// </summary>
    public static int ContentsCount;
    /// <summary>
    /// Awake switches this scaler to a constant pixel size, and Update picks its scale factor from
    /// the screen's dpi.
    /// </summary>
    public CanvasScaler scaler;
    /// <summary>
    /// Refreshed from Screen.dpi each frame before the scale factor is chosen.
    /// </summary>
    private float dpi;

    //URL遷移用
    private string ContentId_Link;

    //ユーザー設定（PicruteSetting）
    public static int PictureLevel;
    /// <summary>
    /// The three normal-mode picture-quality toggles; the VR ones follow, and either set can change
    /// PictureLevel.
    /// </summary>
    public GameObject PS_M;
    public GameObject PS_L;
    public GameObject PS_H;
    public GameObject PS_M_VR;
    public GameObject PS_L_VR;
    public GameObject PS_H_VR;
    /// <summary>
    /// Reset to the top by LoadDetailed before the detail panel opens.
    /// </summary>
    public ScrollRect DP_scrollRect;

    //戻るボタン
    public GameObject ExitDialog;
    /// <summary>
    /// The last parsed reply of each list type stays static so other code can read it after the
    /// loader finishes.
    /// </summary>
    public static JSONNode jsonHome;
    public static JSONNode jsonFavo;
    public static JSONNode jsonHis;
    public static JSONNode jsonSear;

    /*VR用フッター*/
    public GameObject FooterController_Pub;

    /*個別のブロック*/
    public ToggleGroup BlockToggle;
    /// <summary>
    /// Content IDs the user blocked, saved in PlayerPrefs under the display name plus
    /// "BlockContentIds".
    /// </summary>
    private List<string> BlockList = new List<string>();
    /// <summary>
    /// Ascending positions of blocked entries in the current reply, refilled by proceedBlockProcess
    /// before each list is trimmed.
    /// </summary>
    private List<int> BlockIndexList = new List<int>();                      //削除番号いれる配列(VR)
    /// <summary>
    /// Confirmation dialog whose yes button is rebound each time to the removal that was just
    /// chosen.
    /// </summary>
    public GameObject BlockContents_ConfirmPanel;

    /*ブロッコリー*/
    private List<string> BlockUserList = new List<string>();
    /// <summary>
    /// Panel for the block-content and block-user lists opened from settings.
    /// </summary>
    public GameObject BlockListPanel;
    public GameObject BlockListArea;
    /// <summary>
    /// One row prefab serves both block lists and their "none" messages.
    /// </summary>
    public GameObject BlockUserListNode;
    /// <summary>
    /// Yes button of the confirmation dialog; its listeners are cleared before each new binding so
    /// only the last choice runs.
    /// </summary>
    public GameObject yes_button;
    /// <summary>
    /// Title fetched for the blocked ID being listed; stays empty when the lookup fails or returns
    /// no entry.
    /// </summary>
    private string Block_contentName;
    public Text SettingTitle;
    /// <summary>
    /// Shown while a block or controller list is open and bound each time to the matching close
    /// method.
    /// </summary>
    public GameObject SettingReturnButton;    //戻るボタン 

    /// <summary>
    /// Content IDs of every blocked creator, gathered by getContentsIdByUserName and cleared at the
    /// start of each block pass.
    /// </summary>
    private List<string> BlockUserContentIds = new List<string>();//ブロック：ユーザー名により削除
    /// <summary>
    /// Copied from LoginController in Start; it prefixes every PlayerPrefs key used for blocks and
    /// the controller notice.
    /// </summary>
    public static string displayName;

    /*通報*/
    public GameObject ReportConfirmationPanel;
    /// <summary>
    /// Its active toggle's Label text picks the report reason number in OnClick_Report.
    /// </summary>
    public ToggleGroup ReportToggle;

    /*controller*/
    public GameObject ControllerList;
    /// <summary>
    /// Shown once per controller connection when the stored CNPFlag is "0".
    /// </summary>
    public GameObject ControllerNotificationPanel;
    /// <summary>
    /// Tracks whether the last poll in CheckForControllers found any joystick.
    /// </summary>
    bool connected;
    /// <summary>
    /// Replaced in CNPOpen by the stored value, read with "0" as the default.
    /// </summary>
    string CNPFlag = "1";

    /*サムネダウンロード中...*/
    public static GameObject LoadingThumbnail;

    /*共通*/
    public GameObject XRController;
   
    /*start()以上*/

    // ゲームオブジェクトを生成し、起動
    void Awake()
    {
        // Turns off Unity's default logger, so the many Debug.Log calls below print nothing.
        Debug.unityLogger.logEnabled = false;
        
        // With a constant pixel size mode, the scale factor that Update sets is applied directly
        // to every UI element.
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
    }

    // ゲームオブジェクト（スクリプトがアタッチされているオブジェクト）を有効にしたとき
    void Start()
    {
        // Start treats the scene as normal mode; VR mode is only picked up later through
        // ChangedActiveScene.
        isVR = false;   // VRモードの認識
        Scene activeScene = SceneManager.GetActiveScene();
        // Records the home scene name on the shared Data instance before any navigation takes
        // place.
        Data.Instance.referer = activeScene.name;

        // シーン変更イベント登録
        SceneManager.activeSceneChanged += ChangedActiveScene;

        // ログインスクリプトから共通項目を受け取る
        secretKey = LoginController.secretKey;
        // Hides the XR object before anything loads; LoadData hides it again before switching
        // scenes.
        target.SetActive(false);        //XRオブジェクト
        VRMode.SetActive(false);

        //ログインスクリプトから認証情報を受け取る
        headers = LoginController.headers;
        // A null token is kept as is; the request methods test it to decide whether to send it and
        // whether login-only lists may open.
        token_val = LoginController.token_val;

        // Start clears every panel that an earlier session could have left open, then shows the
        // normal-mode root.
        ConnectionErrorPanel.SetActive(false);

        LoadingPanel.SetActive(false);
        DetailedPanel.SetActive(false);
        ErrorPanel.SetActive(false);
        WiFiConnectionPanel.SetActive(false);   // WiFi接続パネル非表示（WebGL用）

        // 通常モード起動
        NormalMode.SetActive(true);

        /*外部リンク */
        fromURL = "0";

        /*FadeInを起動*/
        FadeInPanel.SetActive(true);
        // The fade works on this Image's alpha, so the panel needs an Image component.
        image = FadeInPanel.GetComponent<Image>();
        // With an inspector value of 1, each wait becomes 0.1 s and the roughly ten alpha steps of
        // FadeIn take about a second in total.
        fadeInTime = 1f * fadeInTime / 10f;           //フェードが間延びしないように秒数調整
        // Started by name, the same way Update restarts the fade when FadeInCheck is set.
        StartCoroutine("FadeIn");

        /*WebGL版コントローラー設定*/
        RayControllerObject.SetActive(false);

        /*スマフォ回転用*/
        Screen.orientation = ScreenOrientation.Portrait;

        /*エラーのもとかも*/
        VRDummy = false;
        // Reset here; the VR loaders overwrite it with the real item count.
        ContentsCount = 7;

        /*バックキー用*/
        ExitDialog.SetActive(false);
        
        /*背景のスカイボックスが貧弱だった時用*/
        MainCamera.GetComponent<Camera>().clearFlags = CameraClearFlags.SolidColor;

        /*もろもろの結合（ログイン後にここから直できた場合）*/
        ContentId_Link = LoginController.ContentId_Link;

        // A content ID handed over by the login scene jumps straight to that content: FromURL
        // looks it up and, if found, opens the content scene.
        if (ContentId_Link != null)
        {
            contentId = ContentId_Link;
            FromURL(contentId);
        }

        /*推奨以下ディスプレイ解像度時の表示調整*/
        PictureLevel = 1;
        // displayName must be set before the block keys below are built from it.
        displayName = LoginController.displayName;

        // Only a saved key is loaded; with none, BlockList keeps its empty initial list.
        if (PlayerPrefs.HasKey(displayName + "BlockContentIds"))
        {
            BlockList = PlayerPrefsUtility.LoadList<string>(displayName + "BlockContentIds");
            Debug.Log("There are blcok contents!");
        }
        else
        {
            Debug.Log("No blcok!");
        }

        /*Home*/
        SwitchHome();

        /*XRコントローラーコード*/
        StartCoroutine(CheckForControllers());

        /*スリープモードにしない*/
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    // スクリプトを含む、ゲームオブジェクトが有効にされているときに毎フレーム呼ばれる
    void Update()
    {
        // Screen.dpi can be 0 when the platform does not report it, which falls into the smallest
        // scale.
        dpi = Screen.dpi;
        // For example, 100 dpi gives 0.5, 130 dpi gives 0.75 and 160 dpi gives 1.0; the scale is
        // recomputed every frame.
        if (dpi < 112)
            scaler.scaleFactor = 0.5f;
        else if (dpi < 143 && dpi >= 112)
            scaler.scaleFactor = 0.75f;
        else
            scaler.scaleFactor = 1.0f;

        // The Escape key is also the Android back key; VRCheck runs first and resets isVR before
        // the check below.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            VRCheck();
            Scene activeScene = SceneManager.GetActiveScene();

            if (isVR == false)
            {
                // Back handling applies only in the two home scene variants, not in the loaded
                // content scene.
                if(activeScene.name == "02_Home2" || activeScene.name == "02_Home2_PC")
                {
                    // An open detail panel closes first; only a second press with no panel open
                    // shows the exit dialog.
                    if ((DetailedPanel.activeSelf) == true)
                    {
                        DetailedPanel.SetActive(false);
                        ContentMenuPanel.SetActive(false);
                    }
                    else
                    {
                        ExitDialog.SetActive(true);
                    }

                    // The detail panel is closed again whichever branch ran.
                    DetailedPanel.SetActive(false);
                }
            }
        }

        // ChangedActiveScene sets this flag through StartFadeIn; the fade starts here on the next
        // frame and the flag is cleared so it runs once.
        if (FadeInCheck)
        {
            FadeInPanel.SetActive(true);
            StartCoroutine("FadeIn");

            FadeInCheck = false;
        }
    }

    /// ---------- モード判断用
    //WebGLのコントローラー入力による
    public void modeSwitch(string r_Mode) //ControllerOperatorから
    {
        // Stores the mode sent by a controller script into the shared static Mode.
        Mode = r_Mode;
    }
    /// ----------

    /// ---------- フェードイン（未調整）
    IEnumerator FadeIn()
    {
        // Alpha falls from 1 toward 0 in steps of 0.1, waiting fadeInTime between steps; float
        // rounding decides whether a step near 0 is drawn.
        for (float i = 1; i >= 0f; i -= 0.1f)
        {
            image.color = new Color(0f, 0f, 0f, i);
            yield return new WaitForSeconds(fadeInTime);
        }

        // The panel is switched off at the end so it no longer catches clicks.
        FadeInPanel.SetActive(false);
    }
    /// ----------

    ///---------- ホーム押したとき
    public void SwitchHome()
    {
        // Shows the loading panel and clears login and empty-list panels before the home list is
        // fetched.
        LoadingPanel2.SetActive(true); 
        LoginErrorPanel.SetActive(false);
        ErrorPanel.SetActive(false);
        ErrorPanelVR.SetActive(false);
        // isVR is false after this, so the home list content is always activated here.
        VRCheck();

        if (isVR == false)
        {
            HomeContent.SetActive(true);
        }

        Mode = "Home";
        // Started by name; getContentList keeps the list loader in Homecoroutine so load-more can
        // resume it.
        StartCoroutine("getContentList");
    }

    IEnumerator getContentList()
    {
        // Home always asks for the newest first, whatever sort order an earlier sort request used.
        sort_type = "desc";
        Debug.Log("???");

        WWWForm form = new WWWForm();

        // Without a token the request still goes out; the server then gets only the sort fields.
        if (token_val != null)
        {
            form.AddField("token", token_val);
        }

        form.AddField("sort_item", sort_item);      //ソート条件
        form.AddField("sort_type", sort_type);

        // The using block disposes the request after HomecontentsLoad is started; that loader
        // reads the response text before its own first yield, so the data is already parsed.
        using (UnityWebRequest post = UnityWebRequest.Post(postURL_contents, form))
        {//投稿日
            // Every request in this class sends the OS description as its User-Agent.
            post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            yield return post.SendWebRequest();

            // Mode is set only after the reply arrives, so HeaderWClick and load-more see "Home"
            // from then on.
            Mode = "Home";

            // A transport or HTTP error shows the connection panel and builds nothing;
            // LoadingPanel2 is not hidden on this path.
            if (!string.IsNullOrEmpty(post.error))
            {
                ConnectionErrorPanel.SetActive(true);
                if (isVR == true)
                {
                    ConnectionErrorPanelVR.SetActive(true);
                }
            }
            else
            {
                // Stored before starting, so OnClick_LoadMore can later pass the same paused
                // enumerator back to StartCoroutine.
                Homecoroutine = HomecontentsLoad(post, Mode);
                StartCoroutine(Homecoroutine);
            }
        }
    }
    /// ----------

    /// ---------- 最近見たを押したとき

    // 最近見た表示ボタン
    public void SwitchHistory()
    {
        // Clears login and empty-list panels and shows the loading panel before the history
        // request.
        LoadingPanel2.SetActive(true);
        LoginErrorPanel.SetActive(false);
        ErrorPanel.SetActive(false);
        ErrorPanelVR.SetActive(false);

        // getViewed itself checks the token and shows the login panel when there is none.
        StartCoroutine("getViewed");
    }
    /// <summary>
    /// Requests the viewed-history list; without a token it sends nothing and asks the user to log
    /// in.
    /// </summary>
    IEnumerator getViewed()
    {
        // History is per user, so the whole request depends on having a token.
        if (token_val != null)
        {
            // リクエストパラメータ設定
            WWWForm form = new WWWForm();
            form.AddField("token", token_val);
            // History is sorted by "date", unlike the other lists, which use the sort_item field.
            form.AddField("sort_item", "date");
            form.AddField("sort_type", sort_type);

            // webリクエスト設定（APIサーバにPOST）
            using (UnityWebRequest post = UnityWebRequest.Post(postURL_viewed, form))
            {
                post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
                // リクエスト送信
                yield return post.SendWebRequest();

                // Set after the reply, so later header clicks and load-more target the history
                // list.
                Mode = "History";

                if (!string.IsNullOrEmpty(post.error))
                {
                    ConnectionErrorPanel.SetActive(true);
                    VRCheck();
                    if (isVR == true)
                    {
                        ConnectionErrorPanelVR.SetActive(true);
                    }
                }
                else
                {
                    Historycoroutine = HistorycontentsLoad(post, Mode);
                    StartCoroutine(Historycoroutine);
                }
            }
        }
        else
        {
            // The loading panel closes, the login panel opens, and HeaderButtonHide removes reload
            // and sort.
            LoadingPanel2.SetActive(false);
            LoginErrorPanel.SetActive(true);
            HeaderButtonHide();
        }
    }
    /// ----------

    /// ---------- ソートボタンを押したとき
    public void SortContents(string url, string sort_item, string sort_type, string creator_name)
    {
        // Called with a full endpoint URL and sort settings; the URL also picks which loader
        // handles the reply.
        LoadingPanel2.SetActive(true);
        LoginErrorPanel.SetActive(false);
        ErrorPanel.SetActive(false);
        ErrorPanelVR.SetActive(false);
        HomeContent.SetActive(true);
        // The arguments are passed straight through; sort_type here does not change the field of
        // the same name.
        StartCoroutine(getSortContents(url, sort_item, sort_type, creator_name));
        Debug.Log(url + sort_item + sort_type);
    }
    /// <summary>
    /// Sends a sorted list request and routes the reply by exact URL match to the home or
    /// favourites loader.
    /// </summary>
    IEnumerator getSortContents(string url, string sort_item, string sort_type, string creator_name)
    {
        // ソートログ
        Debug.Log(url + sort_item + sort_type);

        // リクエストパラメータ設定
        WWWForm form = new WWWForm();

        if (token_val != null)
        {
            form.AddField("token", token_val);
        }

        form.AddField("sort_item", sort_item);
        form.AddField("sort_type", sort_type);

        // A creator filter is added only when one is given, narrowing the list to that creator's
        // posts.
        if(creator_name != null)
        {
            form.AddField("creator_name", creator_name);
        }

        // webリクエスト設定（APIサーバにPOST）
        using (UnityWebRequest post = UnityWebRequest.Post(url, form))
        {
            post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            // リクエスト送信
            yield return post.SendWebRequest();

            // On a failed request no loader runs, so LoadingPanel2 stays as it is.
            if (!string.IsNullOrEmpty(post.error))
            {
                ConnectionErrorPanel.SetActive(true);
                VRCheck();
                if (isVR == true)
                {
                    ConnectionErrorPanelVR.SetActive(true);
                }
            }
            else
            {
                // リクエスト結果取得
                switch (url)
                {
                    // The URL is compared as an exact string: three contents endpoints on
                    // different hosts lead to the home loader and three favourite endpoints to the
                    // favourites loader.
                    case "https://api.contents-service.example/contents/contents":
                        Mode = "Home";
                        Homecoroutine = HomecontentsLoad(post, Mode);
                        StartCoroutine(Homecoroutine);
                        break;

                    case "https://stg-api.contents-service.example/contents/contents":
                        Mode = "Home";
                        Homecoroutine = HomecontentsLoad(post, Mode);
                        StartCoroutine(Homecoroutine);
                        break;

                    case "https://new-api.contents-service.example/contents/contents":
                        Mode = "Home";
                        Homecoroutine = HomecontentsLoad(post, Mode);
                        StartCoroutine(Homecoroutine);
                        break;

                    // Favourites also need a token; without one the reply is ignored and the login
                    // panel is shown.
                    case "https://api.contents-service.example/contents/favorite":
                        Mode = "Favo";
                        if(token_val != null)
                        {
                            Favocoroutine = FavocontentsLoad(post, Mode);
                            StartCoroutine(Favocoroutine);
                        }
                        else
                        {
                            LoadingPanel2.SetActive(false);
                            LoginErrorPanel.SetActive(true);
                            HeaderButtonHide();
                        }
                        break;

                    case "https://stg-api.contents-service.example/contents/favorite":
                        Mode = "Favo";
                        if (token_val != null)
                        {
                            Favocoroutine = FavocontentsLoad(post, Mode);
                            StartCoroutine(Favocoroutine);
                        }
                        else
                        {
                            LoadingPanel2.SetActive(false);
                            LoginErrorPanel.SetActive(true);
                            HeaderButtonHide();
                        }
                        break;

                    case "https://new-api.contents-service.example/contents/favorite":
                        Mode = "Favo";
                        if (token_val != null)
                        {
                            Favocoroutine = FavocontentsLoad(post, Mode);
                            StartCoroutine(Favocoroutine);
                        }
                        else
                        {
                            LoadingPanel2.SetActive(false);
                            LoginErrorPanel.SetActive(true);
                            HeaderButtonHide();
                        }
                        break;

                    // Any URL other than the six listed is ignored after the request completes.
                    default:
                        break;
                }
            }
        }
    }

    /// ----------検索で探すを押したとき/WebGL編
    public void SearchContents(string url, string sort_item, string sort_type, string SearchMode, string searchword)
    {
        // Clears error panels, shows the loading panel, and activates the search list before the
        // request starts.
        LoginErrorPanel.SetActive(false);
        ErrorPanel.SetActive(false);
        ErrorPanelVR.SetActive(false);

        LoadingPanel2.SetActive(true);
        SearchContent.SetActive(true);
        Debug.Log(SearchMode + searchword);

        // SearchMode and searchword here are the parameters, which the coroutine uses to choose
        // the form field.
        StartCoroutine(getSearchContents(url,sort_item,sort_type, SearchMode, searchword));
    }
    /// <summary>
    /// Builds a search request whose extra field depends on the search mode, then hands the reply
    /// to SearchcontentsLoad.
    /// </summary>
    IEnumerator getSearchContents(string url, string sort_item, string sort_type, string SearchMode,string searchword)
    {
        //リクエストパラメータ設定
        WWWForm form = new WWWForm();
        if (token_val!= null)
        {
            form.AddField("token", token_val);
        }

        form.AddField("sort_item", sort_item);      //ソート条件
        form.AddField("sort_type", sort_type);

        // "all" adds no filter; "title" sends title, "tag" sends tag_info[], "creator_name" sends
        // creator_name, and any other value adds nothing.
        if (SearchMode != null)      //モード検査
        {
            switch (SearchMode)
            {
                case "all":
                    break;

                case "title":
                    form.AddField("title", searchword);
                    break;

                case "tag":
                    // The brackets in the field name send the tag as a one-element array field.
                    form.AddField("tag_info[]", searchword);
                    break;

                case "creator_name":
                    form.AddField("creator_name", searchword);
                    break;
            }
        }

        using (UnityWebRequest post = UnityWebRequest.Post(url, form))
        {
            post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            yield return post.SendWebRequest();

            if (!string.IsNullOrEmpty(post.error))
            {
                ConnectionErrorPanel.SetActive(true);
                VRCheck();
                if (isVR == true)
                {
                    ConnectionErrorPanelVR.SetActive(true);
                }

                Debug.Log("error");
            }
            else
            {
                // The static Mode field is passed, not the SearchMode argument; SearchcontentsLoad
                // compares it with "SearchByName" to choose the target list.
                Searchcoroutine = SearchcontentsLoad(post, Mode);
                StartCoroutine(Searchcoroutine);
            }
        }
    }
    /// ---------- 

    /// ----------コンテナに入ったコンテンツを表示させる
    IEnumerator HomecontentsLoad(UnityWebRequest post, string Mode)
    {
        // Resets isVR to false; the VR grid branches below run only when isVR has been set by
        // ChangedActiveScene and no VRCheck has run since.
        VRCheck();

        // The favourites lookup runs alongside this loader and is not awaited; LoadDetailed later
        // reads the list it fills.
        StartCoroutine(createFavocontentlist());
        // Target for the normal-mode clone and the list cleared when nothing remains to show.
        GameObject content = HomeContent;
        // Counts completed blocks of eight cards; with it, Mod below is the card's position inside
        // its block.
        int Group = 0;
        VRDummy = false; //VRDummy生成フラグ

        // The response text is parsed here, before this coroutine's first yield, while the request
        // is still alive.
        if (string.IsNullOrEmpty(post.error))
        {
            jsonHome = JSONNode.Parse(post.downloadHandler.text);
            Debug.Log(jsonHome);
            // "0000" is treated as success; any other code opens the second content error panel
            // with the code shown.
            if (((string)jsonHome["code"]) == "0000")
            {
                // AsArray returns the array node inside jsonHome itself, so removing from
                // contentsInfo also trims what the index reads below see.
                JSONArray contentsInfo = jsonHome["result"]["contents_info"].AsArray;    // 配列
                int count = contentsInfo.Count;             // 配列の数

                // ブロックリスト
                if (token_val != null)
                {
                    // Block filtering runs only for a logged-in user who has at least one saved
                    // block key.
                    if (PlayerPrefs.HasKey(displayName + "BlockContentIds") || PlayerPrefs.HasKey(displayName + "BlockContentUsers"))
                    {
                        // Waits for proceedBlockProcess, which can make one request per blocked
                        // creator before it fills BlockIndexList.
                        yield return StartCoroutine(proceedBlockProcess(jsonHome, count));

                        for (int i = 0; i < BlockIndexList.Count; i++)
                        {
                            Debug.Log(BlockIndexList.Count);
                            // Indices are ascending, and each removal shifts later entries left by
                            // one, hence the minus i: blocked [1, 4] removes index 1, then index
                            // 3, the original 4.
                            contentsInfo.Remove(BlockIndexList[i] - i);
                        }
                    }
                    else
                    {
                        Debug.Log("No blcok!");
                    }
                    /*ここまで*/

                    Debug.Log(jsonHome);
                    // The count now excludes blocked entries and drives both the empty check and
                    // the grid size.
                    count = contentsInfo.Count;
                }
                /* contentsInfo.Remove()で削除*/

                if (count == 0)//表示できるコンテンツがない場合
                {
                    // With nothing to show, the empty-list panel opens and earlier cards are
                    // destroyed.
                    ErrorPanel.SetActive(true);

                    // Destroy takes effect at the end of the frame, so removing children while
                    // looping over the transform is fine.
                    foreach (Transform child in content.transform)
                    {
                        GameObject.Destroy(child.gameObject);
                    }

                    if (isVR == true)
                    {
                        ErrorPanel.SetActive(true);
                    }

                    Debug.Log("コンテンツは存在しません");
                    LoadingPanel2.SetActive(false);
                }
                else
                {
                    // Set on the Node2 object before it is cloned, so the clone starts with this
                    // item count.
                    Node2.GetComponent<ItemControllerLimited>().max = count;
                    GameObject item;

                    if (isVR == false)
                    {
                        // Normal mode builds no cards here; one Node2 clone is added to the list
                        // content.
                        item = UnityEngine.Object.Instantiate(Node2);
                        RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                        itemRectTransform.SetParent(content.transform, false);        //コンテンツビューのコンテントへ追加
                        itemRectTransform.anchoredPosition = new Vector2(0f, 0f);    //表示場所
                        // Waits half a second after adding the clone before hiding the empty-list
                        // and loading panels.
                        yield return new WaitForSeconds(0.5f);

                        ErrorPanel.SetActive(false);
                        LoadingPanel2.SetActive(false);
                    }
                    else
                    {//VR用
                        // The VR grid is built only when the parsed reply is a JSON object.
                        if (jsonHome.Tag == JSONNodeType.Object)
                        {
                            int countOri = count;
                            ContentsCount = countOri;

                            // Pads the count up to a multiple of 8: 13 cards leave remainder 5, so
                            // 3 padding cards are added and 16 slots are built; remainder 0 adds
                            // nothing.
                            if (isVR == true)//1行24枚を計算、あまり分はダミー生成
                            {
                                // The remainder is the number of real cards in the last block of
                                // eight.
                                int remainder = count % 8;   // 8で割ったときの余りを求める（最後の1行のコンテンツ数）
                                Debug.Log("remainder" + remainder);
                                switch (remainder)
                                {
                                    case 1:
                                        count += 7;
                                        break;

                                    case 2:
                                        count += 6;
                                        break;

                                    case 3:
                                        count += 5;
                                        break;

                                    case 4:
                                        count += 4;
                                        break;

                                    case 5:
                                        count += 3;
                                        break;

                                    case 6:
                                        count += 2;
                                        break;

                                    case 7:
                                        count += 1;
                                        break;
                                }
                            }

                            Debug.Log("コンテンツ数" + count);

                            LoadingPanel2.SetActive(false);

                            // count is above zero here, so the grid loop always runs at least
                            // once.
                            if (count != 0)
                            {
                                // 追加部分
                                for (int i = 0; i < count; i++)
                                {
                                    // For padding slots past the real items, the read returns an
                                    // empty node, which is not used because those slots skip field
                                    // filling.
                                    SimpleJSON.JSONNode content_info = jsonHome["result"]["contents_info"][i]; // 1連のコンテンツ情報
                                    int Collumns = 24;

                                    int Mod;

                                    // For i of 8 or more, Group rises at each multiple of 8, so
                                    // Mod equals i mod 8: i = 13 gives Group 1 and Mod 5.
                                    if (i >= 8)
                                    {
                                        if (i % 8 == 0)     //8で割り切れるとき
                                        {
                                            Group++;
                                        }
                                        // Mod 0 to 3 starts a new column in the top row; Mod 4 to
                                        // 7 places the second card into the column made four steps
                                        // earlier.
                                        Mod = i - 8 * Group;
                                        Debug.Log("Group is" + Group);
                                    }
                                    else
                                    {
                                        Mod = i;
                                    }
                                    /*-------追加*/
                                    if (i >= Collumns && i % Collumns == 0)
                                    {
                                        // When i reaches 24, 48 and so on, four load-more buttons
                                        // are appended and the loader stops.
                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        // Unity halts this coroutine at its next yield, so card i
                                        // is still created; OnClick_LoadMore removes the buttons
                                        // and resumes the same enumerator.
                                        StopCoroutine(Homecoroutine);
                                    }

                                    //コンテンツノード設置処理3回にわかれる（隙間を消す）
                                    if (Mod < 4)  //4の倍数で改行＋残りはダミーで埋めて２行目を作る
                                    {
                                        // Each column is a ContentVRParent clone; its first child
                                        // holds the two stacked cards.
                                        Collumn = Instantiate(ContentVRParent);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);   // CCHomeの子に配置

                                        // Real items get a content card; padding slots get the
                                        // NullObject placeholder and set VRDummy.
                                        if (i < countOri)
                                            item = Instantiate(NodeVR);
                                        else
                                        {
                                            item = Instantiate(NullObject);
                                            VRDummy = true;
                                        }                                                               // Nodeプレハブカード生成

                                        RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                                        itemRectTransform.SetParent(Collumn.transform.GetChild(0), false);          // CollumnItemの子へ配置
                                        // Naming the new column "0" to "3" lets the bottom-row
                                        // pass find it by name four steps later.
                                        Collumn.name = (Mod).ToString();
                                    }
                                    else
                                    {
                                        Debug.Log(Mod);
                                        // The bottom card finds the column by name, then renames
                                        // it ("0" becomes "0" plus i) so the next block's Find
                                        // gets the new column.
                                        switch (Mod)
                                        {
                                            case 4:
                                                // GameObject.Find matches any active object with
                                                // that name in the loaded scenes.
                                                Collumn = GameObject.Find("0");
                                                Collumn.name = "0" + i;
                                                break;
                                            case 5:
                                                Collumn = GameObject.Find("1");
                                                Collumn.name = "1" + i;
                                                break;
                                            case 6:
                                                Collumn = GameObject.Find("2");
                                                Collumn.name = "2" + i;
                                                break;
                                            case 7:
                                                Collumn = GameObject.Find("3");
                                                Collumn.name = "3" + i;
                                                break;

                                            default:
                                                Collumn = null;
                                                break;
                                        }
                                        // The last slot's column is renamed "end".
                                        if (i == count - 1)
                                        {
                                            Collumn.name = "end";
                                        }

                                        // Re-parenting without keeping world position moves the
                                        // column to the end of CCHome's children.
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        
                                        if (i < countOri)
                                            item = Instantiate(NodeVR);
                                        else
                                        {
                                            item = Instantiate(NullObject);
                                            VRDummy = true;
                                        }
                                        
                                        RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                                        itemRectTransform.SetParent(Collumn.transform.GetChild(0), false);

                                        // Eight or fewer real items fit in one block, so the right
                                        // arrow is hidden.
                                        if(countOri < 9)
                                        {
                                            Arrow_R.SetActive(false);
                                        }
                                    }

                                    // Only the first eight cards are switched on here; later cards
                                    // keep whatever active state their prefab has.
                                    if (i < 8)
                                        item.SetActive(true);

                                    // Once a padding card has been placed, VRDummy stays true, so
                                    // no later slot is filled with content data.
                                    if (VRDummy != true)
                                    {
                                        // コンテンツ情報挿入（あらゆる情報を取得して、分配する）
                                        if (isVR == true)
                                        {
                                            // コンテンツノード内のパーツ
                                            var thumbnail = item.transform.GetChild(0).gameObject.GetComponent<RawImage>(); //サムネイル
                                            var title = item.transform.GetChild(1).gameObject.GetComponent<Text>();         //タイトル
                                            var creator = item.transform.GetChild(2).gameObject.GetComponent<Text>();       //投稿者
                                            var date = item.transform.GetChild(6).gameObject.GetComponent<Text>();          //投稿日
                                            var views = item.transform.GetChild(4).gameObject.GetComponent<Text>();         //閲覧数
                                            var favos = item.transform.GetChild(8).gameObject.GetComponent<Text>();         //お気に入り数

                                            var description = item.transform.GetChild(10).gameObject.GetComponent<Text>();  //概要
                                            var date_detailed = item.transform.GetChild(11).gameObject.GetComponent<Text>();//投稿日時分秒
                                            var controller = item.transform.GetChild(12).gameObject.GetComponent<Text>();   //コントローラー補助の有無
                                            var contentsize = item.transform.GetChild(14).gameObject.GetComponent<Text>();   //コンテンツデータサイズ

                                            // Each key of the entry is handled on its own, so the
                                            // order and presence of keys in the reply decide which
                                            // parts get filled.
                                            foreach (KeyValuePair<string, JSONNode> data in (JSONObject)content_info)
                                            {
                                                string info = data.Key;

                                                switch (info) // 変数：info
                                                {
                                                    case "contents_id":
                                                        item.name = data.Value;
                                                        break;

                                                    case "thumb_path":
                                                        // サムネイルの表示
                                                        string urlPath = data.Value;

                                                        // Each thumbnail is downloaded in turn and awaited,
                                                        // so cards fill one at a time and a pause can land
                                                        // here.
                                                        using (UnityWebRequest wwwPath = new UnityWebRequest(urlPath))
                                                        {
                                                            // The texture handler is readable; a failed download
                                                            // only logs and leaves the thumbnail as it was.
                                                            DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
                                                            wwwPath.downloadHandler = texDl;

                                                            yield return wwwPath.SendWebRequest();

                                                            if (wwwPath.isNetworkError || wwwPath.isHttpError)
                                                            {
                                                                // エラー発生であれば、ログ出力を行う
                                                                Debug.Log(wwwPath.error);
                                                            }
                                                            else
                                                            {
                                                                // 正常通信出来ていれば、サムネイル画像として使うためにテクスチャ取得
                                                                Texture2D myTexture = texDl.texture;

                                                                thumbnail.texture = myTexture;
                                                            }
                                                        }
                                                        break;

                                                    case "contents_name":
                                                        title.text = data.Value;
                                                        // The full title is written to the label under child
                                                        // 13 first and then replaced by the shortened title.
                                                        item.transform.GetChild(13).gameObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = title.text;
                                                        // Length is measured in Shift-JIS bytes, where most
                                                        // full-width characters take two bytes and ASCII
                                                        // one.
                                                        int byteCountT = System.Text.Encoding.GetEncoding("Shift-JIS").GetByteCount(title.text);
                                                        string title_VR = title.text;
                                                        // Titles over 15 bytes are cut to at most 14 bytes
                                                        // and get "..."; a 15-byte title is kept whole.
                                                        if (byteCountT > 15)
                                                        {
                                                            title_VR = GetByteSubstr(title.text, 14) + "...";
                                                        }
                                                        Debug.Log(title_VR + "; リネーム");
                                                        item.transform.GetChild(13).gameObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = title_VR;     //タイトル
                                                        break;

                                                    case "creator_name":
                                                        creator.text = data.Value;
                                                        break;

                                                    case "view_num":
                                                        // data.Value is a JSONNode; its implicit int
                                                        // conversion parses the number, and "N0" adds group
                                                        // separators, so 12345 shows as 12,345 in a culture
                                                        // that uses commas.
                                                        int view_num = data.Value;
                                                        views.text = (view_num).ToString("N0");
                                                        break;

                                                    case "favorite_num":
                                                        int favorite_num = data.Value;
                                                        favos.text = (favorite_num).ToString("N0");
                                                        break;

                                                    case "description":
                                                        description.text = data.Value;
                                                        break;

                                                    case "post_date":
                                                        // Parsing uses the current culture; the short date
                                                        // goes on the card and the date with time feeds the
                                                        // detail panel.
                                                        postDate = DateTime.Parse((string)data.Value);
                                                        date.text = postDate.ToString("yyyy/MM/dd");
                                                        date_detailed.text = postDate.ToString("yyyy/MM/dd HH:mm");
                                                        break;

                                                    case "contents_size":
                                                        // contents_size packs two values: the second digit
                                                        // is the controller flag and the digits after it are
                                                        // the size in hundredths of a megabyte.
                                                        int size = data.Value;
                                                        string s = size.ToString();
                                                        string controllerDigit;

                                                        // For 12345: controllerDigit is "2", order is "345",
                                                        // so the card shows 3.45 MB and "使用不可".
                                                        if (s.Length > 1)
                                                        {
                                                            controllerDigit = s.Substring(1, 1);

                                                            // Everything after the first two digits is the size
                                                            // part; for 1300 it is "00".
                                                            string order = s.Substring(2);
                                                            // A zero size, as in 1300, is shown as 0.01 MB
                                                            // instead of 0.
                                                            if (float.Parse(order) == 0)
                                                            {
                                                                contentsize.text = "サイズ：0.01 MB";
                                                            }
                                                            else
                                                            {
                                                                // Dividing by 100 turns hundredths into megabytes;
                                                                // float to string drops trailing zeros, so 350 shows
                                                                // as 3.5.
                                                                order = ((float.Parse(order)) / 100).ToString();
                                                                contentsize.text = "サイズ：" + order + " MB";
                                                            }

                                                            /*1Mバイト以下でも0を認識してしまうバグ回避！*/


                                                        }
                                                        else
                                                        {
                                                            // A single-digit value is the controller flag itself
                                                            // and no size is shown.
                                                            controllerDigit = s;
                                                            contentsize.text = "";
                                                        }

                                                        // Digits "1" and "3" mark controller support, which
                                                        // LoadDetailed later turns into the controller flag.
                                                        if (controllerDigit == "1" || controllerDigit == "3")
                                                        {
                                                            controller.text = "使用可能";
                                                        }
                                                        else
                                                        {
                                                            controller.text = "使用不可";
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                        
                                // One frame passes after the grid is complete.
                                yield return null;
                            }
                        }
                    }
                }
            }
            else
            {
                // A non-"0000" reply code is shown on the second content error panel.
                OpenContentErrorPanel2();
                ShowErrorCode2.text = "Error code: " + (string)jsonHome["code"];
            }

        }
        else
        {
            // This branch covers an error noticed after the loader started; getContentList already
            // checks for one before starting it.
            ConnectionErrorPanel.SetActive(true);
            if (isVR == true)
            {
                ConnectionErrorPanelVR.SetActive(true);
            }
            Debug.Log("error1");
        }
    }
    /// <summary>
    /// Same flow as HomecontentsLoad for the favourites reply; differences are noted where they
    /// occur.
    /// </summary>
    IEnumerator FavocontentsLoad(UnityWebRequest post, string Mode)
    {
        VRCheck();

        StartCoroutine(createFavocontentlist());
        GameObject content = FavoContent;
        int Group = 0;
        VRDummy = false; //VRDummy生成フラグ

        if (string.IsNullOrEmpty(post.error))
        {
            // Parsed before the first yield, so the data is read before the caller disposes the
            // request.
            jsonFavo = JSONNode.Parse(post.downloadHandler.text);

            if (((string)jsonFavo["code"]) == "0000")
            {
                JSONArray contentsInfo = jsonFavo["result"]["contents_info"].AsArray;    // 配列
                int count = contentsInfo.Count;             // 配列の数

                // ブロックリスト
                if (token_val != null)
                {
                    if (PlayerPrefs.HasKey(displayName + "BlockContentIds") || PlayerPrefs.HasKey(displayName + "BlockContentUsers"))
                    {
                        // Blocked entries are removed from favourites too, using the same
                        // ascending-index step.
                        yield return StartCoroutine(proceedBlockProcess(jsonFavo, count));

                        for (int i = 0; i < BlockIndexList.Count; i++)
                        {
                            Debug.Log(BlockIndexList.Count);
                            contentsInfo.Remove(BlockIndexList[i] - i);
                        }
                    }
                    else
                    {
                        Debug.Log("No blcok!");
                    }
                    /*ここまで*/

                    Debug.Log(jsonFavo);
                    count = contentsInfo.Count;
                }
                /* contentsInfo.Remove()で削除*/

                if (count == 0)//表示できるコンテンツがない場合
                {

                    // Earlier favourite cards are destroyed and the empty-list panel is shown.
                    ErrorPanel.SetActive(true);

                    foreach (Transform child in content.transform)
                    {
                        GameObject.Destroy(child.gameObject);
                    }

                    if (isVR == true)
                    {
                        ErrorPanel.SetActive(true);
                    }

                    Debug.Log("コンテンツは存在しません");
                    LoadingPanel2.SetActive(false);
                }
                else
                {
                    // Same prefab as the home list, so the latest loader's count is what the next
                    // clone starts with.
                    Node2.GetComponent<ItemControllerLimited>().max = count;
                    GameObject item;

                    if (isVR == false)
                    {
                        item = UnityEngine.Object.Instantiate(Node2);
                        RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                        itemRectTransform.SetParent(content.transform, false);        //コンテンツビューのコンテントへ追加
                        itemRectTransform.anchoredPosition = new Vector2(0f, 0f); //表示場所
                        // Unlike the home branch, only the loading panel is hidden after the wait.
                        yield return new WaitForSeconds(0.5f);

                        LoadingPanel2.SetActive(false);
                    }
                    else
                    {//VR用
                        if (jsonFavo.Tag == JSONNodeType.Object)
                        {
                            int countOri = count;
                            ContentsCount = countOri;
                            // Padding runs only when the count is not a multiple of 8; e.g. 10
                            // becomes 16.
                            if (isVR == true && count % 8 != 0)//1行24枚を計算、あまり分はダミー生成
                            {
                                int remainder = count % 8;   // 8で割ったときの余りを求める（最後の1行のコンテンツ数）
                                Debug.Log("remainder" + remainder);
                                switch (remainder)
                                {
                                    case 1:
                                        count += 7;
                                        break;

                                    case 2:
                                        count += 6;
                                        break;

                                    case 3:
                                        count += 5;
                                        break;

                                    case 4:
                                        count += 4;
                                        break;

                                    case 5:
                                        count += 3;
                                        break;

                                    case 6:
                                        count += 2;
                                        break;

                                    case 7:
                                        count += 1;
                                        break;
                                }
                            }

                            LoadingPanel2.SetActive(false);

                            if (count != 0)
                            {
                                // 追加部分
                                for (int i = 0; i < count; i++)
                                {
                                    // Indexes the trimmed array inside jsonFavo, which block
                                    // filtering has already changed.
                                    SimpleJSON.JSONNode content_info = jsonFavo["result"]["contents_info"][i]; // 1連のコンテンツ情報

                                    /*-------追加*/
                                    int Collumns = 24;
                                    int Mod;

                                    if (i >= 8)
                                    {
                                        if (i % 8 == 0)     //8で割り切れるとき
                                        {
                                            Group++;
                                        }
                                        Mod = i - 8 * Group;
                                        Debug.Log("Group is" + Group);
                                    }
                                    else
                                    {
                                        Mod = i;
                                    }

                                    // The load-more pause happens at the same 24-card steps as the
                                    // home grid.
                                    if (i >= Collumns && i % Collumns == 0)
                                    {
                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        // Stops the stored favourites enumerator; load-more
                                        // restarts it when Mode is "Favo".
                                        StopCoroutine(Favocoroutine);
                                    }
                                    /*ここまで*/

                                    if (Mod < 4)  //4の倍数で改行
                                    {
                                        Collumn = Instantiate(ContentVRParent); 
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);   // CCHomeの子に配置

                                        if (i < countOri)
                                            item = Instantiate(NodeVR);
                                        else
                                        {
                                            item = Instantiate(NullObject);
                                            VRDummy = true;

                                        }          // Nodeプレハブカード生成

                                        RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                                        itemRectTransform.SetParent(Collumn.transform.GetChild(0), false);          // CollumnItemの子へ配置
                                        // Column named by its top-row slot so the matching
                                        // bottom-row card can find it by name.
                                        Collumn.name = (Mod).ToString();
                                    }
                                    else
                                    {
                                        Debug.Log(Mod);
                                        switch (Mod)
                                        {
                                            case 4:
                                                Collumn = GameObject.Find("0");
                                                Collumn.name = "0"+i;
                                                break;
                                            case 5:
                                                Collumn = GameObject.Find("1");
                                                Collumn.name = "1" + i;
                                                break;
                                            case 6:
                                                Collumn = GameObject.Find("2");
                                                Collumn.name = "2" + i;
                                                break;
                                            case 7:
                                                Collumn = GameObject.Find("3");
                                                Collumn.name = "3" + i;
                                                break;

                                            default:
                                                Collumn = null;
                                                break;
                                        }
                                        // As in the home grid, the last slot's column is renamed
                                        // "end".
                                        if(i == count - 1)
                                        {
                                            Collumn.name = "end";
                                        }

                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);


                                        if (i < countOri)
                                            item = Instantiate(NodeVR);
                                        else
                                        {
                                            item = Instantiate(NullObject);
                                            VRDummy = true;
                                        }
                                        
                                        RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                                        itemRectTransform.SetParent(Collumn.transform.GetChild(0), false);

                                        // Eight or fewer real favourites hide the right arrow.
                                        if (countOri < 9)
                                        {
                                            Arrow_R.SetActive(false);
                                        }

                                    }

                                    if (i < 8)
                                        item.SetActive(true);

                                    // Padding placeholders are skipped; only real favourites get
                                    // their fields filled.
                                    if (VRDummy != true)
                                    {
                                        // コンテンツ情報挿入（あらゆる情報を取得して、分配する）
                                        if (isVR == true)
                                        {
                                            // コンテンツノード内のパーツ
                                            var thumbnail = item.transform.GetChild(0).gameObject.GetComponent<RawImage>(); //サムネイル
                                            var title = item.transform.GetChild(1).gameObject.GetComponent<Text>();         //タイトル
                                            var creator = item.transform.GetChild(2).gameObject.GetComponent<Text>();       //投稿者
                                            var date = item.transform.GetChild(6).gameObject.GetComponent<Text>();          //投稿日
                                            var views = item.transform.GetChild(4).gameObject.GetComponent<Text>();         //閲覧数
                                            var favos = item.transform.GetChild(8).gameObject.GetComponent<Text>();         //お気に入り数

                                            var description = item.transform.GetChild(10).gameObject.GetComponent<Text>();  //概要
                                            var date_detailed = item.transform.GetChild(11).gameObject.GetComponent<Text>();//投稿日時分秒
                                            var controller = item.transform.GetChild(12).gameObject.GetComponent<Text>();   //コントローラー補助の有無
                                            var contentsize = item.transform.GetChild(14).gameObject.GetComponent<Text>();   //コンテンツデータサイズ
                                            foreach (KeyValuePair<string, JSONNode> data in (JSONObject)content_info)
                                            {
                                                string info = data.Key;

                                                switch (info) // 変数：info
                                                {
                                                    case "contents_id":
                                                        item.name = data.Value;
                                                        break;

                                                    case "thumb_path":
                                                        // サムネイルの表示
                                                        string urlPath = data.Value;

                                                        using (UnityWebRequest wwwPath = new UnityWebRequest(urlPath))
                                                        {
                                                            DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
                                                            wwwPath.downloadHandler = texDl;

                                                            yield return wwwPath.SendWebRequest();

                                                            if (wwwPath.isNetworkError || wwwPath.isHttpError)
                                                            {
                                                                // エラー発生であれば、ログ出力を行う
                                                                Debug.Log(wwwPath.error);
                                                            }
                                                            else
                                                            {
                                                                // 正常通信出来ていれば、サムネイル画像として使うためにテクスチャ取得
                                                                Texture2D myTexture = texDl.texture;

                                                                thumbnail.texture = myTexture;
                                                            }
                                                        }
                                                        break;

                                                    case "contents_name":
                                                        title.text = data.Value;
                                                        // Favourite cards keep the full title under child
                                                        // 13, with no byte-length cut.
                                                        item.transform.GetChild(13).gameObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = title.text;     //タイトル
                                                        break;

                                                    case "creator_name":
                                                        creator.text = data.Value;
                                                        break;

                                                    case "view_num":
                                                        int view_num = data.Value;
                                                        views.text = (view_num).ToString("N0");
                                                        break;

                                                    case "favorite_num":
                                                        int favorite_num = data.Value;
                                                        favos.text = (favorite_num).ToString("N0");
                                                        break;

                                                    case "description":
                                                        description.text = data.Value;
                                                        break;

                                                    case "post_date":
                                                        postDate = DateTime.Parse((string)data.Value);
                                                        date.text = postDate.ToString("yyyy/MM/dd");
                                                        date_detailed.text = postDate.ToString("yyyy/MM/dd HH:mm");
                                                        break;

                                                    // Same packed format as the home cards: second digit
                                                    // is the controller flag, the rest are hundredths of
                                                    // a megabyte.
                                                    case "contents_size":
                                                        int size = data.Value;
                                                        string s = size.ToString();
                                                        string controllerDigit;

                                                        if (s.Length > 1)
                                                        {
                                                            controllerDigit = s.Substring(1, 1);

                                                            string order = s.Substring(2);
                                                            if (float.Parse(order) == 0)
                                                            {
                                                                contentsize.text = "サイズ：0.01 MB";
                                                            }
                                                            else
                                                            {
                                                                order = ((float.Parse(order)) / 100).ToString();
                                                                contentsize.text = "サイズ：" + order + " MB";
                                                            }

                                                            /*1Mバイト以下でも0を認識してしまうバグ回避！*/


                                                        }
                                                        else
                                                        {
                                                            controllerDigit = s;
                                                            contentsize.text = "";
                                                        }

                                                        if (controllerDigit == "1" || controllerDigit == "3")
                                                        {
                                                            controller.text = "使用可能";
                                                        }
                                                        else
                                                        {
                                                            controller.text = "使用不可";
                                                        }
                                                        break;
                                                }
                                            }
                                        }
                                    }

                                    // isVR is true throughout this branch, so this call does not
                                    // change any card.
                                    if (isVR == false)
                                        item.SetActive(true);
                                }
                                // One frame passes after the grid is built.
                                yield return null;
                            }
                        }
                    }
                }
            }
            else
            {
                // A non-"0000" favourites reply opens the second content error panel with its
                // code.
                OpenContentErrorPanel2();
                ShowErrorCode2.text = "Error code: " + (string)jsonFavo["code"];
            }
        }
        else
        {
            ConnectionErrorPanel.SetActive(true);
            if (isVR == true)
            {
                ConnectionErrorPanelVR.SetActive(true);
            }
            Debug.Log("error");
        }
    }
    /// <summary>
    /// Same flow as HomecontentsLoad for the viewed-history reply.
    /// </summary>
    IEnumerator HistorycontentsLoad(UnityWebRequest post, string Mode)
    {
        VRCheck();

        StartCoroutine(createFavocontentlist());
        GameObject content = HistoryContent;
        int Group = 0;
        VRDummy = false; //VRDummy生成フラグ

        if (string.IsNullOrEmpty(post.error))
        {
            // Parsed before the first yield, while the caller's request is still in its using
            // block.
            jsonHis = JSONNode.Parse(post.downloadHandler.text);

            if (((string)jsonHis["code"]) == "0000")
            {
                JSONArray contentsInfo = jsonHis["result"]["contents_info"].AsArray;    // 配列
                int count = contentsInfo.Count;             // 配列の数

                // ブロックリスト
                if (token_val != null)
                {
                    if (PlayerPrefs.HasKey(displayName + "BlockContentIds") || PlayerPrefs.HasKey(displayName + "BlockContentUsers"))
                    {
                        // Blocked content and creators are removed from history as well.
                        yield return StartCoroutine(proceedBlockProcess(jsonHis, count));

                        for (int i = 0; i < BlockIndexList.Count; i++)
                        {
                            Debug.Log(BlockIndexList.Count);
                            contentsInfo.Remove(BlockIndexList[i] - i);
                        }
                    }
                    else
                    {
                        Debug.Log("No blcok!");
                    }
                    /*ここまで*/

                    Debug.Log(jsonHis);
                    count = contentsInfo.Count;
                }
                /* contentsInfo.Remove()で削除*/

                if (count == 0)//表示できるコンテンツがない場合
                {

                    // An empty history destroys earlier cards and shows the empty-list panel.
                    ErrorPanel.SetActive(true);

                    foreach (Transform child in content.transform)
                    {
                        GameObject.Destroy(child.gameObject);
                    }

                    if (isVR == true)
                    {
                        ErrorPanel.SetActive(true);
                    }

                    Debug.Log("コンテンツは存在しません");
                    LoadingPanel2.SetActive(false);
                }
                else
                {
                    Node2.GetComponent<ItemControllerLimited>().max = count;
                    GameObject item;

                    if (isVR == false)
                    {
                        item = UnityEngine.Object.Instantiate(Node2);
                        RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                        itemRectTransform.SetParent(content.transform, false);        //コンテンツビューのコンテントへ追加
                        itemRectTransform.anchoredPosition = new Vector2(0f, 0f);    //表示場所
                        // Waits half a second, then hides the empty-list and loading panels.
                        yield return new WaitForSeconds(0.5f);

                        ErrorPanel.SetActive(false);
                        LoadingPanel2.SetActive(false);
                    }
                    else
                    {//VR用
                        if (jsonHis.Tag == JSONNodeType.Object)
                        {
                            int countOri = count;
                            ContentsCount = countOri;

                            // History pads only when the count is not a multiple of 8, like the
                            // favourites grid.
                            if (isVR == true && count % 8 != 0)//1行24枚を計算、あまり分はダミー生成
                            {

                                int remainder = count % 8; // 8で割ったときの余りを求める（最後の1行のコンテンツ数）
                                Debug.Log("remainder" + remainder);
                                switch (remainder)
                                {
                                    case 1:
                                        count += 7;
                                        break;

                                    case 2:
                                        count += 6;
                                        break;

                                    case 3:
                                        count += 5;
                                        break;

                                    case 4:
                                        count += 4;
                                        break;

                                    case 5:
                                        count += 3;
                                        break;

                                    case 6:
                                        count += 2;
                                        break;

                                    case 7:
                                        count += 1;
                                        break;
                                }
                            }

                            LoadingPanel2.SetActive(false);

                            if (count != 0)
                            {
                                // 追加部分
                                for (int i = 0; i < count; i++)
                                {
                                    // Indexes the trimmed array inside jsonHis.
                                    SimpleJSON.JSONNode content_info = jsonHis["result"]["contents_info"][i]; // 1連のコンテンツ情報
                                    /*-------追加*/
                                    int Collumns = 24;

                                    int Mod;

                                    if (i >= 8)
                                    {
                                        if (i % 8 == 0)     //8で割り切れるとき
                                        {
                                            Group++;
                                        }
                                        Mod = i - 8 * Group;
                                        Debug.Log("Group is" + Group);
                                    }
                                    else
                                    {
                                        Mod = i;
                                    }

                                    if (i >= Collumns && i % Collumns == 0)
                                    {
                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        Collumn = Instantiate(LoadMoreVR);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);

                                        // Stops the stored history enumerator; load-more restarts
                                        // it when Mode is "History".
                                        StopCoroutine(Historycoroutine);
                                    }
                                    //----ここまで
                                    if (Mod < 4)  //4の倍数で改行
                                    {
                                        Collumn = Instantiate(ContentVRParent);
                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);   // CCHomeの子に配置

                                        if (i < countOri)
                                            item = Instantiate(NodeVR);
                                        else
                                        {
                                            item = Instantiate(NullObject);
                                            VRDummy = true;
                                        }
                                            
                                        RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                                        itemRectTransform.SetParent(Collumn.transform.GetChild(0), false);          // Collumn_Alphaの子へ配置
                                        // The top-row name lets the bottom-row card find this
                                        // column.
                                        Collumn.name = (Mod).ToString();
                                    }
                                    else
                                    {
                                        Debug.Log(Mod);
                                        switch (Mod)
                                        {
                                            case 4:
                                                Collumn = GameObject.Find("0");
                                                Collumn.name = "0" + i;
                                                break;
                                            case 5:
                                                Collumn = GameObject.Find("1");
                                                Collumn.name = "1" + i;
                                                break;
                                            case 6:
                                                Collumn = GameObject.Find("2");
                                                Collumn.name = "2" + i;
                                                break;
                                            case 7:
                                                Collumn = GameObject.Find("3");
                                                Collumn.name = "3" + i;
                                                break;

                                            default:
                                                Collumn = null;
                                                break;
                                        }
                                        if (i == count - 1)
                                        {
                                            Collumn.name = "end";
                                        }

                                        Collumn.GetComponent<RectTransform>().SetParent(CCHome.transform, false);


                                        if (i < countOri)
                                            item = Instantiate(NodeVR);
                                        else
                                        {
                                            item = Instantiate(NullObject);
                                            VRDummy = true;
                                        }
                                           
                                        RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                                        itemRectTransform.SetParent(Collumn.transform.GetChild(0), false);

                                        // Eight or fewer real history entries hide the right
                                        // arrow.
                                        if (countOri < 9)
                                        {
                                            Arrow_R.SetActive(false);
                                        }

                                    }

                                    if (i < 8)
                                        item.SetActive(true);

                                    if (VRDummy != true)
                                    {
                                        // コンテンツ情報挿入（あらゆる情報を取得して、分配する）
                                        if (isVR == true)
                                        {
                                            // コンテンツノード内のパーツ
                                            var thumbnail = item.transform.GetChild(0).gameObject.GetComponent<RawImage>(); //サムネイル
                                            var title = item.transform.GetChild(1).gameObject.GetComponent<Text>();         //タイトル
                                            var creator = item.transform.GetChild(2).gameObject.GetComponent<Text>();       //投稿者
                                            var date = item.transform.GetChild(6).gameObject.GetComponent<Text>();          //投稿日
                                            var views = item.transform.GetChild(4).gameObject.GetComponent<Text>();         //閲覧数
                                            var favos = item.transform.GetChild(8).gameObject.GetComponent<Text>();         //お気に入り数

                                            var description = item.transform.GetChild(10).gameObject.GetComponent<Text>();  //概要
                                            var date_detailed = item.transform.GetChild(11).gameObject.GetComponent<Text>();//投稿日時分秒
                                            var controller = item.transform.GetChild(12).gameObject.GetComponent<Text>();   //コントローラー補助の有無
                                            var contentsize = item.transform.GetChild(14).gameObject.GetComponent<Text>();   //コンテンツデータサイズ
                                            foreach (KeyValuePair<string, JSONNode> data in (JSONObject)content_info)
                                            {
                                                string info = data.Key;

                                                switch (info) // 変数：info
                                                {
                                                    case "contents_id":
                                                        item.name = data.Value;
                                                        break;

                                                    case "thumb_path":
                                                        // サムネイルの表示
                                                        string urlPath = data.Value;

                                                        using (UnityWebRequest wwwPath = new UnityWebRequest(urlPath))
                                                        {
                                                            DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
                                                            wwwPath.downloadHandler = texDl;

                                                            yield return wwwPath.SendWebRequest();

                                                            if (wwwPath.isNetworkError || wwwPath.isHttpError)
                                                            {
                                                                // エラー発生であれば、ログ出力を行う
                                                                Debug.Log(wwwPath.error);
                                                            }
                                                            else
                                                            {
                                                                // 正常通信出来ていれば、サムネイル画像として使うためにテクスチャ取得
                                                                Texture2D myTexture = texDl.texture;

                                                                thumbnail.texture = myTexture;
                                                            }
                                                        }
                                                        break;

                                                    case "contents_name":
                                                        title.text = data.Value;
                                                        // History cards show the full title under child 13.
                                                        item.transform.GetChild(13).gameObject.transform.GetChild(0).gameObject.GetComponent<Text>().text = title.text;     //タイトル
                                                        break;

                                                    case "creator_name":
                                                        creator.text = data.Value;
                                                        break;

                                                    case "view_num":
                                                        int view_num = data.Value;
                                                        views.text = (view_num).ToString("N0");
                                                        break;

                                                    case "favorite_num":
                                                        int favorite_num = data.Value;
                                                        favos.text = (favorite_num).ToString("N0");
                                                        break;

                                                    case "description":
                                                        description.text = data.Value;
                                                        break;

                                                    case "post_date":
                                                        postDate = DateTime.Parse((string)data.Value);
                                                        date.text = postDate.ToString("yyyy/MM/dd");
                                                        date_detailed.text = postDate.ToString("yyyy/MM/dd HH:mm");
                                                        break;

                                                    // Same packed size and controller format as the
                                                    // other lists.
                                                    case "contents_size":
                                                        int size = data.Value;
                                                        string s = size.ToString();
                                                        string controllerDigit;

                                                        if (s.Length > 1)
                                                        {
                                                            controllerDigit = s.Substring(1, 1);

                                                            string order = s.Substring(2);
                                                            if (float.Parse(order) == 0)
                                                            {
                                                                contentsize.text = "サイズ：0.01 MB";
                                                            }
                                                            else
                                                            {
                                                                order = ((float.Parse(order)) / 100).ToString();
                                                                contentsize.text = "サイズ：" + order + " MB";
                                                            }

                                                            /*1Mバイト以下でも0を認識してしまうバグ回避！*/


                                                        }
                                                        else
                                                        {
                                                            controllerDigit = s;
                                                            contentsize.text = "";
                                                        }

                                                        if (controllerDigit == "1" || controllerDigit == "3")
                                                        {
                                                            controller.text = "使用可能";
                                                        }
                                                        else
                                                        {
                                                            controller.text = "使用不可";
                                                        }
                                                        break;
                                                }
                                            }

                                        }
                                    }
                                }
                                // One frame passes after the history grid is complete.
                                yield return null;
                            }
                        }
                    }
                }
            }
            else
            {
                // A non-"0000" history reply shows its code on the second content error panel.
                OpenContentErrorPanel2();
                ShowErrorCode2.text = "Error code: " + (string)jsonHis["code"];
            }
        }
        else
        {
            ConnectionErrorPanel.SetActive(true);
            if (isVR == true)
            {
                ConnectionErrorPanelVR.SetActive(true);
            }

            Debug.Log("error");
        }
    }
    /// <summary>
    /// Builds search results; in VR each result becomes its own clickable card in the target list,
    /// with no padding, columns or pause.
    /// </summary>
    IEnumerator SearchcontentsLoad(UnityWebRequest post, string Mode)
    {
        VRCheck();

        StartCoroutine(createFavocontentlist());
        Debug.Log(Mode);
        GameObject content;

        // The Mode argument chooses between the by-name list and the general search list.
        if(Mode == "SearchByName")
        {
            content = SearchByNameContent;
        }
        else
        {
            content = SearchContent;
        }

        if (string.IsNullOrEmpty(post.error))
        {
            //通信先URLを返す場合
            jsonSear = JSONNode.Parse(post.downloadHandler.text);//jsonの解析

            // Success code check as in the other loaders; other codes go to the second error
            // panel.
            if (((string)jsonSear["code"]) == "0000")
            {
                JSONArray contentsInfo = jsonSear["result"]["contents_info"].AsArray;    // 配列
                int count = contentsInfo.Count;             // 配列の数

                // ブロックリスト
                if (token_val != null)
                {
                    // Blocked content and creators are removed from search results too.
                    if (PlayerPrefs.HasKey(displayName + "BlockContentIds") || PlayerPrefs.HasKey(displayName + "BlockContentUsers"))
                    {
                        yield return StartCoroutine(proceedBlockProcess(jsonSear, count));

                        for (int i = 0; i < BlockIndexList.Count; i++)
                        {
                            Debug.Log(BlockIndexList.Count);
                            contentsInfo.Remove(BlockIndexList[i] - i);
                        }
                    }
                    else
                    {
                        Debug.Log("No blcok!");
                    }
                    /*ここまで*/

                    Debug.Log(jsonSear);
                    count = contentsInfo.Count;
                }
                /* contentsInfo.Remove()で削除*/

                if (count == 0)//表示できるコンテンツがない場合
                {
                    // No results: earlier cards in the chosen list are destroyed and the
                    // empty-list panel opens.
                    ErrorPanel.SetActive(true);

                    foreach (Transform child in content.transform)
                    {
                        GameObject.Destroy(child.gameObject);
                    }

                    if (isVR == true)
                    {
                        ErrorPanel.SetActive(true);
                    }

                    Debug.Log("コンテンツは存在しません");
                    LoadingPanel2.SetActive(false);
                }
                else
                {
                    Node2.GetComponent<ItemControllerLimited>().max = count;
                    GameObject item;

                    if (isVR == false)
                    {
                        item = UnityEngine.Object.Instantiate(Node2);
                        RectTransform itemRectTransform = item.GetComponent<RectTransform>();
                        itemRectTransform.SetParent(content.transform, false);        //コンテンツビューのコンテントへ追加
                        itemRectTransform.anchoredPosition = new Vector2(0f, 0f);    //表示場所
                        // Waits half a second after adding the clone, then hides the loading
                        // panel.
                        yield return new WaitForSeconds(0.5f);

                        LoadingPanel2.SetActive(false);
                    }
                    else
                    {                                                       //VR用
                        // The VR result cards are built only when the reply is a JSON object.
                        if (jsonSear.Tag == JSONNodeType.Object)
                        {
                            LoadingPanel2.SetActive(false);

                            if (count != 0)
                            {
                                // 追加部分
                                for (int i = 0; i < count; i++)
                                {
                                    // Indexes the trimmed array inside jsonSear; count was
                                    // refreshed after filtering.
                                    SimpleJSON.JSONNode content_info = jsonSear["result"]["contents_info"][i]; // 1連のコンテンツ情報
                                    Debug.Log(content_info);
                                    if(Mode != "SearchByName")
                                        item = Instantiate(NodeVR);
                                    else
                                        item = Instantiate(NodeVR);

                                    // Each card goes straight into the chosen list and is wired to
                                    // Onclick_toSelect, which reads the card under the current
                                    // selection.
                                    item.GetComponent<RectTransform>().SetParent(content.transform, false);         // OKコンテンツノードを子の子に追加

                                    //個別ボタン有効化
                                    item.GetComponent<Button>().onClick.AddListener(Onclick_toSelect);

                                    // コンテンツ情報挿入（あらゆる情報を取得して、分配する）
                                    
                                    // コンテンツノード内のパーツ
                                    var thumbnail = item.transform.GetChild(0).gameObject.GetComponent<RawImage>(); //サムネイル
                                    var title = item.transform.GetChild(1).gameObject.GetComponent<Text>();         //タイトル
                                    var creator = item.transform.GetChild(2).gameObject.GetComponent<Text>();       //投稿者
                                    var date = item.transform.GetChild(6).gameObject.GetComponent<Text>();          //投稿日
                                    var views = item.transform.GetChild(4).gameObject.GetComponent<Text>();         //閲覧数
                                    var favos = item.transform.GetChild(8).gameObject.GetComponent<Text>();         //お気に入り数

                                    var description = item.transform.GetChild(10).gameObject.GetComponent<Text>();  //概要
                                    var date_detailed = item.transform.GetChild(11).gameObject.GetComponent<Text>();//投稿日時分秒
                                    var controller = item.transform.GetChild(12).gameObject.GetComponent<Text>();   //コントローラー補助の有無
                                    var contentsize = item.transform.GetChild(14).gameObject.GetComponent<Text>();   //コンテンツデータサイズ
                                    foreach (KeyValuePair<string, JSONNode> data in (JSONObject)content_info)
                                    {
                                        string info = data.Key;

                                        switch (info) // 変数：info
                                        {
                                            case "contents_id":
                                                item.name = data.Value;
                                                break;

                                            // Each thumbnail is awaited in turn, so results fill
                                            // one at a time.
                                            case "thumb_path":
                                                // サムネイルの表示
                                                string urlPath = data.Value;

                                                using (UnityWebRequest wwwPath = new UnityWebRequest(urlPath))
                                                {
                                                    DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
                                                    wwwPath.downloadHandler = texDl;

                                                    yield return wwwPath.SendWebRequest();

                                                    if (wwwPath.isNetworkError || wwwPath.isHttpError)
                                                    {
                                                        // エラー発生であれば、ログ出力を行う
                                                        Debug.Log(wwwPath.error);
                                                    }
                                                    else
                                                    {
                                                        // 正常通信出来ていれば、サムネイル画像として使うためにテクスチャ取得
                                                        Texture2D myTexture = texDl.texture;

                                                        thumbnail.texture = myTexture;
                                                    }
                                                }
                                                break;

                                            case "contents_name":
                                                // Search cards set only the main title; the child 13
                                                // label is left as in the prefab.
                                                title.text = data.Value;
                                                break;

                                            case "creator_name":
                                                creator.text = data.Value;
                                                break;

                                            case "view_num":
                                                int view_num = data.Value;
                                                views.text = (view_num).ToString("N0");
                                                break;

                                            case "favorite_num":
                                                int favorite_num = data.Value;
                                                favos.text = (favorite_num).ToString("N0");
                                                break;

                                            case "description":
                                                description.text = data.Value;
                                                break;

                                            case "post_date":

                                                postDate = DateTime.Parse((string)data.Value);
                                                date.text = postDate.ToString("yyyy/MM/dd");
                                                date_detailed.text = postDate.ToString("yyyy/MM/dd HH:mm");
                                                break;

                                            // Second digit is the controller flag, the digits
                                            // after it are hundredths of a megabyte; 1300 shows as
                                            // 0.01 MB.
                                            case "contents_size":
                                                int size = data.Value;
                                                string s = size.ToString();
                                                string controllerDigit;

                                                if(s.Length > 1)
                                                {
                                                    controllerDigit = s.Substring(1, 1);

                                                    string order = s.Substring(2);
                                                    if(float.Parse(order) == 0)
                                                    {
                                                        contentsize.text = "サイズ：0.01 MB";
                                                    }
                                                    else
                                                    {
                                                        order = ((float.Parse(order)) / 100).ToString();
                                                        contentsize.text = "サイズ：" + order + " MB";
                                                    }

                                                    /*1Mバイト以下でも0を認識してしまうバグ回避！*/
                                                    
                                                    
                                                }
                                                else
                                                {
                                                    controllerDigit = s;
                                                    contentsize.text = "";
                                                }

                                                if (controllerDigit == "1" || controllerDigit == "3")
                                                {
                                                    controller.text = "使用可能";
                                                }
                                                else
                                                {
                                                    controller.text = "使用不可";
                                                }
                                                break;
                                        }
                                    }
                                }
                                // One frame passes after all result cards are built.
                                yield return null;
                            }
                        }
                    }
                }
            }
            else
            {
                // A non-"0000" search reply shows its code on the second content error panel.
                OpenContentErrorPanel2();
                ShowErrorCode2.text = "Error code: " + (string)jsonSear["code"];
            }
        }
        else
        {
            ConnectionErrorPanel.SetActive(true);
            if (isVR == true)
            {
                ConnectionErrorPanelVR.SetActive(true);
            }

            Debug.Log("error");
        }
    }
    /// ---------- 

    public void Onclick_toSelect()
    {
        /*いったん画質調整レベルをM（Medium）に設定*/
        PictureLevel = 1;
        // Picture toggles go back to medium and the quality level is set to 1 before the details
        // load.
        resetPictureSetting();
        // Ignores further clicks until the running LoadDetailed sets FirstClick back to true.
        if(FirstClick == true)
        {
             StartCoroutine(LoadDetailed());
        }
        // StartCoroutine has already run LoadDetailed up to its first yield, so it has read the
        // selected card before this flag changes.
        FirstClick = false;
    }
    /// <summary>
    /// Fills the detail panel from the card under the current selection, after fetching that
    /// content's tags.
    /// </summary>
    IEnumerator LoadDetailed()
    {
        LoadingPanel2.SetActive(true);
        // Keeps OnClick_regF inactive while the favourite toggle is set in code below.
        FavoPush = false;
        // Tag buttons of the previously opened content are destroyed before the new ones are made.
        foreach (Transform child in TagArea.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        // The selected object must be a content card: its name is the contents_id and its children
        // hold the fields.
        GameObject currentContent = EventSystem.current.currentSelectedGameObject;
        contentId = currentContent.name;
        // Waits for the tag request so the tag buttons exist before the panel opens.
        yield return StartCoroutine(GetContentTagsById());

        // Child indices follow the card layout: 1 title, 2 creator, 11 detailed date, 4 views, 8
        // favourites, 10 description, 12 controller, 14 size, 0 thumbnail.
        detailedTitle.text = currentContent.transform.GetChild(1).gameObject.GetComponent<Text>().text;
        detailedCreator.text = currentContent.transform.GetChild(2).gameObject.GetComponent<Text>().text;
        detailedDate.text = "投稿日：" + currentContent.transform.GetChild(11).gameObject.GetComponent<Text>().text;
        detailedViews.text = "：" + currentContent.transform.GetChild(4).gameObject.GetComponent<Text>().text;
        detailedFavos.text = "：" + currentContent.transform.GetChild(8).gameObject.GetComponent<Text>().text;
        detailedDescription.text = "\n"+ currentContent.transform.GetChild(10).gameObject.GetComponent<Text>().text;
        detailedController.text = "：" + currentContent.transform.GetChild(12).gameObject.GetComponent<Text>().text;

        detailedContentSize.text = currentContent.transform.GetChild(14).gameObject.GetComponent<Text>().text;
        detailedThumbnail.texture = currentContent.transform.GetChild(0).gameObject.GetComponent<RawImage>().texture;
        // The card's thumbnail object is kept in a static field for use after the detail panel.
        LoadingThumbnail = currentContent.transform.GetChild(0).gameObject;

        contentName = detailedTitle.text;

        // The prefix "：" is part of the text, so the comparison includes it.
        if (detailedController.text == "：使用可能")
        {
            controller = true;
        }
        else
        {
            controller = false;
        }

        if (token_val != null)
        {
            // The content menu is hidden for the user's own posts, so one cannot block or report
            // oneself.
            if (displayName == detailedCreator.text)
            {
                ContentMenuButton.SetActive(false);
            }
            else
            {
                ContentMenuButton.SetActive(true);
            }

            FavoButton.SetActive(true);
            
            // Favocontentlist comes from the favourites request that the list loader started.
            if (Favocontentlist.Contains(contentId))
            {
                FavoPush = false;
                FavoButton.GetComponent<Toggle>().isOn = true;
            }
            else
            {
                FavoPush = false;
                FavoButton.GetComponent<Toggle>().isOn = false;
            }

            // After the toggle is set, taps on it reach OnClick_regF again.
            FavoPush = true;
        }
        else
        {
            ContentMenuButton.SetActive(false);
            FavoButton.SetActive(false);
        }

        LoadingPanel2.SetActive(false);
        resetPictureSetting();
        // The detail view starts scrolled to the top.
        DP_scrollRect.verticalNormalizedPosition = 1;
        DetailedPanel.SetActive(true);
        // Allows the next card click to start a new detail load.
        FirstClick = true;
    }
    /// <summary>
    /// VR version of the detail fill: the card comes as a parameter and there is no tag request or
    /// loading panel.
    /// </summary>
    public void Onclick_toSelect_VR(GameObject currentContent)
    {
        /*いったん画質調整レベルをM（Medium）に設定*/
        PictureLevel = 1;
        resetPictureSetting();

        FavoPush = false;
        contentId = currentContent.name;
        // Same child indices as LoadDetailed, with different prefixes on the VR labels.
        detailedTitleVR.text = "" + currentContent.transform.GetChild(1).gameObject.GetComponent<Text>().text;
        detailedCreatorVR.text = "投稿者：" + currentContent.transform.GetChild(2).gameObject.GetComponent<Text>().text;
        detailedDateVR.text = "投稿日：" + currentContent.transform.GetChild(11).gameObject.GetComponent<Text>().text;
        detailedViewsVR.text = "：" + currentContent.transform.GetChild(4).gameObject.GetComponent<Text>().text;
        detailedFavosVR.text = "：" + currentContent.transform.GetChild(8).gameObject.GetComponent<Text>().text;
        detailedDescriptionVR.text = "<コンテンツ説明>\n" + currentContent.transform.GetChild(10).gameObject.GetComponent<Text>().text;
        detailedControllerVR.text = "：" + currentContent.transform.GetChild(12).gameObject.GetComponent<Text>().text;

        detailedContentSizeVR.text = currentContent.transform.GetChild(14).gameObject.GetComponent<Text>().text;
        detailedThumbnailVR.texture = currentContent.transform.GetChild(0).gameObject.GetComponent<RawImage>().texture;
        LoadingThumbnail = currentContent.transform.GetChild(0).gameObject;

        // The VR title has an empty prefix, so contentName matches the card title.
        contentName = detailedTitleVR.text;

        if (detailedControllerVR.text == "：使用可能")
        {
            controller = true;
        }
        else
        {
            controller = false;
        }

        if (token_val != null)
        {
            FavoButtonVR.SetActive(true);
            if (Favocontentlist.Contains(contentId))
            {
                FavoPush = false;
                FavoButtonVR.GetComponent<Toggle>().isOn = true;
            }
            else
            {
                FavoPush = false;
                FavoButtonVR.GetComponent<Toggle>().isOn = false;
            }

            // From here on, toggling the VR favourite button reaches OnClick_regF.
            FavoPush = true;
        }
        else
        {
            FavoButtonVR.SetActive(false);
        }
    }

    //コンテンツ詳細パネル戻るボタン
    public void Onclick_DetailedPanelClose()
    {
        // Closes the detail panel only; the list behind it stays as it was.
        DetailedPanel.SetActive(false);
    }

    // シーン遷移ボタンイベント
    public void Onclick_toNext()
    {
        // isVR becomes false here, so the first branch runs and hides LoadingPanel2 before
        // loading.
        VRCheck();

        // 遷移ボタンが押されたとき、詳細パネルを消して読み込み画面に移行する。
        if (isVR == false)
        {
            LoadingPanel2.SetActive(false);
            LoadingContent();
        }// 次のシーンをロード
        else if (isVR == true)
        {
            // In the VR branch the ray controller is hidden before the content scene loads.
            RayControllerObject.SetActive(false);
            LoadingContent();
        }// 次のシーンをロード
    }

    /// <summary>
    /// Starts loading the content scene if the login secret exists; otherwise it closes the lists
    /// and shows the login panel.
    /// </summary>
    public void LoadingContent()
    {
        VRCheck();
        // secretKey comes from LoginController in Start; a null value stops the scene load.
        if (secretKey != null)
        {
            if (isVR == false)
            {
                if (token_val != null)
                {
                    LoadingPanel.SetActive(true);
                    StartCoroutine("LoadData");
                }
                else
                {
                    LoadingPanel.SetActive(true);
                    StartCoroutine("LoadData");
                }
            }
            else if (isVR == true)
            {
                StartCoroutine("LoadData");
            }
        }
        else
        {
            // With no secret, the detail, home and search views close and the login panel opens.
            DetailedPanel.SetActive(false);
            HomeContent.SetActive(false);
            SearchContent.SetActive(false);
            LoginErrorPanel.SetActive(true);
        }
    }


    // WiFi接続警告パネルを閉じる（WebGL用）
    public void OnClick_WiFiConnectionClose()
    {
        // Found by name under the ROOT object, which must exist and be active for this lookup.
        GameObject Root = GameObject.Find("ROOT");
        // The path is relative to ROOT; if the hierarchy changes, Find returns null and the
        // gameObject access fails.
        GameObject Network_Alert = Root.transform.Find("02_ROOT/NormalMode/bgPanel/NoticeConnection_2").gameObject;
        Network_Alert.SetActive(false);
    }

    /// <summary>
    /// Loads "03_Content" on top of the home scene, reports progress, then makes it the active
    /// scene and hides this root.
    /// </summary>
    IEnumerator LoadData()
    {
        VRCheck();

        // Checks only whether any network is reachable; with none, the loading panel closes and
        // the connection panel opens.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // Additive loading keeps the home scene, and this component, alive under the content
            // scene.
            async = SceneManager.LoadSceneAsync("03_Content", LoadSceneMode.Additive);
            // Taken right after the load starts, while the scene is still loading; it is used only
            // after the loop finishes.
            Scene newScene = SceneManager.GetSceneByName("03_Content");

            target.SetActive(false);

            while (!async.isDone)
            {
                // Unity's load progress reaches 0.9 while data loads, so dividing by 0.9 maps it
                // to 0 to 1: 0.45 shows as 0.5.
                float progressVal = Mathf.Clamp01(async.progress / 0.9f);
                slider.value = progressVal;
                yield return null;
            }

            if (isVR == false)
            {
                LoadingPanel.SetActive(false);

                NormalMode.SetActive(false);
                VRMode.SetActive(false);
            }

            // Invoke defers the rotation; ChangedActiveScene, fired by SetActiveScene, also sets
            // the orientation.
            Invoke("ToLandscape",0.0f);

            // Making the content scene active fires activeSceneChanged, which calls
            // ChangedActiveScene with the home scene as the previous scene.
            SceneManager.SetActiveScene(newScene);
            // Hides the home root so only the content scene is visible; ChangedActiveScene shows
            // its parts again on return.
            Root.SetActive(false);

        }
        else
        {
            // The scene is not loaded when no network is reachable.
            LoadingPanel.SetActive(false);
            ConnectionErrorPanel.SetActive(true);
            if (isVR == true)
            {
                ConnectionErrorPanelVR.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Also called from ChangedActiveScene and ShowErrorPanel paths in VR mode.
    /// </summary>
    public void ToLandscape()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
    }

    /*タイムアウト制御（TimeOut秒でリプライない場合）*/
    IEnumerator ResponseCheckTimeOut(UnityWebRequest post, float timeout)
    {
        // Polls once per frame until the request is done or timeout seconds pass; it does not
        // abort the request.
        float requestTime = Time.time;
        // A request that completes before the limit ends the loop with no panels shown.
        while (!post.isDone)
        {
            if (Time.time - requestTime < timeout)
            {
                yield return null;
            }
            else
            {
                // On timeout the loading and connection-error panels are shown and waiting stops.
                LoadingPanel.SetActive(true);
                ConnectionErrorPanel.SetActive(true);
                if (isVR == true)
                {
                    ConnectionErrorPanelVR.SetActive(true);
                }

                Debug.Log("TimeOut");
                break;
            }
        }
    }

    public void OnClick_retry()
    {
        // Re-runs the reload button's click listeners, so retry does whatever that button is wired
        // to do.
        ReloadButton.GetComponent<Button>().onClick.Invoke();
        TimeoutPanel.SetActive(false);
    }

    public void OnClick_toTop()
    {
        // The current window size is saved before the login scene replaces every loaded scene.
        PlayerPrefs.SetString("nowWidth", Screen.width.ToString());
        PlayerPrefs.SetString("nowHeight", Screen.height.ToString());

        SceneManager.LoadScene("01_Login");
    }

    /*サムネダウンロード終了待ち制御（TimeOut秒でリプライがない場合）*/
    IEnumerator LoadingThumbnailTimeOut(UnityWebRequest post, float timeout)
    {
        // Same polling as ResponseCheckTimeOut, but it shows only the connection-error panels.
        float requestTime = Time.time;
        while (!post.isDone)
        {
            if (Time.time - requestTime < timeout)
            {
                yield return null;
            }
            else
            {
                ConnectionErrorPanel.SetActive(true);
                if (isVR == true)
                {
                    ConnectionErrorPanelVR.SetActive(true);
                }

                Debug.Log("TimeOut");
                break;
            }
        }
    }

    /// -------------- ヘッダーボタンがクリックされたとき（最上部へスクロール）
    public void HeaderWClick()
    {
        //戻る動的に変更
        switch(Mode)
        {
            case "Home":
                Pcontent = HomeContent;
                break;
            case "Favo":
                Pcontent = FavoContent;
                break;
            case "History":
                Pcontent = HistoryContent;
                break;
            case "Search":
                Pcontent = SearchContent;
                break;
            case "SearchByName":
                Pcontent = SearchByNameContent;
                break;

        }
        // The chosen list object must carry a ScrollRect.
        ScrollRect scrollRect = Pcontent.GetComponent<ScrollRect>();  //ScrollRectコンポーネントを取得。

        // 最上部へスクロール
        scrollRect.verticalNormalizedPosition = Mathf.Lerp(scrollRect.verticalNormalizedPosition, 1, 1.5f);    //垂直スクロール位置
    }
    /// -------------- 

    // VRModeかの判断用フラグ
    public void VRCheck()
    {
        // Sets normal mode unconditionally; every caller therefore takes its non-VR path until
        // ChangedActiveScene sets isVR again.
        isVR = false;
    }

    // 遷移用のコンテンツ情報を格納
    public void FromURL(string Id)
    {
        // Opens a content by ID from a link: it clears the panels, marks fromURL as "2" and starts
        // the lookup, which opens the content scene on success.
        contentId = Id;
        contentName = "";

        // The lookup yields on its request, so the panel resets below run before any reply is
        // handled.
        StartCoroutine(GetContentInfoById());
        ConnectionErrorPanel.SetActive(false);
        ConnectionErrorPanelVR.SetActive(false);
        LoadingPanel.SetActive(false);
        DetailedPanel.SetActive(false);
        ErrorPanel.SetActive(false);
        ErrorPanelVR.SetActive(false);
        WiFiConnectionPanel.SetActive(false);
        // Closes both content error panel pairs and the timeout panel left from an earlier
        // attempt.
        CloseContentErrorPanel();
        // On return from the content scene, ChangedActiveScene sees "2" and calls ReturnHistory.
        fromURL = "2";
        LoadingPanel2.SetActive(true);
        resetPictureSetting();
    }

    /// <summary>
    /// Lighter version of FromURL that marks fromURL as "1"; it closes only the detail panel before
    /// the lookup.
    /// </summary>
    public void FromURL2(string Id)
    {
        contentId = Id;
        contentName = "";
        StartCoroutine(GetContentInfoById());
        DetailedPanel.SetActive(false);
        fromURL = "1";
        LoadingPanel2.SetActive(true);
        resetPictureSetting();
    }

    public void login_fromURL(string Id)
    {
    }

    /// <summary>
    /// Yields until the additively loaded content scene has been unloaded.
    /// </summary>
    IEnumerator unloadScene()
    {
        yield return SceneManager.UnloadSceneAsync("03_Content");
    }

    /*----コンテンツID指定からの遷移処理-------------------------*/
    // コンテンツID＆token指定でのリストアップ、チェック用
    IEnumerator GetContentInfoById()
    {
        // Looks up one content by contentId on the contents endpoint; the name reader then decides
        // whether the content scene opens.
        Debug.Log(contentId);

        // リクエストパラメータ設定
        WWWForm form = new WWWForm();
        if (token_val != null)
        {
            form.AddField("token", token_val);
        }
        // Filters the list request down to a single content.
        form.AddField("contents_id", contentId); // contentsIdを特定のidに指定

        // webリクエスト設定（APIサーバにPOST）
        using (UnityWebRequest post = UnityWebRequest.Post(postURL_contents, form))
        {
            post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            // リクエスト送信
            yield return post.SendWebRequest();

            // リクエスト結果取得
            StartCoroutine(GetContentNameById(post));
        }
    }

    /// <summary>
    /// StartCoroutine runs this method up to its first yield at once, so it reads the response
    /// before the caller's using block disposes the request.
    /// </summary>
    IEnumerator GetContentNameById(UnityWebRequest post)
    {
        // Only a null error counts as success here, unlike the list loaders, which use
        // IsNullOrEmpty.
        if (post.error == null)
        {
            // Jsonデータのパース
            JSONNode json = JSONNode.Parse(post.downloadHandler.text);

            Debug.Log(json);
            Debug.Log(contentId);
            Debug.Log(json["code"]);

            if (((string)json["code"]) == "0000")
            {
                // An empty result with code "0000" means the ID matched nothing and is shown as a
                // content error.
                int count = json["result"]["contents_info"].AsArray.Count;
                Debug.Log(count);
                if (count != 0)
                {
                    JSONNode content_info = json["result"]["contents_info"][0];
                    // The first entry's name is kept as contentName before the content scene
                    // loads.
                    contentName = content_info["contents_name"];
                    Debug.Log(contentName);

                    // Goes through the same start path as the play button, ending in LoadData.
                    Onclick_toNext();
                    yield return null;
                }
                else
                {
                    // The error code shown is the reply's code, which is "0000" in this
                    // empty-result case.
                    OpenContentErrorPanel();
                    ShowErrorCode.text = "Error code: " + (string)json["code"];
                }
            }
            else
            {
                OpenContentErrorPanel();
                ShowErrorCode.text = "Error code: " + (string)json["code"];
            }
        }
        else
        {
            ConnectionErrorPanel.SetActive(true);
            if (isVR == true)
            {
                ConnectionErrorPanelVR.SetActive(true);
            }
            Debug.Log("error");
        }
    }
    /*----ここまで-------------------------*/

    
    // 新しいシーンが有効になったときに呼び出されるコールバック
    public void ChangedActiveScene(Scene preScene, Scene nextScene) //preScene：メインシーン,nextScene：追加シーン
    { 
        // Fired for every active-scene change, including the switch into the content scene; it
        // frees unused assets each time.
        Debug.Log(preScene.name + "?");
        Debug.Log(nextScene.name + "?");

        // 不要になったアセットデータを解放
        Resources.UnloadUnusedAssets();

        /*回転マネージャー*/
        if (PlayerPrefs.GetInt("VRMode") == 1)
        {
            isVR = true;
        }
        else
        {
            isVR = false;
        }

        if (isVR == false)
        {
            // スマホ回転を通常モードに
            Screen.orientation = ScreenOrientation.Portrait;

            // Returning from the content scene to a home scene shows 02_ROOT again and clears the
            // ray controller's state.
            if (preScene.name == "03_Content" && (nextScene.name == "02_Home2" || nextScene.name == "02_Home2_PC"))
            {
                GameObject Root = GameObject.Find("ROOT");
                GameObject NormalModel_pub = Root.transform.Find("02_ROOT").gameObject;
                NormalModel_pub.SetActive(true);

                // Found by path under ROOT; AllClear is defined on RayController.
                GameObject RayControllerChecker = Root.transform.Find("02_ROOT/RayController").gameObject;
                RayControllerChecker.GetComponent<RayController>().AllClear();
            }
        
        }
        else
        {
            ToLandscape();
        }
        
        

        // Home restore happens only on the way back from "03_Content".
        if (preScene.name == "03_Content")
        {

            if (nextScene.name == "02_Home2" || nextScene.name == "02_Home2_PC")
            {//メインに戻るとき
                // The blocked-user list is re-read because the content scene may have changed it.
                BlockUserList = PlayerPrefsUtility.LoadList<string>(displayName + "BlockContentUsers");

                GameObject Root2 = GameObject.Find("ROOT");
                GameObject Home = Root2.transform.Find("02_ROOT").gameObject;
                Home.SetActive(true);

                // Sets the flag that Update turns into a fade on the next frame.
                StartFadeIn();
                ShowHome();

                // A content opened by link returns the footer through ReturnHistory, which resets
                // fromURL to "0"; the next line then sets it to "2".
                if (fromURL == "1" || fromURL == "2")
                {
                    ReturnHistory();
                    fromURL = "2";
                }

                // Hides the network notice under ROOT on each return to the home scene.
                OnClick_WiFiConnectionClose();

                /*ここでエラーチェック取得*/
                string errorStatus = Generate.ErrorCheck();
                // Generate.ErrorCheck supplies an error code from the content scene, or null when
                // nothing was reported.
                Debug.Log(errorStatus + "?");
                // Both branches show the same error panel; the VR one rotates to landscape first.
                if (errorStatus != null)
                {

                    if(isVR == false)
                    {
                        Debug.Log("できてるじゃん！");
                        ShowErrorPanel(errorStatus);
                    }
                    else
                    {
                        ToLandscape();
                        ShowErrorPanel(errorStatus);
                    }
                }
                /*--------*/
            }
        }

        // Rebuilds all canvas layouts at once so the restored panels draw in their final
        // positions.
        Canvas.ForceUpdateCanvases();
    }

    public void StartFadeIn()
    {
        // Only sets the flag; Update starts the fade and clears it.
        FadeInCheck = true;
    }

    public void ShowHome()
    {
        /*ノーマルとVR用の差分がある処理*/
        GameObject Root = GameObject.Find("ROOT");
        // A "VRMode" value of 0 shows the normal root; 1 shows the VR root and its ray controller;
        // any other value shows neither.
        if (PlayerPrefs.GetInt("VRMode") == 0)
        {
            GameObject NormalModel = Root.transform.Find("02_ROOT/NormalMode").gameObject;
            NormalModel.SetActive(true);
        }
        else if (PlayerPrefs.GetInt("VRMode") == 1)
        {
            GameObject VRModel = Root.transform.Find("02_ROOT/VRModeRoot").gameObject;
            VRModel.SetActive(true);

            GameObject RayController = Root.transform.Find("02_ROOT/RayController").gameObject;
            RayController.SetActive(true);
        }
        /*--------------------------------------------*/
    }

    /*[ErrorCode]2289:削除対象が見つからない, [1969]:想定外のエラー, [2003]:認証エラー, [Network Error]:ネットワークエラー*/
    public void ShowErrorPanel(string errorCode)
    {
        // Panels are looked up by path from ROOT instead of using the serialized fields, since
        // this can run after a scene switch.
        GameObject Root = GameObject.Find("ROOT");
        GameObject ContentErrorPanel = Root.transform.Find("02_ROOT/NormalMode/ContentErrorPanel").gameObject;

        Text ShowErrorCode = ContentErrorPanel.transform.Find("CPanel/ErrorCode").gameObject.GetComponent<Text>();
        Text ErrorMessage = ContentErrorPanel.transform.Find("CPanel/Text").gameObject.GetComponent<Text>();

        ShowErrorCode.text = "Error code: " + errorCode;

        // Codes are compared as exact strings; any code not listed falls through to the
        // deleted-or-no-permission message.
        if (errorCode == "1969")
        {
            ErrorMessage.text = "予期せぬエラーが発生しました。\nアプリを再起動してください。";
        }
        else if (errorCode == "Network Error")
        {
            ErrorMessage.text = "ネットワーク接続ができません。\nネットワーク接続を確認してください。";
        }
        else if (errorCode == "Network Error(1)" || errorCode == "s_ID error")
        {
            // In normal mode "s_ID error" shares the download-failure message; the VR branch below
            // does not list it and uses the default message.
            ErrorMessage.text = "ダウンロードに失敗しました。\nネットワーク接続を確認してください。";
        }
        else if (errorCode == "Network Error(2)")
        {
            ErrorMessage.text = "ネットワーク接続ができません。\nネットワーク接続を確認してください。";
        }
        else
        {
            //[Network Error]:ネットワークエラー　[2289]:削除対象が見つからない　[2003]:認証エラー
            ErrorMessage.text = "このコンテンツは削除されているか、\nまたは、コンテンツを閲覧する権限がありません。\n詳細については、お問い合わせください。";
        }
        // The normal panel is always shown, and the VR panel is added when isVR is true.
        ContentErrorPanel.SetActive(true);


        // isVR is the value left by ChangedActiveScene, since this method does not call VRCheck.
        if (isVR == true)
        {
            Debug.Log("エラー処理入ってます");

            GameObject ContentErrorPanelVR = Root.transform.Find("02_ROOT/VRModeRoot/VRCanavas/Menu/ContentErrorPanelVR").gameObject;

            Text ShowErrorCodeVR = ContentErrorPanelVR.transform.Find("ErrorCode").gameObject.GetComponent<Text>();
            Text ErrorMessageVR = ContentErrorPanelVR.transform.Find("Message").gameObject.GetComponent<Text>();

            ShowErrorCodeVR.text = "Error code: " + errorCode;

            if (errorCode == "1969")
            {
                ErrorMessageVR.text = "予期せぬエラーが発生しました。\nアプリを再起動してください。";
            }
            else if (errorCode == "Network Error")
            {
                ErrorMessageVR.text = "ネットワーク接続ができません。\nネットワーク接続を確認してください。";
            }
            else if (errorCode == "Network Error(1)")
            {
                ErrorMessageVR.text = "ダウンロードに失敗しました。\nネットワーク接続を確認してください。";
            }
            else
            {
                ErrorMessageVR.text = "このコンテンツは削除されているか、\nまたは、コンテンツを閲覧する権限がありません。\n詳細については、お問い合わせください。";
            }
            ContentErrorPanelVR.SetActive(true);
        }
    }

    public void ReturnHistory()
    {
        // The footer reset depends on login state: logged-in users go through fromURLReturn,
        // others through fromURLReturn_woLogin.
        if (token_val != null)
        {
            GameObject Root = GameObject.Find("ROOT");
            GameObject FooterController = Root.transform.Find("02_ROOT/FooterController").gameObject;
            FooterController.GetComponent<FooterController>().fromURLReturn();
            fromURL = "0";
        }
        else
        {
            GameObject Root = GameObject.Find("ROOT");
            GameObject FooterController = Root.transform.Find("02_ROOT/FooterController").gameObject;
            FooterController.GetComponent<FooterController>().fromURLReturn_woLogin();
            fromURL = "0";
        }
    }

    // 遷移先：マスコンテンツが削除されている、ないバージョン
    public void OpenContentErrorPanel()
    {
        // isVR is false after this, so the normal panel is the one shown.
        VRCheck();

        GameObject message = ContentErrorPanel.transform.Find("CPanel/Text").gameObject;
        GameObject messageVR = ContentErrorPanelVR.transform.Find("Message").gameObject;

        // The same deleted-or-no-permission message is written to both panels.
        message.GetComponent<Text>().text = "このコンテンツは削除されているか、\nまたは、コンテンツを閲覧する権限がありません。\n詳細については、お問い合わせください。";
        messageVR.GetComponent<Text>().text = "このコンテンツは削除されているか、\nまたは、コンテンツを閲覧する権限がありません。\n詳細については、お問い合わせください。";

        if (isVR == false)
            ContentErrorPanel.SetActive(true);
        else
            ContentErrorPanelVR.SetActive(true);
    }

    // 新基準の遷移先
    public void OpenContentErrorPanel2() 
    {

        // The normal panel opens before VRCheck; the VR twin opens only if isVR were still true
        // afterwards.
        ContentErrorPanel2.SetActive(true);
        VRCheck();
        if (isVR == true)
            ContentErrorPanel2VR.SetActive(true);
    }

    // 遷移用エラーパネルを閉じる
    public void CloseContentErrorPanel()
    {
        // Closes both content error panel pairs, clears their codes, and hides the loading and
        // timeout panels.
        ContentErrorPanel.SetActive(false);
        ShowErrorCode.text = null;
        LoadingPanel2.SetActive(false);
        ContentErrorPanelVR.SetActive(false);

        TimeoutPanel.SetActive(false);

        ContentErrorPanel2.SetActive(false);
        ShowErrorCode2.text = null;
        ContentErrorPanel2VR.SetActive(false);
    }

    public void CloseContentErrorPanel2()
    {
        // Clears only the second panel pair, leaving the loading panel as it is.
        ContentErrorPanel2.SetActive(false);
        ShowErrorCode2.text = null;
        ContentErrorPanel2VR.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the list of the user's favourite IDs; each list loader starts it without waiting.
    /// </summary>
    IEnumerator createFavocontentlist()
    {
        // A fresh list replaces the old one, so a failed or tokenless run leaves it empty.
        Favocontentlist = new List<string>();
        Favocontentlist.Clear();

        WWWForm form = new WWWForm();
        // Without a token nothing is requested and the list stays empty.
        if (token_val != null)
        {
            form.AddField("token", token_val);
        }

        else
        {
            Debug.Log("ログインしてね");
            yield break;
        }

        using (UnityWebRequest post = UnityWebRequest.Post(postURL_favo, form))
        {
            post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            // リクエスト送信
            yield return post.SendWebRequest();

            if (string.IsNullOrEmpty(post.error))
            {
                JSONNode json = JSONNode.Parse(post.downloadHandler.text);

                Debug.Log(json);

                if (((string)json["code"]) == "0000")
                {
                    // 成功
                    JSONArray contentsInfo = json["result"]["contents_info"].AsArray;    // 配列
                    int count = contentsInfo.Count;             // 配列の数

                    // No favourites: the empty list is kept and the coroutine ends.
                    if (count == 0)
                    {//表示できるコンテンツがない場合
                        yield break;
                    }
                    // 追加部分
                    for (int i = 0; i < count; i++)
                    {
                        // Each entry is cast to an object to read its contents_id.
                        SimpleJSON.JSONNode content_info = (JSONObject)contentsInfo[i];
                        regFavocontentId = content_info["contents_id"];
                        Debug.Log(regFavocontentId);
                        Favocontentlist.Add(regFavocontentId);
                    }
                    yield return null;
                }
                else
                {// 失敗
                    // A non-"0000" reply also opens the second content error panel, even while a
                    // list is loading.
                    OpenContentErrorPanel2();
                    ShowErrorCode2.text = "Error code: " + (string)json["code"];
                }
            }
            else
            {// 失敗
                OpenContentErrorPanel2();
            }
        }
    }

    //WebGL詳細パネルのお気に入り登録クリック時の処理
    public void OnClick_regF()
    {
        // Ignores toggle changes made in code while detail panels are set up.
        if (FavoPush == false) return;
        VRCheck();

        // isVR is false after VRCheck, so the normal toggle's state is used.
        if(isVR == false)
        {
         Favomode = FavoButton.GetComponent<Toggle>().isOn;
        }//true：お気に入り登録、false：お気に入り解除
        else
        {
            Favomode = FavoButtonVR.GetComponent<Toggle>().isOn;
            Debug.Log("VRFAVO");
        }

        // The local list is updated before the request returns, so reopening the detail panel
        // shows the new state.
        if (Favomode == true)
        {
            Favocontentlist.Add(contentId);
            StartCoroutine(regFavo());
        }
        else
        {
            // List.Remove does nothing if the ID is absent.
            Favocontentlist.Remove(contentId);
            StartCoroutine(removeFavo());
        }
    }
    /// <summary>
    /// Registers contentId as a favourite; the reply is awaited but not inspected.
    /// </summary>
    IEnumerator regFavo()
    {
        WWWForm form = new WWWForm();
        if (token_val != null)
        {
            form.AddField("token", token_val);
        }
        form.AddField("contents_id", contentId);        //登録Id
        // Both calls send function "1"; mode "1" here registers and mode "0" in removeFavo
        // removes.
        form.AddField("function", "1");
        form.AddField("mode", "1");

        using (UnityWebRequest post = UnityWebRequest.Post(postURL_registerFavo, form))
        {
            post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            yield return post.SendWebRequest();
        }
    }
    IEnumerator removeFavo()
    {
        WWWForm form = new WWWForm();
        if (token_val != null)
        {
            form.AddField("token", token_val);
        }

        form.AddField("contents_id", contentId);        //削除したいId
        form.AddField("function", "1");
        // Same request as regFavo with mode "0", which removes the favourite.
        form.AddField("mode", "0");

        using (UnityWebRequest post = UnityWebRequest.Post(postURL_registerFavo, form))
        {
            post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            yield return post.SendWebRequest();
        }
    }

    //もっと見るボタンの起動制御
    public void OnClick_LoadMore()
    {
        // Resumes a paused list after the user presses a load-more button.
        VRCheck();

        if(isVR == false)
        {
            // In normal mode the pressed button itself is removed.
            GameObject.Destroy(EventSystem.current.currentSelectedGameObject);
        }
        else
        {
            // In VR all four load-more clones appended at the pause are removed; Destroy is
            // deferred, so the loop over children is not disturbed.
            foreach (Transform child in CCHome.transform)
            {//末尾のボタン群を削除
                GameObject c = child.gameObject;

                // Instantiate adds "(Clone)" to the prefab name, which is how the buttons are
                // recognised.
                if (c.name == "LoadMoreVR(Clone)")
                {
                    GameObject.Destroy(c);
                }
            }

            // In VR the list to resume comes from RayController.ModeVR rather than Mode.
            Mode = RayController.ModeVR;
        }

        // The stored enumerator is resumed from where it stopped; both search modes share
        // Searchcoroutine.
        switch (Mode)
        {
            case "Home":
                StartCoroutine(Homecoroutine);
                break;

            case "Favo":
                StartCoroutine(Favocoroutine);
                break;

            case "History":
                StartCoroutine(Historycoroutine);
                break;

            case "Search":
                StartCoroutine(Searchcoroutine);
                break;

            case "SearchByName":
                StartCoroutine(Searchcoroutine);
                break;
        }
    }

    public void HeaderButtonHide()
    {
        // Used when a list needs a login, so reload and sort are not offered.
        ReloadButton.SetActive(false);
        SortButton.SetActive(false);
    }

    /// <summary>
    /// Fetches the tags of contentId and adds one clickable "#" button per tag to TagArea;
    /// LoadDetailed waits for it.
    /// </summary>
    IEnumerator GetContentTagsById()
    {
        Debug.Log(contentId);

        // リクエストパラメータ設定
        WWWForm form = new WWWForm();
        if (token_val != null)
        {
            form.AddField("token", token_val);
        }
        form.AddField("contents_id", contentId); // contentsIdを特定のidに指定

        // webリクエスト設定（APIサーバにPOST）
        using (UnityWebRequest post = UnityWebRequest.Post(postURL_contents, form))
        {
            post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            // リクエスト送信
            yield return post.SendWebRequest();

            if (string.IsNullOrEmpty(post.error))
            {//リプライがあった場合
                JSONNode json = JSONNode.Parse(post.downloadHandler.text);        //リプライをJsonNodeにdeserialize

                if (((string)json["code"]) == "0000")                   //リプライに含まれたcodeをチェック
                {
                    //リプライが正常時の処理
                    Debug.Log(JSON.Parse(post.downloadHandler.text));
                    int count = json["result"]["contents_info"].AsArray.Count;
                    Debug.Log(count);

                    if (count != 0)
                    {
                        JSONNode content_info = json["result"]["contents_info"][0];

                        JSONArray Tags = content_info["tag_info"].AsArray;
                        Debug.Log(Tags.Count);

                        // Stops at the first null tag, so tags after it are not shown.
                        for (int i = 0; i < Tags.Count; i++)
                        {
                            TagName = content_info["tag_info"][i];

                            if (TagName == null)
                            {
                                break;
                            }

                            GameObject tagButton = UnityEngine.Object.Instantiate(Tag);
                            RectTransform TagRectTransform = tagButton.GetComponent<RectTransform>();
                            TagRectTransform.SetParent(TagArea.transform, false);        //コンテンツビューのコンテントへ追加
                            // The button label has a "#" prefix, which OnClick_Tag passes on with
                            // the text.
                            tagButton.transform.Find("Text").gameObject.GetComponent<Text>().text = "#" + TagName;
                            // Every tag button calls the same handler, which reads the label of
                            // the selected button.
                            tagButton.GetComponent<Button>().onClick.AddListener(OnClick_Tag);
                            /*表示できるだけ表示、表示不可はエラーを高さ制限*/
                            Debug.Log("tags" + TagName);
                        }
                        yield return null;
                    }
                    else
                    {
                        // An empty result shows the content error panel with the reply code.
                        OpenContentErrorPanel();
                        ShowErrorCode.text = "Error code: " + (string)json["code"];
                    }
                }
                else
                {// 取得失敗
                    OpenContentErrorPanel();
                    ShowErrorCode.text = "Error code: " + (string)json["code"];
                }
            }
            else
            {
                ConnectionErrorPanel.SetActive(true);
                Debug.Log("error");
            }
        }
    }

    public void OnClick_Tag()
    {
        // The label is the first child of the selected tag button and still includes the "#".
        string TagName = EventSystem.current.currentSelectedGameObject.transform.GetChild(0).gameObject.GetComponent<Text>().text;
        GameObject Root = GameObject.Find("ROOT");
        GameObject Footer = Root.transform.Find("02_ROOT/FooterController").gameObject;
        Footer.GetComponent<FooterController>().OnClick_SearchByTag(TagName);
    }

    //ヘッドセットからホーム遷移を要求
    public void OnClick_toHome()
    {
        // ROOT and the footer controller path must exist; the footer handles leaving VR mode.
        GameObject Root = GameObject.Find("ROOT");
        GameObject Footer = Root.transform.Find("02_ROOT/FooterController").gameObject;
        Footer.GetComponent<FooterController>().fromVRmode();
    }

    // シーン変更イベント解除
    void OnDestroy()
    {
        // Unsubscribes so the static scene event no longer calls into this destroyed component.
        SceneManager.activeSceneChanged -= ChangedActiveScene;
    }

    private void OnApplicationQuit()
    {
        // The window size is saved on quit, as in OnClick_toTop.
        PlayerPrefs.SetString("nowWidth", Screen.width.ToString());
        PlayerPrefs.SetString("nowHeight", Screen.height.ToString());

        MinimumWindowSize.Reset();

        Application.Quit();
    }
    
    /*XRコントローラーからの呼び出し*/
    public void controllerCK()
    {
        // Lets a controller script start the same content lookup as a link, using the current
        // contentId.
        StartCoroutine(GetContentInfoById());
    }

    //////////////////////-----------------ユーザー設定関連--------------------------///////////////////////////
    public void PictureSettings_M() //Medium
    {
        // Sets medium when either the normal or the VR medium toggle is on; turning a toggle off
        // changes nothing.
        if (PS_M.GetComponent<Toggle>().isOn ||PS_M_VR.GetComponent<Toggle>().isOn)
        {
            PictureLevel = 1;
        }
    }
    public void PictureSettings_H() //High
    {
        // Level 2 is high in the codes used here: 0 low, 1 medium, 2 high.
        if (PS_H.GetComponent<Toggle>().isOn || PS_H_VR.GetComponent<Toggle>().isOn)
        {
            PictureLevel = 2;
        }
    }
    public void PictureSettings_L() //Low
    {
        // Level 0 is low.
        if (PS_L.GetComponent<Toggle>().isOn || PS_L_VR.GetComponent<Toggle>().isOn)
        {
            PictureLevel = 0;
        }
    }

    public void resetPictureSetting()
    {
        // Both toggle sets are forced back to medium, which can fire any handlers bound to these
        // toggles.
        PS_M.GetComponent<Toggle>().isOn = true;
        PS_L.GetComponent<Toggle>().isOn = false;
        PS_H.GetComponent<Toggle>().isOn = false;

        PS_M_VR.GetComponent<Toggle>().isOn = true;
        PS_L_VR.GetComponent<Toggle>().isOn = false;
        PS_H_VR.GetComponent<Toggle>().isOn = false;

        // The true argument applies expensive quality changes such as anti-aliasing at once.
        QualitySettings.SetQualityLevel(1, true); //Medium
    }
    //---------------------------ここまで--------------------------

    /*デバック用*/
    private void CountColumnsAndRow()
    {
        // Logs a count based on how many children of the home list sit at the first child's
        // height; it needs at least one child.
        int columnCount = 1;            // 列数

        Vector3 firstPos = HomeContent.transform.GetChild(0).localPosition; // 最初の子
        foreach (Transform child in HomeContent.transform)
        {
            if (!Mathf.Approximately(firstPos.y, child.localPosition.y))
            { // 最初の子とすべての子を比較
                break;
            }
            columnCount++;
        }
        Debug.Log("ColumnNumber:" + columnCount);
    }

    public void OnClick_Block()
    {
        // Reads the label of the active block toggle; First throws if no toggle in the group is
        // on.
        string selection = BlockToggle.ActiveToggles().First().GetComponentsInChildren<Text>().First(t => t.name == "Label").text;       //ActiveToggle使用
        Debug.Log("selected "+selection);

        // A label containing "コンテンツ" blocks the content; any other label blocks its creator.
        if (selection.IndexOf("コンテンツ") == -1)
        {
            SetBlockUser();
        }
        else
        {
            SetBlockContent();
        }
    }

    public void SetBlockContent()
    {
        // The ID is added without checking for an existing entry and saved at once.
        BlockList.Add(contentId);
        PlayerPrefsUtility.SaveList<string>(displayName + "BlockContentIds", BlockList);
        Debug.Log("Blocked:" + contentId);

        // Home, favourites and history reload through the reload button; search re-runs the
        // search; any other mode goes back through the footer.
        switch (Mode)
        {
            case "Home":
                ReloadButton.GetComponent<Button>().onClick.Invoke();
                break;
            case "Favo":
                ReloadButton.GetComponent<Button>().onClick.Invoke();
                break;
            case "History":
                ReloadButton.GetComponent<Button>().onClick.Invoke();
                break;
            case "Search":
                FooterController_Pub.GetComponent<FooterController>().OnClick_exeSearch();
                break;
            default:
                FooterController_Pub.GetComponent<FooterController>().fromVRmode();
                break;
        }
        ContentMenuPanel.SetActive(false);
        DetailedPanel.SetActive(false);
    }

    public void SetBlockUser()
    {
        // isVR is false afterwards, so the creator comes from the normal detail panel.
        VRCheck();
        string User_Name;
        if (isVR == false)
        {
            User_Name = detailedCreator.text;
        }
        else
        {
            User_Name = detailedCreatorVR.text;
        }

        // A creator is added only once, then the whole list is saved.
        if (!BlockUserList.Contains(User_Name))
        {
            BlockUserList.Add(User_Name);
        }

        PlayerPrefsUtility.SaveList<string>(displayName + "BlockContentUsers", BlockUserList);

        Debug.Log("Blocked:" + User_Name);

        // Refreshes the current view so the blocked creator's content disappears.
        switch (Mode)
        {
            case "Home":
                ReloadButton.GetComponent<Button>().onClick.Invoke();
                break;
            case "Favo":
                ReloadButton.GetComponent<Button>().onClick.Invoke();
                break;
            case "History":
                ReloadButton.GetComponent<Button>().onClick.Invoke();
                break;
            case "Search":
                FooterController_Pub.GetComponent<FooterController>().OnClick_exeSearch();
                break;
            default:
                // For other modes the footer runs its after-block step and the reload button is
                // pressed.
                FooterController_Pub.GetComponent<FooterController>().temp_afterBlock();
                ReloadButton.GetComponent<Button>().onClick.Invoke();
                break;
        }

        ContentMenuPanel.SetActive(false);
        DetailedPanel.SetActive(false);
    }

    public void removeBlockContent(string type, string No)
    {
        Debug.Log(type + No);

        // "All" clears both block lists; "contentId" and "userName" remove one entry and redraw
        // that list.
        switch (type)
        {
            // Both saved keys are deleted, so list loaders skip block filtering until something is
            // blocked again.
            case "All":
                LoadingPanel2.SetActive(true);

                PlayerPrefs.DeleteKey(displayName + "BlockContentIds");
                BlockList.Clear();

                PlayerPrefs.DeleteKey(displayName + "BlockContentUsers");
                BlockUserList.Clear();
                Debug.Log("Remooooooooove!");
                StartCoroutine(tentaLoadingPanel());
                break;
            case "contentId":
                BlockList.Remove(No);
                PlayerPrefsUtility.SaveList<string>(displayName + "BlockContentIds", BlockList);

                // When the last entry goes, the key is deleted so HasKey checks see no block list.
                if (BlockList.Count == 0)
                {
                    PlayerPrefs.DeleteKey(displayName + "BlockContentIds");
                }
                Debug.Log("RBLC");
                StartCoroutine("ShowBolockContentList");
                break;
            case "userName":
                BlockUserList.Remove(No);
                Debug.Log("remooooooove");
                PlayerPrefsUtility.SaveList<string>(displayName + "BlockContentUsers", BlockUserList);

                // Deleting the key when the list empties lets list loads skip the creator lookups.
                if (BlockUserList.Count == 0)
                {
                    PlayerPrefs.DeleteKey(displayName + "BlockContentUsers");
                }
                StartCoroutine("ShowBolockUserList");
                break;
        }
    }
    IEnumerator tentaLoadingPanel()
    {
        // Holds the loading panel for half a second after a full clear.
        yield return new WaitForSeconds(0.5f);
        LoadingPanel2.SetActive(false);
    }

    IEnumerator getContentsIdByUserName(string m_UserName)
    {// どのリストでも特定ユーザーのすべてのコンテンツをselectできるようにしておく
        // Collects every content ID of one creator so their posts can be filtered out of any list.
        WWWForm form = new WWWForm();
        if (token_val != null)
        {
            form.AddField("token", token_val);
        }
        form.AddField("sort_item", "postdate");
        form.AddField("sort_type", "desc");
        form.AddField("creator_name", m_UserName);

        string url;
        // Every branch uses the same contents endpoint, whatever the mode.
        switch(Mode)
        {
            case "Home":
                url = postURL_contents;
                break;
            case "Favo":
                url = postURL_contents;
                break;
            case "History":
                url = postURL_contents;
                break;
            default:
                url = postURL_contents;
                break;
        }

        using (UnityWebRequest post = UnityWebRequest.Post(url, form))
        {
            post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            yield return post.SendWebRequest();

            if (!string.IsNullOrEmpty(post.error))
            {
                ConnectionErrorPanel.SetActive(true);
                if (isVR == true)
                {
                    ConnectionErrorPanelVR.SetActive(true);
                }

                Debug.Log("error");
            }
            else
            {
                JSONNode json = JSONNode.Parse(post.downloadHandler.text);

                if (((string)json["code"]) == "0000")
                {
                    // 成功
                    JSONArray contentsInfo = json["result"]["contents_info"].AsArray;
                    int count = contentsInfo.Count;

                    for (int i = 0; i < count; i++)
                    {
                        // IDs are appended; proceedBlockProcess clears the list before each pass.
                        BlockUserContentIds.Add(((JSONObject)contentsInfo[i])["contents_id"].Value);
                    }
                }
            }
        }
    }

    private IEnumerator proceedBlockProcess(JSONNode json, int count)
    {
        // Both lists are cleared first, so indices and creator IDs from an earlier list never
        // carry over.
        BlockIndexList.Clear();
        BlockUserContentIds.Clear();

        // Blocked IDs are re-read from storage, so changes saved elsewhere take effect.
        if (PlayerPrefs.HasKey(displayName + "BlockContentIds"))
        {
            BlockList = PlayerPrefsUtility.LoadList<string>(displayName + "BlockContentIds");
        }

        if (PlayerPrefs.HasKey(displayName + "BlockContentUsers"))
        {
            BlockUserList = PlayerPrefsUtility.LoadList<string>(displayName + "BlockContentUsers");

            //--------
            for (int i = 0; i < BlockUserList.Count; i++)
            {
                // One request per blocked creator, each awaited in turn, so three blocked creators
                // mean three round trips before filtering.
                yield return StartCoroutine(getContentsIdByUserName(BlockUserList[i]));
            }
            //--------

        }

        Debug.Log("There are blcok contents!");

        // Only the first count entries are checked; count is the array size taken before
        // filtering.
        for (int i = 0; i < count; i++)
        {
            string contentsId = ((JSONObject)json["result"]["contents_info"][i])["contents_id"].Value;

            // Indices are added in ascending order, which the callers' minus-i removal relies on.
            if (BlockList.Contains(contentsId) || BlockUserContentIds.Contains(contentsId))
            {
                BlockIndexList.Add(i);
            }
            
        }
    }

    ////個別のブロック/////////////
    
    public void Select_BlockContentList()
    {
        BlockListPanel.SetActive(true);
        SettingTitle.text = "ブロックコンテンツ一覧";
        SettingReturnButton.SetActive(true);
        // Clears old listeners before adding the close handler, so repeated opens do not stack
        // handlers.
        SettingReturnButton.GetComponent<Button>().onClick.RemoveAllListeners();
        SettingReturnButton.GetComponent<Button>().onClick.AddListener(() => {
            Close_BlockLists();
        });
        StartCoroutine("ShowBolockContentList");
    }

    public void Select_BlockUserList()
    {
        BlockListPanel.SetActive(true);
        SettingTitle.text = "ブロックユーザー一覧";
        SettingReturnButton.SetActive(true);
        // Same listener reset as the content list, so back closes the block list only once.
        SettingReturnButton.GetComponent<Button>().onClick.RemoveAllListeners();
        SettingReturnButton.GetComponent<Button>().onClick.AddListener(() => {
            Close_BlockLists();
        });
        StartCoroutine("ShowBolockUserList");
    }

    public void Select_AllBlockContentClear()
    {
        BlockContents_ConfirmPanel.SetActive(true);
        string type = "All";
        string No = "All";

        // Binds the yes button to clearing both block lists; the confirmation dialog opens first.
        yes_button.GetComponent<Button>().onClick.RemoveAllListeners();
        yes_button.GetComponent<Button>().onClick.AddListener(() => {
            removeBlockContent(type, No);
        });
    }

    IEnumerator ShowBolockContentList()
    {
        LoadingPanel2.SetActive(true);
        Debug.Log("???");
        // Rows from a previous showing are destroyed before the list is rebuilt.
        foreach (Transform child in BlockListArea.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        if (PlayerPrefs.HasKey(displayName + "BlockContentIds"))
        {
            BlockList = PlayerPrefsUtility.LoadList<string>(displayName + "BlockContentIds");

            // Walks from the end, so the most recently blocked content is listed first.
            for (int i = BlockList.Count - 1; i >= 0; i--)
            {
                string m_contentId = BlockList[i];
                string type = "contentId";
                // Reset for each ID, so a failed lookup shows an empty title rather than the
                // previous one.
                Block_contentName = "";

                WWWForm form = new WWWForm();
                if (token_val != null)
                {
                    form.AddField("token", token_val);
                }
                form.AddField("contents_id", m_contentId); // contentsIdを特定のidに指定

                using (UnityWebRequest post = UnityWebRequest.Post(postURL_contents, form))
                {
                    post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
                    yield return post.SendWebRequest();

                    // A failed lookup shows the connection panel, but the row is still added.
                    if (post.error == null)
                    {
                        // Jsonデータのパース
                        JSONNode json = JSONNode.Parse(post.downloadHandler.text);

                        if (((string)json["code"]) == "0000")
                        {
                            int count = json["result"]["contents_info"].AsArray.Count;
                            Debug.Log(count);
                            if (count != 0)
                            {
                                JSONNode content_info = json["result"]["contents_info"][0];
                                Block_contentName = content_info["contents_name"];
                                Debug.Log(Block_contentName);
                            }
                        }
                    }
                    else
                    {
                        ConnectionErrorPanel.SetActive(true);
                        Debug.Log("error");
                    }

                    // Each blocked ID gets a row whose click opens the confirmation for that ID.
                    GameObject item = UnityEngine.Object.Instantiate(BlockUserListNode);
                    item.GetComponent<RectTransform>().SetParent(BlockListArea.transform, false);        //コンテンツビューのコンテントへ追加
                    item.transform.Find("Text").gameObject.GetComponent<Text>().text = Block_contentName;
                    // m_contentId and type are declared inside the loop, so each lambda captures
                    // its own ID.
                    item.GetComponent<Button>().onClick.AddListener(() => {
                        OnClick_BlockListConfirm(type, m_contentId);
                    });
                }
                // One frame passes between rows, so the list fills gradually.
                yield return null;
            }
        }
        else
        {
            // With no saved key, a single disabled row says that no content is blocked.
            GameObject item = UnityEngine.Object.Instantiate(BlockUserListNode);
            item.GetComponent<RectTransform>().SetParent(BlockListArea.transform, false);        //コンテンツビューのコンテントへ追加
            item.transform.Find("Text").gameObject.GetComponent<Text>().text = "ブロックしているコンテンツは存在しません";
            item.GetComponent<Button>().enabled = false;
        }
        LoadingPanel2.SetActive(false);
        yield return null;
    }

    IEnumerator ShowBolockUserList()
    {
        LoadingPanel2.SetActive(true);
        foreach (Transform child in BlockListArea.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        if (PlayerPrefs.HasKey(displayName + "BlockContentUsers"))
        {
            BlockUserList = PlayerPrefsUtility.LoadList<string>(displayName + "BlockContentUsers");

            // Newest first, as in the content list; no request is needed since the names are
            // stored.
            for(int i=BlockUserList.Count-1;i >= 0; i--)
            {
                string m_UserName = BlockUserList[i];
                string type = "userName";

                GameObject item = UnityEngine.Object.Instantiate(BlockUserListNode);
                item.GetComponent<RectTransform>().SetParent(BlockListArea.transform, false);        //コンテンツビューのコンテントへ追加
                item.transform.Find("Text").gameObject.GetComponent<Text>().text = m_UserName;
                // m_UserName is declared per loop pass, so each row removes its own creator.
                item.GetComponent<Button>().onClick.AddListener(() => { 
                    OnClick_BlockListConfirm(type, m_UserName);   // userNoはユーザー名管理する
                });
            }
        }
        else
        {
            // With no saved key, a disabled row says that no user is blocked.
            GameObject item = UnityEngine.Object.Instantiate(BlockUserListNode);
            item.GetComponent<RectTransform>().SetParent(BlockListArea.transform, false);        //コンテンツビューのコンテントへ追加
            item.transform.Find("Text").gameObject.GetComponent<Text>().text = "ブロックしているユーザーは存在しません";
            item.GetComponent<Button>().enabled = false;
        }
        LoadingPanel2.SetActive(false);
        yield return null;
    }

    public void OnClick_BlockListConfirm(string type, string No)
    {
        BlockContents_ConfirmPanel.SetActive(true);

        // Rebinds the yes button, so only the most recently chosen entry is removed.
        yes_button.GetComponent<Button>().onClick.RemoveAllListeners();
        yes_button.GetComponent<Button>().onClick.AddListener(() => {
            removeBlockContent(type, No);
        });
        Debug.Log("OBLC");
    }

    public void Close_BlockContents_ConfirmPanel()
    {
        // Closes the dialog only; the yes button keeps its last binding until the next rebind.
        BlockContents_ConfirmPanel.SetActive(false);
    }

    public void Close_BlockLists()
    {
        // Closes the block list and restores the settings title and back button.
        BlockListPanel.SetActive(false);
        SettingTitle.text = "設定";
        SettingReturnButton.SetActive(false);
    }
    ///////////////////////////////

    /*通報ボタン*/
    public void OnClick_Report()
    {
        /*分岐*/
        string No = "1";
        LoadingPanel2.SetActive(true);

        // Reads the active report toggle's label; First throws if no toggle is on.
        string selection = ReportToggle.ActiveToggles().First().GetComponentsInChildren<Text>().First(t => t.name == "Label").text;       //ActiveToggle使用
        Debug.Log("selected " + selection);
        // Labels map to "1" to "8"; a label not listed keeps the default "1".
        switch (selection)
        {
            case "性的な内容を含むコンテンツ":
                No = "1";
                break;

            case "暴力的な内容を含むコンテンツ":
                No = "2";
                break;

            case "攻撃的または差別的な内容を含むコンテンツ":
                No = "3";
                break;

            case "有害または危険な行為":
                No = "4";
                break;

            case "児童虐待":
                No = "5";
                break;

            case "著作権の侵害":
                No = "6";
                break;

            case "テロリズムの助長":
                No = "7";
                break;

            case "スパムまたは誤解を招くコンテンツ":
                No = "8";
                break;
        }

        StartCoroutine(Ex_Report(contentId, No));
    }
    IEnumerator Ex_Report(string contentId, string No)
    {
        Debug.Log(postURL_report);
        Debug.Log(contentId);

        WWWForm form = new WWWForm();
        // The token is always added here, unlike other requests that skip it when null.
        form.AddField("token", token_val);
        form.AddField("contents_id", contentId);
        form.AddField("report_sbt", No);

        using (UnityWebRequest post = UnityWebRequest.Post(postURL_report, form))
        {
            post.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            yield return post.SendWebRequest();

            // Only network or HTTP errors count as failures; any JSON reply opens the
            // confirmation.
            if (post.isHttpError || post.isNetworkError)
            {
                Debug.Log(post.error);
                ConnectionErrorPanel.SetActive(true);
            }
            else
            {

                // The confirmation opens before the reply is parsed, whatever code it contains.
                ReportConfirmationPanel.SetActive(true);
                JSONNode json = JSONNode.Parse(post.downloadHandler.text);
                Debug.Log(json);
                Debug.Log("ご報告ありがとうございました");
            }
            // The loading panel closes on both success and failure.
            LoadingPanel2.SetActive(false);
            yield return null;
        }
    }

    /*コントローラー補助ありの表示*/
    public void Select_ControllerSetting()
    {
        ControllerList.SetActive(true);
        SettingTitle.text = "コントローラー設定";
        SettingReturnButton.SetActive(true);
        SettingReturnButton.GetComponent<Button>().onClick.RemoveAllListeners();
        // Clears old listeners so back closes only the controller list.
        SettingReturnButton.GetComponent<Button>().onClick.AddListener(() => {

            Close_ControllerList();
        });
    }
    public void Close_ControllerList()
    {
        ControllerList.SetActive(false);
        SettingTitle.text = "設定";
        SettingReturnButton.SetActive(false);
    }


    ///////////////共有
    /*XRControllerの接続状況を取得*/
    IEnumerator CheckForControllers()
    {
        // Polls joystick names every 5 seconds for as long as this component runs.
        bool notified = false;
        while (true)
        {
            string[] joystickNames = Input.GetJoystickNames();
            // Any non-empty name array counts as connected.
            if (joystickNames.Length > 0)
            {//接続時の処理
              
                connected = true;
                // The notice is shown once per connection; notified resets only when no joystick
                // is found.
                if (notified == false)
                {

                    CNPOpen();

                    notified = true;
                }


                Debug.Log("Connected");
            }
            else if (connected == true && joystickNames.Length == 0)
            {//切断時の処理
                // Losing every joystick resets the flags and hides the notice.
                connected = false;
                notified = false;
                CNPClose();
                Debug.Log("Disconnected");
            }
            else
            {//接続されていないまま
                // When nothing was connected, the flags reset and the notice stays hidden.
                connected = false;
                notified = false;
                CNPClose();
                Debug.Log("None");
            }

            // The 5-second wait means a connection can take up to that long to be noticed.
            yield return new WaitForSeconds(5f);
        }
    }

    //コントローラー補助アプリ有効化通知表示
    public void CNPOpen()
    {
        // The flag is stored per display name; a missing key reads as "0", which shows the notice.
        CNPFlag = PlayerPrefs.GetString(displayName + "CNPFlag", "0");

        if (CNPFlag == "0")
            ControllerNotificationPanel.SetActive(true);
        else
            ControllerNotificationPanel.SetActive(false);
    }

    //コントローラー補助アプリ有効化通知閉じる
    public void CNPClose()
    {
        // Hides the notice whatever the stored flag says.
        ControllerNotificationPanel.SetActive(false);
    }

    /// 文字サイズを調節する
    public static string GetByteSubstr(string str, int byteCount)
    {
        // Cuts a string to at most byteCount Shift-JIS bytes without splitting a two-byte
        // character.
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift-JIS");

        // Strings already within the limit are returned unchanged.
        if (enc.GetByteCount(str) <= byteCount)
            return str;

        byte[] bytes = enc.GetBytes(str);
        // Decoding the first byteCount bytes may end on half of a two-byte character, which
        // decodes to one fallback character.
        string cut = enc.GetString(bytes, 0, byteCount); //単純にByteCount分切り取る

        // Decoding one more byte shows whether that last byte was the start of a two-byte
        // character.
        string cutOneMore = enc.GetString(bytes, 0, byteCount + 1);//切られた文字を見つける

        // Equal lengths mean the cut split a two-byte character: for "aあいうえおかき" and 14 bytes, cut
        // has 8 characters ending in a fallback, cutOneMore also 8, so 7 characters are returned.
        if (cut.Length == cutOneMore.Length)
            return str.Substring(0, cut.Length - 1); //2byte文字だったら1文字無くす

        // Otherwise the cut fell on a character boundary: "abcdef" at 3 bytes gives "abc" against
        // "abcd", and "abc" is returned.
        return str.Substring(0, cut.Length);
    }

}
