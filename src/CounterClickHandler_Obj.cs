/*
 * Prepares a scene object each time it is enabled: it resets its per-enable counters and, when the
 * object is the instantiated TimeKeeper copy, asks the scene's ActionController to start its
 * actions, passing the trigger name "null".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//シーンにあるオブジェクトがアクションによって動作しているか判別している
//OnEnableで初期化、TimeKeeperの場合はActionControllerでアクションを開始する
public class CounterClickHandler_Obj : MonoBehaviour
{
    private float lastTimeClick;
    private string TObjName;
    private string OrderN;
    private string OrderNParent;
    private int OrderNParentInt;
    private Tuple<string, string> key;
    public static List<string> TriggerObjlist;
    public List<string> EachActionElements;
    public static Dictionary<Tuple<string, string>, string> ActionDetail;
    public static List<string> TriggerObjlistCopy;
    private string Type;
    private string obj;
    private string x;
    private string y;
    private string z;
    private string loop;
    private string ContentName;
    private string time;
    private string motion;
    private float InvokeTime;
    private int PreOrderParentInt;
    private string TriggerT;
    private string element;
    private string value;
    private string Itime;
    private float Ttime;
    private float PreTime;
    private GameObject ActionController;

    public void OnEnable()
    {
        ActionController = GameObject.Find("ActionController");
        // ActionDetail is static, so each instance that is enabled re-points the one shared field
        // at Generate.ActionDetail.
        ActionDetail = Generate.ActionDetail;
        EachActionElements = new List<string>();
        EachActionElements.Clear();
        TObjName = gameObject.name;
        InvokeTime = 0;
        PreOrderParentInt = 1;
        PreTime = 0;

        // Unity appends "(Clone)" to the names of instantiated copies, so only a spawned
        // TimeKeeper takes this branch; GameObject.Find above must have found ActionController,
        // and it must carry an ActionController component, or the call throws.
        if (gameObject.name == "TimeKeeper(Clone)")
        {
            Debug.Log("!!");
            TObjName = "null";
            ActionController.GetComponent<ActionController>().StartAction_2(TObjName);

        }

    }
}
