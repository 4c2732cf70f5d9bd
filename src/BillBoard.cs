using UnityEngine;

/// <summary>
/// Turns the object each frame to face "VRCamera" about the vertical axis only.
/// </summary>
public class BillBoard : MonoBehaviour
{
    GameObject mainCamera;
    Vector3 p;

    void Start()
    {
        mainCamera = GameObject.Find("VRCamera");
    }

    void Update()
    {
        p = mainCamera.transform.position;
        p.y = this.transform.position.y;
        this.transform.LookAt(p);
    }
}
