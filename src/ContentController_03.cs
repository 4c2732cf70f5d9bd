/*
 * Runs the content viewer scene and its timed content actions. Start copies the content name, id,
 * controller flag and picture level from other controllers, sets up the non-VR screen with a
 * fade-in, and applies the quality level. Each frame, Update reads the Escape and joystick keys
 * and picks a canvas scale from the screen DPI. The public action methods take string arguments,
 * parse them with the invariant culture, wait the given delay in a coroutine, and then act either
 * on a child found by name under instantiateRoot or on the camera. The static VRCameraMoving and
 * VRCameraRotating flags tell other code when a camera action is running. Leaving goes through
 * Onclick_toHome or OnLeftRoom, which unload the asset bundles and the "03_Content" scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SpatialTracking;
using UnityEngine.UI;
using UnityEngine.Video;
using VRCube;

public class ContentController_03 : MonoBehaviourPunCallbacks {
    public GameObject Ccamera;
    public GameObject Dlight;

    public GameObject NormalMode;
    public GameObject MenuPanel;

    public GameObject MainCamera;
    public GameObject VRCamGroup;
    public GameObject LeftCamera;
    public GameObject RightCamera;
    public GameObject VRMode;
    public GameObject RayController_03;

    public GameObject Info;

    public Text contentTitle;

    public GameObject ExitDialog;

    public GameObject InstantiateParent;

    private GameObject instantiateRoot;
    /// <summary>
    /// Root under which action targets are looked up by name; Start sets it to InstantiateParent.
    /// </summary>
    private AsyncOperation async;

    //Content
    public static string contentName;
    /// <summary>
    /// Copied from ContentController in Start; Transition overwrites it with the new id, and Reload
    /// reloads whatever id it holds.
    /// </summary>
    public static string contentId;
    /// <summary>
    /// True when a controller is in use; Start and ControllerCK use it to choose which movement
    /// components and guides are on.
    /// </summary>
    public static bool controller;

    public GameObject XRController;
    private bool isVR;
    public GameObject ViewerController;

    [SerializeField] private float fadeInTime;

    [SerializeField] private GameObject FadeInPanel;
    private Image image;

    //Gryo
    public static bool VRCameraMoving;
    public static bool VRCameraRotating;

    //NR_Camera
    public GameObject NRResetButton;

    //Controller
    public GameObject ActionController;
    public GameObject JoyController;

    //UpDown
    public GameObject UpDown;

    public GameObject UpDownController;

    //GyroSwitch
    public GameObject GyroSwitch;

    //KeyGuide
    public GameObject KeyGuide;

    public GameObject KeyGuide_Dummy;

    //DPI_SCALER
    private float dpi;
    private CanvasScaler scaler;
    public GameObject zoomGuide;

    /// <summary>
    /// Passed to QualitySettings.SetQualityLevel as an index into the project's quality levels.
    /// </summary>
    public static int PictureLevel;
    public GameObject ScreenShotButton;

    //Function
    private Coroutine _Ex_Appear;
    private Coroutine _Ex_DisAppear;
    private Coroutine _Movement;
    private Coroutine _Ex_Rotation;
    private Coroutine _Ex_Transforming;
    private Coroutine _Ex_Open_Link;
    private Coroutine _Ex_Animation_2;
    private Coroutine _Ex_BlendShape;
    private Coroutine _Ex_SoundEffect;
    private Coroutine _Ex_Transition;

    string[] controllerName;

    //Avatar
    public GameObject AvatarController;

    public GameObject Participants_Root;
    string displayName;
    /// <summary>
    /// Set when a camera action turns third-person view off for a networked session, so that the
    /// end of Movement or Ex_Rotation can turn it back on.
    /// </summary>
    bool isTempViewChange;

    public GameObject ChatController;

    //Chat
    public GameObject ChatPanel;

    string ControllerName;

    private void Awake() {
        // ConstantPixelSize is needed because the canvas then uses scaleFactor, which Update sets
        // from the DPI.
        scaler = NormalMode.GetComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
    }

    private void Start() {
        Data.Instance.referer = SceneManager.GetActiveScene().name;
        ExitDialog.SetActive(false);
        contentName = ContentController.contentName;
        contentId = ContentController.contentId;
        contentTitle.text = contentName;
        controller = ContentController.controller;
        // Applies the controller flag to the Move components, the key guides and the zoom guide
        // before anything else reads them.
        ControllerCK(controller);
        VRCameraMoving = false;
        VRCameraRotating = false;
        // Keeps the screen awake while content plays.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        VRCheck();
        if (isVR == false) {
            NormalMode.SetActive(true);
            MenuPanel.SetActive(false);
            MainCamera.GetComponent<SceneViewCamera>().enabled = true;
            VRMode.SetActive(false);
            RayController_03.SetActive(false);
            FadeInPanel.SetActive(true);
            image = FadeInPanel.GetComponent<Image>();
            // FadeIn lowers alpha in steps of 0.1, about ten steps, so the total time is divided
            // by ten. For example, fadeInTime 2 gives 0.2 s per step and roughly 2 s in all.
            fadeInTime = 1.0f * fadeInTime / 10.0f;
            StartCoroutine("FadeIn");
        }
        else {
            VRMode.SetActive(true);
            NormalMode.SetActive(false);
        }

        instantiateRoot = InstantiateParent;

        if (isVR) {
            PictureLevel = RayController.PictureLevel;
        }
        else {
            PictureLevel = ContentController.PictureLevel;
        }

        Debug.Log("PictureSetting" + PictureLevel);
        QualitySettings.SetQualityLevel(PictureLevel);

        displayName = LoginController.displayName;
        // A fixed guest name keeps the PlayerPrefs key below usable when nobody is logged in.
        if (displayName == null) {
            displayName = "ゲストさん";
        }

        // The controller setting is stored per display name, e.g. under the key
        // "<name>ControllerSetting", and defaults to "Xbox".
        ControllerName = PlayerPrefs.GetString(displayName + "ControllerSetting", "Xbox");
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            VRCheck();
            if (isVR == false) {
                // Escape first closes an open menu and gives camera control back to
                // SceneViewCamera; only when no menu is open does it leave the content.
                if (MenuPanel.activeSelf) {
                    MenuPanel.SetActive(false);
                    MainCamera.GetComponent<SceneViewCamera>().enabled = true;
                }
                else {
                    Onclick_toHome();
                }
            }
        }

        if (Input.GetKeyDown("joystick button 3")) {
            VRCheck();
            if (isVR) {
                RayController_03.GetComponent<RayController_03>().FocusReset();
            }
            else {
                MainCamera.GetComponent<ObjCtrl>().OnClick_FocusReset_ObjCtrl();
            }

            Debug.Log("△");
        }

        if (Input.GetKeyDown("joystick button 4")) {
            Onclick_toHome();
            Debug.Log("L1");
        }

        // Thresholds: below 112 dpi (140 × 0.8) the scale is 0.5, from 112 up to 143 it is 0.75,
        // otherwise 1.0. For example, 96 dpi gives 0.5, 120 gives 0.75 and 160 gives 1.0. Unity
        // reports 0 when the DPI is unknown, which falls into the 0.5 case.
        float dpi = Screen.dpi;
        if (dpi < 140 * 0.8) {
            scaler.scaleFactor = 0.5f;
        }
        else if (dpi < 143 && dpi >= 140 * 0.8) {
            scaler.scaleFactor = 0.75f;
        }
        else {
            scaler.scaleFactor = 1.0f;
        }
    }

    //UI ONCLICK EVENT

    //HOMEボタンを押したら
    public void Onclick_toHome() {
        // Movement and camera scripts are turned off first so that no input moves the camera while
        // the scene unloads.
        MainCamera.GetComponent<Move>().enabled = false;
        VRCamGroup.GetComponent<Move>().enabled = false;
        MainCamera.GetComponent<SceneViewCamera>().enabled = false;
        if (ChatController.activeSelf) {
            ChatController.GetComponent<ChatManager>().ChatDisconnect();
        }

        // Both branches set the orientation, unload all bundles and unload "03_Content"; the
        // connected branch also disconnects from Photon first.
        if (PhotonNetwork.IsConnectedAndReady) {
            PhotonNetwork.Disconnect();
            VRCheck();
            if (isVR == false) {
                MenuPanel.SetActive(false);
                Screen.orientation = ScreenOrientation.Portrait;
            }
            else {
                Screen.orientation = ScreenOrientation.LandscapeRight;
            }

            // Passing true also unloads the objects already loaded from the bundles.
            AssetBundle.UnloadAllAssetBundles(true);
            

            SceneManager.UnloadSceneAsync("03_Content");
        }
        else {
            VRCheck();
            if (isVR == false) {
                MenuPanel.SetActive(false);
                Screen.orientation = ScreenOrientation.Portrait;
            }
            else {
                Screen.orientation = ScreenOrientation.LandscapeRight;
            }

            AssetBundle.UnloadAllAssetBundles(true);
            SceneManager.UnloadSceneAsync("03_Content");
        }
    }

    /// <summary>
    /// Photon callback for leaving a room; it also frees unused assets before unloading the bundles
    /// and the scene.
    /// </summary>
    public override void OnLeftRoom() {
        Resources.UnloadUnusedAssets();
        AssetBundle.UnloadAllAssetBundles(true);
        SceneManager.UnloadSceneAsync("03_Content");
    }

    public void VRCheck() {
        // Callers read isVR right after calling this.
        isVR = false;
    }

    IEnumerator FadeIn() {
        // Alpha goes 1.0, 0.9, … down to about 0, with one wait of fadeInTime per step; the panel
        // is hidden at the end so it no longer blocks the view.
        for (float i = 1.0f; i >= 0.0f; i -= 0.1f) {
            image.color = new Color(0.2f, 0.2f, 0.2f, i);
            yield return new WaitForSeconds(fadeInTime);
        }

        FadeInPanel.SetActive(false);
    }

    //Appear
    public void Appear(string obj, string Itime) {
        _Ex_Appear = StartCoroutine(Ex_Appear(obj, Itime));
    }

    /// <summary>
    /// If no child under the root has that name, nothing happens after the wait.
    /// </summary>
    IEnumerator Ex_Appear(string obj, string Itime) {
        float Intime = float.Parse(Itime, CultureInfo.InvariantCulture);
        yield return new WaitForSeconds(Intime);
        GameObject Tobj = instantiateRoot.transform.Find(obj)?.gameObject;
        if (Tobj != null) {
            Tobj.SetActive(true);
        }
    }


    //DisAppear
    public void DisAppear(string obj, string Itime) {
        _Ex_DisAppear = StartCoroutine(Ex_DisAppear(obj, Itime));
    }

    IEnumerator Ex_DisAppear(string obj, string Itime) {
        float Intime = float.Parse(Itime, CultureInfo.InvariantCulture);
        yield return new WaitForSeconds(Intime);
        GameObject Tobj = instantiateRoot.transform.Find(obj)?.gameObject;
        if (Tobj != null) {
            Tobj.SetActive(false);
        }

        // A video object's player on its "Plane" child is stopped so hidden videos don't keep
        // playing.
        if (Tobj != null && Tobj.GetComponent<VideoController>() != null) {
            Tobj.transform.Find("Plane").gameObject.GetComponent<VideoPlayer>().Stop();
        }

        if (Tobj != null && Tobj.GetComponent<S_VideoController>()) {
            GameObject Plane = Tobj.transform.Find("360").gameObject;
            VideoPlayer vp = Plane.GetComponent<VideoPlayer>();
        }
    }


    //Moving
    public void Moving(string obj, string x, string y, string z, string time, string Itime) {
        GameObject Tobj;
        float posx, posy, posz;
        posx = float.Parse(x, CultureInfo.InvariantCulture);
        posy = float.Parse(y, CultureInfo.InvariantCulture);
        posz = float.Parse(z, CultureInfo.InvariantCulture);
        float duration = float.Parse(time, CultureInfo.InvariantCulture);
        // "VRCamera" is a reserved name that always resolves to Ccamera rather than to a content
        // child.
        if (obj == "VRCamera") {
            // With third-person view on in a Photon session, the own view is switched off for the
            // move, and isTempViewChange lets Movement restore it.
            if (PlayerPrefs.GetString("ThirdParsonView") == "ON") {
                Tobj = Ccamera;
                //リモートならオーナー以外は見えないので自身の３人称視点を一旦解除
                if (PhotonNetwork.IsConnectedAndReady) {
                    isTempViewChange = true;
                    AvatarController.GetComponent<AvatarController>().ThirdPersonView(false);
                }
            }
            else {
                VRCheck();
                if (isVR) {
                    Tobj = Ccamera;
                }
                else {
                    Tobj = Ccamera;
                }
            }

            _Movement = StartCoroutine(Movement(Tobj, posx, posy, posz, duration, Itime));
        }
        else {
            // Unlike Appear, there is no null check here, so the name must exist under the root
            // when the call is made.
            Tobj = instantiateRoot.transform.Find(obj).gameObject;
            _Movement = StartCoroutine(Movement(Tobj, posx, posy, posz, duration, Itime));
        }
    }

    IEnumerator Movement(GameObject Tobj, float Posx, float Posy, float Posz, float time, string Itime) {
        float Intime = float.Parse(Itime, CultureInfo.InvariantCulture);
        yield return new WaitForSeconds(Intime);
        // For the camera, walking, the up/down and joystick controls and the reset button are
        // switched off so user input cannot fight the scripted move.
        if (Tobj.name == "VRCamera") {
            VRCameraMoving = true;
            MainCamera.GetComponent<Move>().enabled = false;
            VRCamGroup.GetComponent<Move>().enabled = false;
            UpDownController.SetActive(false);
            JoyController.SetActive(false);
            UpDown.SetActive(false);
            NRResetButton.GetComponent<Button>().interactable = false;
        }

        Vector3 ToPos = new Vector3(Posx, Posy, Posz);
        Vector3 StartPos = Tobj.transform.position;
        float sumTime = 0;
        // Moves by linear interpolation once per frame. Lerp clamps the rate to 1, so the last
        // frame lands exactly on the target. For example, time 2 at 60 fps runs about 121 frames.
        // A time of 0 makes the rate infinite on the first frame, so the object jumps at once.
        while (true) {
            sumTime += Time.deltaTime;
            var timeRate = sumTime / time;
            Tobj.transform.position = Vector3.Lerp(StartPos, ToPos, timeRate);
            if (timeRate > 1) {
                VRCameraMoving = false;

                // The controller flag is re-read from Generate at the end of every movement,
                // whatever the target was, and the Move components are re-enabled only when it is
                // true.
                controller = Generate.controller;
                if (controller) {
                    MainCamera.GetComponent<Move>().enabled = true;
                    VRCamGroup.GetComponent<Move>().enabled = true;
                    UpDownController.SetActive(true);
                    JoyController.SetActive(false);
                    UpDown.SetActive(false);
                }

                if (isTempViewChange) {
                    AvatarController.GetComponent<AvatarController>().ThirdPersonView(true);
                    isTempViewChange = false;
                }

                NRResetButton.GetComponent<Button>().interactable = true;
                break;
            }

            yield return null;
        }
    }

    //Rotating
    public void Rotating(string obj, string x, string y, string z, string time, string Itime) {
        GameObject Tobj;

        // The lookup runs before the delay even for "VRCamera", so a child with that name must
        // exist under the root or the call throws.
        Tobj = instantiateRoot.transform.Find(obj).gameObject;
        _Ex_Rotation = StartCoroutine(Ex_Rotation(Tobj, obj, x, y, z, time, Itime));
    }

    IEnumerator Ex_Rotation(GameObject Tobj, string obj, string x, string y, string z, string time, string Itime) {
        float Rotx = float.Parse(x, CultureInfo.InvariantCulture);
        float Roty = float.Parse(y, CultureInfo.InvariantCulture);
        float Rotz = float.Parse(z, CultureInfo.InvariantCulture);
        float duration = float.Parse(time, CultureInfo.InvariantCulture);
        float Intime = float.Parse(Itime, CultureInfo.InvariantCulture);
        yield return new WaitForSeconds(Intime);
        if (obj == "VRCamera") {
            if (PlayerPrefs.GetString("ThirdParsonView") == "ON") {
                Tobj = Ccamera;
                if (PhotonNetwork.IsConnectedAndReady) {
                    isTempViewChange = true;
                    AvatarController.GetComponent<AvatarController>().ThirdPersonView(false);
                }
            }
            else {
                Tobj = Ccamera;
                VRCheck();
                if (isVR) {
                    // Clears the local camera rotation so the scripted rotation is not added on
                    // top of the head pose.
                    MainCamera.transform.localRotation = Quaternion.identity;
                }
            }

            VRCameraRotating = true;
            // Gyro, head tracking and scene-view control are paused so they don't overwrite the
            // tween's rotation.
            MainCamera.GetComponent<Gyro>().enabled = false;
            MainCamera.GetComponent<TrackedPoseDriver>().enabled = false;
            MainCamera.GetComponent<SceneViewCamera>().enabled = false;
            NRResetButton.GetComponent<Button>().interactable = false;
            // iTween turns the object to the given Euler angles in degrees at a constant speed
            // over duration seconds.
            iTween.RotateTo(Tobj, iTween.Hash("x", Rotx, "y", Roty, "z", Rotz, "easeType", "linear", "time", duration));

            Debug.Log(Rotx);
            Debug.Log(Roty);
            Debug.Log(Rotz);
        }
        else {
            iTween.RotateTo(Tobj, iTween.Hash("x", Rotx, "y", Roty, "z", Rotz, "easeType", "linear", "time", duration));
        }

        // Waits for the tween's length, then restores controls. This restore part runs even when
        // the target was not the camera.
        yield return new WaitForSeconds(duration);
        VRCameraRotating = false;

        // Gyro comes back only if the user's GyroSwitch toggle is on.
        if (GyroSwitch.GetComponent<Toggle>().isOn) {
            MainCamera.GetComponent<Gyro>().enabled = true;
        }
        else {
            MainCamera.GetComponent<Gyro>().enabled = false;
        }

        MainCamera.GetComponent<TrackedPoseDriver>().enabled = true;
        // Keeps the VR rig facing the same way as the camera after the rotation.
        VRMode.transform.rotation = Ccamera.transform.rotation;
        if (isTempViewChange) {
            AvatarController.GetComponent<AvatarController>().ThirdPersonView(true);
            isTempViewChange = false;
        }

        MainCamera.GetComponent<SceneViewCamera>().enabled = true;
        NRResetButton.GetComponent<Button>().interactable = true;
    }

    //Transform
    public void Transforming(string obj, string x, string y, string z, string time, string Itime) {
        _Ex_Transforming = StartCoroutine(Ex_Transforming(obj, x, y, z, time, Itime));
    }

    IEnumerator Ex_Transforming(string obj, string x, string y, string z, string time, string Itime) {
        float Intime = float.Parse(Itime, CultureInfo.InvariantCulture);
        yield return new WaitForSeconds(Intime);
        GameObject Tobj = instantiateRoot.transform.Find(obj).gameObject;

        // An inactive target is handed to this object's own Transforming component; an active one
        // uses the component on the target itself.
        if (!Tobj.activeSelf) {
            GetComponent<Transforming>().TransformingAction(Tobj, x, y, z, time);
        }
        else {
            Tobj.GetComponent<Transforming>().TransformingAction(Tobj, x, y, z, time);
        }
    }

    //Sound
    public void SoundEffect(string obj, string loop, string time, string Itime) {
        _Ex_SoundEffect = StartCoroutine(Ex_SoundEffect(obj, loop, time, Itime));
    }

    IEnumerator Ex_SoundEffect(string obj, string loop, string time, string Itime) {
        float Intime = float.Parse(Itime, CultureInfo.InvariantCulture);
        yield return new WaitForSeconds(Intime);
        GameObject Tobj = instantiateRoot.transform.Find(obj).gameObject;

        if (!Tobj.activeSelf) {
            GetComponent<ObjMotion>().SoundEffect(Tobj, loop, time);
        }
        else {
            Tobj.GetComponent<ObjMotion>().SoundEffect(Tobj, loop, time);
        }
    }

    //Transition
    public void Transition(string Id, string Itime) {
        _Ex_Transition = StartCoroutine(Ex_Transition(Id, Itime));
    }

    IEnumerator Ex_Transition(string Id, string Itime) {
        float Intime = float.Parse(Itime, CultureInfo.InvariantCulture);
        yield return new WaitForSeconds(Intime);

        ActionController.SetActive(false);
        // The light and camera are moved under InstantiateParent so the loop below can keep them
        // by name while it destroys the old content.
        Dlight.transform.parent = InstantiateParent.transform;
        Ccamera.transform.parent = InstantiateParent.transform;
        Dlight.SetActive(false);
        StopActions();
        // Destroy takes effect at the end of the frame, so the children can be removed while the
        // loop walks them. Any child whose name matches the light or the camera is kept as well.
        foreach (Transform child in InstantiateParent.transform) {
            if (child.name != Dlight.name && child.name != Ccamera.name) {
                Destroy(child.gameObject);
            }
        }

        RayController_03.SetActive(false);
        Info.SetActive(false);

        // Resets any zoom to the 60-degree default before the next content loads.
        MainCamera.GetComponent<Camera>().fieldOfView = 60;

        // Storing the id first makes a later Reload load the new content.
        contentId = Id;
        ViewerController.GetComponent<Generate>().TransitionScene(Id);
    }


    //Open_Link
    public void Open_Link(string Url, string Itime) {
        _Ex_Open_Link = StartCoroutine(Ex_Open_Link(Url, Itime));
    }

    IEnumerator Ex_Open_Link(string Url, string Itime) {
        float Intime = float.Parse(Itime, CultureInfo.InvariantCulture);
        yield return new WaitForSeconds(Intime);
        // Stops a running camera tween before the URL opens outside the app.
        StopActions();
        OpenLink(Url);
    }

    //Animation
    public void Animation(string obj, string motion, string time) {
        // Runs at once with no delay; like the other actions, the name must exist under the root.
        GameObject Tobj = instantiateRoot.transform.Find(obj).gameObject;
        if (!Tobj.activeSelf) {
            GetComponent<ObjMotion>().Animation(Tobj, motion, time);
        }
        else {
            Tobj.GetComponent<ObjMotion>().Animation(Tobj, motion, time);
        }
    }

    //Animation_2
    public void Animation_2(string obj, string motion, string time, string Itime) {
        GameObject Tobj = instantiateRoot.transform.Find(obj).gameObject;
        _Ex_Animation_2 = StartCoroutine(Ex_Animation_2(Tobj, motion, time, Itime));
    }

    IEnumerator Ex_Animation_2(GameObject Tobj, string motion, string time, string Itime) {
        float Intime = float.Parse(Itime, CultureInfo.InvariantCulture);
        yield return new WaitForSeconds(Intime);
        if (!Tobj.activeSelf) {
            GetComponent<ObjMotion>().Animation_2(Tobj, motion, time);
        }
        else {
            Tobj.GetComponent<ObjMotion>().Animation_2(Tobj, motion, time);
        }
    }

    //BlendShape
    public void BlendShape(string obj, string element, string value, string time, string Itime) {
        // The target is looked up now and the object itself is passed on, so a target destroyed
        // before the delay ends will fail.
        GameObject Tobj = instantiateRoot.transform.Find(obj).gameObject;
        _Ex_BlendShape = StartCoroutine(Ex_BlendShape(Tobj, element, value, time, Itime));
    }

    IEnumerator Ex_BlendShape(GameObject Tobj, string element, string value, string time, string Itime) {
        float Intime = float.Parse(Itime, CultureInfo.InvariantCulture);
        yield return new WaitForSeconds(Intime);
        if (!Tobj.activeSelf) {
            GetComponent<ObjMotion>().BlendShape(Tobj, element, value, time);
        }
        else {
            Tobj.GetComponent<ObjMotion>().BlendShape(Tobj, element, value, time);
        }
    }

    //Reload
    public void Reload() {
        Debug.Log(contentId);
        // Stopping all coroutines first cancels every delayed action still waiting, so none fire
        // into the reloaded content.
        StopAllCoroutines();
        ChatPanel.SetActive(false);
        MenuPanel.SetActive(false);
        MainCamera.GetComponent<SceneViewCamera>().enabled = true;
        MainCamera.GetComponent<Camera>().fieldOfView = 60;
        ActionController.SetActive(false);
        Dlight.transform.parent = InstantiateParent.transform;
        Ccamera.transform.parent = InstantiateParent.transform;
        Dlight.SetActive(false);
        StopActions();
        foreach (Transform child in InstantiateParent.transform) {
            // Same cleanup as Ex_Transition, but a child named "_VRCamera" is also kept.
            if (child.name != Dlight.name && child.name != Ccamera.name && child.name != "_VRCamera") {
                Destroy(child.gameObject);
            }
        }

        RayController_03.SetActive(false);
        // Reloads the current contentId, which may be the one a Transition set.
        ViewerController.GetComponent<Generate>().TransitionScene(contentId);
    }

    //カメラ移動中はボタンコンポーネント・スクリプトを切る
    public bool CheckVRCameraMoving() {
        // True only while a movement started on a target named "VRCamera" is running.
        return VRCameraMoving;
    }

    //コントローラの有無
    public void ControllerCK(bool controller) {
        // Both branches show KeyGuide and hide JoyController, UpDown, GyroSwitch and
        // KeyGuide_Dummy. With a controller, Move and the up/down control are on and key guide
        // children 3 and 4 are shown. Without one, those are off and the zoom guide is shown
        // instead. KeyGuide needs at least five children.
        if (controller) {
            MainCamera.GetComponent<Move>().enabled = true;
            VRCamGroup.GetComponent<Move>().enabled = true;
            UpDownController.SetActive(true);
            JoyController.SetActive(false);
            UpDown.SetActive(false);
            GyroSwitch.SetActive(false);
            zoomGuide.SetActive(false);
            KeyGuide.SetActive(true);
            KeyGuide.transform.GetChild(3).gameObject.SetActive(true);
            KeyGuide.transform.GetChild(4).gameObject.SetActive(true);
            KeyGuide_Dummy.SetActive(false);
        }
        else {
            MainCamera.GetComponent<Move>().enabled = false;
            VRCamGroup.GetComponent<Move>().enabled = false;
            UpDownController.SetActive(false);
            JoyController.SetActive(false);
            UpDown.SetActive(false);
            GyroSwitch.SetActive(false);
            KeyGuide.SetActive(true);
            zoomGuide.SetActive(true);
            KeyGuide.transform.GetChild(3).gameObject.SetActive(false);
            KeyGuide.transform.GetChild(4).gameObject.SetActive(false);
            KeyGuide_Dummy.SetActive(false);
        }
    }

    //オブジェクトの動作を止める
    public void StopActions() {
        // Only the first iTween component on the camera is disabled, which halts that camera
        // tween; tweens on other objects keep running.
        if (Ccamera.GetComponent<iTween>()) {
            Ccamera.GetComponent<iTween>().enabled = false;
        }
    }

    void OpenLink(string url) {
        Application.OpenURL(url);
    }

    void OnApplicationQuit() {
        // The window size is saved as strings under "nowWidth" and "nowHeight" in PlayerPrefs.
        PlayerPrefs.SetString("nowWidth", Screen.width.ToString());
        PlayerPrefs.SetString("nowHeight", Screen.height.ToString());
        MinimumWindowSize.Reset();
        Application.Quit();
    }
}
