/*
 * Drives one networked avatar. Start sets its floating name from the Photon owner's nickname and
 * finds the "VRCamera" rig. Update only runs for the local owner: it reads movement input and sets
 * animator flags unless the chat field has focus, and in first-person view keeps the avatar under
 * the camera. FixedUpdate turns the avatar toward its movement direction relative to the camera.
 * The view mode comes from the "ThirdParsonView" PlayerPrefs flag that AvatarController writes.
 */
using UnityEngine;
using Photon.Pun;
using UnityEngine.UI;

public class AvatarGamePlayer : MonoBehaviourPunCallbacks
{
    GameObject CCamera;
    Vector3 AvatarPos;
    float AvatarPosY;
    float inputHorizontal;
    float inputVertical;
    Animator animator;
    private bool isThirdParsonView;

    //チャット入力欄
    InputField ChatInputField_PC;

    // Start is called before the first frame update
    void Start()
    {
        //set AvatarName
        transform.Find("UserNameRoot/UserName").GetComponent<TextMesh>().text = photonView.Owner.NickName;
        //ユーザー視点カメラの取得
        CCamera = GameObject.Find("VRCamera");
        GameObject MainCamera = CCamera.transform.Find("MainCamera").gameObject;
        animator = GetComponent<Animator>();
        // The true argument also finds a ChatManager on an inactive object.
        ChatInputField_PC = FindObjectOfType<ChatManager>(true).ChatInputField_PC.GetComponent<InputField>();
        AvatarPos = transform.position;
        AvatarPosY = AvatarPos.y;

        //player1視点かそうでないかを判断
        ThirdPersonViewCK();
        // In first-person view the camera would sit inside the avatar, so layer 16 is culled.
        if (!isThirdParsonView)
        {
            MainCamera.GetComponent<Camera>().cullingMask &= ~(1 << 16);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Remote copies never set their input fields, so those stay 0 and FixedUpdate leaves them
        // unrotated.
        if (photonView.IsMine)
        {
            //チャットフォーカスを追従
            if (!ChatInputField_PC.isFocused)
            {
                //AvatarWalk
                inputHorizontal = Input.GetAxisRaw("Horizontal");
                inputVertical = Input.GetAxisRaw("Vertical");

                //Animation

                if (Input.GetButton("Horizontal") || Input.GetButton("Vertical"))
                {
                    // Move is true while a movement key is held and false once it is released;
                    // Jump does the same with the jump button.
                    animator.SetBool("Move", true);
                }
                else if (Input.GetButtonUp("Horizontal") || Input.GetButtonUp("Vertical"))
                {
                    animator.SetBool("Move", false);
                }
                if (Input.GetButtonDown("Jump"))
                {
                    animator.SetBool("Jump", true);
                }
                else if (Input.GetButtonUp("Jump"))
                {
                    animator.SetBool("Jump", false);
                }
            }

            //１人称ビュー時の処理
            if (!isThirdParsonView)
            {
                //高さの調整
                //Jumpモーメントに依って高さ調整
                AvatarPos = transform.position;
                AvatarPosY = AvatarPos.y;

                // Copies the camera's X and Z but keeps the avatar's own Y, so a jump animation
                // can still change its height.
                Vector3 CameraPos = CCamera.transform.position;
                CameraPos.y = AvatarPosY;
                transform.position = CameraPos;
            }


        }

    }
    //移動
    private void FixedUpdate()
    {
        // The camera's forward direction is flattened and normalized. With the camera looking down
        // toward +X and only forward pressed, the result is (1,0,0).
        Vector3 velocity = Vector3.Scale(CCamera.transform.forward, new Vector3(1, 0, 1)).normalized * inputVertical + CCamera.transform.right * inputHorizontal;//Moving to camera direction

        if (velocity != Vector3.zero)
        {

            // Turns the avatar only while there is input, so it keeps its last heading when input
            // stops.
            transform.rotation = Quaternion.LookRotation(velocity);

        }
    }


    public void ThirdPersonViewCK()
    {
        // Any value other than "ON", including a missing key, means first-person view.
        if (PlayerPrefs.GetString("ThirdParsonView") == "ON")
        {
            isThirdParsonView = true;
        }
        else
        {
            isThirdParsonView = false;
        }
    }
}
