using UnityEngine;

/// <summary>
/// Gaze controller of the content scene, kept inactive on the PC build. It keeps whether actions
/// run and re-centres the view on request.
/// </summary>
public class RayController_03 : MonoBehaviour
{
    //アクション実行中かどうか
    public bool isAction;

    public void ActionReturn(bool Action)
    {
        isAction = Action;
    }

    public void FocusReset()
    {
        FindObjectOfType<Generate>().OnClick_FocusReset();
    }
}
