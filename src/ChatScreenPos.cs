/*
 * Lets the user drag the chat window across the screen. A drag that starts over any object tagged
 * ChatScreen turns off the ObjCtrl and SceneViewCamera components on MainCamera. Each drag event
 * moves ChatScreen to the pointer position, and ending or dropping the drag turns both components
 * back on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// The Image gives the UI raycaster something to hit, so this object receives the drag events.
/// </summary>
[RequireComponent(typeof(Image))]
public class ChatScreenPos : MonoBehaviour, IDragHandler,IBeginDragHandler, IEndDragHandler , IDropHandler {

    Vector2 prevPos;

    public GameObject ChatScreen;

    public GameObject MainCamera;

        public void OnBeginDrag(PointerEventData eventData)
    {
        prevPos = ChatScreen.transform.position;

        // タップした座標にあるゲームオブジェクトを取得
        List<RaycastResult> results = new List<RaycastResult>();
        // Every object under the pointer is checked, not just the topmost, so a hit on ChatScreen
        // counts even when it is covered.
        EventSystem.current.RaycastAll(eventData, results);

        // 見つかったゲームオブジェクトのタグを確認する
        foreach (RaycastResult result in results)
        {

            // hit
            if(result.gameObject.tag == ("ChatScreen")){
                MainCamera.GetComponent<ObjCtrl>().enabled = false;
                MainCamera.GetComponent<SceneViewCamera>().enabled = false;
            }

            Debug.Log(result.gameObject.tag);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Places the ChatScreen pivot at the pointer's screen position.
        ChatScreen.transform.position = eventData.position;
        Debug.Log("ドラッグ中");
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        MainCamera.GetComponent<ObjCtrl>().enabled = true;
        MainCamera.GetComponent<SceneViewCamera>().enabled = true;
    }

    public void OnDrop(PointerEventData eventData)
    {
        ChatScreen.transform.position = eventData.position;

        MainCamera.GetComponent<ObjCtrl>().enabled = true;
        MainCamera.GetComponent<SceneViewCamera>().enabled = true;
    }
}
