/*
 * Runs the scripted actions attached to a trigger object. StartAction or StartAction_2 records the
 * trigger name, and a coroutine walks the shared ActionDetail table, picks each entry whose key
 * starts with that name, splits its comma-separated record and passes the fields to
 * ContentController_03. While actions play, TriggerObjlist is emptied and RayController_03 is told
 * Action is true, so StartAction ignores new triggers. ReaddTriggerList waits for the computed
 * play length, restores the list from TriggerObjlistCopy and reports false. Order keys containing
 * "Timeline" go to ActionMethod_2, which reads a start offset from each record instead of pausing
 * between groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Video;
using UnityEngine.SceneManagement;

public class ActionController : MonoBehaviour
{
    /// <summary>
    /// Serializable so Unity can show this GameObject-carrying event and store its listeners in the
    /// Inspector.
    /// </summary>
    [System.Serializable]
    public class ClickEvent : UnityEvent<GameObject>
    {

    }

    /// <summary>
    /// Name of the trigger whose actions are running; matched against the first part of every
    /// ActionDetail key.
    /// </summary>
    private string TObjName;
    /// <summary>
    /// Second part of the current key; in ActionMethod the text before the first '_' is the group
    /// number, so "2_1" belongs to group 2.
    /// </summary>
    private string OrderN;
    private string OrderNParent;
    private int OrderNParentInt;
    private Tuple<string, string> key;

    /// <summary>
    /// Static, so all ActionController instances share it. OnEnable points it at Generate's list,
    /// so Clear empties that same List object until ReaddTriggerList swaps in a new copy.
    /// </summary>
    public static List<string> TriggerObjlist;
    public List<string> EachActionElements;
    /// <summary>
    /// Maps (trigger name, order key) to a comma-separated record whose first field is the action
    /// type; reloaded from Generate whenever an action starts.
    /// </summary>
    public static Dictionary<Tuple<string, string>, string> ActionDetail;
    /// <summary>
    /// Full trigger list that ReaddTriggerList copies back once the actions have finished.
    /// </summary>
    public static List<string> TriggerObjlistCopy;
    private string Type;
    private string obj;
    private string x;
    private string y;
    private string z;
    private string loop;
    private string ContentName;
    private string ContentUrl;
    /// <summary>
    /// Duration string of the last dispatched action; ActionMethod also uses it as the pause before
    /// a new group.
    /// </summary>
    private string time;
    private string motion;
    private float InvokeTime;
    /// <summary>
    /// Group number of the previous entry; starts at 1, so group 1 runs without a pause.
    /// </summary>
    private int PreOrderParentInt;
    private string TriggerT;
    private string element;
    private string value;

    /// <summary>
    /// Start offset string passed with each action; always "0" in ActionMethod, read from the
    /// record in ActionMethod_2.
    /// </summary>
    private string Itime;
    /// <summary>
    /// End time of the current entry (offset plus duration), raised to the running maximum; it
    /// becomes the wait before triggers are re-enabled.
    /// </summary>
    private float Ttime;
    /// <summary>
    /// True while actions play; its value is forwarded to RayController_03.
    /// </summary>
    public bool Action = false;
    /// <summary>
    /// Running maximum of Ttime across the entries processed so far.
    /// </summary>
    private float PreTtime;
    /// <summary>
    /// Set when ActionMethod hands off to ActionMethod_2, so ActionMethod does not schedule its own
    /// ReaddTriggerList as well.
    /// </summary>
    private bool Action2=false;
    private float lastTimeClick;

    public GameObject ContentController_03;
    public GameObject RayController_03;

    /// <summary>
    /// Resets the per-run timing state each time the component is enabled, and binds the shared
    /// trigger list to Generate's.
    /// </summary>
    public void OnEnable()
    {
        PreTtime = 0f;
        Ttime = 0f;
        Action = false;
        EachActionElements = new List<string>();
        EachActionElements.Clear();
        TriggerObjlist = Generate.TriggerObjlist;
        InvokeTime = 0f;
        PreOrderParentInt = 1;
        Action2 = false;

    }

    /// <summary>
    /// Processes a non-timeline trigger. Entries are handled in dictionary enumeration order. When
    /// the group number changes, it waits before dispatching, and it tracks the longest duration in
    /// the current group so the re-add timer covers it.
    /// </summary>
    IEnumerator ActionMethod()
    {
        Debug.Log("NNN" + ActionDetail.Count);
        foreach (Tuple<string, string> item in ActionDetail.Keys)
        {
            Debug.Log(item.Item1);
            if (item.Item1 == TObjName)
            {
                // Emptying the shared list makes StartAction's Contains check fail, so no other
                // trigger can start until ReaddTriggerList refills it.
                TriggerObjlist.Clear();
                Action = true;
                RayController_03.GetComponent<RayController_03>().ActionReturn(Action);
                Debug.Log("MMM" + ActionDetail.Count);
                OrderN = item.Item2;
                //2.0
                int n = OrderN.IndexOf("Timeline", System.StringComparison.Ordinal);
                Debug.Log(OrderN);
                Debug.Log("n=" + n);

                if (n != -1)
                {
                    Ttime = 0f;
                    PreTtime = 0f;
                    StartCoroutine("ActionMethod_2");
                    Action2 = true;

                    // Leaves the loop at once, because ActionMethod_2 handles all entries for this
                    // trigger and schedules the re-add itself.
                    break;
                }
                //2.0
                Itime = "0";
                Debug.Log(item.ToString());
                Debug.Log(item.Item2);
                OrderNParent = OrderN.Split('_')[0];
                // int.Parse throws if the text before the first '_' is not an integer, so every
                // non-timeline order key must start with a number.
                OrderNParentInt = int.Parse(OrderNParent);

                Debug.Log(OrderNParent);
                // Entering a new group first waits for the duration held in time, which is the
                // value from the most recently dispatched action.
                if (OrderNParentInt != PreOrderParentInt)
                {
                    InvokeTime = float.Parse(time, CultureInfo.InvariantCulture);
                    yield return new WaitForSeconds(InvokeTime);
                    Debug.Log(InvokeTime);
                    // Restarts the running maximum so the new group's length is measured on its
                    // own.
                    PreTtime = 0f;
                }
                PreOrderParentInt = OrderNParentInt;


                key = new Tuple<string, string>(TObjName, OrderN);
                Debug.Log(ActionDetail[key] + "key");
                // Record fields by position; for example "move,obj,x,y,z,time" puts the duration
                // at index 5.
                EachActionElements = new List<string>(ActionDetail[key].Split(','));
                Type = EachActionElements[0];

                Debug.Log(Type + "bbbb");
                switch (Type)
                {
                    case "move":
                        obj = EachActionElements[1];
                        Debug.Log(obj);
                        x = EachActionElements[2];
                        y = EachActionElements[3];
                        z = EachActionElements[4];
                        time = EachActionElements[5];
                        ContentController_03.GetComponent<ContentController_03>().Moving(obj, x, y, z, time, Itime);
                        // With Itime "0", Ttime is just the parsed duration: "2.5" gives 2.5
                        // seconds.
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);

                        break;

                    case "appear":
                        obj = EachActionElements[1];
                        time = "0";
                        ContentController_03.GetComponent<ContentController_03>().Appear(obj, Itime);
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;

                    case "disappear":
                        obj = EachActionElements[1];
                        time = "0";
                        ContentController_03.GetComponent<ContentController_03>().DisAppear(obj, Itime);
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;

                    case "rotate":
                        obj = EachActionElements[1];
                        Debug.Log(obj + "obj!!");
                        x = EachActionElements[2];
                        y = EachActionElements[3];
                        z = EachActionElements[4];
                        time = EachActionElements[5];
                        ContentController_03.GetComponent<ContentController_03>().Rotating(obj, x, y, z, time, Itime);
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;

                    case "scale":
                        obj = EachActionElements[1];
                        Debug.Log(obj);
                        x = EachActionElements[2];
                        y = EachActionElements[3];
                        z = EachActionElements[4];
                        time = EachActionElements[5];
                        ContentController_03.GetComponent<ContentController_03>().Transforming(obj, x, y, z, time, Itime);
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);

                        break;
                    case "animate":
                        Debug.Log("Animaterrrrrr");
                        obj = EachActionElements[1];
                        motion = EachActionElements[2];
                        time = EachActionElements[3];
                        ContentController_03.GetComponent<ContentController_03>().Animation(obj, motion, time);
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;
                    case "sound":
                        obj = EachActionElements[1];
                        Debug.Log(obj);

                        loop = EachActionElements[2];
                        time = EachActionElements[3];
                        ContentController_03.GetComponent<ContentController_03>().SoundEffect(obj, loop, time, Itime);
                        // Only the exact text "False" counts as non-looping; any other loop value
                        // leaves Ttime at 0, so a looping sound never holds the triggers back.
                        if (loop == "False") Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        else Ttime = 0f;
                        break;

                    case "scene":
                        ContentName = EachActionElements[1];
                        time = "0";
                        ContentController_03.GetComponent<ContentController_03>().Transition(ContentName, Itime);
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;
                    default:
                        Debug.Log("break???");
                        break;
                }
                //グループ内で一番長い再生時間
                if (PreTtime > Ttime) Ttime = PreTtime;
                else PreTtime = Ttime;
            }

        }
        // Resets group tracking so the next trigger starts again from group 1 with no carried-over
        // maximum.
        PreOrderParentInt = 1;
        PreTtime = 0f;
        // When the work was handed to ActionMethod_2, that coroutine starts the re-add timer, so
        // it is skipped here.
        if (Action2 == false) StartCoroutine(ReaddTriggerList(Ttime));
        yield return null;
    }

    /// <summary>
    /// Runs a timeline trigger. Every matching record carries its own start offset, and each action
    /// is dispatched at once with that offset. Ttime ends as the latest offset plus duration across
    /// all entries, which is how long triggers stay disabled.
    /// </summary>
    IEnumerator ActionMethod_2()
    {
        Debug.Log("2.0.0用OK！");
        foreach (Tuple<string, string> item in ActionDetail.Keys)
        {
            Debug.Log("aaa" + item.Item1);
            OrderN = item.Item2;
            if (item.Item1 == TObjName)
            {
                Debug.Log("TObjName=" + TObjName);
                key = new Tuple<string, string>(TObjName, OrderN);
                Debug.Log(ActionDetail[key] + "key");
                EachActionElements = new List<string>(ActionDetail[key].Split(','));
                // The last field of each record is read into TriggerT but only logged.
                TriggerT = EachActionElements[EachActionElements.Count - 1];
                Debug.Log("TimeTriggerT=" + TriggerT);
                Type = EachActionElements[0];

                Debug.Log(Type + "bbbb");


                switch (Type)
                {
                    case "move":
                        obj = EachActionElements[1];

                        Debug.Log(obj);
                        x = EachActionElements[2];
                        y = EachActionElements[3];
                        z = EachActionElements[4];
                        time = EachActionElements[5];
                        // Timeline move records add the offset at index 6:
                        // "move,obj,x,y,z,time,Itime".
                        Itime = EachActionElements[6];
                        ContentController_03.GetComponent<ContentController_03>().Moving(obj, x, y, z, time, Itime);
                        //2.0　Ttime=分岐時間+再生時間
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;

                    case "appear":
                        obj = EachActionElements[1];
                        Itime = EachActionElements[2];
                        time = "0";
                        ContentController_03.GetComponent<ContentController_03>().Appear(obj, Itime);
                        //2.0　Ttime=分岐時間+再生時間
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;

                    case "disappear":
                        obj = EachActionElements[1];
                        Itime = EachActionElements[2];
                        time = "0";
                        ContentController_03.GetComponent<ContentController_03>().DisAppear(obj, Itime);
                        //2.0　Ttime=分岐時間+再生時間
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;

                    case "rotate":
                        obj = EachActionElements[1];
                        Debug.Log(obj + "obj!!");
                        x = EachActionElements[2];
                        y = EachActionElements[3];
                        z = EachActionElements[4];
                        time = EachActionElements[5];
                        Itime = EachActionElements[6];
                        Debug.Log("Test" + EachActionElements.Count);
                        ContentController_03.GetComponent<ContentController_03>().Rotating(obj, x, y, z, time, Itime);
                        //2.0　Ttime=分岐時間+再生時間
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;

                    case "scale":
                        obj = EachActionElements[1];
                        Debug.Log(obj);
                        x = EachActionElements[2];
                        y = EachActionElements[3];
                        z = EachActionElements[4];
                        time = EachActionElements[5];
                        Itime = EachActionElements[6];
                        ContentController_03.GetComponent<ContentController_03>().Transforming(obj, x, y, z, time, Itime);
                        //2.0　Ttime=分岐時間+再生時間
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;

                    case "animate":
                        Debug.Log("Animaterrrrrr");
                        obj = EachActionElements[1];
                        motion = EachActionElements[2];
                        time = EachActionElements[3];
                        Itime = EachActionElements[4];

                        // Timeline animations use Animation_2, which also receives the offset,
                        // unlike Animation in ActionMethod.
                        ContentController_03.GetComponent<ContentController_03>().Animation_2(obj, motion, time, Itime);
                        //2.0　Ttime=分岐時間+再生時間
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        Debug.Log("TTime:" + Ttime);
                        break;

                    case "blendshape":
                        Debug.Log("blendshaaaaape");
                        obj = EachActionElements[1];
                        element = EachActionElements[2];
                        value = EachActionElements[3];
                        time = EachActionElements[4];
                        Itime = EachActionElements[5];
                        ContentController_03.GetComponent<ContentController_03>().BlendShape(obj, element, value, time, Itime);
                        //2.0　Ttime=分岐時間+再生時間
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);

                        break;
                    case "sound":
                        obj = EachActionElements[1];
                        Debug.Log(obj);

                        loop = EachActionElements[2];
                        time = EachActionElements[3];
                        Itime = EachActionElements[4];
                        ContentController_03.GetComponent<ContentController_03>().SoundEffect(obj, loop, time, Itime);
                        //2.0　Ttime=分岐時間+再生時間
                        if (loop == "False") Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        else Ttime = 0f;
                        break;

                    case "scene":
                        ContentName = EachActionElements[1];
                        Itime = EachActionElements[2];
                        time = "0";
                        ContentController_03.GetComponent<ContentController_03>().Transition(ContentName, Itime);
                        //2.0　Ttime=分岐時間+再生時間
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;
                    case "link":
                        ContentUrl = EachActionElements[1];
                        Itime = EachActionElements[2];
                        time = "0";
                        ContentController_03.GetComponent<ContentController_03>().Open_Link(ContentUrl, Itime);
                        //2.0　Ttime=分岐時間+再生時間
                        Ttime = float.Parse(time, CultureInfo.InvariantCulture) + float.Parse(Itime, CultureInfo.InvariantCulture);
                        break;
                    default:
                        Debug.Log("break???");
                        // An unknown type contributes 0, so it never extends the total.
                        Ttime = 0f;
                        break;
                }

                //再生時間の計算からの出力
                if (PreTtime > Ttime)
                {
                    Ttime = PreTtime;
                }
                else
                {
                    PreTtime = Ttime;
                }


            }
        }
        PreTtime = 0f;
        Debug.Log("Ttime3:" + Ttime);
        // Uses the overall maximum as the wait before triggers are re-enabled.
        StartReTrigger(Ttime);
        yield return null;
    }
    /// <summary>
    /// Public entry that starts the re-add timer with a given delay.
    /// </summary>
    public void StartReTrigger(float Ttime)
    {
        Debug.Log("Ttime2:" + Ttime);
        StartCoroutine(ReaddTriggerList(Ttime));
    }



    /// <summary>
    /// Ignored when the name is not in the current trigger list, which is the case for every name
    /// while another action is running, because the list is then empty.
    /// </summary>
    public void StartAction(string triggerObjName)
    {
        TObjName = triggerObjName;
        if (TriggerObjlist.Contains(TObjName))
        {
            ActionDetail = Generate.ActionDetail;
            TriggerObjlistCopy = Generate.TriggerObjlistCopy;
            Debug.Log(ActionDetail.Count);
            // Started by name, so the coroutine can also be stopped by name.
            StartCoroutine("ActionMethod");
        }
    }
    /// <summary>
    /// Starts a timeline run directly. It skips the trigger-list check and does the list clearing
    /// and RayController_03 notification that ActionMethod would otherwise do.
    /// </summary>
    public void StartAction_2(string triggerObjName)
    {
        //2.0
        Ttime = 0f;
        PreTtime = 0f;
        //2.0
        ActionDetail = Generate.ActionDetail;
        TriggerObjlistCopy = Generate.TriggerObjlistCopy;
        TriggerObjlist.Clear();
        Action = true;
        RayController_03.GetComponent<RayController_03>().ActionReturn(Action);

        TObjName = triggerObjName;
        StartCoroutine("ActionMethod_2");
    }

    /// <summary>
    /// After the delay, rebuilds the trigger list as a new List from the copy, so later Clear calls
    /// leave TriggerObjlistCopy intact, and reports Action false.
    /// </summary>
    IEnumerator ReaddTriggerList(float Ttime)
    {
        Debug.Log("Ttime:" + Ttime);
        yield return new WaitForSeconds(Ttime);

        Action = false;
        TriggerObjlist = new List<string>(TriggerObjlistCopy);
        RayController_03.GetComponent<RayController_03>().ActionReturn(Action);

    }
}
