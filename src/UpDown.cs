/*
 * Moves the CCamera CharacterController straight up or down along this object's up axis while an
 * up or down input is held, from arrow keys, the pad axis matching the saved controller type, or
 * UI buttons. Update merges those sources into flags; movement is skipped while the menu panel is
 * active or the chat field is focused, and up wins when both are held.
 */
using UnityEngine;

public class UpDown : MonoBehaviour
{
    //動かしたいオブジェクト
    public GameObject CCamera;
    //カメラの位置
    private Vector3 CCameraPos;
    //移動を制御するコンポーネント
    CharacterController controllerN;
    //下の移動方向
    Vector3 moveDirection = Vector3.zero;
    //移動時の速さ
    public float step = 1.0f;
    //上下キーの押下状態
    bool UpPush, DownPush;
    //UIボタン
    public bool UIUpPush, UIDownPush;
    //メニューパネル
    public GameObject MenuPanel;
    //Chatのチャットパネル
    public UnityEngine.UI.InputField Chtat_Inputfiled;
    //コントローラーの設定
    private string ControllerName;
    private string displayName;
    //--------------------------
    //初期化
    //--------------------------
    void Start()
    {
        UpPush = false;
        DownPush = false;
        UIUpPush = false;
        UIDownPush = false;
        displayName = LoginController.displayName;
        // Without a logged-in name, a fixed guest name keys the saved settings.
        if (displayName == null)
        {
            displayName = "ゲストさん";
        }
        // Controller type is read from PlayerPrefs under the display name plus
        // "ControllerSetting", defaulting to "Xbox"; only "Xbox", "Sony4" and "Sony5" enable a pad
        // below.
        ControllerName = PlayerPrefs.GetString(displayName + "ControllerSetting", "Xbox");
        controllerN = CCamera.GetComponent<CharacterController>();
        moveDirection = new Vector3(0, 0, 0);
    }

    //---------
    //更新
    //---------
    void Update()
    {
        // キーボードのキー操作
        if (Input.GetKey(KeyCode.UpArrow))
        {
            UpPush = true;
        }
        if (Input.GetKey(KeyCode.DownArrow))
        {
            DownPush = true;
        }
        if (Input.GetKeyUp(KeyCode.UpArrow))
        {
            UpPush = false;
        }
        if (Input.GetKeyUp(KeyCode.DownArrow))
        {
            DownPush = false;
        }

        //XONE　********************************
        if (Input.GetAxis("ArrowKey7") < 0 && ControllerName == "Xbox")
        {
            DownPush = true;
        }
        if (Input.GetAxis("ArrowKey7") > 0 && ControllerName == "Xbox")
        {
            UpPush = true;
        }




        // A centred pad axis clears both flags only when neither arrow key is held, so an idle pad
        // does not cancel keyboard movement.
        if (Input.GetAxis("ArrowKey7") == 0 && ControllerName == "Xbox")
        {
            if (Input.GetKey(KeyCode.DownArrow) == false && Input.GetKey(KeyCode.UpArrow) == false)
            {
                DownPush = false;
                UpPush = false;
            }
        }

        //PS4 PS5********************************
        if (Input.GetAxis("ArrowKey8") < 0)
        {
            // The Sony types read a different axis, ArrowKey8, with the same rule: negative is
            // down, positive is up.
            if (ControllerName == "Sony4" || ControllerName == "Sony5")
            {
                DownPush = true;
            }

        }
        if (Input.GetAxis("ArrowKey8") > 0)
        {
            if (ControllerName == "Sony4" || ControllerName == "Sony5")
            {
                UpPush = true;
            }

        }

        if (Input.GetAxis("ArrowKey8") == 0)
        {
            if (ControllerName == "Sony4" || ControllerName == "Sony5")
            {
                if (Input.GetKey(KeyCode.DownArrow) == false && Input.GetKey(KeyCode.UpArrow) == false)
                {
                    DownPush = false;
                    UpPush = false;
                }
            }
        }

        // Input flags above are still updated while the menu or chat is open; only the movement is
        // held back.
        if (MenuPanel.activeSelf == false && Chtat_Inputfiled.isFocused == false)
        {
            //上昇処理
            if (UpPush == true || UIUpPush == true)
            {
                //上昇
                moveDirection.y = step;
                moveDirection.x = 0;
                moveDirection.z = 0;
                // The direction is turned by this object's transform, not CCamera's; example: step
                // 1 at 60 frames per second moves about 0.017 units per frame.
                moveDirection = transform.TransformDirection(moveDirection);
                controllerN.Move(moveDirection * Time.deltaTime);
                // Returning here means a held down input is ignored while up is held.
                return;

            }

            if (DownPush == true || UIDownPush == true)
            {

                moveDirection.y = step * -1;
                moveDirection.x = 0;
                moveDirection.z = 0;
                moveDirection = transform.TransformDirection(moveDirection);
                controllerN.Move(moveDirection * Time.deltaTime);
                return;


            }
            else
            {
                moveDirection.y = 0;
            }
        }
    }
    public void Onclick_Up()
    {
        UIUpPush = true;
    }
    public void Onclick_Down()
    {
        UIDownPush = true;
    }
    /// <summary>
    /// Clears both UI flags; the button handlers above only set them, so movement from a UI button
    /// lasts until this is called.
    /// </summary>
    public void Leaveclick()
    {
        UIUpPush = false;
        UIDownPush = false;
    }
}
