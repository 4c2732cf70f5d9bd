using UnityEngine;

public class AvatarNameSetting : MonoBehaviour
{
    GameObject mainCamera;
    private Vector3 lookAtPos;
    Vector3 AvatarPos;

    // Start is called before the first frame update
    void Start()
    {
        mainCamera = GameObject.Find("VRCamera");
    }

    // Update is called once per frame
    void Update()
    {
        lookAtPos = mainCamera.transform.position;
        lookAtPos.y = this.transform.position.y;
        this.transform.LookAt(lookAtPos);
    }
}
