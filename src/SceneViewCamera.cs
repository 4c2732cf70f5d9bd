using UnityEngine;

/// <summary>
/// Mouse look of the content view, on the main camera under "VRCamera": a drag turns the rig
/// about the vertical axis and tilts the camera, the wheel zooms by field of view. In third
/// person the rig orbits the own avatar instead of turning in place.
/// </summary>
public class SceneViewCamera : MonoBehaviour
{
    public float rotateSpeed = 3.0f;
    public float zoomSpeed = 20.0f;
    public float minFov = 20.0f;
    public float maxFov = 60.0f;

    GameObject CCamera;
    Camera cam;
    Transform avatar;
    bool isThirdParsonView;

    void Awake()
    {
        CCamera = GameObject.Find("VRCamera");
        cam = GetComponent<Camera>();
        ThirdParsonCK();
    }

    //三人称ビューかどうかを読み直し、三人称ならアバターの後ろへ回る
    public void ThirdParsonCK()
    {
        isThirdParsonView = PlayerPrefs.GetString("ThirdParsonView") == "ON";
        GameObject own = GameObject.Find(LoginController.displayName ?? "ゲストさん");
        avatar = own != null && own.GetComponent<AvatarGamePlayer>() != null ? own.transform : null;
        if (isThirdParsonView && avatar != null)
        {
            Vector3 pos = avatar.position - avatar.forward * 3;
            pos.y = CCamera.transform.position.y;
            CCamera.transform.position = pos;
            CCamera.transform.rotation = Quaternion.Euler(0.0f, avatar.eulerAngles.y, 0.0f);
        }
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            Quaternion yaw = Quaternion.Euler(0.0f, Input.GetAxis("Mouse X") * rotateSpeed, 0.0f);
            if (isThirdParsonView && avatar != null)
            {
                CCamera.transform.position = avatar.position + yaw * (CCamera.transform.position - avatar.position);
            }
            CCamera.transform.rotation = yaw * CCamera.transform.rotation;

            float pitch = transform.localEulerAngles.x;
            if (pitch > 180.0f)
            {
                pitch -= 360.0f;
            }
            pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * rotateSpeed, -80.0f, 80.0f);
            transform.localRotation = Quaternion.Euler(pitch, 0.0f, 0.0f);
        }

        float wheel = Input.GetAxis("Mouse ScrollWheel");
        if (wheel != 0)
        {
            cam.fieldOfView = Mathf.Clamp(cam.fieldOfView - wheel * zoomSpeed, minFov, maxFov);
        }
    }
}
