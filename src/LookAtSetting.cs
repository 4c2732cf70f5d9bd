using UnityEngine;

public class LookAtSetting : MonoBehaviour
{
    GameObject mainCamera;
    Vector3 lookAtPos;

    // Start is called before the first frame update
    void Start()
    {
        mainCamera = GameObject.Find("VRCamera");

    }

    // Update is called once per frame
    void Update()
    {
        lookAtPos = mainCamera.transform.position;

        this.transform.LookAt(lookAtPos);

    }
}
