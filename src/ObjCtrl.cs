/*
 * Awake needs a "VRCamera" object in the scene and a Camera on the same object. getInformation
 * must run after each content has finished loading. While Generate.ContentLoading holds, Update
 * clears the saved pose, so until getInformation runs again OnClick_FocusReset_ObjCtrl does
 * nothing. Clicks are read only when the ActionController has published its trigger names.
 */
using UnityEngine;

/// <summary>
/// On the main camera: keeps the start pose of the loaded content (getInformation), puts the view
/// back to it (OnClick_FocusReset_ObjCtrl), and starts the actions of a clicked trigger object
/// while no action runs.
/// </summary>
public class ObjCtrl : MonoBehaviour
{
    GameObject CCamera;
    Camera cam;
    Vector3 IniCameraPos;
    Quaternion IniCameraRot;
    bool isInformation;

    void Awake()
    {
        CCamera = GameObject.Find("VRCamera");
        cam = GetComponent<Camera>();
    }

    void Update()
    {
        //ロード中は前のコンテンツの開始姿勢を使わない
        if (Generate.ContentLoading)
        {
            isInformation = false;
            return;
        }
        if (!Input.GetMouseButtonDown(0) || ActionController.TriggerObjlist == null)
        {
            return;
        }
        RaycastHit hit;
        GameObject ActionControllerObj = GameObject.Find("ActionController");
        // ActionController is looked up on every click. A missing object, an action already
        // running, or a ray that hits no collider ends the click without starting anything.
        if (ActionControllerObj == null || ActionControllerObj.GetComponent<ActionController>().Action
            || !Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
        {
            return;
        }
        //当たったオブジェクトか親がトリガーならアクション開始
        for (Transform t = hit.collider.transform; t != null; t = t.parent)
        {
            // Names are compared, not objects, so the nearest listed ancestor wins and any other
            // object with a listed name also counts. Only that one action is started.
            if (ActionController.TriggerObjlist.Contains(t.name))
            {
                ActionControllerObj.GetComponent<ActionController>().StartAction(t.name);
                return;
            }
        }
    }

    public void getInformation()
    {
        // The local pose is stored, so the reset puts the rig back relative to its parent even if
        // the parent has moved.
        IniCameraPos = CCamera.transform.localPosition;
        IniCameraRot = CCamera.transform.localRotation;
        isInformation = true;
    }

    public void OnClick_FocusReset_ObjCtrl()
    {
        if (!isInformation)
        {
            return;
        }
        CCamera.transform.localPosition = IniCameraPos;
        CCamera.transform.localRotation = IniCameraRot;
        // This clears the camera's own tilt and wheel zoom, which SceneViewCamera applies to this
        // camera under the rig. The field of view goes back to 60.
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        cam.fieldOfView = 60;
    }
}
