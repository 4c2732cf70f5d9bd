/*
 * Scales a target GameObject over time so that its world (lossy) scale reaches the requested x, y,
 * z values, by converting each into the matching local scale and lerping localScale on one
 * coroutine. A new request stops the running one; the target is kept in a field that the coroutine
 * reads.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class Transforming : MonoBehaviour
{
    private Vector3 StartScale;
    private Vector3 TobjGlobalScale;
    private Coroutine TransformCorutine;
    private bool NowAction;
    private GameObject Targetobj;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    //読み込んだパラメータを代入して受け取った値をコルーチンへ
    public void TransformingAction(GameObject Tobj, string x, string y, string z, string time)
    {
        // Invariant-culture parsing means "0.5" is read the same on any locale; a malformed string
        // throws before anything is stopped or stored.
        float Dx, Dy, Dz, Dtime;
        Dx = float.Parse(x, CultureInfo.InvariantCulture);
        Dy = float.Parse(y, CultureInfo.InvariantCulture);
        Dz = float.Parse(z, CultureInfo.InvariantCulture);
        Dtime = float.Parse(time, CultureInfo.InvariantCulture);

        Targetobj = Tobj;
        Debug.Log(Dz + "ScaleZ");
        Debug.Log(Dtime + "time");
        if (NowAction == true)
        {
            StopCoroutine(TransformCorutine);
            NowAction = false;
        }

        NowAction = true;
        TransformCorutine = StartCoroutine(Transform(Dx, Dy, Dz, Dtime));

    }

    //グローバルスケールが０だとスケールが０になってしまう対応
    IEnumerator Transform(float Scalex, float Scaley, float Scalez, float time)
    {
        StartScale = Targetobj.transform.localScale;
        TobjGlobalScale = Targetobj.transform.lossyScale;
        float Mx, My, Mz, NewScaleX, NewScaleY, NewScaleZ;
        if (StartScale.x == 0 || TobjGlobalScale.x == 0)
        {
            NewScaleX = Scalex;
        }
        else
        {
            // Example: local x 1 under a parent of 0.5 gives lossy x 0.5; a requested 2 gives Mx 4
            // and local 4, which is world 2.
            Mx = Scalex / TobjGlobalScale.x;
            NewScaleX = StartScale.x * Mx;
        }

        if (StartScale.y == 0 || TobjGlobalScale.y == 0)
        {
            NewScaleY = Scaley;
        }
        else
        {
            My = Scaley / TobjGlobalScale.y;
            NewScaleY = StartScale.y * My;
        }

        if (StartScale.z == 0 || TobjGlobalScale.z == 0)
        {
            NewScaleZ = Scalez;
        }
        else
        {
            Mz = Scalez / TobjGlobalScale.z;
            NewScaleZ = StartScale.z * Mz;
        }
        //目標値------------------
        Vector3 ToScale = new Vector3(NewScaleX, NewScaleY, NewScaleZ);
        float sumTime = 0;
        while (true)
        {
            sumTime += Time.deltaTime;
            // Vector3.Lerp clamps above 1, so the last frame sets exactly ToScale; the target is
            // worked out once above, so parent scale changes during the ramp are not followed.
            float LerpValue = sumTime / time;
            Targetobj.transform.localScale = Vector3.Lerp(StartScale, ToScale, LerpValue);
            if (LerpValue > 1)
            {
                StartScale = ToScale;
                NowAction = false;
                break;
            }
            yield return null;
        }

    }
}
