/*
 * Drives the login screen. It sizes the window from the screen DPI or from a saved size, restores
 * saved credentials, shows the terms panel, and reads the server's information JSON for version
 * and maintenance status. Both login paths, mail/password and the key-based one without an
 * account, first await CheckAppVersion, whose callback sets VerCK, and post to their auth endpoint
 * only when VerCK is true. A "0000" response stores the token, user data and secretKey in static
 * fields, which outlive the scene change. It then loads the home scene asynchronously while a
 * slider shows progress. On quit the window size is saved so Awake can reuse it.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.EventSystems;
using SecurityAES;

public class LoginController : MonoBehaviour
{

    /// <summary>
    /// Set in Start from the stored Flag_2 value, which defaults to true, so the terms panel is
    /// forced open on the first launch only.
    /// </summary>
    private bool updateFlag = true;

    public GameObject TermPanel;
    public Text Term;

    public GameObject TermPanel_PC;
    public Text Term_PC;

    public GameObject CodePanel;
    public GameObject ConnectionErrorPanel;
    public GameObject WiFiConnectionPanel;
    public GameObject CachePanel;





    /// <summary>
    /// Mirrors the stored Flag value; true means the terms panel stays hidden on the next launch.
    /// </summary>
    private bool CheckFlag;//利用規約で使用
    private bool VRmode;
    private const string Flag = "saveDataKey";//次回以降表示しない
    private const string Flag_2 = "saveDataKey_2";

    private AsyncOperation async;
    [SerializeField]
    GameObject loadUI;
    [SerializeField]
    Slider slider;

    bool showPassword; //  パスワード表示非表示切り替えフラグ
    public GameObject loadUICircle;

    public InputField mail;
    public InputField pass;

    public static string displayName;
    public static string usericonPath;
    public static string secretKey;

    /// <summary>
    /// Rebuilt on every Start with a single User-Agent entry holding the operating-system string.
    /// </summary>
    public static Dictionary<string, string> headers;


    private readonly string postURL = "https://api.viewer-portal.example/auth/login";
    private readonly string postURL_wo = "https://api.viewer-portal.example/auth/auth_no_login";


    private readonly string UpdateURL = "https://www.viewer-portal.example/information";

    /// <summary>
    /// Sent as the "version" form field; replaced by Application.version whenever GetAppVersion
    /// runs during a version check.
    /// </summary>
    string versionName = "1.0.0";


    string loginID;
    string loginPW;
    string recordLoginInfo;
    string key;

    public Toggle recoedToggle;

    bool VerCK;

    public CanvasScaler scaler;

    public static string ContentId_Link;

    /// <summary>
    /// Never assigned in this class, so it keeps the default false unless set from the Inspector or
    /// by reflection.
    /// </summary>
    bool Environment;
    public GameObject bgImage;

    public GameObject UpdateNotificationPanel;
    public GameObject MaintenanceNotificationPanel;

    public Text PC_ErrorMessage;

    public static string token_val = null;

    public GameObject ExitDialog;

    public Button LoginButton;

    public static string isChatFlag = "false";

    public static int nowWidth;
    public static int nowHeight;

    float dpi;
    int minWidth;
    int minHeight;

    /// <summary>
    /// Runs before Start, so the panel references swapped here are the ones Start shows or hides.
    /// </summary>
    void Awake()
    {
        Debug.unityLogger.logEnabled = false;//ビルド時オフにする
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;//画面のサイズで拡大縮小するのを無効化する処理をしている
        // These keys are written by OnApplicationQuit, so they are empty on the first launch.
        string w = PlayerPrefs.GetString("nowWidth", "");
        string h = PlayerPrefs.GetString("nowHeight", "");

        dpi = Screen.dpi;
        Debug.Log(w);
        if (w != "" || h != "")
        {
            nowWidth = int.Parse(w);
            nowHeight = int.Parse(h);
        }

        // With no saved size, the window is picked from DPI; for example, dpi 120 falls in the
        // 112–143 band and gives 1920x1080 at scale 0.75.
        if (w == "" || h == "")
        {
            if (dpi < 112)
            {
                Screen.SetResolution(1280, 720, false, 60);
                scaler.scaleFactor = 0.5f;
            }
            else if (dpi < 143 && dpi >= 112)
            {
                Screen.SetResolution(1920, 1080, false, 60);
                scaler.scaleFactor = 0.75f;

            }
            else
            {
                Screen.SetResolution(2560, 1440, false, 60);
                scaler.scaleFactor = 1.0f;

            }
        }
        else
        {
            Screen.SetResolution(nowWidth, nowHeight, false, 60);

        }
        // Start and the close handler only ever touch TermPanel and Term, so pointing them at the
        // PC objects here sends all later use to the PC panel.
        TermPanel = TermPanel_PC;
        Term = Term_PC;

        // Sets the scale again whatever branch ran above, so a restored window still gets the
        // DPI-based scale. For example, dpi 150 gives scale 1.0 and a 800x1100 minimum.
        if (dpi < 112)
        {
            scaler.scaleFactor = 0.5f;
            minWidth = 400;
            minHeight = 600;
        }
        else if (dpi < 143 && dpi >= 112)
        {
            scaler.scaleFactor = 0.75f;
            minWidth = 600;
            minHeight = 900;
        }
        else
        {
            scaler.scaleFactor = 1.0f;
            minWidth = 800;
            minHeight = 1100;
        }
    }

    void Start()
    {
        // Static fields survive scene loads, so they are cleared here; a ContentId_Link set before
        // this Start runs is lost.
        PC_ErrorMessage.text = null;
        ContentId_Link = null;
        secretKey = null;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.orientation = ScreenOrientation.Portrait;
        MaintenanceNotificationPanel.SetActive(false);

        loadUICircle.SetActive(false);
        UpdateNotificationPanel.SetActive(false);
        ConnectionErrorPanel.SetActive(false);
        CachePanel.SetActive(false);//キャッシュ削除パネル

        CodePanel.SetActive(false);

        ExitDialog.SetActive(false);

        headers = new Dictionary<string, string>();
        headers.Add("User-Agent", SystemInfo.operatingSystem);
        Debug.Log("Use-Agent" + SystemInfo.operatingSystem);

        // The key of saved logins comes from this device and is not saved beside them.
        key = BitConverter.ToString(new SHA256CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier))).Replace("-", "").Substring(0, 32);

        // Values saved by exec_api_login after a login with the record toggle on, stored in
        // encoded form.
        loginID = PlayerPrefs.GetString("loginID", "");
        loginPW = PlayerPrefs.GetString("loginPW", "");
        recordLoginInfo = PlayerPrefs.GetString("record", "");
        // Falls back to the device-derived key when no "loginInfo" entry exists; a successful
        // saved login deletes that entry, so later launches decode with the device key.
        AES aes = new AES(PlayerPrefs.GetString("loginInfo", key));
        mail.text = aes.Decode(loginID);
        pass.text = aes.Decode(loginPW);

        if (recordLoginInfo == "save")
        {
            recoedToggle.isOn = true;
        }

        CheckFlag = SaveData.GetBool(Flag, false);
        // On the first run Flag_2 is missing and reads as true, so agreement is forced false and
        // Flag_2 is then stored as false, showing the terms once even if Flag was saved earlier.
        updateFlag = SaveData.GetBool(Flag_2, true);
        if (updateFlag)
        {
            CheckFlag = false;
            SaveData.SetBool(Flag_2, false);
        }


        if (CheckFlag)
        {
            TermPanel.SetActive(false);
        }
        else
        {
            TermPanel.SetActive(true);
            TextAsset textAsset = Resources.Load("CalbeLioTerm") as TextAsset;
            Term.text = textAsset.text;
        }

        PlayerPrefs.DeleteKey("VRMode");

        NetworkReachability reachability = Application.internetReachability;//0...接続なし、1...SIM、2...WiFi

        // Only a carrier-data connection shows the Wi-Fi notice; Wi-Fi and no connection both hide
        // it.
        if (reachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            WiFiConnectionPanel.SetActive(true);
        }
        else
        {
            WiFiConnectionPanel.SetActive(false);
        }

        VerCK = false;

        if (Environment)
        {
            bgImage.GetComponent<Image>().color = new Color(1f, 0f, 0.45f, 0.2f);
        }

        //最初にアプリのバージョン確認をする
        StartCoroutine(CheckAppVersion(null, CheckApplicationUpdate));

        Scene scene = SceneManager.GetActiveScene();
        Data.Instance.referer = scene.name;
        PlayerPrefs.SetString("ThirdParsonView", "OFF");

    }

    /// <summary>
    /// Re-derives the UI scale every frame from Screen.dpi with the same bands as Awake, so moving
    /// the window to another monitor rescales it.
    /// </summary>
    void Update()
    {
        dpi = Screen.dpi;

        if (dpi < 112)
        {
            scaler.scaleFactor = 0.5f;
        }
        else if (dpi < 143 && dpi >= 112)
        {
            scaler.scaleFactor = 0.75f;
        }
        else
        {
            scaler.scaleFactor = 1.0f;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ExitDialog.SetActive(true);
        }
    }

    /// <summary>
    /// Clears the account fields first, so the key-based login leaves no token or user data from an
    /// earlier attempt.
    /// </summary>
    public void OnClick_woLogin()
    {
        PC_ErrorMessage.text = "";
        token_val = null;
        displayName = null;
        usericonPath = null;

        StartCoroutine(wo_login());

    }

    IEnumerator wo_login()
    {

        // Waits for the whole version check; VerCK is read only after it, because the check's
        // callback is what sets it.
        yield return StartCoroutine(CheckAppVersion(null, CheckApplicationUpdate));
        if (VerCK)
        {
            loadUICircle.SetActive(true);

            byte[] ComData;
            // Hashes the game assembly under the data folder; the lowercase hex SHA-256 without
            // hyphens becomes the "key" field, sent with OS "1".
            using (FileStream fs = new FileStream(Application.dataPath + "/Managed/Assembly-CSharp.dll", FileMode.Open, FileAccess.Read))
            {
                var sha256 = new SHA256CryptoServiceProvider();
                ComData = sha256.ComputeHash(fs); //ハッシュ値を算出する
            }

            var result = BitConverter.ToString(ComData).Replace("-", "").ToLower();
            XXXId = result;

            OS = "1";

            // Started by name, so renaming exec_api_auth_no_login breaks this call without a
            // compile error.
            StartCoroutine("exec_api_auth_no_login");
        }

    }



    /// <summary>
    /// Sends OS "3" with a SHA-256 of whatever is opened at Application.dataPath.
    /// </summary>
    void getHash()
    {

        FileStream fs = new FileStream(Application.dataPath, FileMode.Open, FileAccess.Read);
        var sha256 = new SHA256CryptoServiceProvider();
        var ComData = sha256.ComputeHash(fs); //ハッシュ値を算出する

        var result = BitConverter.ToString(ComData).Replace("-", "").ToLower();
        XXXId = result;

        Debug.Log("Hash値" + result);

        OS = "3";

        StartCoroutine("exec_api_auth_no_login");
    }

    /// <summary>
    /// Hashes the first signing signature of the installed Android package and formats it as
    /// uppercase hex joined by colons, e.g. bytes AB CD become "AB:CD", then sends it with OS "3".
    /// Returns without a request when there are no signatures.
    /// </summary>
    public void GetXXXIdsHash()//androidのみの実装
    {
        using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
        using (AndroidJavaClass packageManager = new AndroidJavaClass("android.content.pm.PackageManager"))//インストールされているパッケージについての情報
        {
            string packageName = currentActivity.Call<string>("getPackageName");
            int signatures = packageManager.GetStatic<int>("GET_SIGNATURES");

            using (AndroidJavaObject pm = currentActivity.Call<AndroidJavaObject>("getPackageManager"))
            using (AndroidJavaObject info = pm.Call<AndroidJavaObject>("getPackageInfo", packageName, signatures))
            {
                AndroidJavaObject[] objSignature = info.Get<AndroidJavaObject[]>("signatures");
                if ((null == objSignature) || (0 == objSignature.Length))
                    return;

                byte[] signature = objSignature[0].Call<byte[]>("toByteArray");

                var sha256 = new SHA256CryptoServiceProvider();
                var ComData = sha256.ComputeHash(signature); //ハッシュ値を算出する

                var result = BitConverter.ToString(ComData).Replace("-", ":").ToUpper(); //ToString()をした段階でハイフンを「-:」このような形で出力

                XXXId = result;

                Debug.Log("Hash値" + result);

                OS = "3";

                StartCoroutine("exec_api_auth_no_login");
            }
        }

    }

    /// <summary>
    /// Both must be set before exec_api_auth_no_login starts; they are sent as the "key" and "OS"
    /// form fields.
    /// </summary>
    string XXXId;
    string OS;

    /// <summary>
    /// Posts version, OS and key. A "0000" reply stores secretKey and switches to the loading UI;
    /// an "8000" reply shows a generic error text; any other code only hides the spinner. A
    /// transport error opens the connection-error panel.
    /// </summary>
    IEnumerator exec_api_auth_no_login()//新規用
    {
        WWWForm form = new WWWForm();
        Debug.Log("versionName=" + versionName);
        form.AddField("version", versionName);
        form.AddField("OS", OS);
        form.AddField("key", XXXId);


        using (UnityWebRequest www = UnityWebRequest.Post(postURL_wo, form))//新規：キーを送る
        {
            www.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            yield return www.SendWebRequest();

            if (string.IsNullOrEmpty(www.error))
            {
                var X = JSON.Parse(www.downloadHandler.text);

                //レスポンスのcodeパラメータ確認
                switch ((string)X["code"])
                {

                    case "0000":

                        secretKey = (string)X["result"]["secret_key"];

                        loadUICircle.SetActive(false);
                        loadUI.SetActive(true);
                        StartCoroutine("LoadData");
                        break;



                    case "8000":

                        string er = (string)X["errors"]["sub_code"];


                        loadUICircle.SetActive(false);
                        PC_ErrorMessage.text = "エラーが発生しました。詳細はお問い合わせください。";

                        break;


                    default:
                        loadUICircle.SetActive(false);
                        Debug.Log("Error");
                        break;

                }
            }
            else
            {
                loadUICircle.SetActive(false);
                ConnectionErrorPanel.SetActive(true);
                Debug.Log("Error during upload: " + www.error);
            }
        }


    }


    public void OnClick_ShowPassword()//Show Passwordボタンを押した時に実行  
    {
        // Each press flips between plain and masked text; re-activating the field keeps it focused
        // after the content type changes.
        showPassword = !showPassword;
        if (showPassword)
        {
            pass.contentType = InputField.ContentType.Standard;
            //カーソルが押せない現象の対応
            pass.ActivateInputField();//InputFieldを有効化
        }
        else
        {
            pass.contentType = InputField.ContentType.Password;
            //カーソルが押せない現象の対応
            pass.ActivateInputField();//InputFieldを有効化
        }

    }

    //プライバシーポリシー

    public void OnClick_Close()
    {
        TermPanel.SetActive(false);
    }


    public void OnClick_OpenCodePanel()
    {
        CodePanel.SetActive(true);
    }

    public void OnClick_CloseCodePanel()
    {
        CodePanel.SetActive(false);
    }

    //アカウント紛失
    public void ForgetPass()
    {
        OpenLink("https://www.viewer-portal.example");
    }

    public void GetAccount()
    {
        OpenLink("https://www.viewer-portal.example");
    }

    private void OpenLink(string url)//URLを開く処理
    {
        Application.OpenURL(url);
    }


    //利用規約とプライバシーポリシー
    public void Bool_TermAgreement()//意志確認からチェックボックスにチェックを入れたかを判別
    {
        // Each call flips the agreement and persists it at once, so an even number of toggles
        // leaves it false.
        CheckFlag = !CheckFlag;
        if (CheckFlag)
        {
            //SaveData.SetBoolで内容を記録,GetBoolで内容を取得
            SaveData.SetBool(Flag, true);
        }
        else
        {
            SaveData.SetBool(Flag, false);
        }
    }

    /// <summary>
    /// Clears only the stored flag; CheckFlag in memory keeps its value until the next Start.
    /// </summary>
    public void OnClick_TermAgreementRest()//確認用
    {
        SaveData.SetBool(Flag, false);
    }

    /// <summary>
    /// Unity stops async load progress at 0.9 until the scene activates, so dividing by 0.9 maps
    /// that to a full bar, e.g. 0.45 shows 0.5.
    /// </summary>
    IEnumerator LoadData()
    {
        async = SceneManager.LoadSceneAsync("02_Home2_PC");//動画読み込み後のシーン名

        while (!async.isDone)
        {
            float progress = Mathf.Clamp01(async.progress / 0.9f);
            slider.value = progress;//ローディング割合
            yield return new WaitForSeconds(0.0f);
        }

        yield return null;
    }


    public void exec_login()
    {
        PC_ErrorMessage.text = "";

        StartCoroutine(login());
    }

    /// <summary>
    /// Same gate as wo_login: the mail/password request is sent only if the fresh version check
    /// left VerCK true.
    /// </summary>
    IEnumerator login()
    {
        //ログインへ行く処理

        yield return StartCoroutine(CheckAppVersion(null, CheckApplicationUpdate));
        if (VerCK)
        {
            loadUICircle.SetActive(true);
            StartCoroutine(exec_api_login());
        }

    }

    /// <summary>
    /// Posts the mail and password fields. On "0000" it stores token, display name, icon path and
    /// secretKey in static fields and starts the home-scene load, then saves or deletes the
    /// remembered login according to the toggle.
    /// </summary>
    IEnumerator exec_api_login()
    {

        WWWForm form = new WWWForm();
        form.AddField("mail", mail.text);
        form.AddField("pass", pass.text);

        using (UnityWebRequest www = UnityWebRequest.Post(postURL, form))
        {
            www.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);

            yield return www.SendWebRequest();

            if (string.IsNullOrEmpty(www.error))
            {
                var JsonObject = JSON.Parse(www.downloadHandler.text);

                //レスポンスのcodeパラメータ確認
                switch ((string)JsonObject["code"])
                {
                    // ログイン成功
                    case "0000":

                        token_val = JsonObject["result"]["token"];
                        displayName = JsonObject["result"]["user_info"]["display_name"];
                        usericonPath = JsonObject["result"]["user_info"]["user_icon"];
                        Debug.Log(usericonPath);
                        secretKey = JsonObject["result"]["secret_key"];
                        loadUICircle.SetActive(false);
                        loadUI.SetActive(true);
                        StartCoroutine("LoadData");

                        // With the toggle on, both values are encoded with the device key and
                        // "loginInfo" is removed so later decoding uses that same key; with it
                        // off, all four saved entries are removed.
                        if (recoedToggle.isOn)
                        {
                            //ログイン情報の保存

                            AES aes = new AES(key);
                            PlayerPrefs.SetString("loginID", aes.Encode(mail.text));
                            PlayerPrefs.SetString("loginPW", aes.Encode(pass.text));
                            PlayerPrefs.SetString("record", "save");
                            PlayerPrefs.DeleteKey("loginInfo");
                        }
                        else
                        {

                            PlayerPrefs.DeleteKey("loginID");
                            PlayerPrefs.DeleteKey("loginPW");
                            PlayerPrefs.DeleteKey("record");
                            PlayerPrefs.DeleteKey("loginInfo");
                        }

                        break;



                    case "8000":
                        // Sub-code 8200 gets the lock message; 8103 and any other sub-code get the
                        // same wrong-address-or-password text.
                        switch ((string)JsonObject["errors"]["sub_code"])
                        {
                            //メアド、キー、パスワードが間違っているときのエラー
                            case "8103":

                                loadUICircle.SetActive(false);
                                PC_ErrorMessage.text = "ご登録のメールアドレス、またはパスワードが違います。";
                                Debug.Log("wrong email adress or password");

                                break;

                            //パスワードの入力間違い5回以上でロック
                            case "8200":

                                loadUICircle.SetActive(false);
                                PC_ErrorMessage.text = "ログインの失敗がセキュリティ保護規定の回数に達したため、このアカウントはロックされました。しばらくしてから再度ログインをお試しください。";
                                Debug.Log("account lock");

                                break;

                            default:

                                loadUICircle.SetActive(false);
                                PC_ErrorMessage.text = "ご登録のメールアドレス、またはパスワードが違います。";
                                Debug.Log("wrong email adress or password");
                                Debug.Log("Error");

                                break;
                        }
                        break;



                    default:
                        loadUICircle.SetActive(false);
                        PC_ErrorMessage.text = "ご登録のメールアドレス、またはパスワードが違います。";
                        Debug.Log("wrong email adress or password");
                        Debug.Log("Error");
                        break;
                }

            }
            else
            {
                // A transport failure shows the retry panel; OnClick_retry closes it and hides the
                // spinner.
                loadUICircle.SetActive(false);
                ConnectionErrorPanel.SetActive(true);
                Debug.Log("Error during upload: " + www.error);
            }
        }
    }

    public void OnClick_retry()
    {
        ConnectionErrorPanel.SetActive(false);
        loadUICircle.SetActive(false);
    }

    public void OnClick_WiFiConnectionClose()
    {
        WiFiConnectionPanel.SetActive(false);
    }

    //キャッシュ削除

    public void CachePanelClose()
    {
        CachePanel.SetActive(false);
    }

    public void CachePanelOpen()
    {
        CachePanel.SetActive(true);
    }


    public void OnClick_toTop()
    {
        SceneManager.LoadScene("01_Login");
    }

    /// <summary>
    /// Reads Input key state, so it acts only if it is called in the same frame that Return or Tab
    /// went down.
    /// </summary>
    public void LoginFocus()//Focusはコンポーネントでできる
    {
        //現在はエンターでログイン

        if (Input.GetKeyDown(KeyCode.Return))
        {
            exec_login();
        }

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            mail.ActivateInputField();
        }
    }

    public void NextFocus()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            pass.ActivateInputField();//フォーカス切り替え
        }
    }



    /// <summary>
    /// Stores the id in a static field so it survives the scene change after login.
    /// </summary>
    public void FromURL_Login(string Id)
    {
        ContentId_Link = Id;
    }

    public void FromURL(string Id)
    {
    }

    public void FromURL2(string Id)
    {
    }

    //最新バージョンか確認するメソッド
    public string GetAppVersion()
    {
        versionName = UnityEngine.Application.version;

        return versionName;
    }

    /// <summary>
    /// Returns true only when the running version is strictly lower than the server's; for example,
    /// app "1.2.0" is 1002000 and server "1.3" is 1003000, so it returns true. Equal versions
    /// return false.
    /// </summary>
    public bool CheckLatestVersion(string storeVersion_in)
    {

        int applicationVersion = ConvertCompareInteger(GetAppVersion());
        int storeVersion = ConvertCompareInteger(storeVersion_in);


        if (applicationVersion < storeVersion)
        {
            return true;
        }
        else
        {
            return false;
        }


    }

    /// <summary>
    /// ドットを除いた数値へ変換.
    /// </summary>
    /// <param name="bundleVersion"></param>
    /// <returns></returns>
    private int ConvertCompareInteger(string bundleVersion)
    {
        // Packs up to three parts into one integer; "1.10" gives (1*1000+10)*1000+0 = 1010000, and
        // parts past the third are ignored.
        char[] delimiterChars = { '.' };
        Debug.Log(bundleVersion);
        var words = bundleVersion.Split(delimiterChars);

        // each part counts as a number below 1000, a missing part as 0
        int value = 0;
        for (int i = 0; i < 3; i++)
        {
            value = value * 1000 + (i < words.Length ? int.Parse(words[i]) : 0);
        }

        return value;

    }

    /// <summary>
    /// On a request error it shows the connection panel and ends without calling checkedCallback,
    /// so VerCK keeps its earlier value. Otherwise it reads the Windows version, the Windows
    /// maintenance status and the chat setting, and errorCallback is never invoked.
    /// </summary>
    private IEnumerator CheckAppVersion(Action<string> errorCallback, Action<bool> checkedCallback)
    {

        //Probier mal auf bestimmte Seite zuzugreifen und seine Informationen zu holen
        using (UnityWebRequest UpdateInfo = UnityWebRequest.Get(UpdateURL))
        {
            yield return UpdateInfo.SendWebRequest();
            Debug.Log(UpdateInfo.downloadHandler.text);
            //json drauß machen

            if (UpdateInfo.error != null)
            {
                ConnectionErrorPanel.SetActive(true);
                Debug.Log("error");
                yield break;
            }


            var JsonResponse = JSON.Parse(UpdateInfo.downloadHandler.text);

            //バージョン情報
            string versionData = JsonResponse["Viewer"]["Version"]["Windows"]["ver"];

            //ステータス
            string maintenanceStatus = JsonResponse["Viewer"]["Maintenance"]["OS"]["Windows"];

            isChatFlag = JsonResponse["Viewer"]["OtherSettings"]["Chat"];

            //メンテナンス中の表示
            if (maintenanceStatus == "true")
            {
                // The message goes into the Text on the first child of the panel's first child, so
                // the panel's hierarchy order must keep that path.
                string messageText = JsonResponse["Viewer"]["Maintenance"]["message"];

                MaintenanceNotificationPanel.transform.GetChild(0).gameObject.transform.GetChild(0).GetComponent<Text>().text = messageText;
                MaintenanceNotificationPanel.SetActive(true);
            }

            Debug.Log(versionData);

            checkedCallback(CheckLatestVersion(versionData));
            // Runs after the callback on purpose: the callback may have set VerCK true, and
            // maintenance must still block login.
            if (maintenanceStatus == "true")
            {
                VerCK = false;
            }

        }

    }

    /// <summary>
    /// Only this callback and the maintenance branch write VerCK; an outdated app shows the update
    /// panel and blocks login.
    /// </summary>
    private void CheckApplicationUpdate(bool needUpdate)
    {
        if (needUpdate)
        {

            Debug.Log("UPDATE!!");
            UpdateNotificationPanel.SetActive(true);
            VerCK = false;
        }
        else
        {
            Debug.Log("No need");
            VerCK = true;
        }
    }

    public void OnClick_OpenStore()
    {
        OpenLink("https://www.viewer-portal.example/Tool/Viewer?mainmenu=tools_view");
    }

    void OnApplicationQuit()//アプリケーション終了
    {

        // Saved as strings because Awake reads these keys with GetString and parses them.
        PlayerPrefs.SetString("nowWidth", Screen.width.ToString());
        PlayerPrefs.SetString("nowHeight", Screen.height.ToString());
        MinimumWindowSize.Reset();
        Application.Quit();

    }

}
