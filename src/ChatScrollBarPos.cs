/*
 * Handles drags on the chat scroll bar. A drag starting over an object tagged ChatScrollBar
 * disables the ObjCtrl and SceneViewCamera components on MainCamera until the drag ends or drops.
 * The bar never follows the pointer; its position is recorded when the drag begins and written
 * back on drop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChatScrollBarPos : MonoBehaviour, IBeginDragHandler,IDragHandler, IEndDragHandler, IDropHandler {

    Vector2 prevPos;

    public GameObject ChatScrollBar;

    public GameObject MainCamera;

        public void OnBeginDrag(PointerEventData eventData)
    {

        // Saved so that OnDrop can put the bar back where it was.
        prevPos = ChatScrollBar.transform.position;

        // タップした座標にあるゲームオブジェクトを取得
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);

        // 見つかったゲームオブジェクトのタグを確認する
        foreach (RaycastResult result in results)
        {
            // hit
            if(result.gameObject.tag == ("ChatScrollBar")){
                MainCamera.GetComponent<ObjCtrl>().enabled = false;
                MainCamera.GetComponent<SceneViewCamera>().enabled = false;
            }

            Debug.Log(result.gameObject.tag);
        }
    }

    /// <summary>
    /// Left empty on purpose: Unity sends begin and end drag events only to objects that implement
    /// IDragHandler.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        MainCamera.GetComponent<ObjCtrl>().enabled = true;
        MainCamera.GetComponent<SceneViewCamera>().enabled = true;
    }

    public void OnDrop(PointerEventData eventData)
    {
        ChatScrollBar.transform.position = prevPos;

        MainCamera.GetComponent<ObjCtrl>().enabled = true;
        MainCamera.GetComponent<SceneViewCamera>().enabled = true;

    }
}
