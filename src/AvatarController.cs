/*
 * Puts the local user into a shared Photon room named after the current content and spawns their
 * avatar there. Start reads the display name and the stored start camera pose, then Connect either
 * joins at once or connects first and joins from OnConnectedToMaster. OnJoinedRoom instantiates
 * the chosen avatar prefab and notifies the camera scripts. A failed join switches to offline
 * mode, which places the camera at the start pose. The view methods write the "ThirdParsonView"
 * PlayerPrefs flag that AvatarGamePlayer reads, and they toggle the camera culling-mask bit for
 * layer 16, where the avatar is placed.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;

public class AvatarController : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Sent as PhotonNetwork.GameVersion; clients only match with others using the same value.
    /// </summary>
    private string gameVersion = "1";

    #region Public Fields

    /// <summary>
    /// The maximum number of players per room. When a room is full, it can't be joined by new players, and so new room will be created.
    /// </summary>
    [Tooltip("The maximum number of players per room. When a room is full, it can't be joined by new players, and so new room will be created")]
    public byte maxPlayersPerRoom = 10;


    #endregion

    #region Private Fields

    private string userName;
    private string displayName;
    private Vector3 CamIniPos;
    private Vector3 AvatarPos;
    private Quaternion CamIniRot;
    private Quaternion AvatarRot;
    /// <summary>
    /// Room name for JoinOrCreateRoom, taken from ContentController in Start, so all users viewing
    /// the same content share one room.
    /// </summary>
    private static string contentId;
    /// <summary>
    /// True between Connect and the first room join attempt; OnConnectedToMaster uses it to decide
    /// between joining and reconnecting.
    /// </summary>
    bool isConnecting;
    #endregion

    public GameObject Ccamera;
    public GameObject MainCamera;
    public GameObject LCamera;
    public GameObject RCamera;
    public GameObject Participants_Root;
    public GameObject SubMenu;

    private GameObject Avatar;
    private float Rotx, Roty, Rotz;
    private float Posx, Posy, Posz;

    private bool isAvatarLoaded;
    private bool isOFFLINE;


    #region MonoBehaviour CallBacks
    void Awake()
    {
        // Lets the master client's scene loads be mirrored on the other clients in the room.
        PhotonNetwork.AutomaticallySyncScene = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        isAvatarLoaded = false;
        isOFFLINE = false;


        Debug.Log("Start!!!!");
        contentId = ContentController.contentId;
        AvatarPos = new Vector3(0.0f, 0.0f, 0.0f);
        AvatarRot = Quaternion.identity;
        displayName = LoginController.displayName;
        if (displayName == null)
            displayName = "ゲストさん";
        userName = displayName;
        // The nickname is what other clients show above this user's avatar.
        PhotonNetwork.LocalPlayer.NickName = userName;

        //Get Start Position
        Rotx = float.Parse(PlayerPrefs.GetString("IniCameraRotX"));
        Roty = float.Parse(PlayerPrefs.GetString("IniCameraRotY"));
        Rotz = float.Parse(PlayerPrefs.GetString("IniCameraRotZ"));
        // The start pose stored under the IniCamera keys is read back as strings and parsed; an
        // empty string would make float.Parse throw. It is reused by OnJoinedRoom, RestPosition
        // and OFFLINEBehavior.
        Posx = float.Parse(PlayerPrefs.GetString("IniCameraPosX"));
        Posy = float.Parse(PlayerPrefs.GetString("IniCameraPosY"));
        Posz = float.Parse(PlayerPrefs.GetString("IniCameraPosZ"));
        Connect();
    }

    public void Connect()
    {
        isConnecting = true;
        Debug.Log(PhotonNetwork.IsConnected);

        // When already connected, it joins right away with default RoomOptions; only the
        // OnConnectedToMaster path applies maxPlayersPerRoom.
        if (PhotonNetwork.IsConnected)
        {
            PhotonNetwork.JoinOrCreateRoom(contentId, new Photon.Realtime.RoomOptions(), TypedLobby.Default, null);
        }
        else
        {
            PhotonNetwork.GameVersion = gameVersion;
            PhotonNetwork.ConnectUsingSettings();
            Debug.Log("<color=green>Connected </color>");
        }


    }

    void OnGUI()
    {

    }

    #endregion

    #region MonoBehaviourPunCallBacks Callbacks
    public override void OnConnectedToMaster()
    {
        // we don't want to do anything if we are not attempting to join a room. 
        // this case where isConnecting is false is typically when you lost or quit the game, when this level is loaded, OnConnectedToMaster will be called, in that case
        // we don't want to do anything.
        Debug.Log("master connected!!!!");

        // Joins or creates the room only on the first master connection after Connect;
        // isConnecting is then cleared so a later callback does not join again.
        if (isConnecting)
        {
            Photon.Realtime.RoomOptions roomOptions = new Photon.Realtime.RoomOptions();
            roomOptions.MaxPlayers = maxPlayersPerRoom;
            PhotonNetwork.JoinOrCreateRoom(contentId, roomOptions, TypedLobby.Default, null);

            Debug.Log(contentId + " room created");
            isConnecting = false;
        }
        else
        {
            // Otherwise it starts a fresh connection and stores whether the call succeeded.
            isConnecting = PhotonNetwork.ConnectUsingSettings();
        }
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        PhotonNetwork.Disconnect();
        Debug.LogWarningFormat("OnDisconnected() {0}", cause);
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        Debug.Log("OnJoinRoomFailed() ");
        PhotonNetwork.Disconnect();

        Debug.Log("OFFLINE");
        // A failed join does not retry; the user stays in offline mode with no avatar.
        OFFLINEBehavior();
    }


    public override void OnJoinedRoom()
    {
        // Only the stored Y rotation is used, so the avatar stays upright.
        AvatarRot = Quaternion.Euler(0.0f, Roty, 0.0f);
        AvatarPos = new Vector3(Posx, Posy, Posz);
        // Picks the prefab by the stored AvatarNo; an empty value or an unknown name falls back to
        // "GamePlayer".
        string Avatar_No = PlayerPrefs.GetString("AvatarNo");
        if (string.IsNullOrEmpty(Avatar_No))
            Avatar_No = "Avatar1";
        switch (Avatar_No)
        {
            case "Avatar1":
                Avatar = PhotonNetwork.Instantiate("GamePlayer", AvatarPos, AvatarRot, 0);
                break;

            case "Avatar2":
                Avatar = PhotonNetwork.Instantiate("Rhea", AvatarPos, AvatarRot, 0);
                break;

            case "Avatar3":
                Avatar = PhotonNetwork.Instantiate("M07", AvatarPos, AvatarRot, 0);
                break;

            default:
                Avatar = PhotonNetwork.Instantiate("GamePlayer", AvatarPos, AvatarRot, 0);
                break;

        }

        Avatar.transform.parent = Participants_Root.transform;
        Avatar.name = displayName;
        // Layer 16 is the bit the view methods and AvatarGamePlayer add to or remove from the main
        // camera's culling mask.
        Avatar.SetLayerRecursively(16);

        isAvatarLoaded = true;

        MainCamera.GetComponent<Move>().ThirdParsonCK();
        MainCamera.GetComponent<SceneViewCamera>().ThirdParsonCK();

    }

    //三人称ビュー切り替え
    public void ThirdPersonView(bool Value)
    {
        if (Value)
        {
            // The flag is saved before the checks below, so AvatarGamePlayer reads the new value.
            PlayerPrefs.SetString("ThirdParsonView", "ON");
            //３人称ビューに変更
            //Avataの位置をカメラの位置移動する

            //Avatarのポジション取得
            Vector3 CamPos = Ccamera.transform.position;
            Vector3 AvatarPos = Avatar.transform.position;
            // Moves the avatar under the camera horizontally but keeps its own height.
            Avatar.transform.position = new Vector3(CamPos.x, AvatarPos.y, CamPos.z);
            //Avatarの回転をカメラの回転にセットする
            float CamRotY = Ccamera.transform.eulerAngles.y;
            Avatar.transform.rotation = Quaternion.Euler(0.0f, CamRotY, 0.0f);
            Ccamera.transform.rotation = Quaternion.Euler(0.0f, CamRotY, 0.0f);

            //Camera setposition
            Vector3 CamNewPos = Avatar.transform.position + (-Ccamera.transform.forward) * 3;
            // The camera sits 3 units behind the avatar along its yaw, at the stored start height.
            // An avatar at (0,0,0) with yaw 0 puts the camera at (0, IniCameraPosY, -3).
            CamNewPos.y = float.Parse(PlayerPrefs.GetString("IniCameraPosY"));

            Debug.Log("CamPos:" + CamNewPos);
            Ccamera.transform.position = CamNewPos;
            MainCamera.GetComponent<Move>().ThirdParsonCK();
            MainCamera.GetComponent<SceneViewCamera>().ThirdParsonCK();
            Avatar.GetComponent<AvatarGamePlayer>().ThirdPersonViewCK();
            // Shows layer 16 so the user's own avatar becomes visible.
            MainCamera.GetComponent<Camera>().cullingMask |= (1 << 16);
        }
        else
        {
            PlayerPrefs.SetString("ThirdParsonView", "OFF");
            // Hides layer 16 and moves the camera into the avatar at the stored height, giving a
            // first-person view.
            MainCamera.GetComponent<Camera>().cullingMask &= ~(1 << 16);
            Vector3 AvatarPos = Avatar.transform.position;
            AvatarPos.y = float.Parse(PlayerPrefs.GetString("IniCameraPosY"));
            Ccamera.transform.position = AvatarPos;
            MainCamera.GetComponent<Move>().ThirdParsonCK();
            MainCamera.GetComponent<SceneViewCamera>().ThirdParsonCK();
            Avatar.GetComponent<AvatarGamePlayer>().ThirdPersonViewCK();
        }

    }

    /// <summary>
    /// Shows or hides layer 15 in the main camera's culling mask.
    /// </summary>
    public void OtherPersonSwitch(bool Value)
    {
        if (Value)
        {
            MainCamera.GetComponent<Camera>().cullingMask |= (1 << 15);
        }
        else
        {
            MainCamera.GetComponent<Camera>().cullingMask &= ~(1 << 15);
        }
    }

    /// <summary>
    /// Does nothing before the avatar exists. Otherwise it puts the avatar back at the start pose,
    /// with yaw only, and the camera 3 units behind it at the same height.
    /// </summary>
    public void RestPosition()
    {
        if (isAvatarLoaded)
        {
            Quaternion IniRotation = Quaternion.Euler(0.0f, Roty, 0.0f);
            Vector3 IniAvatarPos = new Vector3(Posx, Posy, Posz);

            Debug.Log("Posx:" + Posx);

            Avatar.transform.rotation = IniRotation;
            Avatar.transform.position = IniAvatarPos;


            Ccamera.transform.rotation = IniRotation;

            Vector3 IniCamPos = IniAvatarPos + (-Ccamera.transform.forward) * 3;
            Debug.Log("CamPos:" + IniCamPos);
            Ccamera.transform.position = IniCamPos;
            MainCamera.GetComponent<Move>().ThirdParsonCK();
            MainCamera.GetComponent<SceneViewCamera>().ThirdParsonCK();

        }

    }

    public void VRmodeAvatarBehavior()
    {
        ThirdPersonView(false);
    }
    /// <summary>
    /// Used when there is no room. It saves first-person mode, hides SubMenu and applies the full
    /// stored rotation, including X and Z, to the camera.
    /// </summary>
    public void OFFLINEBehavior()
    {
        PlayerPrefs.SetString("ThirdParsonView", "OFF");
        isOFFLINE = true;
        SubMenu.SetActive(false);

        Vector3 IniCamPos = new Vector3(Posx, Posy, Posz);
        Quaternion IniCamRot = Quaternion.Euler(Rotx, Roty, Rotz);

        Ccamera.transform.position = IniCamPos;
        Ccamera.transform.rotation = IniCamRot;
    }

    /// <summary>
    /// Lets other scripts check whether the room join failed.
    /// </summary>
    public bool OFFLINECK()
    {
        return isOFFLINE;
    }



    #endregion

}
