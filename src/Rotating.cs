/*
 * Rotates this GameObject to target Euler angles given as strings, handing the timed, linear
 * rotation to iTween.RotateTo.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Rotating : MonoBehaviour
{
    private Coroutine RotationCorutine;
    private bool NowAction;
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void RotatingAction(string x, string y, string z, string time)
    {
        float Dx, Dy, Dz, Dtime;

        Dx = float.Parse(x, CultureInfo.InvariantCulture);
        Dy = float.Parse(y, CultureInfo.InvariantCulture);
        Dz = float.Parse(z, CultureInfo.InvariantCulture);
        Dtime = float.Parse(time, CultureInfo.InvariantCulture);

        Debug.Log(Dx);
        Debug.Log(Dy);
        Debug.Log(Dz);

        // NowAction is cleared one frame after each start, so this stop only applies to a request
        // made within that frame; the iTween tween itself is not stopped here.
        if (NowAction == true)
        {
            StopCoroutine(RotationCorutine);
            NowAction = false;
        }

        NowAction = true;
        RotationCorutine = StartCoroutine(Rotation(Dx, Dy, Dz, Dtime));
    }

    IEnumerator Rotation(float Rotx, float Roty, float Rotz, float time)
    {
        iTween.RotateTo(this.gameObject, iTween.Hash("x", Rotx, "y", Roty, "z", Rotz, "easeType", "linear", "time", time));
        yield return null;
        // The coroutine ends one frame after handing off; iTween runs the rotation for time
        // seconds on its own.
        NowAction = false;

    }




}
