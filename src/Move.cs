using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keyboard and gamepad walking of the "VRCamera" rig through its CharacterController, along the
/// view's heading: "Horizontal"/"Vertical" walk, the right stick of the layout saved under
/// displayName + "ControllerSetting" turns ("TurnXbox" or "TurnSony"). Nothing moves while the
/// chat field has focus, and the rig moves once a frame however many are enabled. In third
/// person the own avatar walks along.
/// </summary>
public class Move : MonoBehaviour
{
    public float speed = 2.0f;
    public float turnSpeed = 90.0f;

    GameObject CCamera;
    CharacterController controllerN;
    InputField Chat_InputField;
    string ControllerName;
    Transform avatar;
    bool isThirdParsonView;
    //MainCameraとVRCamGroupの両方で有効なとき、1フレームに1回だけ動かす
    static int movedFrame = -1;

    void Awake()
    {
        CCamera = GameObject.Find("VRCamera");
        controllerN = CCamera.GetComponent<CharacterController>();
        Chat_InputField = FindObjectOfType<ChatManager>(true).ChatInputField_PC.GetComponent<InputField>();
        ControllerName = PlayerPrefs.GetString((LoginController.displayName ?? "ゲストさん") + "ControllerSetting", "Xbox");
        ThirdParsonCK();
    }

    //三人称ビューかどうかを読み直す
    public void ThirdParsonCK()
    {
        isThirdParsonView = PlayerPrefs.GetString("ThirdParsonView") == "ON";
        GameObject own = GameObject.Find(LoginController.displayName ?? "ゲストさん");
        avatar = own != null && own.GetComponent<AvatarGamePlayer>() != null ? own.transform : null;
    }

    void Update()
    {
        if (Chat_InputField.isFocused || movedFrame == Time.frameCount)
        {
            return;
        }
        movedFrame = Time.frameCount;

        float turn = Input.GetAxis(ControllerName == "Xbox" ? "TurnXbox" : "TurnSony");
        CCamera.transform.rotation = Quaternion.Euler(0.0f, turn * turnSpeed * Time.deltaTime, 0.0f) * CCamera.transform.rotation;

        Vector3 forward = Vector3.Scale(transform.forward, new Vector3(1, 0, 1)).normalized;
        Vector3 right = Vector3.Scale(transform.right, new Vector3(1, 0, 1)).normalized;
        Vector3 step = (forward * Input.GetAxis("Vertical") + right * Input.GetAxis("Horizontal")) * speed * Time.deltaTime;
        if (step == Vector3.zero)
        {
            return;
        }
        Vector3 before = CCamera.transform.position;
        controllerN.Move(step);
        if (isThirdParsonView && avatar != null)
        {
            avatar.position += CCamera.transform.position - before;
        }
    }
}
