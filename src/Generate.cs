/*
 * Loads one piece of content into the scene. It asks the contents service for the content's
 * options and thumbnail, fetches an encrypted JSON scene description and decrypts it, downloads
 * any encrypted asset bundles missing from the local Caches folder, and then builds lights,
 * camera, post-processing, media, models and trigger actions from that description. GenerateStart
 * drives the order: GetContentInfoById first, then generate, which queues missing sozai ids
 * through SozaiDL, downloads them, and walks the JSON, recursing into each "children" block with
 * the object just built as parent. The coroutines share their parsing state in fields (modelName,
 * sozaiId, encryptedData, jsonVer, the one-shot media flags), so only one load may run at a time.
 * Trigger and action data are published through static lists and the ActionDetail dictionary, and
 * TransitionScene tears the scene down and starts the same pipeline for another content id.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System.Text;
using UnityEngine.Video;
using SimpleJSON;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using System.Linq;
using System;
using UnityEngine.Animations;
using UnityEngine.SpatialTracking;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Unity calls OnEnable before Start, so the UI reset in OnEnable always comes before Start reads
/// the session data and launches GenerateStart; Update only keeps the VR loading panel in front of
/// the camera.
/// </summary>
public class Generate : MonoBehaviour
{
    Quaternion CameraRot;
    /// <summary>
    /// Local pose of Ccamera recorded right after a VRCamera entry is applied, and after any
    /// reparenting under a parent object, so OnClick_FocusReset can put the camera back relative to
    /// the same parent.
    /// </summary>
    Vector3 IniCameraPos;
    public GameObject RayController;

    public GameObject InstantiateParent;

    /// <summary>
    /// Address of the encrypted scene JSON, taken from result.json_info[0] of the download
    /// response. If it is still null after that request, generate stops with ErrorCode "url Empty".
    /// </summary>
    string url = null;
    /// <summary>
    /// The four endpoints are all POSTed as form data with the optional token and a User-Agent set
    /// to the OS name: this one returns where the scene JSON is, reg_history records a finished
    /// view, sozai/download returns bundle URLs for a list of sozai ids, and contents/contents
    /// returns the per-content options and thumbnail path.
    /// </summary>
    readonly string postURL_download = "https://api.contents-service.example/contents/download";
    readonly string postURL_regHistory = "https://api.contents-service.example/contents/reg_history";
    readonly string postURL_sozai = "https://api.contents-service.example/sozai/download";
    readonly string postURL_contents = "https://api.contents-service.example/contents/contents";

    /// <summary>
    /// Most recently loaded asset bundle. The picture, sound, text, motion, probe, sky and model
    /// branches release it with Unload(false), which frees the bundle but keeps the assets already
    /// taken from it alive in the scene; the video branches keep it loaded.
    /// </summary>
    AssetBundle bundle;
    public GameObject mainCamera;
    public GameObject Ccamera; //CameraObject
    Quaternion IniCameraRot;
    public GameObject Dlight; //Dlight
    string bloom;
    string bloomandflares;
    string sun;
    string blur;
    string noise;
    string vigne;
    string sepia;
    /// <summary>
    /// Only index 0 is read: a SkyPaint entry whose file is "0" puts this material back as the
    /// scene skybox instead of loading a bundle.
    /// </summary>
    public Material[] skyboxs; //skybox

    Scene loadScene;
    string Mname;
    int underscoreIndex;
    /// <summary>
    /// Key of the JSON entry being processed. generate may replace it with a cache file name
    /// (numeric suffix cut off, media file prefix, or mapped SkyPaint id), and that value is then
    /// the file name looked up under Caches.
    /// </summary>
    string modelName;
    string bgm;
    string bgmLoop;
    string childName;


    string mColorMaterial;
    string mTextureMaterial;
    string mTextureImage;
    string assetName;
    string loop;

    /// <summary>
    /// Unaltered key of the current entry, reset to the text "null" for each entry. It names the
    /// created object and is used to index json again when the entry has children, because
    /// modelName may have been shortened.
    /// </summary>
    string modelNameOri;
    /// <summary>
    /// The entry's "file" value for media entries, used as the created object's name. It is reset
    /// to "null" per entry so the children branch can tell whether a file name was read for this
    /// entry.
    /// </summary>
    string fileNameOri;

    string Ttext;
    string Talignment;
    string Tstyle;

    string Svolume;

    /// <summary>
    /// Format marker: "undefined" until a "Ver" entry is met. A version switches trigger parsing to
    /// the timeline layout and lets VRCamera entries above 2.1.3 drive the post-processing stack;
    /// entries that come before "Ver" in the JSON are still read the old way.
    /// </summary>
    private string jsonVer;


    //ラスコン
    string childrenId;

    //Envronment
    string ELightingSource;

    //SkyPaint
    string skypaintNo;

    //Directional Light
    float dlColorR;
    float dlColorG;
    float dlColorB;
    float dlColorA;
    float dlIntensity;
    float dlPositionX;
    float dlPositionY;
    float dlPositionZ;
    float dlRotationX;
    float dlRotationY;
    float dlRotationZ;

    //VR Camera or Mobile Camera
    float mcPositionX;
    float mcPositionY;
    float mcPositionZ;
    float mcRotationX;
    float mcRotationY;
    float mcRotationZ;
    /// <summary>
    /// Expose the camera rotation read from the last VRCamera entry, in degrees as written in the
    /// JSON; the values stay 0 until such an entry has been applied.
    /// </summary>
    public float GetmcRotationX()
    {
        return mcRotationX;
    }
    public float GetmcRotationY()
    {
        return mcRotationY;
    }
    public float GetmcRotationZ()
    {
        return mcRotationZ;
    }

    //OtherObjects
    float mPositionX;
    float mPositionY;
    float mPositionZ;
    float mRotationX;
    float mRotationY;
    float mRotationZ;
    float mScaleX;
    float mScaleY;
    float mScaleZ;
    float mColorR;
    float mColorG;
    float mColorB;
    float mColorA;

    float spColorR;
    float spColorG;
    float spColorB;
    float spColorA;
    float spIntensity;
    float spAngle;

    float bgmVolume;

    /// <summary>
    /// Per-entry follow flags from lookatcamera and y_lock, accepting "True" or "true". lookAt with
    /// yLock adds BillBoard, lookAt alone adds LookAtSetting, and without lookAt neither is added.
    /// </summary>
    bool lookAt;
    bool yLock;

    /// <summary>
    /// Set when the versioned trigger table contains a key "null"; GenerateStart then activates the
    /// TimeKeeper object created for it and enables its CounterClickHandler_Obj.
    /// </summary>
    bool TObjNull;

    [SerializeField] GameObject loadUI;
    [SerializeField] GameObject loadUIVR;

    public GameObject NRMode;
    public GameObject MenuPanel;
    public GameObject ConnectionErrorPanel;

    /// <summary>
    /// Content being loaded. Start copies it from ContentController, TransitionScene replaces it,
    /// and every request sends it as contents_id; being static, it is readable from other classes.
    /// </summary>
    public static string contentId;

    string token_val;
    /// <summary>
    /// One secret serves two uses: the whole string builds the SecurityAES.AES that decrypts the
    /// scene JSON, and its two '/'-separated parts give the key and IV for cached bundles.
    /// </summary>
    string secretKey;
    public static Dictionary<string, string> headers = null;

    GameObject prefab;
    GameObject newObject;
    GameObject childObject;

    Material[] mats;
    Material mat;

    Material skyPaintMaterial;
    ReflectionProbe probeComponent;

    //Cryption

    int deviceName;

    string assetBundleurl;

    AsyncOperation async;

    /// <summary>
    /// Parts of secretKey split at '/': index 0 becomes the key text and index 1 the IV text, so
    /// the secret must contain at least one '/' or Start fails on index 1.
    /// </summary>
    string[] assetpass;

    string key_string;
    string iv_string;

    /// <summary>
    /// ASCII bytes of the two secretKey parts, passed to SecureBinary.Decode for every cached
    /// bundle; they remain null when secretKey was null in Start.
    /// </summary>
    byte[] cryptKey;
    byte[] cryptIv;

    /// <summary>
    /// Decrypted bytes of the current bundle, the input of AssetBundle.LoadFromMemoryAsync.
    /// </summary>
    byte[] decryptedData;

    /// <summary>
    /// Shared buffer between stages: downloadWithContentLength fills it with the downloaded bytes
    /// (or null on a failed request) for generate to write to Caches, and the build loop later
    /// refills it from the cache file before decrypting.
    /// </summary>
    byte[] encryptedData;


    //Video.Picture4Var
    string modelName_Video;
    /// <summary>
    /// One-shot branch flags. The type switch in generate sets exactly one of them for a media,
    /// text, probe or motion entry, the build chain takes the matching branch and clears it again;
    /// a flag left set would send the next entry down the wrong branch.
    /// </summary>
    bool PPicture = false;
    bool PVideo = false;
    bool SPicture = false;
    bool SVideo = false;
    bool Sound = false;
    bool TextObj = false;
    bool MotionObj = false;
    bool MotionSet = false;
    bool RefrectionP = false;

    /// <summary>
    /// Same one-shot pattern for SkyPaint entries: set by the type switch, consumed and cleared by
    /// the branch that applies the sky material.
    /// </summary>
    bool skyPaintMode = false;

    string pathVideo;
    string pathVideoclip;

    AssetBundleRequest request;

    /// <summary>
    /// Whether the content's option digit asks for a controller panel. GetContentControllerById
    /// sets it and GenerateStart hands it to ContentController_03.ControllerCK right after content
    /// info is loaded.
    /// </summary>
    public static bool controller;

    /// <summary>
    /// Last load error, also returned by ErrorCheck. It holds either the code string sent by the
    /// service or a short text such as "Network Error(1)" set before returning home.
    /// </summary>
    public static string ErrorCode;

    public GameObject ResetButton;
    public GameObject VRButton;
    public GameObject ReloadButton;

    public GameObject XRController;

    bool isVR = false;

    string TriggerObj;
    /// <summary>
    /// Names of all trigger objects in load order, including "null" for the time keeper.
    /// GenerateStart copies it into TriggerObjlistCopy once everything is built.
    /// </summary>
    public static List<string> TriggerObjlist;
    public static List<string> TriggerObjlistCopy;
    public List<string> ActionElements;
    public List<string> ParentObjlist;
    //Detailの辞書
    public static Dictionary<Tuple<string, string>, string> ActionDetail;
    string Total = null;

    //LoadingPercentage
    public Text LoadingObjNumber;
    /// <summary>
    /// Progress counters: TotalNum is the number of top-level entries, childNum the children count
    /// taken from the raw JSON text, LoadedNum the entries processed so far. The bar shows
    /// LoadedNum / (TotalNum + childNum).
    /// </summary>
    float TotalNum;
    private string OrigiJson;
    float childNum;
    float LoadedNum;
    float Persentage;

    /// <summary>
    /// Fraction of bundle downloads finished, (i + 1) / count, shown no lower than 0.05 on the
    /// download bars.
    /// </summary>
    float DLPersentage;

    public Image Loading;
    public Image DLLoading;

    public Text LoadingObjNumberVR;
    public Image LoadingVR;
    public Image DLLoadingVR;

    GameObject TimeKeeper;

    /// <summary>
    /// Motion ids for which an AnimatorController object already exists, so each id gets a single
    /// animator object per load even when several entries name it.
    /// </summary>
    List<string> MotionList;

    /// <summary>
    /// True while the entries of a "children" block are being built. It makes entries with sozai_id
    /// "null" reuse an object already inside the parent instead of loading a bundle, and it stops
    /// LoadedNum from counting them. generate resets it when it meets a top-level key again.
    /// </summary>
    bool childrenPhase = false;
    /// <summary>
    /// Set before the first recursion so nested generate calls skip the fetch, decrypt and download
    /// stage and only build objects from the json they are given.
    /// </summary>
    bool repitionPhase = false;

    /// <summary>
    /// Public static flag that is true while a load runs. Start and TransitionScene set it, and it
    /// is cleared when GenerateStart finishes or when a start error is caught.
    /// </summary>
    public static bool ContentLoading = false;

    //Action
    public GameObject ActionController;

    /// <summary>
    /// Flat video objects created in this load. GenerateStart starts each one's player only after
    /// the whole scene is built and then empties the list.
    /// </summary>
    List<GameObject> VideoObjects;

    /// <summary>
    /// 360 video objects created in this load, played through their child "360" at the end of
    /// GenerateStart and then cleared.
    /// </summary>
    List<GameObject> S_VideoObjects;

    /// <summary>
    /// Flat list of pairs, cache name followed by object name, one pair per video built. A later
    /// video with the same cache name takes the clip from the object named right after it. Example:
    /// ["abc", "abc_intro"] lets a second "abc" video find object abc_intro and reuse its clip.
    /// </summary>
    List<string> VideoObjectsName;

    bool VideoLoad = false;

    // DL説明文
    public Text DLStatus;

    /// <summary>
    /// Set when a generate level finishes walking its JSON object; only then does GenerateStart
    /// show the avatar and post the view history.
    /// </summary>
    bool isLoadSuccess = false;

    /// <summary>
    /// Ids already queued for download in this load, so an id used by several entries is requested
    /// only once.
    /// </summary>
    List<string> sozaiIdList = null;

    public GameObject Download;
    public GameObject DownloadVR;


    string sozaiId;

    /// <summary>
    /// Form built by SozaiDL with one sozai_id[] field per missing id; generate adds token and
    /// device afterwards and posts it only when at least one id was queued.
    /// </summary>
    WWWForm postFormSozai;


    public GameObject Kurukuru;
    public GameObject KurukuruVR;


    public GameObject ContentController_03;

    string displayName;

    public GameObject AvatarController;

    public GameObject SubMenu;

    public static bool isChatFlagByContent = false;

    public GameObject ChatController;

    string isChatFlag;

    /// <summary>
    /// True when TransitionScene switched to a different content id. It forces a fresh thumbnail
    /// download in GetContentControllerById and makes TransitionScene clear the previous thumbnail
    /// first.
    /// </summary>
    bool isTransition = false;

    GameObject LoadingVRImage;

    public GameObject PostProcessVolume;

    /// <summary>
    /// Post-processing volume whose profile settings are rewritten by VRCamera entries above
    /// version 2.1.3. Its GameObject, PostProcessVolume, stays off until such an entry has written
    /// all settings.
    /// </summary>
    public PostProcessVolume PPV;


    //コンテンツロード
    void Start()
    {
        //VR,Mobile  Rayケース
        RayController.SetActive(false);
        // Runs once after OnEnable: it pulls session data from the login and content controllers,
        // derives the bundle key and IV, replaces the static trigger tables, switches every camera
        // effect off and launches GenerateStart.
        ErrorCode = null;
        contentId = ContentController.contentId;
        headers = LoginController.headers;
        token_val = LoginController.token_val;

        secretKey = LoginController.secretKey;

        // The secret has the form key/iv and both halves are converted as ASCII; when no secret is
        // set, cryptKey and cryptIv stay null.
        if (secretKey != null)
        {
            assetpass = secretKey.Split('/');
            key_string = assetpass[0];
            iv_string = assetpass[1];
            cryptKey = Encoding.ASCII.GetBytes(key_string);
            cryptIv = Encoding.ASCII.GetBytes(iv_string);
        }

        // Sent as the device field in the sozai download request.
        deviceName = 1;
        // The static tables are replaced by new instances rather than only cleared, so a reference
        // to the previous list held elsewhere keeps the old contents and does not see this load's
        // entries.
        TriggerObjlist = new List<string>();
        TriggerObjlist.Clear();
        ActionElements = new List<string>();
        ActionElements.Clear();
        ParentObjlist = new List<string>();
        ParentObjlist.Clear();


        TriggerObjlistCopy = new List<string>();
        TriggerObjlistCopy.Clear();
        ActionDetail = new Dictionary<Tuple<string, string>, string>();
        ActionDetail.Clear();

        // The camera starts with zero local rotation; a VRCamera entry later sets its world pose.
        Ccamera.transform.localRotation = Quaternion.Euler(0, 0, 0);

        ContentLoading = true;

        //画像効果初期化
        mainCamera.GetComponent<UnityStandardAssets.ImageEffects.Bloom>().enabled = false;
        // Legacy image effects all start disabled; a VRCamera entry of version 2.1.3 or lower, or
        // without Ver, turns back on only the ones it names, and the post-processing volume stays
        // off unless a newer entry enables it.
        mainCamera.GetComponent<SunShafts>().enabled = false;
        mainCamera.GetComponent<Blur>().enabled = false;
        mainCamera.GetComponent<NoiseAndGrain>().enabled = false;
        mainCamera.GetComponent<VignetteAndChromaticAberration>().enabled = false;
        mainCamera.GetComponent<SepiaTone>().enabled = false;

        PostProcessVolume.SetActive(false);

        MotionList = new List<string>();
        MotionList.Clear();

        VideoObjects = new List<GameObject>();
        VideoObjects.Clear();

        S_VideoObjects = new List<GameObject>();
        S_VideoObjects.Clear();

        VideoObjectsName = new List<string>();
        VideoObjectsName.Clear();

        // Sentinel that matches no cache name, so the first video of a load always loads its
        // bundle.
        modelName_Video = "empty";

        // 左下のくるくるとしたやつ
        Kurukuru.SetActive(true);
        KurukuruVR.SetActive(true);

        // downnloadのやつ初期
        Download.SetActive(false);
        // The Kurukuru objects are shown and the Download objects hidden until SozaiDL queues a
        // missing bundle, which swaps them.
        DownloadVR.SetActive(false);

        isChatFlag = LoginController.isChatFlag;
        // StartCoroutine runs GenerateStart synchronously only up to its first yield, so this
        // catch sees exceptions from that first stretch; failures after a yield end the coroutine
        // without reaching it. On a catch the load is marked failed, both cache folders are wiped
        // and the user is sent home.
        try
        {
            StartCoroutine(GenerateStart());
        }
        catch (Exception)
        {
            ContentLoading = false;
            isLoadSuccess = false;
            Debug.Log("Error");
            ErrorCode = "1969";
            CacheClear();
            OnClick_toHome();
        }
    }

    private void OnEnable()
    {
        // Resets buttons, panels, progress bars and counters each time the object is enabled.
        // Unity calls this before Start, so the ContentLoading = false here is followed by Start's
        // ContentLoading = true.
        ActionController.SetActive(false);
        childrenPhase = false;
        repitionPhase = false;
        RayController.SetActive(false);
        ConnectionErrorPanel.SetActive(false);
        ResetButton.SetActive(false);
        VRButton.SetActive(false);
        ReloadButton.SetActive(false);

        loadUI.SetActive(true);

        isVR = false;
        if (isVR)
        {
            loadUIVR.SetActive(true); //Loading図形設定
            mainCamera.GetComponent<ObjCtrl>().enabled = false;
        }
        else
        {
            mainCamera.GetComponent<ObjCtrl>().enabled = true;
        }

        loadScene = SceneManager.GetActiveScene();

        // TotalNum and childNum start at 1 so the progress ratio has a nonzero denominator until
        // generate reads the real counts.
        TotalNum = 1;
        LoadedNum = 0;
        childNum = 1;

        LoadingObjNumber.text = null; //パーセント初期化
        Loading.fillAmount = 0.00f;//Loadingバー初期化
        LoadingObjNumberVR.text = null;
        LoadingVR.fillAmount = 0.00f;

        // Download bars start at 0.05, the same floor generate applies, so they never look empty.
        DLLoading.fillAmount = 0.05f;
        DLLoadingVR.fillAmount = 0.05f;

        modelName_Video = "empty";

        ContentLoading = false;

        displayName = LoginController.displayName;

        // Without a login name the guest label is used.
        if (displayName == null)
        {
            displayName = "ゲストさん";
        }


        // loadUIVR must have a direct child named "Image"; its RawImage receives the thumbnail and
        // is cleared by TransitionScene.
        LoadingVRImage = loadUIVR.transform.Find("Image").gameObject;

        // When the content was opened from the list (fromURL "0"), the list's thumbnail texture is
        // reused for the loading screen; otherwise GetContentControllerById downloads one.
        if(ContentController.fromURL == "0")
        {
            GameObject cover = ContentController.LoadingThumbnail;
            loadUI.GetComponent<RawImage>().texture = cover.GetComponent<RawImage>().texture;
            if (isVR)
            {
                LoadingVRImage.GetComponent<RawImage>().texture = cover.GetComponent<RawImage>().texture;
            }
        }
    }

    private void Update()
    {
        // While the VR loading panel is visible it is pinned to Ccamera's position and rotation
        // every frame so it stays in view.
        if (isVR)
        {
            if (loadUIVR.activeSelf)
            {
                loadUIVR.transform.position = Ccamera.transform.position;
                loadUIVR.transform.rotation = Ccamera.transform.rotation;

            }
        }
    }

    IEnumerator GenerateStart()
    {
        // Content info must finish first: it sets controller, which ControllerCK receives on the
        // next line, and it may fetch the thumbnail shown during loading.
        yield return StartCoroutine(GetContentInfoById());
        ContentController_03.GetComponent<ContentController_03>().ControllerCK(controller);

        // A null json tells generate to fetch and decrypt the scene itself; InstantiateParent is
        // the root for all top-level objects.
        yield return StartCoroutine(generate(null, InstantiateParent));

        // Lists used only while parsing are emptied after the build; ParentObjlist and MotionList
        // would otherwise carry names into the next load.
        childrenPhase = false;

        MotionList.Clear();

        ParentObjlist.Clear();

        ResetButton.SetActive(true);
        VRButton.SetActive(true);

        // A new list is copied from TriggerObjlist, so TriggerObjlistCopy is a snapshot taken
        // after every trigger was registered.
        TriggerObjlistCopy = new List<string>(TriggerObjlist); //Copying for trigger

        ActionController.SetActive(true);

        VRButton.SetActive(false);

        ReloadButton.SetActive(true);
        ContentLoading = false;
        // TrackedPoseDriver is switched back on here; TransitionScene switches it off while a new
        // content loads.
        mainCamera.GetComponent<TrackedPoseDriver>().enabled = true;
        loadUIVR.SetActive(false);
        loadUI.SetActive(false);

        // Non-VR resets the view through ObjCtrl; VR enables the ray controller and resets focus
        // through RayController_03.
        if (!isVR){
            mainCamera.GetComponent<ObjCtrl>().OnClick_FocusReset_ObjCtrl();
        }
        else // VR
        {
            RayController.SetActive(true);
            RayController.GetComponent<RayController_03>().FocusReset();
        }
        // A "null" trigger created the TimeKeeper during parsing; it only starts counting once the
        // scene is complete.
        if (TObjNull)
        {
            TimeKeeper.SetActive(true);
            TimeKeeper.GetComponent<CounterClickHandler_Obj>().enabled = true;
        }

        // Videos start only now, after every object exists, so they begin together; flat videos
        // play through their child "Plane", 360 videos through their child "360".
        for (int i = 0;i < VideoObjects.Count; i++)
        {
            VideoObjects[i].transform.Find("Plane").gameObject.GetComponent<VideoPlayer>().Play();
        }
        VideoObjects.Clear();
        for(int i = 0; i< S_VideoObjects.Count; i++)
        {
            S_VideoObjects[i].transform.Find("360").gameObject.GetComponent<VideoPlayer>().Play();
        }
        S_VideoObjects.Clear();

        if (!isVR)
        {
            mainCamera.GetComponent<ObjCtrl>().getInformation();
        }
        // History is posted and the avatar shown only when generate reached the end of a walk.
        if (isLoadSuccess)
        {
            AvatarController.SetActive(true);
            StartCoroutine("RegistrationHistory");
        }
    }

    /// <summary>
    /// Recursive builder. With repitionPhase false it fetches, decrypts and parses the scene JSON
    /// and downloads missing bundles; then, for every key of json, it updates progress, applies or
    /// instantiates the entry under PObj, and recurses into "children" with newObject as parent.
    /// Errors set ErrorCode, call OnClick_toHome and end this level with yield break.
    /// </summary>
    IEnumerator generate(JSONNode json,GameObject PObj)
    {
        Debug.Log("???");

        if (!repitionPhase)
        {
            // jsonVer and TObjNull are reset only by the top-level call; nested calls keep the
            // version read at the top.
            jsonVer = "undefined";
            //trigger判別用
            TObjNull = false;

            // The request carries the token only when logged in, plus the content id.
            WWWForm post = new WWWForm();
            if(token_val != null)
            {
                post.AddField("token", token_val);
            }
            post.AddField("contents_id", contentId);

            using (UnityWebRequest uwr = UnityWebRequest.Post(postURL_download, post))
            {
                uwr.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
                yield return uwr.SendWebRequest(); //POST結果待ち

                Debug.Log(uwr);
                if (!string.IsNullOrEmpty(uwr.error))
                {
                    //エラー
                    Debug.Log(uwr.error);
                    ErrorCode = "Network Error(1)";
                    OnClick_toHome();
                    yield break;
                }
                else
                {
                    Debug.Log("Form upload complete!");
                    Debug.Log(uwr.downloadHandler.text);
                    JSONNode jsonRes = JSON.Parse(uwr.downloadHandler.text);
                    Debug.Log(jsonRes);
                    // Only code "0000" counts as success; any other code is stored in ErrorCode
                    // exactly as sent.
                    if ((string)jsonRes["code"] == "0000")
                    {
                        // The first entry of json_info is taken as the scene file address.
                        url = jsonRes["result"]["json_info"][0];
                    }
                    else
                    {
                        ErrorCode = jsonRes["code"];
                        Debug.Log(ErrorCode);
                        OnClick_toHome();
                        yield break;
                    }
                }
            }

            Debug.Log(url);
            if (url != null)
            {
                using (UnityWebRequest uwr1 = UnityWebRequest.Get(url))
                {
                    yield return uwr1.SendWebRequest(); //GET結果待ち

                    // Either a network or an HTTP error on the scene file aborts the load with
                    // Network Error(2).
                    if (uwr1.isNetworkError || uwr1.isHttpError)
                    {
                        ErrorCode = "Network Error(2)";
                        Debug.Log(uwr1.error);
                        OnClick_toHome();
                        yield break;
                    }
                    else
                    {
                        //復号文字列化　復号jsonファイルそのもの
                        string dJson = new SecurityAES.AES(secretKey).Decode(uwr1.downloadHandler.text);
                        Debug.Log(dJson);
                        // The body was decrypted with a SecurityAES.AES built from the whole
                        // secretKey; OrigiJson keeps that plain text for counting children, and
                        // json holds the parsed tree walked below.
                        OrigiJson = dJson;
                        //配列化
                        json = JSON.Parse(dJson);
                        Debug.Log(json);
                    }
                }
            }
            else
            {
                ErrorCode = "url Empty";
                OnClick_toHome();
                yield break;
            }

            // Progress denominator: the number of top-level keys plus what CountOf returns for
            // "children" on the raw text. Example: 5 top-level keys and 2 children blocks give 7,
            // so each LoadedNum step adds about 14%.
            TotalNum = json.Count;
            Debug.Log("TOtal数:" + TotalNum);
            //子オブジェクト
            int childcount = OrigiJson.CountOf("children");
            childNum = childcount;
            Debug.Log("Child:" + childcount);

            //親オブジェクト取得用
            foreach (KeyValuePair<string, JSONNode> item in (JSONObject)json)
            {
                // Recording the top-level keys lets the build loop notice when a recursion has
                // returned: meeting one of these names resets childrenPhase.
                modelName = item.Key;
                ParentObjlist.Add(modelName);
            }

            // A fresh list and form per load, so ids from a previous content are not requested
            // again.
            sozaiIdList = new List<string>();
            sozaiIdList.Clear();
            // SozaiDL fills sozaiIdList and this form with every missing id before the request
            // below; if it queues none, the whole download stage is skipped.
            postFormSozai = new WWWForm();
            //素材DLカウント
            yield return StartCoroutine(SozaiDL(json));

            if (sozaiIdList != null && sozaiIdList.Count > 0)
            {
                if (token_val != null)
                {
                    postFormSozai.AddField("token", token_val);
                }
                // The device value set in Start goes with every sozai request.
                postFormSozai.AddField("device", deviceName);
                Debug.Log("DeviceName" + deviceName);
                using (UnityWebRequest uwr2 = UnityWebRequest.Post(postURL_sozai, postFormSozai))
                {
                    uwr2.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
                    yield return uwr2.SendWebRequest();
                    Debug.Log("post2" + uwr2);
                    yield return uwr2;
                    // A transport error aborts the load; non-VR devices are put back to portrait
                    // before returning home.
                    if (!string.IsNullOrEmpty(uwr2.error))
                    {
                        //エラー
                        ContentLoading = false;
                        Debug.Log(uwr2.error);
                        ErrorCode = "s_ID error";
                        if (!isVR)
                        {
                            Screen.orientation = ScreenOrientation.Portrait;
                        }
                        OnClick_toHome();
                        yield break;
                    }
                    else
                    {
                        Debug.Log(uwr2.downloadHandler.text);
                        JSONNode jsonRes = JSON.Parse(uwr2.downloadHandler.text);
                        Debug.Log(jsonRes);
                        if ((string)jsonRes["code"] == "0000")
                        {
                            //DLカウント
                            Debug.Log("000");
                            // Each sozai_info entry is an array: [0] is the id, [1][0] the bundle
                            // URL. Bundles are downloaded one after another, each awaited before
                            // the next starts.
                            int sozaicount = jsonRes["result"]["sozai_info"].Count;
                            Debug.Log("sozaicount" + sozaicount);
                            for (int i = 0; i < sozaicount; ++i)
                            {
                                //クロージャ
                                string preDLStatus = "0";
                                // preDLStatus and countup are fresh for each bundle and captured
                                // by the progress callback, which downloadWithContentLength calls
                                // once per frame.
                                float countup = 0.0f;
                                Debug.Log("for！！！");
                                assetBundleurl = jsonRes["result"]["sozai_info"][i][1][0];
                                sozaiId = jsonRes["result"]["sozai_info"][i][0];
                                Debug.Log(assetBundleurl);
                                Debug.Log("Debuuuuuug!!!" + sozaiId);

                                yield return StartCoroutine(downloadWithContentLength(assetBundleurl, (downloaded, size) =>
                                {
                                    // Stall watch: when the byte count equals the previous
                                    // frame's, the frame time is added to countup, and after more
                                    // than 30 seconds without progress the load is abandoned with
                                    // Network Error(1); any change resets countup. Before the
                                    // first byte arrives, 0 equals the initial "0", so waiting on
                                    // the server counts too. At 60 fps that is 1800 unchanged
                                    // frames.
                                    if (downloaded.ToString() == preDLStatus)
                                    {
                                        countup += Time.deltaTime;
                                        //30秒経過後エラーを返す
                                        if (countup > 30)
                                        {
                                            ErrorCode = "Network Error(1)";
                                            OnClick_toHome();
                                        }
                                    }
                                    else
                                    {
                                        countup = 0.0f;
                                    }
                                    preDLStatus = downloaded.ToString();
                                }));

                                // A finished download is stored as Caches/<sozaiId> unless that
                                // file already exists; a failed request leaves encryptedData null,
                                // nothing is written, and the later cache lookup in the build loop
                                // ends with Network Error(1).
                                if (encryptedData != null && !File.Exists(Application.persistentDataPath + "/Caches/" + sozaiId))
                                {
                                    if (!Directory.Exists(Application.persistentDataPath + "/Caches"))
                                    {
                                        Directory.CreateDirectory(Application.persistentDataPath + "/Caches");
                                    }
                                    File.WriteAllBytes(Application.persistentDataPath + "/Caches/" + sozaiId, encryptedData);
                                    Debug.Log(Application.persistentDataPath);
                                }

                                //DLされた素材数の表示
                                DLPersentage = (i + 1.0f) / sozaicount;
                                // Bar value is (i + 1) / count with a floor of 0.05: with 30
                                // bundles the first gives 0.033, shown as 0.05, and the second
                                // 0.067.
                                if (DLPersentage < 0.05f)
                                {
                                    DLLoading.fillAmount = 0.05f;
                                    if (isVR)
                                    {
                                        DLLoadingVR.fillAmount = 0.05f;
                                    }
                                }
                                else
                                {
                                    DLLoading.fillAmount = DLPersentage;
                                    if (isVR)
                                    {
                                        DLLoadingVR.fillAmount = DLPersentage;
                                    }
                                }
                            }
                            //素材DL終了処理
                            //Downlオブジェクトを消す
                            Kurukuru.SetActive(false);
                            // All downloads are finished, so both indicator pairs are hidden.
                            KurukuruVR.SetActive(false);
                            Download.SetActive(false);
                            DownloadVR.SetActive(false);
                        }


                        //素材DL終了
                        jsonRes = null;
                    }
                }
            }
        }





        //オブジェクトがないときは呼ばないで 追加オブジェクトがある場合はnullではない
        if (json.Tag == JSONNodeType.Object)
        {
            // Only JSON objects are walked; a children value of any other node type creates
            // nothing and still ends the level.
            foreach (KeyValuePair<string, JSONNode> item in (JSONObject)json)
            {
                modelName = item.Key;
                // Both are reset per entry to the text "null", which the children branch compares
                // against.
                modelNameOri = "null";
                fileNameOri = "null";

                // A top-level key means any children recursion has returned, so this entry counts
                // toward LoadedNum again; children entries do not count.
                if (ParentObjlist.Contains(modelName))
                {
                    childrenPhase = false;
                }
                //読み込んだオブジェクト数
                if (!childrenPhase)
                {
                    LoadedNum = LoadedNum + 1;
                }
                Debug.Log("読み込み数:" + LoadedNum);
                //Download終了
                Kurukuru.SetActive(false);
                KurukuruVR.SetActive(false);


                // Shown value is LoadedNum / (TotalNum + childNum) in P0 format, and any value of
                // 1 or more is shown as 99% so the text never claims completion before
                // GenerateStart hides the loading UI. Example: 3 of 7 gives 0.43, shown as 43%.
                float LoadingNum = TotalNum + childNum;
                Persentage = LoadedNum / LoadingNum;
                if (Persentage < 1)
                {
                    LoadingObjNumber.text = Persentage.ToString("P0");
                    LoadingObjNumberVR.text = Persentage.ToString("P0");
                }
                else
                {
                    LoadingObjNumber.text = "99%";
                    LoadingObjNumberVR.text = "99%";
                }

                Loading.fillAmount = Persentage;
                LoadingVR.fillAmount = Persentage;




                // Reserved keys are handled first: Ver, DirectionalLight, VRCamera,
                // LightingSettings, assetName and Trigger. Every other key is an object entry
                // handled by the default case.
                switch (modelName)
                {
                    case "Ver":
                        // The version text, for example "2.1.4", later read by
                        // ConvertCompareInteger and by the Trigger case.
                        jsonVer = item.Value;
                        Debug.Log(jsonVer);
                        break;
                    case "DirectionalLight":
                        // The scene's existing Dlight is reused rather than a new light created.
                        // Inside a children block it is reparented under PObj, and newObject
                        // points at it so this entry's own children attach to the light.
                        Dlight.SetActive(true);
                        dlColorR = (float)item.Value["color"][0];
                        dlColorG = (float)item.Value["color"][1];
                        dlColorB = (float)item.Value["color"][2];
                        dlColorA = (float)item.Value["color"][3];
                        dlIntensity = (float)item.Value["intensity"];
                        dlPositionX = (float)item.Value["position"][0];
                        dlPositionY = (float)item.Value["position"][1];
                        dlPositionZ = (float)item.Value["position"][2];
                        dlRotationX = (float)item.Value["rotation"][0];
                        dlRotationY = (float)item.Value["rotation"][1];
                        dlRotationZ = (float)item.Value["rotation"][2];

                        Dlight.transform.position = new Vector3(dlPositionX, dlPositionY, dlPositionZ);
                        Dlight.transform.rotation = Quaternion.Euler(dlRotationX, dlRotationY, dlRotationZ);
                        Dlight.GetComponent<Light>().color = new Color(dlColorR, dlColorG, dlColorB, dlColorA);
                        Dlight.GetComponent<Light>().intensity = dlIntensity;
                        if (childrenPhase)
                        {
                            Dlight.transform.parent = PObj.transform;
                        }

                        modelNameOri = modelName;
                        newObject = Dlight;
                        break;

                    case "VRCamera":
                        /*VR*/
                        mcPositionX = (float)item.Value["position"][0];
                        // Camera pose values are kept in fields so the public getters and the
                        // PlayerPrefs copy below can expose them.
                        mcPositionY = (float)item.Value["position"][1];
                        mcPositionZ = (float)item.Value["position"][2];
                        mcRotationX = (float)item.Value["rotation"][0];
                        mcRotationY = (float)item.Value["rotation"][1];
                        mcRotationZ = (float)item.Value["rotation"][2];
                        //画像効果
                        int VersionChk;
                        // Version gate: ConvertCompareInteger joins the first three dot parts, so
                        // "2.1.4" becomes 214 and selects the post-processing stack, while "2.1.3"
                        // (213) or a missing Ver (100) keep the legacy camera effects.
                        if(jsonVer != "undefined")
                        {
                            VersionChk = ConvertCompareInteger(jsonVer);
                        }
                        else
                        {
                            VersionChk = 100;
                        }
                        if (VersionChk > 213)
                        {
                            Debug.Log("VersionCHK" + VersionChk);
                            // Each effect block is applied only when its enabled field is the text
                            // "True"; otherwise the effect is switched off with active = false and
                            // its other values stay as the profile had them.
                            AmbientOcclusion ambientocclusion;
                            AutoExposure autoexposure;
                            UnityEngine.Rendering.PostProcessing.Bloom bloom;
                            ChromaticAberration chromaticaberration;
                            ColorGrading colorgrading;
                            Grain grain;
                            Vignette vignette;

                            ambientocclusion = PPV.profile.GetSetting<AmbientOcclusion>();
                            autoexposure = PPV.profile.GetSetting<AutoExposure>();
                            bloom = PPV.profile.GetSetting<UnityEngine.Rendering.PostProcessing.Bloom>();
                            chromaticaberration = PPV.profile.GetSetting<ChromaticAberration>();
                            colorgrading = PPV.profile.GetSetting<ColorGrading>();
                            grain = PPV.profile.GetSetting<Grain>();
                            vignette = PPV.profile.GetSetting<Vignette>();

                            // Ambient occlusion color takes three channels from the JSON with
                            // alpha fixed at 1; the same pattern is used for bloom and vignette
                            // colors.
                            if (item.Value["ambientocclusion"]["enabled"] == "True")
                            {
                                ambientocclusion.active = true;
                                ambientocclusion.enabled.Override(true);
                                ambientocclusion.intensity.value = (float)item.Value["ambientocclusion"]["intensity"];
                                ambientocclusion.thicknessModifier.value = (float)item.Value["ambientocclusion"]["thicknessmodifier"];
                                ambientocclusion.color.value = new Color((float)item.Value["ambientocclusion"]["color"][0], (float)item.Value["ambientocclusion"]["color"][1], (float)item.Value["ambientocclusion"]["color"][2], 1);
                            }
                            else
                            {
                                ambientocclusion.active = false;
                            }

                            if (item.Value["autoexposure"]["enabled"] == "True")
                            {
                                autoexposure.active = true;
                                autoexposure.enabled.Override(true);
                                autoexposure.filtering.value = new Vector2((float)item.Value["autoexposure"]["filtering"][0], (float)item.Value["autoexposure"]["filtering"][1]);
                                autoexposure.minLuminance.value = (float)item.Value["autoexposure"]["minluminance"];
                                autoexposure.maxLuminance.value = (float)item.Value["autoexposure"]["maxluminance"];
                                autoexposure.keyValue.value = (float)item.Value["autoexposure"]["keyvalue"];
                                // An eyeadaptation of "Fixed" selects Fixed and any other text
                                // Progressive; speed up and speed down are read only for the exact
                                // text "Progressive".
                                autoexposure.eyeAdaptation.Override(item.Value["autoexposure"]["eyeadaptation"] == "Fixed" ? EyeAdaptation.Fixed : EyeAdaptation.Progressive);

                                if (item.Value["autoexposure"]["eyeadaptation"] == "Progressive")
                                {
                                    autoexposure.speedUp.value = (float)item.Value["autoexposure"]["speedup"];
                                    autoexposure.speedDown.value = (float)item.Value["autoexposure"]["speeddown"];
                                }
                            }
                            else
                            {
                                autoexposure.active = false;
                            }

                            if (item.Value["bloom"]["enabled"] == "True")
                            {
                                bloom.active = true;
                                bloom.enabled.Override(true);
                                bloom.intensity.value = (float)item.Value["bloom"]["intensity"];
                                bloom.threshold.value = (float)item.Value["bloom"]["threshold"];
                                bloom.softKnee.value = (float)item.Value["bloom"]["softknee"];
                                bloom.clamp.value = (float)item.Value["bloom"]["clamp"];
                                bloom.diffusion.value = (float)item.Value["bloom"]["diffusion"];
                                bloom.anamorphicRatio.value = (float)item.Value["bloom"]["anamorphicratio"];
                                bloom.color.value = new Color((float)item.Value["bloom"]["color"][0], (float)item.Value["bloom"]["color"][1], (float)item.Value["bloom"]["color"][2], 1);
                                // Fast mode is always off for bloom and chromatic aberration,
                                // whatever the JSON holds.
                                bloom.fastMode.value = false;
                            }
                            else
                            {
                                bloom.active = false;
                            }

                            if (item.Value["chromaticaberration"]["enabled"] == "True")
                            {
                                chromaticaberration.active = true;
                                chromaticaberration.enabled.Override(true);
                                chromaticaberration.intensity.value = (float)item.Value["chromaticaberration"]["intensity"];
                                chromaticaberration.fastMode.value = false;
                            }
                            else
                            {
                                chromaticaberration.active = false;
                            }

                            if (item.Value["colorgrading"]["enabled"] == "True")
                            {
                                colorgrading.active = true;
                                colorgrading.enabled.Override(true);
                                // Each mixer array holds the red, green and blue inputs for one
                                // output channel, e.g. mixerredout [100, 0, 0] feeds red only from
                                // red.
                                colorgrading.mixerRedOutRedIn.value = (float)item.Value["colorgrading"]["mixerredout"][0];
                                colorgrading.mixerRedOutGreenIn.value = (float)item.Value["colorgrading"]["mixerredout"][1];
                                colorgrading.mixerRedOutBlueIn.value = (float)item.Value["colorgrading"]["mixerredout"][2];

                                colorgrading.mixerGreenOutRedIn.value = (float)item.Value["colorgrading"]["mixergreenout"][0];
                                colorgrading.mixerGreenOutGreenIn.value = (float)item.Value["colorgrading"]["mixergreenout"][1];
                                colorgrading.mixerGreenOutBlueIn.value = (float)item.Value["colorgrading"]["mixergreenout"][2];

                                colorgrading.mixerBlueOutRedIn.value = (float)item.Value["colorgrading"]["mixerblueout"][0];
                                colorgrading.mixerBlueOutGreenIn.value = (float)item.Value["colorgrading"]["mixerblueout"][1];
                                colorgrading.mixerBlueOutBlueIn.value = (float)item.Value["colorgrading"]["mixerblueout"][2];
                            }
                            else
                            {
                                colorgrading.active = false;
                            }

                            if (item.Value["grain"]["enabled"] == "True")
                            {
                                grain.active = true;
                                grain.enabled.Override(true);
                                // Only the text "True" makes grain colored; anything else,
                                // including a missing value, leaves it monochrome.
                                if (item.Value["grain"]["colored"] == "True")
                                {
                                    grain.colored.value = true;
                                }
                                else
                                {
                                    grain.colored.value = false;
                                }
                                grain.intensity.value = (float)item.Value["grain"]["intensity"];
                                grain.size.value = (float)item.Value["grain"]["size"];
                                grain.lumContrib.value = (float)item.Value["grain"]["lumcontrib"];
                            }
                            else
                            {
                                grain.active = false;
                            }

                            if (item.Value["vignette"]["enabled"] == "True")
                            {
                                vignette.active = true;
                                vignette.enabled.Override(true);
                                vignette.color.value = new Color((float)item.Value["vignette"]["color"][0], (float)item.Value["vignette"]["color"][1], (float)item.Value["vignette"]["color"][2], 1);
                                vignette.center.value = new Vector2((float)item.Value["vignette"]["center"][0], (float)item.Value["vignette"]["center"][1]);
                                vignette.intensity.value = (float)item.Value["vignette"]["intensity"];
                                vignette.smoothness.value = (float)item.Value["vignette"]["smoothness"];
                                vignette.roundness.value = (float)item.Value["vignette"]["roundness"];
                                if (item.Value["vignette"]["rounded"] == "True")
                                {
                                    vignette.rounded.value = true;
                                }
                                else
                                {
                                    vignette.rounded.value = false;
                                }
                            }
                            else
                            {
                                vignette.active = false;
                            }
                            // The volume object is enabled only after every setting above is
                            // written.
                            PostProcessVolume.SetActive(true);
                        }
                        else
                        {
                            // Legacy path: each flag set to "True" enables its camera effect;
                            // effects not named stay disabled from Start.
                            if (item.Value["bloom"] == "True")
                            {
                                mainCamera.GetComponent<UnityStandardAssets.ImageEffects.Bloom>().enabled = true;
                            }
                            if (item.Value["sun"] == "True")
                            {
                                mainCamera.GetComponent<SunShafts>().enabled = true;
                            }
                            if (item.Value["blur"] == "True")
                            {
                                mainCamera.GetComponent<Blur>().enabled = true;
                            }
                            if (item.Value["noise"] == "True")
                            {
                                mainCamera.GetComponent<NoiseAndGrain>().enabled = true;
                            }
                            if (item.Value["vigne"] == "True")
                            {
                                mainCamera.GetComponent<VignetteAndChromaticAberration>().enabled = true;
                            }
                            if (item.Value["sepia"] == "True")
                            {
                                mainCamera.GetComponent<SepiaTone>().enabled = true;
                            }
                            Debug.Log("VersionCHK" + VersionChk);
                        }
                        

                        // The camera pose is set in world space before any reparenting, so a
                        // parent assigned below keeps this world pose.
                        Ccamera.transform.position = new Vector3(mcPositionX, mcPositionY, mcPositionZ);
                        Ccamera.transform.rotation = Quaternion.Euler(mcRotationX, mcRotationY, mcRotationZ);
                        // Low viewpoints (y of 2 or less) get a capsule one third of the eye
                        // height with no radius, e.g. y = 1.5 gives height 0.5; higher ones get
                        // height 2 and radius 0.5.
                        if (mcPositionY <= 2)
                        {
                            Ccamera.GetComponent<CharacterController>().height = mcPositionY / 3;
                            Ccamera.GetComponent<CharacterController>().radius = 0;
                        }
                        else
                        {
                            Ccamera.GetComponent<CharacterController>().height = 2;
                            Ccamera.GetComponent<CharacterController>().radius = 0.5f;
                        }
                        // Inside a children block the camera follows the parent object.
                        if (childrenPhase)
                        {
                            Ccamera.transform.parent = PObj.transform;
                        }
                        // Recorded after reparenting, so OnClick_FocusReset restores the pose
                        // relative to the same parent.
                        IniCameraPos = Ccamera.transform.localPosition;
                        IniCameraRot = Ccamera.transform.localRotation;


                        modelNameOri = modelName;
                        newObject = Ccamera;
                        // Written with float.ToString(), which uses the current culture's number
                        // format, so a reader must parse them with that same culture.
                        PlayerPrefs.SetString("IniCameraPosX", mcPositionX.ToString());
                        PlayerPrefs.SetString("IniCameraPosY", mcPositionY.ToString());
                        PlayerPrefs.SetString("IniCameraPosZ", mcPositionZ.ToString());
                        PlayerPrefs.SetString("IniCameraRotX", mcRotationX.ToString());
                        PlayerPrefs.SetString("IniCameraRotY", mcRotationY.ToString());
                        PlayerPrefs.SetString("IniCameraRotZ", mcRotationZ.ToString());


                        break;
                    case "LightingSettings":
                        //Change Environment Lighting
                        ELightingSource = item.Value["source"];

                        // SkyBox lights and reflects from the skybox; Gradient sets three-color
                        // ambient light from sky, equator and ground (alpha 1) and a custom
                        // reflection with no cubemap; any other source leaves RenderSettings
                        // unchanged.
                        if (ELightingSource == "SkyBox")
                        {
                            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Skybox;
                            RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Skybox;
                        }
                        else if (ELightingSource == "Gradient")
                        {
                            float skyColorR = (float)item.Value["sky"][0];
                            float skyColorG = (float)item.Value["sky"][1];
                            float skyColorB = (float)item.Value["sky"][2];

                            float equatorColorR = (float)item.Value["equator"][0];
                            float equatorColorG = (float)item.Value["equator"][1];
                            float equatorColorB = (float)item.Value["equator"][2];

                            float groundColorR = (float)item.Value["ground"][0];
                            float groundColorG = (float)item.Value["ground"][1];
                            float groundColorB = (float)item.Value["ground"][2];

                            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
                            RenderSettings.ambientSkyColor = new Color(skyColorR, skyColorG, skyColorB, 1.0f);
                            RenderSettings.ambientEquatorColor = new Color(equatorColorR, equatorColorG, equatorColorB, 1.0f);
                            RenderSettings.ambientGroundColor = new Color(groundColorR, groundColorG, groundColorB, 1.0f);
                            RenderSettings.defaultReflectionMode = UnityEngine.Rendering.DefaultReflectionMode.Custom;
                            RenderSettings.customReflection = null;
                        }
                        break;
                    case "assetName":
                        // Stored only; nothing below reads assetName.
                        assetName = item.Value["assetName"];
                        break;
                    case "Trigger":
                        // Trigger tables come in two layouts. Without Ver each trigger maps order
                        // numbers to a single action; with Ver each trigger maps order numbers to
                        // groups of actions. Both fill TriggerObjlist and ActionDetail and look up
                        // the trigger objects, so the Trigger entry must come after the objects it
                        // names in the JSON.
                        Debug.Log("trigeeeeer!!!!!!");
                        //Staandard or some
                        if (jsonVer == "undefined")
                        {

                            //キーの取得
                            foreach (KeyValuePair<string, JSONNode> item2 in (JSONObject)item.Value)
                            {
                                // In the old layout the trigger must be a direct child of
                                // InstantiateParent, because Transform.Find with a plain name
                                // searches only direct children.
                                TriggerObj = item2.Key;
                                TriggerObjlist.Add(TriggerObj); //TriggerObjの保存
                                Debug.Log(TriggerObj + "?????");

                                //Colliderオン
                                GameObject TargetObject = InstantiateParent.transform.Find(TriggerObj).gameObject;
                                // Every collider on the trigger object is switched back on,
                                // undoing ClearCollider from creation, so taps and rays can hit
                                // it.
                                if (TargetObject.tag != "PP_PV")
                                { //プリプロセスボリュームを除く(Collider持っていない為)
                                    Collider[] colliders = TargetObject.GetComponents<Collider>();
                                    if (colliders != null)
                                    {
                                        foreach (Collider c in colliders)
                                        {
                                            c.enabled = true;
                                        }
                                    }
                                }


                                //キーの取得
                                foreach (KeyValuePair<string, JSONNode> item3 in (JSONObject)item2.Value)
                                {
                                    // The element list is emptied per action, so each joined value
                                    // holds only that action's fields.
                                    ActionElements.Clear();

                                    string orderNo = item3.Key;


                                    string Type = item3.Value["type"];
                                    Debug.Log(Type);
                                    Debug.Log(orderNo + "orderNo");

                                    // 文字列Type(関数名)で振り分け
                                    switch (Type)
                                    {
                                        // Example: {type "move", obj "Box", position [1, 2, 3],
                                        // time 2} becomes "move,Box,1,2,3,2"; other types follow
                                        // the same type-then-object order.
                                        case "move":
                                            string ActObj = item3.Value["obj"];
                                            string ActPosX = item3.Value["position"][0];
                                            string ActPosY = item3.Value["position"][1];
                                            string ActPosZ = item3.Value["position"][2];
                                            string ActTime = item3.Value["time"];

                                            ActionElements.Add(Type);
                                            ActionElements.Add(ActObj);
                                            ActionElements.Add(ActPosX);
                                            ActionElements.Add(ActPosY);
                                            ActionElements.Add(ActPosZ);
                                            ActionElements.Add(ActTime);

                                            Total = String.Join(",", ActionElements);
                                            break;
                                        case "appear":
                                            ActObj = item3.Value["obj"];
                                            ActionElements.Add(Type);
                                            ActionElements.Add(ActObj);

                                            Total = String.Join(",", ActionElements);
                                            break;
                                        case "disappear":
                                            ActObj = item3.Value["obj"];
                                            ActionElements.Add(Type);
                                            ActionElements.Add(ActObj);
                                            Total = String.Join(",", ActionElements);

                                            Debug.Log(ActionDetail);
                                            break;
                                        case "rotate":
                                            ActObj = item3.Value["obj"];
                                            string ActRotX = item3.Value["rotation"][0];
                                            string ActRotY = item3.Value["rotation"][1];
                                            string ActRotZ = item3.Value["rotation"][2];
                                            ActTime = item3.Value["time"];

                                            ActionElements.Add(Type);
                                            ActionElements.Add(ActObj);
                                            ActionElements.Add(ActRotX);
                                            ActionElements.Add(ActRotY);
                                            ActionElements.Add(ActRotZ);
                                            ActionElements.Add(ActTime);
                                            Total = String.Join(",", ActionElements);

                                            break;
                                        case "scale":
                                            ActObj = item3.Value["obj"];
                                            string ActScaleX = item3.Value["scale"][0];
                                            string ActScaleY = item3.Value["scale"][1];
                                            string ActScaleZ = item3.Value["scale"][2];
                                            ActTime = item3.Value["time"];

                                            ActionElements.Add(Type);
                                            ActionElements.Add(ActObj);
                                            ActionElements.Add(ActScaleX);
                                            ActionElements.Add(ActScaleY);
                                            ActionElements.Add(ActScaleZ);
                                            ActionElements.Add(ActTime);
                                            Total = String.Join(",", ActionElements);
                                            break;
                                        case "animate":
                                            ActObj = item3.Value["obj"];
                                            string ActMotion = item3.Value["motion"];
                                            ActTime = item3.Value["time"];

                                            ActionElements.Add(Type);
                                            ActionElements.Add(ActObj);
                                            ActionElements.Add(ActMotion);
                                            ActionElements.Add(ActTime);
                                            Total = String.Join(",", ActionElements);
                                            break;

                                        case "sound":
                                            ActObj = item3.Value["obj"];
                                            loop = item3.Value["loop"];
                                            ActTime = item3.Value["time"];

                                            ActionElements.Add(Type);
                                            ActionElements.Add(ActObj);
                                            ActionElements.Add(loop);
                                            ActionElements.Add(ActTime);
                                            Total = String.Join(",", ActionElements);
                                            break;

                                        case "scene":
                                            string ActContent = item3.Value["content"];

                                            ActionElements.Add(Type);
                                            ActionElements.Add(ActContent);
                                            Total = String.Join(",", ActionElements);
                                            break;

                                        // An unknown type still gets an entry, with a null value.
                                        default:
                                            Debug.Log("break???");
                                            Total = null;

                                            break;
                                    }
                                    // Dictionary.Add throws on a repeated (trigger, order) pair,
                                    // which ends this coroutine.
                                    ActionDetail.Add(Tuple.Create(TriggerObj, orderNo), Total);
                                    Debug.Log(Total);
                                    Debug.Log(Type + "ccc");
                                }
                            }
                        }

                        else
                        {

                            // Versioned layout: trigger name, then order number, then action key,
                            // three levels deep.
                            foreach (KeyValuePair<string, JSONNode> item2 in (JSONObject)item.Value)
                            {
                                string orderNo;

                                TriggerObj = item2.Key;
                                Debug.Log("VER" + TriggerObj);


                                //Timeキーパーここ
                                if (TriggerObj == "null")
                                {
                                    // A trigger named "null" is not an object: it creates a
                                    // TimeKeeper prefab under InstantiateParent, which
                                    // GenerateStart starts after loading.
                                    TObjNull = true;
                                    TriggerObjlist.Add(TriggerObj); //TriggerObjの保存
                                    TimeKeeper = Instantiate((GameObject)Resources.Load("Prefabs/TimeKeeper"));
                                    TimeKeeper.transform.parent = InstantiateParent.transform;
                                }
                                else
                                {
                                    TriggerObjlist.Add(TriggerObj); //TriggerObjの保存
                                    //Colliderオン
                                    GameObject TargetObject = ComponentExtensions.FindDeep(InstantiateParent.transform, TriggerObj, true).transform.gameObject;

                                    if (TargetObject.tag != "PP_PV")
                                    {
                                        //プリプロセスボリュームを除く(Collider持っていない為)
                                        Collider[] colliders = TargetObject.GetComponents<Collider>();
                                        if (colliders != null)
                                        {
                                            foreach (Collider c in colliders)
                                            {
                                                c.enabled = true;
                                            }
                                        }
                                    }
                                }

                                //キーの取得
                                foreach (KeyValuePair<string, JSONNode> item3 in (JSONObject)item2.Value)
                                {
                                    Debug.Log("KVP2_5=" + item3.Key);
                                    //時系列設定
                                    orderNo = item3.Key;


                                    //キーの取得
                                    foreach (KeyValuePair<string, JSONNode> item4 in (JSONObject)item3.Value)
                                    {
                                        Debug.Log("3key=" + item4.Key);
                                        // Cleared before each action so values do not mix.
                                        ActionElements.Clear();

                                        string Type = item4.Value["type"];
                                        Debug.Log(Type);

                                        // Example: trigger "Box", order "1", action key "0" give
                                        // key "TimelineBox_0" and an appear value like
                                        // "appear,Lamp,1". The order number is not part of the
                                        // key, so two orders under one trigger must not reuse an
                                        // action key.
                                        string TimelineNo = "Timeline" + item2.Key  + "_" + item4.Key;


                                        //文字列Type(関数名)で振り分け
                                        switch (Type)
                                        {
                                            case "move":
                                                string ActObj = item4.Value["obj"];
                                                //importObj
                                                Debug.Log(item4.Value["part"]);
                                                // With a "part" the target becomes obj/part, a path
                                                // to a sub-object such as "Robot/Arm"; without one
                                                // it is the object name alone.
                                                if (item4.Value["part"] != null)
                                                {
                                                    ActObj = (string)item4.Value["obj"] + "/" + (string)item4.Value["part"];
                                                    Debug.Log(ActObj);
                                                }
                                                string ActPosX = item4.Value["position"][0];
                                                string ActPosY = item4.Value["position"][1];
                                                string ActPosZ = item4.Value["position"][2];
                                                string ActTime = item4.Value["time"];

                                                ActionElements.Add(Type);
                                                ActionElements.Add(ActObj);
                                                ActionElements.Add(ActPosX);
                                                ActionElements.Add(ActPosY);
                                                ActionElements.Add(ActPosZ);
                                                ActionElements.Add(ActTime);

                                                ActionElements.Add(orderNo);
                                                Total = String.Join(",", ActionElements);
                                                break;
                                            case "appear":
                                                ActObj = item4.Value["obj"];
                                                Debug.Log(item4.Value["part"]);
                                                if (item4.Value["part"] != null)
                                                {
                                                    ActObj = (string)item4.Value["obj"] + "/" + (string)item4.Value["part"];
                                                    Debug.Log(ActObj);
                                                }
                                                ActionElements.Add(Type);
                                                ActionElements.Add(ActObj);

                                                ActionElements.Add(orderNo);
                                                Total = String.Join(",", ActionElements);
                                                break;
                                            case "disappear":
                                                ActObj = item4.Value["obj"];
                                                Debug.Log(item4.Value["part"]);
                                                if (item4.Value["part"] != null)
                                                {
                                                    ActObj = (string)item4.Value["obj"] + "/" + (string)item4.Value["part"];
                                                    Debug.Log(ActObj);
                                                }
                                                ActionElements.Add(Type);
                                                ActionElements.Add(ActObj);

                                                ActionElements.Add(orderNo);
                                                Total = String.Join(",", ActionElements);

                                                Debug.Log(ActionDetail);
                                                break;
                                            case "rotate":
                                                ActObj = item4.Value["obj"];
                                                //importObj
                                                Debug.Log(item4.Value["part"]);
                                                if (item4.Value["part"] != null)
                                                {
                                                    ActObj = (string)item4.Value["obj"] + "/" + (string)item4.Value["part"];
                                                    Debug.Log(ActObj);
                                                }
                                                string ActRotX = item4.Value["rotation"][0];
                                                string ActRotY = item4.Value["rotation"][1];
                                                string ActRotZ = item4.Value["rotation"][2];
                                                ActTime = item4.Value["time"];

                                                ActionElements.Add(Type);
                                                ActionElements.Add(ActObj);
                                                ActionElements.Add(ActRotX);
                                                ActionElements.Add(ActRotY);
                                                ActionElements.Add(ActRotZ);
                                                ActionElements.Add(ActTime);
                                                ActionElements.Add(orderNo);

                                                Total = String.Join(",", ActionElements);
                                                break;
                                            case "scale":
                                                ActObj = item4.Value["obj"];
                                                //importObj
                                                Debug.Log(item4.Value["part"]);
                                                if (item4.Value["part"] != null)
                                                {
                                                    ActObj = (string)item4.Value["obj"] + "/" + (string)item4.Value["part"];
                                                    Debug.Log(ActObj);
                                                }
                                                string ActScaleX = item4.Value["scale"][0];
                                                string ActScaleY = item4.Value["scale"][1];
                                                string ActScaleZ = item4.Value["scale"][2];
                                                ActTime = item4.Value["time"];

                                                ActionElements.Add(Type);
                                                ActionElements.Add(ActObj);
                                                ActionElements.Add(ActScaleX);
                                                ActionElements.Add(ActScaleY);
                                                ActionElements.Add(ActScaleZ);
                                                ActionElements.Add(ActTime);
                                                ActionElements.Add(orderNo);

                                                Total = String.Join(",", ActionElements);
                                                break;
                                            case "animate":
                                                ActObj = item4.Value["obj"];
                                                //importObj
                                                Debug.Log(item4.Value["part"]);
                                                if (item4.Value["part"] != null)
                                                {
                                                    ActObj = (string)item4.Value["obj"] + "/" + (string)item4.Value["part"];
                                                    Debug.Log(ActObj);
                                                }
                                                string ActMotion = item4.Value["motion"];
                                                ActTime = item4.Value["time"];


                                                // Only the text before the first underscore of the
                                                // motion name is kept, e.g. "abc_2" becomes "abc",
                                                // matching how motion entries name their animator
                                                // objects.
                                                ActMotion = ActMotion.Split('_')[0];


                                                ActionElements.Add(Type);
                                                ActionElements.Add(ActObj);
                                                ActionElements.Add(ActMotion);
                                                ActionElements.Add(ActTime);
                                                ActionElements.Add(orderNo);

                                                Total = String.Join(",", ActionElements);
                                                break;
                                            // blendshape carries element and value and, unlike the
                                            // other object actions, ignores "part".
                                            case "blendshape":
                                                ActObj = item4.Value["obj"];
                                                Debug.Log(ActObj);
                                                string Element = item4.Value["element"];
                                                Debug.Log(Element + "element");

                                                string Value = item4.Value["value"];
                                                ActTime = item4.Value["time"];


                                                ActionElements.Add(Type);
                                                ActionElements.Add(ActObj);
                                                ActionElements.Add(Element);
                                                ActionElements.Add(Value);
                                                ActionElements.Add(ActTime);

                                                ActionElements.Add(orderNo);

                                                Total = String.Join(",", ActionElements);
                                                break;

                                            case "sound":
                                                ActObj = item4.Value["obj"];
                                                //importObj
                                                Debug.Log(item4.Value["part"]);
                                                if (item4.Value["part"] != null)
                                                {
                                                    ActObj = (string)item4.Value["obj"] + "/" + (string)item4.Value["part"];
                                                    Debug.Log(ActObj);
                                                }
                                                loop = item4.Value["loop"];
                                                ActTime = item4.Value["time"];

                                                ActionElements.Add(Type);
                                                ActionElements.Add(ActObj);
                                                ActionElements.Add(loop);
                                                ActionElements.Add(ActTime);
                                                ActionElements.Add(orderNo);
                                                Total = String.Join(",", ActionElements);
                                                break;

                                            case "scene":
                                                string ActContent = item4.Value["content"];

                                                ActionElements.Add(Type);
                                                ActionElements.Add(ActContent);
                                                ActionElements.Add(orderNo);
                                                Total = String.Join(",", ActionElements);

                                                break;
                                            // link stores only the address and the order number.
                                            case "link":
                                                Debug.Log("link!!!");
                                                string Url = item4.Value["url"];

                                                ActionElements.Add(Type);
                                                ActionElements.Add(Url);
                                                ActionElements.Add(orderNo);

                                                Total = String.Join(",", ActionElements);

                                                break;

                                            default:
                                                Debug.Log("break???");
                                                Total = null;
                                                break;
                                        }
                                        ActionElements.Clear();

                                        // The key uses the action key, not the order number; a
                                        // repeated key makes Add throw.
                                        ActionDetail.Add(Tuple.Create(TriggerObj, TimelineNo), Total);

                                        Debug.Log(Total);
                                        Debug.Log(Type + "ccc");
                                    }
                                }
                            }
                            break;
                        }
                        break;

                    default:
                        // Object entry: a trailing "_<digits>" is cut from the key to get the type
                        // or cache name, except when sozai_id is the text "null". Example:
                        // "Cube_3" gives modelName "Cube" and modelNameOri "Cube_3"; "picture_2"
                        // gives "picture". The regex checks only the last character, so "A_b2"
                        // also becomes "A".
                        if (item.Value["sozai_id"] != "null" || item.Value["sozai_id"] == null)
                        {
                            //親ファイル名
                            underscoreIndex = modelName.LastIndexOf("_", StringComparison.Ordinal);
                            if (System.Text.RegularExpressions.Regex.IsMatch(modelName, "[0-9]$") && underscoreIndex >= 0)
                            {
                                modelNameOri = modelName;
                                modelName = modelName.Substring(0, underscoreIndex);
                                Debug.Log(modelName);
                            }
                            else
                            {
                                modelNameOri = modelName;
                            }
                        }
                        else
                        {
                            modelNameOri = modelName;
                        }


                        Debug.Log("modelNAAAAAAME" + modelNameOri);
                        Debug.Log("modelNAAAAAAME" + modelName);
                        // motion and SkyPaint entries carry no transform, so the pose and follow
                        // flags are read only for other entries; for those two the m fields keep
                        // the previous entry's values.
                        if (modelName != "motion" && modelName != "SkyPaint")
                        {
                            mPositionX = (float)item.Value["position"][0];
                            mPositionY = (float)item.Value["position"][1];
                            mPositionZ = (float)item.Value["position"][2];
                            mRotationX = (float)item.Value["rotation"][0];
                            mRotationY = (float)item.Value["rotation"][1];
                            mRotationZ = (float)item.Value["rotation"][2];
                            // scale is either a three-number array or, in the older form, one
                            // number applied to all axes.
                            if (item.Value["scale"] is JSONArray)
                            {
                                mScaleX = (float)item.Value["scale"][0];
                                mScaleY = (float)item.Value["scale"][1];
                                mScaleZ = (float)item.Value["scale"][2];
                            }
                            else
                            {
                                mScaleX = (float)item.Value["scale"];
                                mScaleY = (float)item.Value["scale"];
                                mScaleZ = (float)item.Value["scale"];
                                Debug.Log("旧");
                            }

                            if (item.Value["lookatcamera"] == "True" || item.Value["lookatcamera"] == "true")
                            {
                                lookAt = true;
                            }
                            else
                            {
                                lookAt = false;
                            }

                            if (item.Value["y_lock"] == "True" || item.Value["y_lock"] == "true")
                            {
                                yLock = true;
                            }
                            else
                            {
                                yLock = false;
                            }
                        }
                        switch (modelName)
                        {

                            // Spotlights come from the Resources prefab, never from a bundle. The
                            // object is renamed sozai_id + "_" + the text after the first
                            // underscore of the key, e.g. "Spotlight_2" with sozai_id "9" becomes
                            // "9_2", so the key must contain an underscore.
                            case "Spotlight":

                                spColorR = (float)item.Value["color"][0];
                                spColorG = (float)item.Value["color"][1];
                                spColorB = (float)item.Value["color"][2];
                                spColorA = (float)item.Value["color"][3];
                                spIntensity = (float)item.Value["intensity"];
                                spAngle = (float)item.Value["spotangle"];

                                if (!childrenPhase || childrenPhase && item.Value["sozai_id"] != "null")
                                {
                                    prefab = (GameObject)Resources.Load("Prefabs/Spotlight");
                                    newObject = Instantiate(prefab, new Vector3(mPositionX, mPositionY, mPositionZ), Quaternion.Euler(mRotationX, mRotationY, mRotationZ));
                                    newObject.transform.parent = PObj.transform;
                                }
                                else if (childrenPhase && item.Value["sozai_id"] == "null")
                                {
                                    newObject = PObj.transform.Find(modelNameOri).gameObject;
                                    newObject.transform.position = new Vector3(mPositionX, mPositionY, mPositionZ);
                                    newObject.transform.rotation = Quaternion.Euler(mRotationX, mRotationY, mRotationZ);
                                }



                                newObject.GetComponent<Light>().color = new Color(spColorR, spColorG, spColorB, spColorA);
                                newObject.GetComponent<Light>().intensity = spIntensity;
                                Debug.Log(spIntensity);
                                newObject.GetComponent<Light>().spotAngle = spAngle;

                                //Instantiateで生成時、名前のどこに_がついているのかを配列化し、_前を取得
                                string[] nameParts = modelNameOri.Split('_');
                                newObject.name = (string)item.Value["sozai_id"] + "_" + nameParts[1];

                                break;



                            // Media entries take the text of "file" before the first underscore as
                            // the cache name, e.g. "abc_intro" gives "abc", keep the full file
                            // name for the object, and set their branch flag.
                            case "picture":
                                fileNameOri = item.Value["file"];
                                modelName = fileNameOri.Split('_')[0];
                                PPicture = true;
                                break;

                            case "video":
                                fileNameOri = item.Value["file"];
                                modelName = fileNameOri.Split('_')[0];
                                loop = item.Value["loop"];
                                PVideo = true;
                                break;

                            case "360picture":
                                fileNameOri = item.Value["file"];
                                modelName = fileNameOri.Split('_')[0];
                                SPicture = true;
                                break;

                            case "360video":
                                fileNameOri = item.Value["file"];
                                modelName = fileNameOri.Split('_')[0];
                                loop = item.Value["loop"];
                                SVideo = true;
                                break;

                            case "sound":
                                Svolume = item.Value["volume"];
                                fileNameOri = item.Value["file"];
                                modelName = fileNameOri.Split('_')[0];
                                loop = item.Value["loop"];
                                Sound = true;
                                break;

                            // Keys "100012" and "100072" select the text and reflection probe
                            // branches, and their bundles are looked up under those same names.
                            case "100012":
                                Ttext = item.Value["text"];
                                mColorR = (float)item.Value["color"][0];
                                mColorG = (float)item.Value["color"][1];
                                mColorB = (float)item.Value["color"][2];
                                mColorA = (float)item.Value["color"][3];
                                Talignment = item.Value["alignment"];
                                Tstyle = item.Value["style"];
                                TextObj = true;
                                break;
                            case "100072":
                                Debug.Log("RefrectionProb");
                                RefrectionP = true;
                                break;

                            // The file prefix names the animator object and is also the cache name
                            // of the controller bundle.
                            case "motion":
                                Debug.Log("MOOOOOOtion" + modelName);

                                fileNameOri = item.Value["file"];
                                string[] fileNameParts = fileNameOri.Split('_'); //ファイル名から_と.anim切り取り
                                childrenId = fileNameParts[0]; //子要素のファイル名の取得
                                Debug.Log(childrenId);
                                modelName = fileNameParts[0];
                                MotionObj = true;
                                break;
                            case "SkyPaint":
                                skypaintNo = item.Value["file"];

                                // File numbers "1" to "9" map to fixed cache names, the same table
                                // SozaiDL uses, so both must change together. "0" restores
                                // skyboxs[0], and continue skips the rest of this entry, including
                                // its children check. Any other value is used as the cache name
                                // unchanged.
                                switch (skypaintNo)
                                {
                                    case "0": //消す
                                        RenderSettings.skybox = skyboxs[0];
                                        continue;
                                    case "1":
                                        skypaintNo = "11710";
                                        break;
                                    case "2":
                                        skypaintNo = "11711";
                                        break;
                                    case "3":
                                        skypaintNo = "11712";
                                        break;
                                    case "4":
                                        skypaintNo = "11713";
                                        break;
                                    case "5":
                                        skypaintNo = "11714";
                                        break;
                                    case "6":
                                        skypaintNo = "11715";
                                        break;
                                    case "7":
                                        skypaintNo = "11716";
                                        break;
                                    case "8":
                                        skypaintNo = "11717";
                                        break;
                                    case "9":
                                        skypaintNo = "11718";
                                        break;
                                }
                                modelName = skypaintNo;
                                skyPaintMode = true;
                                break;

                        }
                        // Everything except Spotlight goes through the bundle path: top-level
                        // entries, and child entries with their own sozai_id, load a cached
                        // bundle; child entries with sozai_id "null" reuse an object already
                        // inside the parent.
                        if (modelName != "Spotlight")
                        {
                            //尾がつく物(.Spotlight)以外は下記処理実施

                            if (childrenPhase && item.Value["sozai_id"] != "null" || !childrenPhase)
                            {


                                //Cache確認ここから

                                if (File.Exists(Application.persistentDataPath + "/Caches/" + modelName))
                                {
                                    Debug.Log("ある");
                                    Debug.Log(modelName);
                                    // Bundles are read only from Caches/<modelName>, which the
                                    // download stage fills; a missing file ends the load with
                                    // Network Error(1). The access time is updated on every read.
                                    encryptedData = File.ReadAllBytes(Application.persistentDataPath + "/Caches/" + modelName); //読み込んで暗号化データに突っ込む
                                    File.SetLastAccessTime(Application.persistentDataPath + "/Caches/" + modelName, DateTime.Now);//呼び出すたびに再生日時を変える
                                }
                                else
                                {
                                    Debug.Log("素材DLerror");
                                    ErrorCode = "Network Error(1)";
                                    OnClick_toHome();
                                    yield break;
                                }
                                //Cache確認ここまで

                                Debug.Log("oooooooooooooooo");

                                // SecureBinary.Decode turns the cached bytes into decryptedData
                                // with the key and IV derived in Start; only the decrypted bytes
                                // are loaded as a bundle.
                                SecureBinary.Decode(encryptedData, out decryptedData, cryptKey, cryptIv);
                                // A video bundle is loaded only for a cache name not seen before;
                                // when the name equals the previous video's or is already in
                                // VideoObjectsName, the clip is taken from the existing object
                                // instead.
                                if (PVideo || SVideo)
                                {
                                    if (modelName_Video != modelName && !VideoObjectsName.Contains(modelName))
                                    {
                                        modelName_Video = modelName;
                                        AssetBundleCreateRequest createRequest = AssetBundle.LoadFromMemoryAsync(decryptedData);
                                        yield return createRequest;
                                        bundle = createRequest.assetBundle;
                                        request = bundle.LoadAllAssetsAsync();
                                        yield return request;
                                    }
                                }
                                else
                                {
                                    // Each branch below casts request.asset to the type it expects
                                    // (Texture, AudioClip, GameObject, RuntimeAnimatorController
                                    // or Material), so the bundle must hold an asset of that type.
                                    AssetBundleCreateRequest createRequest = AssetBundle.LoadFromMemoryAsync(decryptedData);
                                    yield return createRequest;
                                    bundle = createRequest.assetBundle;
                                    request = bundle.LoadAllAssetsAsync();
                                    yield return request;
                                }



                                // Picture: a Plane_picture prefab shows the texture, and its Plane
                                // and Plane_back children are widened to the image aspect, e.g.
                                // 1920 by 1080 gives an x scale of 1.78.
                                if (PPicture)
                                {
                                    prefab = (GameObject)Resources.Load("Prefabs/Plane_picture");
                                    newObject = Instantiate(prefab, new Vector3(mPositionX, mPositionY, mPositionZ), Quaternion.Euler(mRotationX, mRotationY, mRotationZ));
                                    newObject.transform.localScale = new Vector3(mScaleX, mScaleY, mScaleZ);
                                    newObject.name = fileNameOri;
                                    // Colliders start off; only trigger objects get theirs back
                                    // later.
                                    ClearCollider(newObject);

                                    newObject.AddComponent<Transforming>();

                                    if (lookAt && yLock)
                                    {
                                        newObject.AddComponent<BillBoard>();
                                    }
                                    else if (lookAt && !yLock)
                                    {
                                        newObject.AddComponent<LookAtSetting>();
                                    }

                                    // Assigning the parent keeps the world pose, so the JSON
                                    // position and rotation stay world-space even inside a
                                    // children block.
                                    newObject.transform.parent = PObj.transform;

                                    Texture texture = request.asset as Texture;
                                    float textureWidth = texture.width;
                                    float textureHeight = texture.height;

                                    newObject.transform.Find("Plane").localScale = new Vector3(textureWidth / textureHeight, 1, 1);
                                    newObject.transform.Find("Plane_back").localScale = new Vector3(textureWidth / textureHeight, 1, 1);

                                    newObject.transform.Find("Plane").GetComponent<Renderer>().material.mainTexture = texture;
                                    PPicture = false;
                                    // Unload(false) frees the bundle but keeps the texture that
                                    // was just assigned.
                                    bundle.Unload(false);

                                    yield return null;
                                }

                                else if (PVideo)
                                {
                                    prefab = (GameObject)Resources.Load("Prefabs/Plane_video");
                                    newObject = Instantiate(prefab, new Vector3(mPositionX, mPositionY, mPositionZ), Quaternion.Euler(mRotationX, mRotationY, mRotationZ));
                                    newObject.transform.localScale = new Vector3(mScaleX, mScaleY, mScaleZ);
                                    newObject.name = fileNameOri;
                                    ClearCollider(newObject);

                                    newObject.AddComponent<VideoController>();

                                    newObject.AddComponent<Transforming>();

                                    if (lookAt && yLock)
                                    {
                                        newObject.AddComponent<BillBoard>();
                                    }
                                    else if (lookAt && !yLock)
                                    {
                                        newObject.AddComponent<LookAtSetting>();
                                    }

                                    newObject.transform.parent = PObj.transform;

                                    //ビデオのレイアウト設定
                                    GameObject videoPlane = newObject.transform.Find("Plane").gameObject;
                                    VideoClip m_videoclip;
                                    // A repeated cache name takes the clip from the object
                                    // recorded right after it in VideoObjectsName, found anywhere
                                    // under InstantiateParent.
                                    if (VideoObjectsName.Contains(modelName))
                                    {
                                        int videoNameIndex = VideoObjectsName.IndexOf(modelName) + 1;
                                        string videoName = VideoObjectsName[videoNameIndex];
                                        GameObject oriVideo = ComponentExtensions.FindDeep(InstantiateParent.transform, videoName, true).transform.gameObject;
                                        Debug.Log("orivideo" + oriVideo.name);
                                        m_videoclip = oriVideo.transform.GetChild(0).gameObject.GetComponent<VideoPlayer>().clip;
                                    }
                                    else
                                    {
                                        m_videoclip = request.asset as VideoClip;
                                    }
                                    Debug.Log(m_videoclip.name);
                                    float videoWidth = m_videoclip.width;
                                    float videoHeight = m_videoclip.height;

                                    // Both planes get the clip's aspect, e.g. a 1280 by 720 clip
                                    // gives an x scale of 1.78.
                                    videoPlane.transform.localScale = new Vector3(videoWidth / videoHeight, 1, 1);
                                    newObject.transform.Find("Plane_back").localScale = new Vector3(videoWidth / videoHeight, 1, 1);


                                    VideoPlayer m_videoPlayer = videoPlane.GetComponent<VideoPlayer>();
                                    m_videoPlayer.clip = m_videoclip;

                                    //ビデオのループ設定
                                    if (loop == "False")
                                    {
                                        m_videoPlayer.isLooping = false;
                                    }
                                    else
                                    {
                                        m_videoPlayer.isLooping = true;
                                    }


                                    if (m_videoPlayer != null)
                                    {
                                        // Audio track 0 is routed into a new AudioSource added to
                                        // the plane, so the sound plays from the video's position.
                                        m_videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;

                                        m_videoPlayer.controlledAudioTrackCount = 1;
                                        m_videoPlayer.EnableAudioTrack(0, true);
                                        AudioSource m_audioSource = videoPlane.AddComponent<AudioSource>();
                                        m_videoPlayer.SetTargetAudioSource(0, m_audioSource);
                                    }


                                    // Recorded for playback at the end of GenerateStart and as a
                                    // name pair for clip reuse; this branch keeps the bundle
                                    // loaded.
                                    VideoObjects.Add(newObject);

                                    VideoObjectsName.Add(modelName);
                                    VideoObjectsName.Add(newObject.name);


                                    PVideo = false;

                                    yield return null;
                                }


                                else if (SPicture)
                                {
                                    // 360 picture: the texture goes onto the child "360"; there is
                                    // no aspect scaling and no ClearCollider call in this branch.
                                    prefab = (GameObject)Resources.Load("Prefabs/Sphere_picture");
                                    newObject = Instantiate(prefab, new Vector3(mPositionX, mPositionY, mPositionZ), Quaternion.Euler(mRotationX, mRotationY, mRotationZ));
                                    newObject.transform.localScale = new Vector3(mScaleX, mScaleY, mScaleZ);
                                    newObject.name = fileNameOri;

                                    newObject.AddComponent<Transforming>();

                                    if (lookAt && yLock)
                                    {
                                        newObject.AddComponent<BillBoard>();
                                    }
                                    else if (lookAt && !yLock)
                                    {
                                        newObject.AddComponent<LookAtSetting>();
                                    }

                                    newObject.transform.parent = PObj.transform;

                                    Texture texture = request.asset as Texture;
                                    newObject.transform.Find("360").gameObject.GetComponent<Renderer>().material.mainTexture = texture;

                                    bundle.Unload(false);

                                    SPicture = false;

                                    yield return null;
                                }


                                else if (SVideo)
                                {
                                    // 360 video: same clip reuse, looping and audio routing as the
                                    // flat video, but on the child "360" and without aspect
                                    // scaling.
                                    prefab = (GameObject)Resources.Load("Prefabs/Sphere_video");
                                    newObject = Instantiate(prefab, new Vector3(mPositionX, mPositionY, mPositionZ), Quaternion.Euler(mRotationX, mRotationY, mRotationZ));
                                    newObject.transform.localScale = new Vector3(mScaleX, mScaleY, mScaleZ);
                                    newObject.name = fileNameOri;
                                    newObject.AddComponent<S_VideoController>();

                                    newObject.AddComponent<Transforming>();

                                    if (lookAt && yLock)
                                    {
                                        newObject.AddComponent<BillBoard>();
                                    }
                                    else if (lookAt && !yLock)
                                    {
                                        newObject.AddComponent<LookAtSetting>();
                                    }

                                    newObject.transform.parent = PObj.transform;
                                    GameObject videoPlane = newObject.transform.Find("360").gameObject;
                                    Debug.Log("S360" + modelName + newObject.name);


                                    VideoClip m_videoclip;
                                    if (VideoObjectsName.Contains(modelName))
                                    {
                                        int videoNameIndex = VideoObjectsName.IndexOf(modelName) + 1;
                                        string videoName = VideoObjectsName[videoNameIndex];
                                        GameObject oriVideo = ComponentExtensions.FindDeep(InstantiateParent.transform, videoName, true).transform.gameObject;
                                        Debug.Log("orivideo" + oriVideo.name);
                                        m_videoclip = oriVideo.transform.GetChild(0).gameObject.GetComponent<VideoPlayer>().clip;
                                    }
                                    else
                                    {
                                        m_videoclip = request.asset as VideoClip;
                                    }
                                    Debug.Log(m_videoclip.name);

                                    VideoPlayer m_videoPlayer = videoPlane.GetComponent<VideoPlayer>();
                                    m_videoPlayer.clip = m_videoclip;

                                    //ビデオのループ設定
                                    if (loop == "False")
                                    {
                                        m_videoPlayer.isLooping = false;
                                    }
                                    else
                                    {
                                        m_videoPlayer.isLooping = true;
                                    }


                                    if (m_videoPlayer != null)
                                    {
                                        m_videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;

                                        m_videoPlayer.controlledAudioTrackCount = 1;
                                        m_videoPlayer.EnableAudioTrack(0, true);
                                        AudioSource m_audioSource = videoPlane.AddComponent<AudioSource>();
                                        m_videoPlayer.SetTargetAudioSource(0, m_audioSource);
                                    }


                                    S_VideoObjects.Add(newObject);

                                    VideoObjectsName.Add(modelName);
                                    VideoObjectsName.Add(newObject.name);
                                    SVideo = false;

                                    yield return null;
                                }


                                else if (Sound)
                                {
                                    // Sound: the SoundObject prefab's own AudioSource receives the
                                    // clip and volume.
                                    prefab = (GameObject)Resources.Load("Prefabs/SoundObject");
                                    newObject = Instantiate(prefab, new Vector3(mPositionX, mPositionY, mPositionZ), Quaternion.Euler(mRotationX, mRotationY, mRotationZ));
                                    newObject.transform.localScale = new Vector3(mScaleX, mScaleY, mScaleZ);
                                    newObject.name = fileNameOri;
                                    newObject.AddComponent<Transforming>();

                                    if (lookAt && yLock)
                                    {
                                        newObject.AddComponent<BillBoard>();
                                    }
                                    else if (lookAt && !yLock)
                                    {
                                        newObject.AddComponent<LookAtSetting>();
                                    }
                                    newObject.AddComponent<ObjMotion>();

                                    newObject.transform.parent = PObj.transform;

                                    AudioClip audioclip = request.asset as AudioClip;

                                    AudioSource m_audioSource = newObject.GetComponent<AudioSource>();
                                    // Volume is parsed with the invariant culture, so "0.5" reads
                                    // the same on every device; a missing value makes float.Parse
                                    // throw.
                                    m_audioSource.volume = float.Parse(Svolume, CultureInfo.InvariantCulture);

                                    m_audioSource.clip = audioclip;

                                    Sound = false;

                                    bundle.Unload(false);

                                    yield return null;
                                }
                                else if (TextObj)
                                {
                                    // Text: the prefab comes from the bundle and must have a child
                                    // "New Text" with TextMesh and MeshRenderer.
                                    prefab = request.asset as GameObject;
                                    newObject = Instantiate(prefab, new Vector3(mPositionX, mPositionY, mPositionZ), Quaternion.Euler(mRotationX, mRotationY, mRotationZ));
                                    newObject.transform.localScale = new Vector3(mScaleX, mScaleY, mScaleZ);
                                    newObject.name = modelNameOri;

                                    newObject.AddComponent<Transforming>();

                                    if (lookAt && yLock)
                                    {
                                        newObject.AddComponent<BillBoard>();
                                    }
                                    else if (lookAt && !yLock)
                                    {
                                        newObject.AddComponent<LookAtSetting>();
                                    }

                                    newObject.transform.parent = PObj.transform;

                                    ClearCollider(newObject);

                                    TextMesh text = newObject.transform.Find("New Text").GetComponent<TextMesh>();


                                    newObject.transform.Find("New Text").gameObject.GetComponent<MeshRenderer>().material.color = new Color(mColorR, mColorG, mColorB, mColorA);
                                    text.text = Ttext;
                                    // An alignment other than Left, Center or Right leaves the
                                    // prefab's setting.
                                    switch (Talignment)
                                    {
                                        case "Left":
                                            text.alignment = TextAlignment.Left;
                                            break;
                                        case "Center":
                                            text.alignment = TextAlignment.Center;
                                            break;
                                        case "Right":
                                            text.alignment = TextAlignment.Right;
                                            break;
                                    }
                                    // Any style other than the three named falls back to Normal.
                                    switch (Tstyle)
                                    {
                                        case "Bold":
                                            text.fontStyle = FontStyle.Bold;
                                            break;
                                        case "Italic":
                                            text.fontStyle = FontStyle.Italic;
                                            break;
                                        case "BoldAndItalic":
                                            text.fontStyle = FontStyle.BoldAndItalic;
                                            break;
                                        default:
                                            text.fontStyle = FontStyle.Normal;
                                            break;
                                    }


                                    bundle.Unload(false);
                                    TextObj = false;

                                    yield return null;
                                }
                                else if (MotionObj)
                                {
                                    // One animator object per motion id, always parented to
                                    // InstantiateParent whatever PObj is; repeated ids only
                                    // release the bundle.
                                    if (!MotionList.Contains(childrenId))
                                    {
                                        Debug.Log("CHECKCHECK");
                                        var animationController = request.asset as RuntimeAnimatorController;

                                        prefab = (GameObject)Resources.Load("Prefabs/AnimatorController");
                                        newObject = Instantiate(prefab);
                                        newObject.transform.parent = InstantiateParent.transform;
                                        newObject.GetComponent<Animator>().runtimeAnimatorController = animationController;

                                        newObject.name = childrenId;

                                        MotionList.Add(childrenId);
                                    }
                                    bundle.Unload(false);
                                    MotionObj = false;

                                    yield return null;


                                }

                                else if (RefrectionP)
                                {

                                    // Reflection probe: the prefab's first child carries the
                                    // ReflectionProbe, whose box size is set to the entry's scale.
                                    prefab = request.asset as GameObject;
                                    newObject = Instantiate(prefab, new Vector3(mPositionX, mPositionY, mPositionZ), Quaternion.Euler(mRotationX, mRotationY, mRotationZ));
                                    newObject.transform.localScale = new Vector3(mScaleX, mScaleY, mScaleZ);
                                    newObject.name = modelNameOri;
                                    newObject.transform.parent = PObj.transform;
                                    ClearCollider(newObject);
                                    GameObject child = newObject.transform.GetChild(0).gameObject;

                                    Debug.Log(child.name + "だよ");
                                    probeComponent = child.GetComponent<ReflectionProbe>();

                                    probeComponent.size = new Vector3(mScaleX, mScaleY, mScaleZ);

                                    bundle.Unload(false);
                                    RefrectionP = false;

                                    yield return null;

                                }
                                else if (skyPaintMode)
                                {
                                    Debug.Log("???????");
                                    // SkyPaint: the loaded material becomes the scene skybox.
                                    RenderSettings.skybox = request.asset as Material;
                                    bundle.Unload(false);
                                    skyPaintMode = false;

                                    yield return null;

                                }
                                else
                                {
                                    // Generic model: the bundle's prefab is placed, given the
                                    // follow components and ObjMotion, and parented under PObj.
                                    prefab = request.asset as GameObject;
                                    newObject = Instantiate(prefab, new Vector3(mPositionX, mPositionY, mPositionZ), Quaternion.Euler(mRotationX, mRotationY, mRotationZ));
                                    newObject.transform.localScale = new Vector3(mScaleX, mScaleY, mScaleZ);
                                    newObject.name = modelNameOri;
                                    newObject.AddComponent<Transforming>();

                                    if (lookAt && yLock)
                                    {
                                        newObject.AddComponent<BillBoard>();
                                    }
                                    else if (lookAt && !yLock)
                                    {
                                        newObject.AddComponent<LookAtSetting>();
                                    }

                                    newObject.AddComponent<ObjMotion>();

                                    //繰り返し呼び出す子用
                                    newObject.transform.parent = PObj.transform;
                                    ClearCollider(newObject);
                                    // Key "100522" keeps its colliders on and is moved to layer 2,
                                    // Unity's built-in Ignore Raycast layer.
                                    if (modelName == "100522") //例外的に
                                    {
                                        Collider[] colliders = newObject.GetComponents<Collider>();
                                        if (colliders != null)
                                        {
                                            foreach (Collider c in colliders)
                                            {
                                                c.enabled = true;
                                            }
                                        }
                                        newObject.layer = 2;
                                    }



                                    // Keys of the entry that start with color_ or texture_ restyle
                                    // parts of the instance: color_X holds [material name, r, g,
                                    // b, a] and recolors that material on child X; texture_X holds
                                    // [object name] and copies that grandchild's material onto
                                    // child X.
                                    foreach (KeyValuePair<string, JSONNode> entry in (JSONObject)item.Value)
                                    {
                                        //モデルの記載素材の色や画像の変更
                                        childName = entry.Key;

                                        if (childName.StartsWith("color_"))
                                        {

                                            mColorMaterial = entry.Value[0];

                                            mColorR = (float)entry.Value[1];
                                            mColorG = (float)entry.Value[2];
                                            mColorB = (float)entry.Value[3];
                                            mColorA = (float)entry.Value[4];

                                            childObject = newObject.transform.Find(childName).gameObject;
                                            mats = childObject.GetComponent<Renderer>().materials;
                                            for (int i = 0; i < mats.Length; i++)
                                            {
                                                mat = mats[i];
                                                // Unity appends " (Instance)" to material copies
                                                // taken through materials, so the suffix is removed
                                                // before comparing with the JSON name.
                                                Mname = mat.name.Replace(" (Instance)", "");
                                                if (Mname == mColorMaterial)
                                                {
                                                    Debug.Log(childObject);
                                                    mat.color = new Color(mColorR, mColorG, mColorB, mColorA);

                                                    // Each recolor yields a frame, so several changes
                                                    // spread over several frames.
                                                    yield return null;
                                                }
                                            }
                                            continue;
                                        }
                                        else if (childName.StartsWith("texture_"))
                                        {

                                            mTextureMaterial = entry.Value[0];
                                            Debug.Log(newObject);
                                            Debug.Log(mTextureMaterial);



                                            childObject = newObject.transform.Find(childName).gameObject;


                                            GameObject TextureObject = childObject.transform.Find(mTextureMaterial).gameObject;
                                            mat = TextureObject.GetComponent<Renderer>().material;

                                            Debug.Log(childObject);
                                            Debug.Log(TextureObject);

                                            childObject.GetComponent<Renderer>().material = mat;
                                            yield return null;
                                        }
                                    }
                                    bundle.Unload(false);

                                }
                                // Writes the encrypted bytes back under modelName when no cache
                                // file of that name exists yet.
                                if (!File.Exists(Application.persistentDataPath + "/Caches/" + modelName))
                                {
                                    if (!Directory.Exists(Application.persistentDataPath + "/Caches"))
                                    {
                                        Directory.CreateDirectory(Application.persistentDataPath + "/Caches");
                                    }
                                    File.WriteAllBytes(Application.persistentDataPath + "/Caches/" + modelName, encryptedData);
                                    Debug.Log(Application.persistentDataPath);
                                }
                            }
                            else
                            {
                                // Child entry without its own bundle: the object already exists
                                // inside the parent under the entry's key and must be a direct
                                // child of PObj. It is moved to InstantiateParent, posed with the
                                // JSON values in world space, given follow components, then put
                                // back under PObj with colliders off.
                                if (item.Value["sozai_id"] == "null")
                                {
                                    Debug.Log("ddddd" + PObj.name);
                                    Transform childObj = PObj.transform.Find(item.Key);
                                    // Media children are matched by their file name, other
                                    // children by their unaltered key.
                                    if (fileNameOri != "null" && childObj.name == fileNameOri)
                                    {
                                        newObject = childObj.gameObject;
                                        newObject.transform.parent = InstantiateParent.transform;

                                        newObject.transform.position = new Vector3(mPositionX, mPositionY, mPositionZ);
                                        newObject.transform.rotation = Quaternion.Euler(mRotationX, mRotationY, mRotationZ);
                                        newObject.transform.localScale = new Vector3(mScaleX, mScaleY, mScaleZ);

                                        newObject.AddComponent<Transforming>();

                                        if (lookAt && yLock)
                                        {
                                            newObject.transform.parent = InstantiateParent.transform;
                                            newObject.AddComponent<BillBoard>();
                                        }
                                        else if (lookAt && !yLock)
                                        {
                                            newObject.AddComponent<LookAtSetting>();
                                        }
                                    }
                                    else if(childObj.name == modelNameOri)
                                    {
                                        Debug.Log(modelNameOri + "modelNamePri");
                                        newObject = childObj.gameObject;
                                        newObject.transform.parent = InstantiateParent.transform;
                                        newObject.transform.position = new Vector3(mPositionX, mPositionY, mPositionZ);
                                        newObject.transform.rotation = Quaternion.Euler(mRotationX, mRotationY, mRotationZ);
                                        newObject.transform.localScale = new Vector3(mScaleX, mScaleY, mScaleZ);

                                        newObject.AddComponent<Transforming>();

                                        if (lookAt && yLock)
                                        {
                                            newObject.AddComponent<BillBoard>();
                                        }
                                        else if (lookAt && !yLock)
                                        {
                                            newObject.AddComponent<LookAtSetting>();
                                        }
                                    }
                                    newObject.transform.parent = PObj.transform;
                                    ClearCollider(newObject);
                                }
                            }
                        }

                        break;
                }

                //childrenがある時
                if (item.Value["children"] != null)
                {
                    //repitionの削除を止めて、素材ファイル名の配列リストを作り、かつ素材DL回数を数える
                    repitionPhase = true;
                    Debug.Log("moeeoefodf" + modelNameOri);
                    // A children block counts as one loaded step, switches to childrenPhase and is
                    // built under newObject, the object this entry just created or reused; json is
                    // indexed with modelNameOri because modelName may have been shortened.
                    LoadedNum = LoadedNum + 1;
                    childrenPhase = true;
                    Debug.Log("Childreeeeen" + newObject);
                    yield return StartCoroutine(generate(json[modelNameOri]["children"], newObject));
                }
            }

            //ローディング完了
            isLoadSuccess = true;
        }

        yield return null;
    }

    /// <summary>
    /// Puts Ccamera back to the local pose recorded from the VRCamera entry, zeroes the main
    /// camera's local offset inside it and closes the menu panel.
    /// </summary>
    public void OnClick_FocusReset() //VR Reset??
    {
        if(PlayerPrefs.GetString("ThirdParsonView") != "ON")
        {
            Debug.Log("NonAvatar");
            Ccamera.transform.localRotation = IniCameraRot;
            Ccamera.transform.localPosition = IniCameraPos;
        }
        else
        {
            //アバター
            Ccamera.transform.localRotation = IniCameraRot;
            Ccamera.transform.localPosition = IniCameraPos;
        }


        mainCamera.transform.localPosition = new Vector3(0f, 0f, 0f);
        mainCamera.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

        MenuPanel.SetActive(false);



        Debug.Log("Ccamera.transform.position" + Ccamera.transform.position);
        Debug.Log("IniCameraRot" + IniCameraRot);
        Debug.Log("CameraPos" + Ccamera.transform.rotation);
        Debug.Log("IniCameraPos" + IniCameraPos);

    }



    /// <summary>
    /// Posts token and contents_id to the history endpoint after a successful load; the response
    /// body is not read.
    /// </summary>
    IEnumerator RegistrationHistory()
    {
        WWWForm post = new WWWForm();
        if(token_val != null)
        {
            post.AddField("token", token_val);
        }
        post.AddField("contents_id", contentId);

        using (UnityWebRequest uwr = UnityWebRequest.Post(postURL_regHistory, post))
        {
            uwr.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            yield return uwr.SendWebRequest(); //POST結果待ち

            Debug.Log("登録完了！");
        }


    }

    /// <summary>
    /// Unloads every bundle together with the objects loaded from them, forces portrait and returns
    /// to the 01_Login scene.
    /// </summary>
    public void OnClick_toTop()
    {
        Resources.UnloadUnusedAssets();
        AssetBundle.UnloadAllAssetBundles(true);

        //アプリ戻ってきたときカメラ回転対策
        Screen.orientation = ScreenOrientation.Portrait;
        SceneManager.LoadScene("01_Login");


    }
    /// <summary>
    /// Static access to the last error so other screens can show it after returning home.
    /// </summary>
    public static string ErrorCheck()
    {
        return ErrorCode;
    }

    /// <summary>
    /// Every error exit in this class leaves through here; the navigation itself is
    /// ContentController_03's Onclick_toHome.
    /// </summary>
    public void OnClick_toHome()
    {
        ContentController_03.GetComponent<ContentController_03>().Onclick_toHome();
    }

    /// <summary>
    /// Deletes the Caches folder, with every cached bundle inside, under both the persistent and
    /// the temporary path; the next load downloads every bundle again.
    /// </summary>
    public void CacheClear()　//コンテンツ開いた時過去の入った後のコンテンツ内容削除をリセット
    {
        if (Directory.Exists(Application.persistentDataPath + "/Caches"))
        {
            DirectoryInfo di = new DirectoryInfo(Application.persistentDataPath + "/Caches");
            di.Delete(true);
        }

        if (Directory.Exists(Application.temporaryCachePath + "/Caches"))
        {
            DirectoryInfo di = new DirectoryInfo(Application.temporaryCachePath + "/Caches");
            di.Delete(true);
        }
    }


    /// <summary>
    /// Hides the given object without destroying it.
    /// </summary>
    public void Disappear(GameObject TargetObj)
    {
        TargetObj.SetActive(false);
    }

    /// <summary>
    /// Disables colliders on the object itself only, not on its children; trigger setup in generate
    /// switches them on again for trigger objects.
    /// </summary>
    public void ClearCollider(GameObject target)
    {
        Collider[] colliders = target.GetComponents<Collider>();
        if (colliders != null)
        {
            foreach (Collider c in colliders)
            {
                c.enabled = false;
            }
        }
    }

    /// <summary>
    /// Loads another content in place: unloads all bundles, notes whether the id changed, resets
    /// the static tables, loading UI and camera effects, moves Ccamera and Dlight back under
    /// InstantiateParent, destroys the previously loaded objects and restarts GenerateStart.
    /// </summary>
    public void TransitionScene(string TocontentId)
    {
        Resources.UnloadUnusedAssets();
        AssetBundle.UnloadAllAssetBundles(true); //アセットバンドルの破棄

        modelName_Video = "empty";

        // Reloading the same id keeps the current thumbnail; a different id clears it and forces a
        // download.
        if (contentId != TocontentId)
        {
            isTransition = true;
        }
        else
        {
            isTransition = false;
        }


        contentId = TocontentId;


        childrenPhase = false;
        repitionPhase = false;


        // New instances, as in Start, so lists held from the previous content keep their old
        // entries.
        TriggerObjlist = new List<string>();
        TriggerObjlist.Clear();
        ActionElements = new List<string>();
        ActionElements.Clear();
        ParentObjlist = new List<string>();
        ParentObjlist.Clear();

        ActionDetail = new Dictionary<Tuple<string, string>, string>();
        ActionDetail.Clear();

        TriggerObjlistCopy = new List<string>();
        TriggerObjlistCopy.Clear();


        // Head tracking stays off while loading; GenerateStart enables it again.
        mainCamera.GetComponent<TrackedPoseDriver>().enabled = false;

        isVR = false;

        if (!isVR)
        {
            ConnectionErrorPanel.SetActive(false);
            ResetButton.SetActive(false);
            VRButton.SetActive(false);
            ReloadButton.SetActive(false);

            // The old thumbnail is cleared only when moving to a different content.
            if (isTransition)
            {
                loadUI.GetComponent<RawImage>().texture = null;
            }

            loadUI.SetActive(true);
        }
        else
        {
            if (isTransition)
            {
                loadUI.GetComponent<RawImage>().texture = null;
                LoadingVRImage.GetComponent<RawImage>().texture = null;
            }

            loadUIVR.SetActive(true); //Loading図形設定
            loadUI.SetActive(true);
        }

        DLLoading.fillAmount = 0.05f;//DLLoadingバー初期化
        Kurukuru.SetActive(true);

        KurukuruVR.SetActive(true);


        TotalNum = 1;
        LoadedNum = 0;
        childNum = 1;

        LoadingObjNumber.text = null; //パーセント初期化
        Loading.fillAmount = 0.00f;//Loadingバー初期化
        LoadingObjNumberVR.text = null;
        LoadingVR.fillAmount = 0.00f;

        // Undoes any parenting a children block applied, returning the camera and light to
        // InstantiateParent with zero local rotation.
        Ccamera.transform.parent = InstantiateParent.transform;
        Ccamera.transform.localRotation = Quaternion.Euler(0, 0, 0);

        ContentLoading = true;
        mainCamera.GetComponent<UnityStandardAssets.ImageEffects.Bloom>().enabled = false;
        mainCamera.GetComponent<SunShafts>().enabled = false;
        mainCamera.GetComponent<Blur>().enabled = false;
        mainCamera.GetComponent<NoiseAndGrain>().enabled = false;
        mainCamera.GetComponent<VignetteAndChromaticAberration>().enabled = false;
        mainCamera.GetComponent<SepiaTone>().enabled = false;

        PostProcessVolume.SetActive(false);

        Dlight.transform.parent = InstantiateParent.transform;

        VideoObjects = new List<GameObject>();
        VideoObjects.Clear();

        S_VideoObjects = new List<GameObject>();
        S_VideoObjects.Clear();

        VideoObjectsName = new List<string>();
        VideoObjectsName.Clear();



        //ラスコンを取り消す
        foreach (Transform child in Dlight.transform)
        {
            // Objects parented under the light in a children block are destroyed; Destroy takes
            // effect at the end of the frame, so iterating the transform here is not disturbed.
            Destroy(child.gameObject);
        }

        //ロードした全てのオブジェクトを削除
        foreach (Transform child in Ccamera.transform)
        {
            // Under Ccamera everything except the four named camera groups is destroyed.
            if (child.name != "UICamera" && child.name != "MainCamera" && child.name != "VRCamGroup" && child.name != "NoVRCamGroup")
            {
                Destroy(child.gameObject);
            }
        }

        try
        {
            // Restarts the same pipeline for the new contentId, with the same error handling as
            // Start.
            StartCoroutine(GenerateStart());
        }
        catch (Exception)
        {
            ContentLoading = false;
            isLoadSuccess = false;
            Debug.Log("Error");
            ErrorCode = "1969";
            CacheClear();
            OnClick_toHome();
        }


    }

    public void CloseConnectionErrorPanel()
    {
        ConnectionErrorPanel.SetActive(false);
    }

    /// <summary>
    /// Downloads url into encryptedData while reporting progress once per frame. Each pass checks
    /// for an error (data set to null) and for completion (data kept, DLStatus cleared); otherwise
    /// it waits a frame and calls progress with the bytes received so far and the Content-Length
    /// header value.
    /// </summary>
    IEnumerator downloadWithContentLength(string url, Action<ulong, ulong> progress)
    {
        using (var request = UnityWebRequest.Get(url))
        {
            var async = request.SendWebRequest();


            while (true)
            {
                if (request.isHttpError || request.isNetworkError)
                { //例外発生時
                    Debug.LogError(request.error);
                    encryptedData = null;
                    break;
                }
                if (async.isDone)
                {
                    //ダウンロード完了
                    encryptedData = request.downloadHandler.data; //暗号化データ
                    DLStatus.text = null;

                    Debug.Log("DONE!");
                    break;
                }
                yield return null;

                ulong totalCount = 0;
                string contentLength = request.GetResponseHeader("Content-Length");
                if (contentLength != null)
                {
                    // A missing or unparseable Content-Length leaves the total at 0.
                    ulong.TryParse(contentLength, out totalCount);
                }
                progress(request.downloadedBytes, totalCount);
            }
        }
    }


    /// <summary>
    /// Walks the scene JSON depth-first and queues each bundle id that is neither in Caches nor
    /// already queued, adding it to sozaiIdList and to postFormSozai as sozai_id[]. The first
    /// queued id swaps the Kurukuru objects for the Download objects. Camera and light entries are
    /// skipped, and jsonVer changes when a Ver entry passes.
    /// </summary>
    IEnumerator SozaiDL(JSONNode json)
    {
        //オブジェクトがないときは呼ばないで
        if (json.Tag == JSONNodeType.Object)
        {
            foreach (KeyValuePair<string, JSONNode> item in (JSONObject)json)
            {
                modelName = item.Key;

                if (modelName == "Ver")
                {
                    jsonVer = item.Value;
                }

                Debug.Log(modelName + "dayo");

                if (modelName != "VRCamera" && modelName != "DirectionalLight" )  //カメラとライトは無視
                {

                    // An explicit sozai_id is used as is, except the id "720", which is never
                    // queued.
                    if (item.Value["sozai_id"] != null && item.Value["sozai_id"] != "null")
                    {
                        sozaiId = item.Value["sozai_id"];
                        if (sozaiId != "720" && !File.Exists(Application.persistentDataPath + "/Caches/" + sozaiId))
                        {
                            if(!sozaiIdList.Contains(sozaiId))
                            {
                                //落ちてたら
                                //Download非表示
                                Kurukuru.SetActive(false);
                                KurukuruVR.SetActive(false);
                                //Download説明文やダウンロードマーク表示
                                Download.SetActive(true);
                                DownloadVR.SetActive(true);
                                postFormSozai.AddField("sozai_id[]", sozaiId);
                                sozaiIdList.Add(sozaiId);
                                Debug.Log("add:" + sozaiId);
                            }

                            Debug.Log("sozaiId" + sozaiId);
                        }
                        else
                        {
                            Debug.Log("Cacheあり");
                        }
                    }
                    else if (modelName == "SkyPaint")
                    {
                        //スカイペイント
                        sozaiId = item.Value["file"];
                        // SkyPaint "0" needs no bundle; "1" to "9" map to the same cache names as
                        // in generate.
                        if (sozaiId != "0")
                        {
                            switch (sozaiId)
                            {
                                case "1":
                                    sozaiId = "11710";
                                    break;
                                case "2":
                                    sozaiId = "11711";
                                    break;
                                case "3":
                                    sozaiId = "11712";
                                    break;
                                case "4":
                                    sozaiId = "11713";
                                    break;
                                case "5":
                                    sozaiId = "11714";
                                    break;
                                case "6":
                                    sozaiId = "11715";
                                    break;
                                case "7":
                                    sozaiId = "11716";
                                    break;
                                case "8":
                                    sozaiId = "11717";
                                    break;
                                case "9":
                                    sozaiId = "11718";
                                    break;
                            }

                            if (sozaiId != "720" && !File.Exists(Application.persistentDataPath + "/Caches/" + sozaiId) && !sozaiIdList.Contains(sozaiId))
                            {
                                //落ちてたら
                                //Download非表示
                                Kurukuru.SetActive(false);
                                KurukuruVR.SetActive(false);
                                //Download説明文やダウンロードマーク表示
                                Download.SetActive(true);
                                DownloadVR.SetActive(true);
                                postFormSozai.AddField("sozai_id[]", sozaiId);
                                sozaiIdList.Add(sozaiId);
                            }
                        }
                    }
                    else if (jsonVer == "undefined")
                    {
                        // Old layout without sozai_id: the id is the key with its "_<digits>"
                        // suffix cut off, e.g. "Cube_3" gives "Cube"; media types take the file
                        // prefix instead, e.g. file "abc_intro" gives "abc".
                        underscoreIndex = modelName.LastIndexOf("_", StringComparison.Ordinal);

                        if (System.Text.RegularExpressions.Regex.IsMatch(modelName, "[0-9]$") && underscoreIndex >= 0)
                        {
                            sozaiId = modelName.Substring(0, underscoreIndex);

                            switch (sozaiId)
                            {
                                case "picture":
                                    fileNameOri = item.Value["file"];
                                    sozaiId = fileNameOri.Split('_')[0];
                                    break;

                                case "video":
                                    fileNameOri = item.Value["file"];
                                    sozaiId = fileNameOri.Split('_')[0];
                                    break;

                                case "360picture":
                                    fileNameOri = item.Value["file"];
                                    sozaiId = fileNameOri.Split('_')[0];
                                    break;

                                case "360video":
                                    fileNameOri = item.Value["file"];
                                    sozaiId = fileNameOri.Split('_')[0];
                                    break;

                                case "sound":
                                    fileNameOri = item.Value["file"];
                                    sozaiId = fileNameOri.Split('_')[0];
                                    break;
                            }
                        }
                        else
                        {
                            sozaiId = "null";
                        }

                        // Trigger, Spotlight and entries without a suffix have no bundle and are
                        // not queued.
                        if (sozaiId != "Trigger" && sozaiId != "Spotlight"
                            && sozaiId != "null")
                        {
                            if (!File.Exists(Application.persistentDataPath + "/Caches/" + sozaiId))
                            {
                                if (!sozaiIdList.Contains(sozaiId))
                                {
                                    //Generate→Download部分がなかった場合
                                    //Download非表示
                                    Kurukuru.SetActive(false);
                                    KurukuruVR.SetActive(false);

                                    //Download説明文やダウンロードマーク表示
                                    Download.SetActive(true);
                                    DownloadVR.SetActive(true);

                                    postFormSozai.AddField("sozai_id[]", sozaiId);
                                    sozaiIdList.Add(sozaiId);
                                    Debug.Log("add:" + sozaiId);
                                }

                                Debug.Log("sozaiId" + sozaiId);
                            }
                        }
                        else
                        {
                            Debug.Log("Cacheあり");
                        }
                    }
                    else
                    {
                        Debug.Log("SP or null");
                    }
                }
                else
                {
                    Debug.Log("Camera or DL");
                }

                // json[modelName] is evaluated before the nested walk overwrites modelName.
                if (item.Value["children"] != null)
                {
                    Debug.Log(modelName);
                    yield return StartCoroutine(SozaiDL(json[modelName]["children"]));
                }
               
            }
        }

        // Leaves fileNameOri null after the walk; generate resets it to "null" for each entry.
        fileNameOri = null;
    }
    /// <summary>
    /// Posts contents_id and starts GetContentControllerById on the response without waiting for
    /// it. That coroutine reads the request before its first yield, which matters because the using
    /// block disposes the request as soon as StartCoroutine returns; the controller and chat flags
    /// are therefore set before this coroutine ends, while the thumbnail download may still be
    /// running.
    /// </summary>
    IEnumerator GetContentInfoById()
    {
        Debug.Log(contentId);
        WWWForm post = new WWWForm();
        if(token_val != null)
        {
            post.AddField("token", token_val);
        }
        post.AddField("contents_id", contentId);
        using (UnityWebRequest uwr = UnityWebRequest.Post(postURL_contents, post))
        {
            uwr.SetRequestHeader("User-Agent", SystemInfo.operatingSystem);
            yield return uwr.SendWebRequest();

            StartCoroutine(GetContentControllerById(uwr));
        }
    }
    IEnumerator GetContentControllerById(UnityWebRequest uwr)
    {
        if (uwr.error == null)
        {
            JSONNode jsonRes = JSON.Parse(uwr.downloadHandler.text);
            Debug.Log(jsonRes);

            Debug.Log(contentId);
            Debug.Log(jsonRes["code"]);

            if (jsonRes["code"] == "0000")
            {

                // An empty contents_info list means the content is unavailable and sends the user
                // home with the service code.
                int contentsCount = jsonRes["result"]["contents_info"].AsArray.Count;
                Debug.Log(contentsCount);
                if (contentsCount != 0)
                {
                    JSONObject contentsInfo = (JSONObject)jsonRes["result"]["contents_info"][0];
                    // The second digit of contents_size is the option digit, or the whole value
                    // when it has one digit: 1300 gives "3" (controller on, chat off), 12 gives
                    // "2" (controller off, chat off), 7 gives "7" (controller off, chat allowed).
                    int contentsSize = contentsInfo["contents_size"];
                    string sizeDigits = contentsSize.ToString();
                    string optionDigit;
                    if (sizeDigits.Length > 1)
                    {
                        optionDigit = sizeDigits.Substring(1, 1);
                    }
                    else
                    {
                        optionDigit = sizeDigits;
                    }
                    //コントローラーパネル表示選択
                    if (optionDigit == "1" || optionDigit == "3")
                    {
                        controller = true;
                    }
                    else
                    {
                        controller = false;
                    }
                    //チャット有無選択
                    if (optionDigit == "2" || optionDigit == "3")
                    {
                        isChatFlagByContent = false;
                        if (ChatController.activeSelf)
                        {
                            ChatController.GetComponent<ChatManager>().ChatDisconnect();
                        }
                    }
                    else
                    {
                        isChatFlagByContent = true;
                        // Chat connects only for a logged-in user whose chat flag is not "false".
                        if(token_val != null && isChatFlag != "false")
                        {
                            ChatController.GetComponent<ChatManager>().ChatConnect(contentId);
                        }
                    }

                    // サムネイルダウンロード
                    if (ContentController.fromURL != "0" || isTransition)
                    {
                        // The thumbnail is downloaded when the content was not opened from the
                        // list, or after a switch to another content.
                        Debug.Log("Thumbnail loading");
                        string cover = contentsInfo["thumb_path"];
                        using (UnityWebRequest wwwPath = new UnityWebRequest(cover))
                        {
                            DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
                            wwwPath.downloadHandler = texDl;

                            yield return wwwPath.SendWebRequest();

                            // A failed thumbnail download leaves both loading images blank instead
                            // of showing the previous content's picture.
                            if (wwwPath.isNetworkError || wwwPath.isHttpError)
                            { //例外発生時
                                Debug.Log(wwwPath.error);
                                loadUI.GetComponent<RawImage>().texture = null;
                                LoadingVRImage.GetComponent<RawImage>().texture = null;
                            }
                            else
                            {

                                Texture2D thumbnail = texDl.texture;
                                loadUI.GetComponent<RawImage>().texture = thumbnail;
                                if (isVR) {
                                    LoadingVRImage.GetComponent<RawImage>().texture = thumbnail;
                                }
                            }
                       }

                    }
                    
                    yield return null;
                }
                else
                {
                    // Success code with no contents entry: the code is kept as the error.
                    ErrorCode = jsonRes["code"];
                    OnClick_toHome();
                }
            }
            else
            {
                ErrorCode = jsonRes["code"];
                OnClick_toHome();
            }

        }
        else
        {
            // Transport failure on the content info request.
            ErrorCode = "Network Error(2)";
            OnClick_toHome();
        }
    }

    /// <summary>
    /// Joins the first three dot-separated parts as digits, e.g. "2.1.4" gives 214. The version
    /// needs at least three numeric parts, and parts are not padded, so "2.10.0" gives 2100.
    /// </summary>
    int ConvertCompareInteger(string jsonVer)
    {
        var numList = jsonVer.Split('.');
        return int.Parse(numList[0] + numList[1] + numList[2]);
    }
}
