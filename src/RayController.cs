/*
 * Drives a gaze-controlled VR browsing screen: each frame Update casts a ray from Ccamera along
 * MainCamera's forward direction. When the ray hits a tagged collider, dwell countdowns run, and
 * the action bound to that tag fires once the gaze has stayed long enough. Thumbnails, arrows,
 * footer mode icons, error buttons and picture-setting toggles all share the two timers timeCount
 * and timeCount3, which restart when the gaze moves to a different tagged object or onto untagged
 * geometry. Paging slides ThreeColumns sideways by deltaMoveX and shows four of its children per
 * page, chosen by CollumnNun. Loading, favourites, retries and navigation are handed to
 * ContentController and FooterController, while ModeVR records whether Home, Favo or History is
 * listed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RayController : MonoBehaviour
{
    /// <summary>
    /// Ccamera supplies the ray origin and MainCamera supplies its direction, so the gaze follows
    /// the main camera's heading from Ccamera's position.
    /// </summary>
    public GameObject Ccamera;
    public GameObject MainCamera;
    public GameObject Target;
    /// <summary>
    /// circlegauge is the radial Image that shows dwell progress on thumbnails and buttons;
    /// normaltarget is the plain reticle shown while nothing actionable is gazed.
    /// </summary>
    public GameObject circlegauge;
    public GameObject normaltarget;

    /// <summary>
    /// Dwell length in seconds for most targets. An action fires once timeCount drops below 1, so
    /// with the default 5 the gaze must stay a little over 4 seconds.
    /// </summary>
    public float MaxTime = 5f;
    /// <summary>
    /// Shorter dwell used by the arrows, footer mode icons and close button; with the default 3
    /// they fire after a little over 2 seconds.
    /// </summary>
    public float MaxTime3 = 3f;
    /// <summary>
    /// Chooses the direction of the circular gauge: true drains fillAmount while the dwell runs,
    /// false fills it.
    /// </summary>
    public bool loop;
    Image gaugeCtrl;
    public GameObject NormalMode;

    public GameObject FooterController;
    public GameObject VRMode;
    public GameObject footer;
    public GameObject FHomeButton;
    public GameObject FFavoButton;
    public GameObject FHistoryButton;
    public GameObject FSearchButton;

    /// <summary>
    /// Remaining dwell seconds. timeCount gates thumbnails and panel buttons, and timeCount3 gates
    /// arrows, footer icons and close. Both restart after their action fires, on a new target, and
    /// whenever the gaze rests on untagged geometry.
    /// </summary>
    float timeCount;
    float timeCount3;
    GameObject dwellTarget;     // the tagged object the countdowns run for

    public Text Date;

    public GameObject Arrow_R;
    public GameObject Arrow_L;

    public Material Twilight;
    public Material Afternoon;
    public Material Sunset;
    public Material Night;

    public GameObject DetailedPanelVR;
    public GameObject CloseButton;
    public GameObject PlayButton;
    public GameObject FavoButton;

    public GameObject ContentControllerObj;
    /// <summary>
    /// The thumbnail whose detail panel is opened; taken from the gazed collider's parent just
    /// before OpenDetailedPanel hands it to ContentController.
    /// </summary>
    GameObject currentContent;

    float thumbArea_sizeX;

    /// <summary>
    /// True only on the frame the first touch begins, so a held finger calls FocusReset once rather
    /// than every frame.
    /// </summary>
    private bool _isScreenTouched {
    get {
        if (Input.touchCount > 0) {
        return Input.GetTouch(0).phase == TouchPhase.Began;
        }
        return false;
    }
    }
    GameObject CurrentObject;

    /// <summary>
    /// Current list mode, one of "Home", "Favo" or "History". It is static so other scripts can
    /// read it, and it is compared as text in Update, ContentReload and ReloadCntents.
    /// </summary>
    public static string ModeVR;

    /// <summary>
    /// Starting localPosition of ThreeColumns, captured in Start. Positions are compared with it to
    /// decide whether the left arrow shows, and ContentReload, Retry and PosInitialized move the
    /// strip back to it.
    /// </summary>
    Vector3 SiniposX;
    /// <summary>
    /// Position of ThreeColumns after the latest scroll; deltaMoveX_R and deltaMoveX_L are derived
    /// from it.
    /// </summary>
    Vector3 iniposX;


    /// <summary>
    /// Target x positions for the next right and left scroll, each one deltaMoveX away from
    /// iniposX. Example: iniposX.x 0 and deltaMoveX 600 give -600 and 600; after a right scroll and
    /// a glance at untagged geometry they become -1200 and 0.
    /// </summary>
    float deltaMoveX_R;
    float deltaMoveX_L;
    /// <summary>
    /// Page width in local units that one arrow scroll moves ThreeColumns.
    /// </summary>
    public float deltaMoveX;
    /// <summary>
    /// Parent of the thumbnail collider under the gaze, rewritten on every frame a thumbnail is
    /// gazed.
    /// </summary>
    GameObject gazedContent;

    /// <summary>
    /// Latest raycast result; Update reads its collider, tag and point.
    /// </summary>
    RaycastHit hit;

    public GameObject ErrorPanelVR;
    public GameObject LoginErrorVR;
    public GameObject ContentErrorPanelVR;
    public GameObject ContentErrorPanelVR2;
    public GameObject RetryVR;
    public GameObject Button_ErrorPanelVR;
    public GameObject Button_ContentErrorPanelVR;
    public GameObject Button_ContentErrorPanelVR2;
    public GameObject Button_RetryVR_Retry;
    public GameObject Button_RetryVR_TOP;

    /// <summary>
    /// Fill images of the arrows, footer icons and close button. Their parent RectTransform size
    /// marks focus: 120 while gazed or active, and 100 or 90 at rest.
    /// </summary>
    public Image Arrow_R_Active;
    public Image Arrow_L_Active;
    public Image Home_Active;
    public Image Favo_Active;
    public Image History_Active;
    public Image Close_Active;

    public GameObject ReloadButton;
    public Text Header;

    public GameObject ThreeColumns;
    GameObject Collumn;
    GameObject Collumn2;
    GameObject Collumn3;
    GameObject Collumn4;
    /// <summary>
    /// Page index of ThreeColumns: page n shows children 4+4n to 7+4n, so the initial -1 shows
    /// children 0 to 3. The right arrow adds one and the left arrow subtracts one, while mode
    /// changes and reloads put it back to -1.
    /// </summary>
    int CollumnNun;
    /// <summary>
    /// Allows one page move per arrow dwell. The arrow cases clear it, and only a thumbnail gaze,
    /// the default case or the untagged branch set it again, so a second move needs the gaze to
    /// leave the arrow first.
    /// </summary>
    bool canScroll;

    public GameObject Reset;
    public Image Reset_Active;
    public Image InfoActive;

    public GameObject MenuPanel_VR;
    public GameObject LoadingPanelVR;

    /// <summary>
    /// Login token copied from LoginController in Start. Null means not logged in, which blocks the
    /// Favo and History lists and hides the right arrow outside Home.
    /// </summary>
    string token_val;

    /// <summary>
    /// Picture setting picked through the PS toggles: 0 low, 1 medium, 2 high. It is static so
    /// other scripts can read it.
    /// </summary>
    public static int PictureLevel;
    public GameObject PS_M;
    public GameObject PS_L;
    public GameObject PS_H;

    // Start is called before the first frame update
    void Start()
    {
        // The token is read once here, so later changes to LoginController.token_val are not seen
        // by this script.
        token_val = LoginController.token_val;
        DetailedPanelVR.SetActive(false);
        RetryVR.SetActive(false);
        ReloadButton.SetActive(true);
        // Starts in Home mode with the Home icon enlarged and full, matching the 120 size and full
        // fill the footer code uses for the active mode.
        Home_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
        Home_Active.fillAmount = 1f;
        Header.text = "Home";
        ModeVR = "Home";
        // Records the strip's start position and the first scroll targets; later scrolls measure
        // from iniposX instead.
        SiniposX = ThreeColumns.GetComponent<RectTransform>().localPosition;
        thumbArea_sizeX = ThreeColumns.GetComponent<RectTransform>().sizeDelta.x;
        iniposX = SiniposX;
        deltaMoveX_R = iniposX.x - deltaMoveX;
        deltaMoveX_L = iniposX.x + deltaMoveX;
        // The first page has nothing to its left.
        Arrow_L.SetActive(false);
        CollumnNun = -1;
        canScroll = true;
        PictureLevel = 1;
    }

    /// <summary>
    /// Runs each time the object is enabled; in Unity the first OnEnable comes before Start, so on
    /// that call SiniposX still holds the zero vector. It closes error panels, restarts both dwell
    /// timers, and refreshes the clock text and skybox.
    /// </summary>
    void OnEnable() {
        Reset.SetActive(false);
        RetryVR.SetActive(false);
        ErrorPanelVR.SetActive(false);
        LoginErrorVR.SetActive(false);
        ContentErrorPanelVR.SetActive(false);
        ContentErrorPanelVR2.SetActive(false);
        // With no network at enable time, the retry panel appears at once.
        if(Application.internetReachability == NetworkReachability.NotReachable) {
            RetryVR.SetActive(true);
        }
        timeCount = MaxTime;
        timeCount3 = MaxTime3;
        Target.SetActive(true);
        normaltarget.SetActive(true);
        Date.text = DateTime.Now.ToString("yyyy/MM/dd HH:mm");
        GetSkybox();
        // An empty ThreeColumns, as AllClear leaves it, means the list must be rebuilt. The screen
        // returns to Home, ContentController.SwitchHome reloads it, and the strip goes back to its
        // first page.
        if (ThreeColumns.HasChild() == false)
        {
            Arrow_R.SetActive(true);
            Home_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
            Home_Active.fillAmount = 1f;
            Header.text = "Home";
            ModeVR = "Home";
            ContentControllerObj.GetComponent<ContentController>().SwitchHome();
            thumbArea_sizeX = ThreeColumns.GetComponent<RectTransform>().sizeDelta.x;
            iniposX = SiniposX;
            deltaMoveX_R = iniposX.x - deltaMoveX;
            deltaMoveX_L = iniposX.x + deltaMoveX;
            Arrow_L.SetActive(false);
            footer.SetActive(true);
            ReloadButton.SetActive(true);
            CollumnNun = -1;
            PosInitialized();
        }
        LoadingPanelVR.SetActive(false);
        FocusReset();
    }
    // Update is called once per frame
    void Update()
    {
        if (_isScreenTouched) {
            FocusReset();
        }
        // The ray starts at Ccamera but points along MainCamera's forward direction.
        Ray ray = new Ray(Ccamera.transform.position, MainCamera.transform.forward);

        // Debug Rayを表示させる場合は下記のDebug.DrawLineを表現して、Canvasの2Dテストからビューの白いタマゴが見えるか確認。Game画面でも見れるんだけど、Sceneビューでも表示されてるから良く見てみて！
        if (Physics.Raycast(ray, out hit))
        {
            Debug.DrawLine(ray.origin, hit.point, Color.yellow);
            Debug.Log(hit.collider.gameObject.tag);
            // A tagged hit enters dwell handling and an untagged hit goes to the reset branch
            // below, while a miss leaves every timer and icon as it was.
            if (hit.collider.gameObject.tag != "Untagged")
            {
            normaltarget.SetActive(false);
            circlegauge.SetActive(true);
            gaugeCtrl = circlegauge.GetComponent<Image>();
            if (hit.collider.gameObject != dwellTarget)
            {
                // a new target waits its whole dwell time
                dwellTarget = hit.collider.gameObject;
                timeCount = MaxTime;
                timeCount3 = MaxTime3;
            }
            // Both timers run down together whatever the target, and each case reads only the one
            // it needs.
            timeCount -= Time.deltaTime;
            timeCount3 -= Time.deltaTime;
            if (loop == true)
            {
                // The step deltaTime/timeCount grows as the timer shrinks. With MaxTime 5 and loop
                // false, the summed steps reach 1 near timeCount 5/e ≈ 1.84, about 3.2 seconds in,
                // and Image.fillAmount stays clamped at 1 until the action fires at 4 seconds.
                gaugeCtrl.fillAmount -= 1 / timeCount * Time.deltaTime;
            }
            else if (loop == false)
            {
                gaugeCtrl.fillAmount += 1 / timeCount * Time.deltaTime;
            }

            // Each tag maps to one action. Most wait until their timer is below 1 and then restart
            // it, so the action does not repeat on the next frame.
            switch (hit.collider.gameObject.tag)
            {
                // Thumbnail: a full dwell opens the detail panel for the collider's parent object.
                case "tmbCollider":
                canScroll = true;
                Debug.Log(hit.collider.gameObject.tag);
                gazedContent = hit.collider.gameObject.transform.parent.gameObject;
                if (timeCount < 1f)
                {
                        Debug.Log("OK!");
                        currentContent = hit.collider.gameObject.transform.parent.gameObject;
                        Debug.Log(currentContent);
                        OpenDetailedPanel();
                        timeCount = MaxTime;
                        circlegauge.SetActive(false);
                    }
                    break;

                    // The close button uses timeCount3 and its own Close_Active fill in place of
                    // the circular gauge, which is hidden.
                    case "CloseCollider":
                    normaltarget.SetActive(false);
                    circlegauge.SetActive(false);
                    Close_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
                    Close_Active.fillAmount += 1 / timeCount3 * Time.deltaTime;
                    if (timeCount3 < 1f)
                        {
                            CloseDetailedPanel();
                            timeCount3 = MaxTime3;
                        }
                        break;

                    // The play button's parent turns a red highlight while gazed; the default and
                    // untagged branches set it back to dark grey.
                    case "PlayButton_Collider":
                    hit.collider.gameObject.transform.parent.GetComponent<Image>().color = new Color(1, 0.2f, 0.33f);
                    if (timeCount < 1f)
                        {
                            toVRContent();
                            timeCount = MaxTime;
                            circlegauge.SetActive(false);

                        }
                        break;

                    // Right arrow: its own fill grows over timeCount3 and the left arrow's fill is
                    // cleared.
                    case "Arrow_R":
                        normaltarget.SetActive(false);
                        circlegauge.SetActive(false);
                        Arrow_R_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
                        Arrow_L_Active.fillAmount = 0f;
                        Arrow_R_Active.fillAmount += 1 / timeCount3 * Time.deltaTime;
                        if (timeCount3 < 1f)
                        {
                            if (canScroll == true)
                            {
                                // Advances one page: ContentsActive shows the next four columns,
                                // then the strip jumps to deltaMoveX_R. Example: from CollumnNun
                                // -1 it becomes 0, and children 4 to 7 are shown.
                                CollumnNun++;
                                Debug.Log("CCC" + CollumnNun);
                                ContentsActive();
                                ThreeColumns.GetComponent<RectTransform>().localPosition = new Vector3(deltaMoveX_R, 0, 0);
                                canScroll = false;
                                Arrow_L.SetActive(true);
                            }
                            // The new position becomes the base for later scrolls. However,
                            // deltaMoveX_R and deltaMoveX_L are only recomputed in the untagged
                            // branch, Start, OnEnable and ContentReload.
                            iniposX = ThreeColumns.GetComponent<RectTransform>().localPosition;
                            timeCount3 = MaxTime3;
                            Arrow_R_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                            canScroll = false;
                        }
                    break;

                    // Left arrow mirrors the right one. Reaching SiniposX hides the left arrow,
                    // and the Vector3 comparison matches only when SiniposX has y and z of zero,
                    // because the new position always has them zero.
                    case "Arrow_L":
                        normaltarget.SetActive(false);
                        circlegauge.SetActive(false);
                        Arrow_L_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
                        Arrow_R_Active.fillAmount = 0f;
                        Arrow_L_Active.fillAmount += 1 / timeCount3 * Time.deltaTime;
                        if (timeCount3 < 1f)
                        {
                            if (canScroll == true)
                            {
                                CollumnNun--;
                                ContentsActive();
                                ThreeColumns.GetComponent<RectTransform>().localPosition = new Vector3(deltaMoveX_L, 0, 0);
                                canScroll = false;
                                if (ThreeColumns.GetComponent<RectTransform>().localPosition == SiniposX)
                                {
                                    Arrow_L.SetActive(false);
                                }
                            }
                            iniposX = ThreeColumns.GetComponent<RectTransform>().localPosition;
                            timeCount3 = MaxTime3;
                            Arrow_L_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                            canScroll = false;
                            // The right arrow is shown after any left move, even if an end column
                            // had hidden it.
                            Arrow_R.SetActive(true);
                        }
                    break;

                    // A mode icon reacts only when its mode is not already active. A full dwell
                    // switches ModeVR and the header, reloads, and shrinks and empties the other
                    // two icons.
                    case "HomeCollider":
                    normaltarget.SetActive(false);
                    circlegauge.SetActive(false);
                    if (ModeVR != "Home")
                        {
                            CollumnNun = -1;
                            Home_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
                            Home_Active.fillAmount += 1 / timeCount3 * Time.deltaTime;
                        if (timeCount3 < 1f)
                            {
                                timeCount3 = MaxTime3;
                                CollumnNun = -1;
                                Header.text = "Home";
                                ModeVR = "Home";
                                LoginErrorVR.SetActive(false);
                                ContentReload();
                                Favo_Active.fillAmount = 0f;
                                History_Active.fillAmount = 0f;
                                Favo_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                                History_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                            }
                        }
                        break;
                    case "FavoCollider":
                    normaltarget.SetActive(false);
                    circlegauge.SetActive(false);
                    if (ModeVR != "Favo")
                        {
                            CollumnNun = -1;
                            Favo_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
                            Favo_Active.fillAmount += 1 / timeCount3 * Time.deltaTime;
                        if (timeCount3 < 1f)
                            {
                                timeCount3 = MaxTime3;
                                CollumnNun = -1;
                                Header.text = "お気に入り";
                                ModeVR = "Favo";
                                // Favourites need a login token. Without one, LoginErrorVR is
                                // shown and both arrows are hidden instead of loading.
                                if (token_val != null)
                                {
                                    LoginErrorVR.SetActive(false);
                                    ContentReload();
                                }
                                else
                                {
                                    LoginErrorVR.SetActive(true);
                                    Arrow_L.SetActive(false);
                                    Arrow_R.SetActive(false);
                                }
                                Home_Active.fillAmount = 0f;
                                History_Active.fillAmount = 0f;
                                Home_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                                History_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                            }
                        }
                        break;
                    case "HistoryCollider":
                    normaltarget.SetActive(false);
                    circlegauge.SetActive(false);
                    if (ModeVR != "History")
                        {
                            CollumnNun = -1;
                            History_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
                            History_Active.fillAmount += 1 / timeCount3 * Time.deltaTime;
                        if (timeCount3 < 1f)
                            {
                                timeCount3 = MaxTime3;
                                CollumnNun = -1;
                                Header.text = "閲覧履歴";
                                ModeVR = "History";
                                // Same login rule as favourites: no token shows the login error in
                                // place of the list.
                                if (token_val != null)
                                {
                                    LoginErrorVR.SetActive(false);
                                    ContentReload();
                                }
                                else
                                {
                                    LoginErrorVR.SetActive(true);
                                    Arrow_L.SetActive(false);
                                    Arrow_R.SetActive(false);
                                }
                                Favo_Active.fillAmount = 0f;
                                Home_Active.fillAmount = 0f;
                                Favo_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                                Home_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                            }
                        }
                        break;
                    // Reload button: tinted while gazed, and a full dwell runs ContentReload,
                    // which returns the strip to its first page.
                    case "ContentReloadCollider":
                    hit.collider.gameObject.transform.parent.GetComponent<Image>().color = new Color(1, 0.2f, 0.33f);
                    if (timeCount < 1f)
                        {
                            ContentReload();
                            timeCount = MaxTime;
                        }
                        break;
                    // Flips the parent Toggle, then lets ContentController.OnClick_regF act on the
                    // new state. The gauge is emptied and the plain reticle shown, and the gauge
                    // stays visible.
                    case "FavoButton_Collider":
                        if (timeCount < 1f)
                        {
                            if (!hit.collider.gameObject.transform.parent.GetComponent<Toggle>().isOn)
                            {
                                hit.collider.gameObject.transform.parent.GetComponent<Toggle>().isOn = true;
                            } else
                            {
                                hit.collider.gameObject.transform.parent.GetComponent<Toggle>().isOn = false;
                            }
                            ContentControllerObj.GetComponent<ContentController>().OnClick_regF();
                            timeCount = MaxTime;
                            gaugeCtrl.fillAmount = 0f;
                            normaltarget.SetActive(true);
                        }
                        break;

                    case "HomeObject":
                        if (timeCount < 1f)
                        {
                            FocusReset();
                            Debug.Log("Reseeeeet");
                            timeCount = MaxTime;
                            circlegauge.SetActive(false);
                        }
                        break;

                    case "toTOPCollider":
                    hit.collider.gameObject.transform.parent.GetComponent<Image>().color = new Color(1, 0.2f, 0.33f);
                    if (timeCount < 1f)
                        {
                            toTOP();
                            timeCount = MaxTime;
                            circlegauge.SetActive(false);
                        }
                        break;

                    case "ErrorPanelCloseCollider":
                    hit.collider.gameObject.transform.parent.GetComponent<Image>().color = new Color(1, 0.2f, 0.33f);
                    if (timeCount < 1f)
                        {
                            CloseErrorPanel();
                            timeCount = MaxTime;
                            circlegauge.SetActive(false);
                    }
                        break;

                    case "RetryCollider":
                    hit.collider.gameObject.transform.parent.GetComponent<Image>().color = new Color(1, 0.2f, 0.33f);
                    if (timeCount < 1f)
                        {
                            Retry();
                            timeCount = MaxTime;
                            circlegauge.SetActive(false);
                    }
                    break;

                    // Load more: the loading panel covers the wait, and Reveal runs three seconds
                    // later to show the current page and hide the panel. Arrow_R is shown first so
                    // Reveal can hide it again if an end column is on the page.
                    case "LoadMoreCollider":
                        if (timeCount < 1f)
                        {
                            LoadingPanelVR.SetActive(true);
                            ContentControllerObj.GetComponent<ContentController>().OnClick_LoadMore();
                            Arrow_R.SetActive(true);
                            timeCount = MaxTime;
                            circlegauge.SetActive(false);
                            Invoke("Reveal", 3f);
                        }
                    break;

                    // The info icon grows to 50 while gazed and fills with timeCount; a full dwell
                    // opens the menu and shrinks it to 40.
                    case "InfoCollider":
                    InfoActive.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
                    InfoActive.fillAmount += 1 / timeCount *  Time.deltaTime;
                    if (timeCount < 1f)
                        {
                            OpenMenu();
                            timeCount = MaxTime;
                            InfoActive.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 40);
                        }
                        break;

                    // Reset target: a full dwell calls FocusReset, then shrinks, empties and hides
                    // the Reset control.
                    case "ResetCollider":
                    normaltarget.SetActive(false);
                    circlegauge.SetActive(false);
                    if (timeCount < 1f)
                        {
                            FocusReset();
                            timeCount = MaxTime;
                            Reset_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                            Reset.SetActive(false);
                            Reset_Active.fillAmount = 0f;
                        }
                    break;

                    // Picture toggles: a full dwell stores the level in PictureLevel and turns the
                    // matching toggle on.
                    case "PS_Medi_Collider":
                        if (timeCount < 1f)
                        {
                            PictureLevel = 1;
                            PS_M.GetComponent<Toggle>().isOn = true;
                            timeCount = MaxTime;
                            circlegauge.SetActive(false);
                        }
                    break;
                    case "PS_Low_Collider":
                        if (timeCount < 1f)
                        {
                            PictureLevel = 0;
                            PS_L.GetComponent<Toggle>().isOn = true;
                            timeCount = MaxTime;
                            circlegauge.SetActive(false);
                        }
                    break;
                    case "PS_High_Collider":
                        if (timeCount < 1f)
                        {
                            PictureLevel = 2;
                            PS_H.GetComponent<Toggle>().isOn = true;
                            timeCount = MaxTime;
                            circlegauge.SetActive(false);
                        }
                    break;

                    // Any other tag is handled like resting on nothing actionable. Timers, scroll
                    // permission, arrow and close fills, the inactive mode icons and button
                    // colours return to rest, and the plain reticle replaces the gauge.
                    default:
                        timeCount = MaxTime;
                        timeCount3 = MaxTime3;
                        canScroll = true;
                        Arrow_R_Active.fillAmount = 0f;
                        Arrow_L_Active.fillAmount = 0f;
                        Arrow_R_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                        Arrow_L_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                        Reset_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                        Close_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                        Close_Active.fillAmount = 0f;
                        // Only the two icons of the inactive modes are cleared, so the active mode
                        // keeps its enlarged, full icon.
                        switch (ModeVR)
                        {
                            case "Home":
                                Favo_Active.fillAmount = 0f;
                                History_Active.fillAmount = 0f;
                                Favo_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                                History_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                                break;
                            case "Favo":
                                Home_Active.fillAmount = 0f;
                                History_Active.fillAmount = 0f;
                                Home_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                                History_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                                break;
                            case "History":
                                Favo_Active.fillAmount = 0f;
                                Home_Active.fillAmount = 0f;
                                Favo_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                                Home_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                                break;
                        }

                        ReloadButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                        FHomeButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                        FHistoryButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                        FSearchButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                        FFavoButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                        CloseButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                        PlayButton.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                        Button_ErrorPanelVR.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                        Button_ContentErrorPanelVR.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                        Button_ContentErrorPanelVR2.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                        Button_RetryVR_Retry.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                        Button_RetryVR_TOP.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                        normaltarget.SetActive(true);
                        circlegauge.SetActive(false);
                        gaugeCtrl = circlegauge.GetComponent<Image>();
                        gaugeCtrl.fillAmount = 0f;
                        break;
                }
            }
            else
            {
                // Untagged hit: same reset as the default case, except that Reset_Active and
                // FFavoButton are left alone and the scroll targets are recomputed from iniposX.
                timeCount = MaxTime;
                timeCount3 = MaxTime3;
                canScroll = true;
                Arrow_R_Active.fillAmount = 0f;
                Arrow_L_Active.fillAmount = 0f;
                Arrow_R_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                Arrow_L_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                Close_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
                Close_Active.fillAmount = 0f;
                switch (ModeVR)
                {
                    case "Home":
                        Favo_Active.fillAmount = 0f;
                        History_Active.fillAmount = 0f;
                        Favo_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                        History_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                        break;
                    case "Favo":
                        Home_Active.fillAmount = 0f;
                        History_Active.fillAmount = 0f;
                        Home_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                        History_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                        break;
                    case "History":
                        Favo_Active.fillAmount = 0f;
                        Home_Active.fillAmount = 0f;
                        Favo_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                        Home_Active.transform.parent.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(90, 90);
                        break;
                }

                ReloadButton.GetComponent<Image>().color = new Color(1,1,1,1);
                FHomeButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                FHistoryButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                FSearchButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                CloseButton.GetComponent<Image>().color = new Color(1, 1, 1, 1);
                PlayButton.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                Button_ErrorPanelVR.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                Button_ContentErrorPanelVR.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                Button_ContentErrorPanelVR2.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                Button_RetryVR_Retry.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                Button_RetryVR_TOP.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
                normaltarget.SetActive(true);
                circlegauge.SetActive(false);
                gaugeCtrl = circlegauge.GetComponent<Image>();
                gaugeCtrl.fillAmount = 0f;
                // Recomputing here lets the next arrow dwell move one more page from the current
                // position; see deltaMoveX_R for a worked example.
                deltaMoveX_R = iniposX.x - deltaMoveX;
                deltaMoveX_L = iniposX.x + deltaMoveX;

            }
        }
    }
    /// <summary>
    /// Leaves the list for playback. It hides VRMode, restores the list UI through
    /// CloseDetailedPanel, then calls ContentController.Onclick_toNext.
    /// </summary>
    public void toVRContent()
    {
        VRMode.SetActive(false);
        CloseDetailedPanel();
        ContentControllerObj.GetComponent<ContentController>().Onclick_toNext();
    }

    /// <summary>
    /// While the detail panel is shown, reload, footer and arrows are hidden. The picture setting
    /// goes back to medium before ContentController receives currentContent.
    /// </summary>
    public void OpenDetailedPanel()
    {
        ReloadButton.SetActive(false);
        footer.SetActive(false);
        resetPictureSetting();
        DetailedPanelVR.SetActive(true);
        Arrow_L.SetActive(false);
        Arrow_R.SetActive(false);
        ContentControllerObj.GetComponent<ContentController>().Onclick_toSelect_VR(currentContent);
    }
    /// <summary>
    /// Restores the list UI. Arrow_R is shown before Reveal runs, so Reveal can hide it again when
    /// the current page holds a LoadMoreVR(Clone) or end column.
    /// </summary>
    public void CloseDetailedPanel()
    {
        ReloadButton.SetActive(true);
        footer.SetActive(true);
        DetailedPanelVR.SetActive(false);
        // The left arrow shows only when the strip is away from its start position.
        if (ThreeColumns.GetComponent<RectTransform>().localPosition == SiniposX)
        {
            Arrow_L.SetActive(false);
        } else
        {
            Arrow_L.SetActive(true);
        }
        Arrow_R.SetActive(true);
        Reveal();
    }

    /// <summary>
    /// Hands navigation to the top screen over to ContentController.
    /// </summary>
    public void toTOP()
    {
        ContentControllerObj.GetComponent<ContentController>().OnClick_toTop();
    }

    /// <summary>
    /// Puts the strip back at its start, closes content error panels, asks ContentController to
    /// retry, then lets CloseErrorPanel restore the list UI.
    /// </summary>
    public void Retry()
    {
        ThreeColumns.GetComponent<RectTransform>().localPosition = SiniposX;
        ContentControllerObj.GetComponent<ContentController>().CloseContentErrorPanel();
        ContentControllerObj.GetComponent<ContentController>().OnClick_retry();
        CloseErrorPanel();
    }

    public void CloseErrorPanel()
    {
        RetryVR.SetActive(false);
        ErrorPanelVR.SetActive(false);
        LoginErrorVR.SetActive(false);
        ContentErrorPanelVR.SetActive(false);
        ContentErrorPanelVR2.SetActive(false);
        // While the detail panel is open, footer and arrows stay hidden; otherwise the list UI
        // returns as in CloseDetailedPanel.
        if (DetailedPanelVR.activeSelf == false)
        {
            footer.SetActive(true);
            ReloadButton.SetActive(true);
            if (ThreeColumns.GetComponent<RectTransform>().localPosition == SiniposX)
            {
                Arrow_L.SetActive(false);
            }
            else
            {
                Arrow_L.SetActive(true);
            }
            Arrow_R.SetActive(true);
            Reveal();
        }
        ContentControllerObj.GetComponent<ContentController>().CloseContentErrorPanel();
    }

    public void FocusReset()
    {
    }

    /// <summary>
    /// Returns to the first page: CollumnNun -1, the strip at SiniposX and fresh scroll targets. It
    /// then asks FooterController to reload the list.
    /// </summary>
    public void ContentReload()
    {
        ThreeColumns.GetComponent<RectTransform>().localPosition = SiniposX;
        Debug.Log("SiniposXReload" + SiniposX);
        CollumnNun = -1;
        iniposX = SiniposX;
        deltaMoveX_R = iniposX.x - deltaMoveX;
        deltaMoveX_L = iniposX.x + deltaMoveX;
        Arrow_L.SetActive(false);
        // The right arrow shows when logged in, or in Home without a login; Favo or History
        // without a token hides it.
        if (token_val != null) {
            Arrow_R.SetActive(true);
        } else if (token_val == null && ModeVR == "Home") {
            Arrow_R.SetActive(true);
        } else {
            Arrow_R.SetActive(false);
        }
        FooterController.GetComponent<FooterController>().OnClick_Reload();
    }
    /// <summary>
    /// First hides the children of every column in ThreeColumns, then shows the four columns of
    /// page CollumnNun with their children and grandchildren. ThreeColumns must have at least
    /// 8+4×CollumnNun children, or GetChild throws.
    /// </summary>
    public void ContentsActive()
    {
        foreach (Transform Collumn in ThreeColumns.transform)
        {
            foreach (Transform child in Collumn)
            {
                child.gameObject.SetActive(false);
            }
        }
        Collumn = ThreeColumns.transform.GetChild(4 + 4 * CollumnNun).gameObject;
        // A LoadMoreVR(Clone) or end column hides the right arrow, since no page follows. Only the
        // page's first column is also activated itself.
        if (Collumn.gameObject.name == "LoadMoreVR(Clone)" || Collumn.gameObject.name == "end")
        {
            Arrow_R.SetActive(false);
            Collumn.SetActive(true);
        }
        foreach (Transform child in Collumn.transform)
        {
            child.gameObject.SetActive(true);
            foreach (Transform child2 in child.transform)
            {
                child2.gameObject.SetActive(true);
            }
        }
        Collumn2 = ThreeColumns.transform.GetChild(5 + 4 * CollumnNun).gameObject;
        if (Collumn2.gameObject.name == "LoadMoreVR(Clone)" || Collumn2.gameObject.name == "end")
        {
            Arrow_R.SetActive(false);
        }
        foreach (Transform child in Collumn2.transform)
        {
            child.gameObject.SetActive(true);
            foreach (Transform child2 in child.transform)
            {
                child2.gameObject.SetActive(true);
            }
        }

        Collumn3 = ThreeColumns.transform.GetChild(6 + 4 * CollumnNun).gameObject;
        if (Collumn3.gameObject.name == "LoadMoreVR(Clone)" || Collumn3.gameObject.name == "end")
        {
            Arrow_R.SetActive(false);
        }
        foreach (Transform child in Collumn3.transform)
        {
            child.gameObject.SetActive(true);
            foreach (Transform child2 in child.transform)
            {
                child2.gameObject.SetActive(true);
            }
        }

        Collumn4 = ThreeColumns.transform.GetChild(7 + 4 * CollumnNun).gameObject;
        if (Collumn4.gameObject.name == "LoadMoreVR(Clone)" || Collumn4.gameObject.name == "end")
        {
            Arrow_R.SetActive(false);
        }
        foreach (Transform child in Collumn4.transform)
        {
            child.gameObject.SetActive(true);
            foreach (Transform child2 in child.transform)
            {
                child2.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// Does the same four-column activation as ContentsActive without first hiding other pages,
    /// then hides the loading panel. It runs after load-more and when panels close.
    /// </summary>
    public void Reveal()
    {

        Collumn = ThreeColumns.transform.GetChild(4 + 4 * CollumnNun).gameObject;
        if (Collumn.gameObject.name == "LoadMoreVR(Clone)" || Collumn.gameObject.name == "end")
        {
            Arrow_R.SetActive(false);
        }
        foreach (Transform child in Collumn.transform)
        {
            child.gameObject.SetActive(true);
            foreach (Transform child2 in child.transform)
            {
                child2.gameObject.SetActive(true);
            }
        }
        Collumn2 = ThreeColumns.transform.GetChild(5 + 4 * CollumnNun).gameObject;
        if (Collumn2.gameObject.name == "LoadMoreVR(Clone)" || Collumn2.gameObject.name == "end")
        {
            Arrow_R.SetActive(false);
        }
        foreach (Transform child in Collumn2.transform)
        {
            child.gameObject.SetActive(true);
            foreach (Transform child2 in child.transform)
            {
                child2.gameObject.SetActive(true);
            }
        }

        Collumn3 = ThreeColumns.transform.GetChild(6 + 4 * CollumnNun).gameObject;
        if (Collumn3.gameObject.name == "LoadMoreVR(Clone)" || Collumn3.gameObject.name == "end")
        {
            Arrow_R.SetActive(false);
        }
        foreach (Transform child in Collumn3.transform)
        {
            child.gameObject.SetActive(true);
            foreach (Transform child2 in child.transform)
            {
                child2.gameObject.SetActive(true);
            }
        }

        Collumn4 = ThreeColumns.transform.GetChild(7 + 4 * CollumnNun).gameObject;
        if (Collumn4.gameObject.name == "LoadMoreVR(Clone)" || Collumn4.gameObject.name == "end")
        {
            Arrow_R.SetActive(false);
        }
        foreach (Transform child in Collumn4.transform)
        {
            child.gameObject.SetActive(true);
            foreach (Transform child2 in child.transform)
            {
                child2.gameObject.SetActive(true);
            }
        }
        LoadingPanelVR.SetActive(false);
    }

    /// <summary>
    /// Destroys the container's children, which Unity removes at the end of the frame, then reloads
    /// the list for ModeVR through FooterController. An unknown mode only clears.
    /// </summary>
    public void ReloadCntents(GameObject container)
    {
        foreach (Transform child in container.transform)
        {
            Destroy(child.gameObject);
        }
        switch (ModeVR)
        {
            case "Home":
                FooterController.GetComponent<FooterController>().OnClick_Home();
                break;
            case "Favo":
                FooterController.GetComponent<FooterController>().OnClick_Favo();
                break;
            case "History":
                FooterController.GetComponent<FooterController>().OnClick_History();
                break;
        }
    }

    /// <summary>
    /// Empties ThreeColumns, closes the detail panel and disables this object. When it is enabled
    /// again, OnEnable rebuilds Home if the strip is empty.
    /// </summary>
    public void AllClear()
    {
        foreach (Transform child in ThreeColumns.transform)
        {
            Destroy(child.gameObject);
        }
        DetailedPanelVR.SetActive(false);
        Debug.Log("Deleeeeeete");
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Swaps the circular gauge for the menu panel.
    /// </summary>
    public void OpenMenu()
    {
        circlegauge.SetActive(false);
        MenuPanel_VR.SetActive(true);
    }

    /// <summary>
    /// Moves the strip back to the captured start without changing CollumnNun or the scroll
    /// targets.
    /// </summary>
    public void PosInitialized()
    {
        ThreeColumns.GetComponent<RectTransform>().localPosition = SiniposX;
    }
    /// <summary>
    /// Sets the toggles to medium and applies quality level 1, with expensive changes such as
    /// anti-aliasing applied at once.
    /// </summary>
    public void resetPictureSetting()
    {
        PS_M.GetComponent<Toggle>().isOn = true;
        PS_L.GetComponent<Toggle>().isOn = false;
        PS_H.GetComponent<Toggle>().isOn = false;
        QualitySettings.SetQualityLevel(1, true);
    }

    /// <summary>
    /// Picks the skybox by local hour: 5–7 Twilight, 17–18 Sunset, 19–23 and 0–4 Night, and other
    /// hours, 8–16, Afternoon. Example: 16:59 gives Afternoon and 17:00 gives Sunset.
    /// </summary>
    public void GetSkybox()
    {
        // The hour is matched as text, so each case label is a whole-hour string without leading
        // zeros.
        switch (DateTime.Now.Hour.ToString())
        {
            case "5":
            case "6":
            case "7":
            RenderSettings.skybox = Twilight;
                break;
            case "17":
            case "18":
            RenderSettings.skybox = Sunset;
            break;
            case "19":
            case "20":
            case "21":
            case "22":
            case "23":
            case "24":
            case "0":
            case "1":
            case "2":
            case "3":
            case "4":
            RenderSettings.skybox = Night;
            break;
            default:
            RenderSettings.skybox = Afternoon;
            break;
        }
    }
}
