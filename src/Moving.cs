/*
 * Moves this GameObject in a straight line from its current world position to a target position
 * over a given number of seconds, with one coroutine per request; a new request stops the running
 * move, and the next move starts from wherever the object then is.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Moving : MonoBehaviour
{
    private Vector3 StartPos;
    private bool NowAction;
    private Coroutine MovementCorutine;
    // Start is called before the first frame update
    void Start()
    {
        NowAction = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// All four strings are parsed with InvariantCulture, so "1.5" reads as 1.5 on any device
    /// locale; a malformed string throws before the running move is stopped.
    /// </summary>
    public void MovingAction(string x, string y, string z, string time)
    {

        float Dx, Dy, Dz, Dtime;

        Dx = float.Parse(x, CultureInfo.InvariantCulture);
        Dy = float.Parse(y, CultureInfo.InvariantCulture);
        Dz = float.Parse(z, CultureInfo.InvariantCulture);
        Dtime = float.Parse(time, CultureInfo.InvariantCulture);


        if (NowAction == true)
        {
            StopCoroutine(MovementCorutine);
            NowAction = false;
        }

        NowAction = true;
        MovementCorutine = StartCoroutine(Movement(Dx, Dy, Dz, Dtime));
    }

    //自由に設定できるパラメータ--------
    IEnumerator Movement(float Posx, float Posy, float Posz, float time)
    {


        Vector3 ToPos = new Vector3(Posx, Posy, Posz);

        StartPos = transform.position;

        float sumTime = 0;
        while (true)
        {
            sumTime += Time.deltaTime;
            // Example: time 2 with deltaTime 0.5 gives 0.25, 0.5, 0.75, 1, 1.25; Vector3.Lerp
            // clamps the last to 1, so the object lands exactly on ToPos before the loop ends.
            float LerpValue = sumTime / time;
            transform.position = Vector3.Lerp(StartPos, ToPos, LerpValue);
            if (LerpValue > 1)
            {
                NowAction = false;
                StartPos = ToPos;
                break;
            }
            yield return null;
        }

    }
}
