/*
 * Plays timed effects on a target GameObject passed in by the caller: its AudioSource,
 * trigger-driven or swapped Animator controllers, and VRM blend-shape weights ramped from 0 to a
 * value over a duration. Durations and values arrive as strings parsed with InvariantCulture.
 * Animation_2 and BlendShape keep a bool flag beside the Coroutine handle they started, so a
 * repeated request stops the running coroutine before starting a new one; blend shapes keep one
 * flag and handle per named preset plus one pair shared by all other names.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using VRM;

public class ObjMotion : MonoBehaviour
{
    /// <summary>
    /// Last Animator fetched by any animation call; StopMotion() acts on this one.
    /// </summary>
    private Animator animator;
    private AudioSource audioSource;
    private GameObject Instantiate_Root;
    /// <summary>
    /// True while a StopMotion_2 timer from Animation_2 is pending, so the next Animation_2 call
    /// knows AnimationCorutine can be stopped.
    /// </summary>
    private bool NowActionMotion;
    /// <summary>
    /// Proxy of the most recent BlendShape target; the preset ramps receive it as a parameter, so a
    /// running ramp keeps the proxy it started with.
    /// </summary>
    VRMBlendShapeProxy vbsp;
    string Element;
    //表情替え再生用リスト
    private bool NowAction0;
    private bool NowAction0_1;
    private bool NowAction0_2;
    private bool NowAction0_3;
    private bool NowAction1;
    private bool NowAction2;
    private bool NowAction3;
    private bool NowAction4;
    private bool NowAction5;
    private bool NowAction6;
    private bool NowAction7;
    private bool NowAction8;
    private bool NowAction9;
    private bool NowAction10;
    private bool NowAction11;
    private bool NowAction12;
    /// <summary>
    /// Each BlendShapeCorutineN pairs with flag NowActionN: the flag is set just before the
    /// coroutine starts and cleared when the ramp finishes, so it tells BlendShape whether the
    /// stored handle still refers to a running ramp. Slot 0 serves every name without a preset
    /// case; slots 1 to 12 follow the switch cases in order.
    /// </summary>
    private Coroutine BlendShapeCorutine0;
    private Coroutine BlendShapeCorutine1;
    private Coroutine BlendShapeCorutine2;
    private Coroutine BlendShapeCorutine3;
    private Coroutine BlendShapeCorutine4;
    private Coroutine BlendShapeCorutine5;
    private Coroutine BlendShapeCorutine6;
    private Coroutine BlendShapeCorutine7;
    private Coroutine BlendShapeCorutine8;
    private Coroutine BlendShapeCorutine9;
    private Coroutine BlendShapeCorutine10;
    private Coroutine BlendShapeCorutine11;
    private Coroutine BlendShapeCorutine12;
    /// <summary>
    /// Handle of the pending StopMotion_2 timer, valid while NowActionMotion is true.
    /// </summary>
    private Coroutine AnimationCorutine;
    // Start is called before the first frame update
    void Start()
    {
        // Animation_2 looks up its controllers under this object, so it depends on Start having
        // run and on an object named Instantiate existing in the scene.
        Instantiate_Root = GameObject.Find("Instantiate");
        NowActionMotion = false;
        NowAction0 = false;
        NowAction1 = false;
        NowAction2 = false;
        NowAction3 = false;
        NowAction4 = false;
        NowAction5 = false;
        NowAction6 = false;
        NowAction7 = false;
        NowAction8 = false;
        NowAction9 = false;
        NowAction10 = false;
        NowAction11 = false;
        NowAction12 = false;


    }

    // Update is called once per frame
    void Update()
    {


    }

    //自由に設定できるパラメータ--------

    public void SoundEffect(GameObject Tobj, string loop, string time)
    {
        // Also stored in the audioSource field, which PlaySE reads after its wait.
        audioSource = Tobj.GetComponent<AudioSource>();
        // Parsed even when looping, so a malformed time throws before any sound plays.
        float Dtime = float.Parse(time, CultureInfo.InvariantCulture);

        // Only the exact, case-sensitive string "True" plays forever; any other value plays for
        // time seconds.
        if (loop == "True")
        {

            audioSource.loop = true;
            audioSource.Play();
            return;
        }

        else
        {
            // The clip loops during the timed play too, so a clip shorter than time repeats until
            // PlaySE stops it.
            audioSource.loop = true;
            StartCoroutine(PlaySE(Dtime));

        }

    }
    /// <summary>
    /// Starts playback, waits time seconds, then stops whichever source the audioSource field holds
    /// at that moment.
    /// </summary>
    IEnumerator PlaySE(float time)
    {
        audioSource.Play();
        yield return new WaitForSeconds(time);
        audioSource.Stop();
    }

    //アニメーション
    public void Animation(GameObject Tobj, string motion, string time)
    {
        // Enables the Animator in case Animation_2's timer or StopMotion() disabled it.
        animator = Tobj.GetComponent<Animator>();
        animator.enabled = true;
        float Dtime = float.Parse(time, CultureInfo.InvariantCulture);
        Debug.Log("PlayTIme: " + Dtime);
        // The Animator must define a trigger named by motion and one named "back"; each call
        // schedules its own StopMotion timer, and an earlier timer is not cancelled.
        animator.SetTrigger(motion);
        StartCoroutine(StopMotion(Tobj, motion, Dtime));

    }
    /// <summary>
    /// After time seconds, sets the "back" trigger on the same object's Animator, fetched again
    /// from Tobj.
    /// </summary>
    IEnumerator StopMotion(GameObject Tobj, string motion, float time)
    {
        yield return new WaitForSeconds(time);
        animator = Tobj.GetComponent<Animator>();
        animator.SetTrigger("back");
    }

    //アニメーション
    public void Animation_2(GameObject Tobj, string motion, string time)
    {
        animator = Tobj.GetComponent<Animator>();
        animator.runtimeAnimatorController = null;
        // Stopping the pending timer keeps an earlier request from disabling the Animator partway
        // through this one.
        if (NowActionMotion == true)
        {
            StopCoroutine(AnimationCorutine);
        }
        float Dtime = float.Parse(time, CultureInfo.InvariantCulture);
        Debug.Log("PlayTIme: " + Dtime);
        // Transform.Find looks for a direct child named by motion under the Instantiate object; if
        // none exists it returns null and .gameObject throws, after the controller has already
        // been cleared.
        GameObject New_Animation = Instantiate_Root.transform.Find(motion).gameObject;
        // Only the controller asset is borrowed from the template; the template's own Animator is
        // left as it is.
        animator.runtimeAnimatorController = New_Animation.GetComponent<Animator>().runtimeAnimatorController;
        animator.enabled = true;
        NowActionMotion = true;
        // Stored so a later Animation_2 call can stop this timer.
        AnimationCorutine = StartCoroutine(StopMotion_2(Tobj, motion, Dtime));
    }
    /// <summary>
    /// Disables the Animator after time seconds and marks no timer as pending.
    /// </summary>
    IEnumerator StopMotion_2(GameObject Tobj, string motion, float time)
    {
        yield return new WaitForSeconds(time);
        animator = Tobj.GetComponent<Animator>();
        animator.enabled = false;
        NowActionMotion = false;
    }

    /// <summary>
    /// Uses the Animator stored by the last animation call; before any such call the field is null
    /// and this throws.
    /// </summary>
    public void StopMotion()
    {
        animator.enabled = false;
    }

    //表情替え
    public void BlendShape(GameObject Tobj, string element, string value, string time)
    {
        // Both strings use InvariantCulture; a malformed one throws before any ramp is touched.
        float Dtime = float.Parse(time, CultureInfo.InvariantCulture);
        float Dvalue = float.Parse(value, CultureInfo.InvariantCulture);
        string Delement = element;
        // value is divided by 100, so "50" targets a weight of 0.5.
        Dvalue /= 100;
        // Fetched per call; the target must carry a VRMBlendShapeProxy.
        vbsp = Tobj.gameObject.GetComponent<VRMBlendShapeProxy>();
        Debug.Log("PlayTIme: " + Dtime + Delement);

        // Each named preset has its own flag and coroutine, so different presets ramp at the same
        // time, while repeating a preset restarts its ramp; names match case-sensitively.
        switch (Delement)
        {
            case "A":
                // Checking the flag first means StopCoroutine is only given a handle that was
                // started and has not finished; the same pattern repeats in every case.
                if (NowAction1 == true)
                {
                    StopCoroutine(BlendShapeCorutine1);
                    NowAction1 = false;
                }


                NowAction1 = true;
                BlendShapeCorutine1 = StartCoroutine(ChangeBlendShape1(vbsp, Delement, Dvalue, Dtime));

                break;


            case "I":
                if (NowAction2 == true)
                {
                    StopCoroutine(BlendShapeCorutine2);
                    NowAction2 = false;
                }

                NowAction2 = true;
                BlendShapeCorutine2 = StartCoroutine(ChangeBlendShape2(vbsp, Delement, Dvalue, Dtime));
                break;

            case "U":
                if (NowAction3 == true)
                {
                    StopCoroutine(BlendShapeCorutine3);
                    NowAction3 = false;
                }

                NowAction3 = true;
                BlendShapeCorutine3 = StartCoroutine(ChangeBlendShape3(vbsp, Delement, Dvalue, Dtime));
                break;

            case "E":
                if (NowAction4 == true)
                {
                    StopCoroutine(BlendShapeCorutine4);
                    NowAction4 = false;
                }

                NowAction4 = true;
                BlendShapeCorutine4 = StartCoroutine(ChangeBlendShape4(vbsp, Delement, Dvalue, Dtime));
                break;

            case "O":
                if (NowAction5 == true)
                {
                    StopCoroutine(BlendShapeCorutine5);
                    NowAction5 = false;
                }

                NowAction5 = true;
                BlendShapeCorutine5 = StartCoroutine(ChangeBlendShape5(vbsp, Delement, Dvalue, Dtime));
                break;

            case "Blink":
                if (NowAction6 == true)
                {
                    StopCoroutine(BlendShapeCorutine6);
                    NowAction6 = false;
                }

                NowAction6 = true;
                BlendShapeCorutine6 = StartCoroutine(ChangeBlendShape6(vbsp, Delement, Dvalue, Dtime));
                break;

            case "Joy":
                if (NowAction7 == true)
                {
                    StopCoroutine(BlendShapeCorutine7);
                    NowAction7 = false;
                }

                NowAction7 = true;
                BlendShapeCorutine7 = StartCoroutine(ChangeBlendShape7(vbsp, Delement, Dvalue, Dtime));
                break;

            case "Angry":
                if (NowAction8 == true)
                {
                    StopCoroutine(BlendShapeCorutine8);
                    NowAction8 = false;
                }

                NowAction8 = true;
                BlendShapeCorutine8 = StartCoroutine(ChangeBlendShape8(vbsp, Delement, Dvalue, Dtime));
                break;

            case "Sorrow":
                if (NowAction9 == true)
                {
                    StopCoroutine(BlendShapeCorutine9);
                    NowAction9 = false;
                }

                NowAction9 = true;
                BlendShapeCorutine9 = StartCoroutine(ChangeBlendShape9(vbsp, Delement, Dvalue, Dtime));
                break;

            case "Fun":
                if (NowAction10 == true)
                {
                    StopCoroutine(BlendShapeCorutine10);
                    NowAction10 = false;
                }

                NowAction10 = true;
                BlendShapeCorutine10 = StartCoroutine(ChangeBlendShape10(vbsp, Delement, Dvalue, Dtime));
                break;

            case "Blink_L":
                if (NowAction11 == true)
                {
                    StopCoroutine(BlendShapeCorutine11);
                    NowAction11 = false;
                }

                NowAction11 = true;
                BlendShapeCorutine11 = StartCoroutine(ChangeBlendShape11(vbsp, Delement, Dvalue, Dtime));
                break;

            case "Blink_R":
                if (NowAction12 == true)
                {
                    StopCoroutine(BlendShapeCorutine12);
                    NowAction12 = false;
                }

                NowAction12 = true;
                BlendShapeCorutine12 = StartCoroutine(ChangeBlendShape12(vbsp, Delement, Dvalue, Dtime));
                break;
            // Any other name is treated as a custom key built with BlendShapeKey.CreateUnknown,
            // and all such names share slot 0, so a new custom name stops the ramp of the previous
            // one even when the names differ.
            default:
                if (NowAction0 == true)
                {
                    StopCoroutine(BlendShapeCorutine0);
                    NowAction0 = false;
                }

                NowAction0 = true;
                BlendShapeCorutine0 = StartCoroutine(ChangeBlendShape0(vbsp, Delement, Dvalue, Dtime));
                break;
        }
    }

    /// <summary>
    /// Ramps a custom-named key on the given proxy from 0 to value over time seconds while
    /// NowAction0 stays true.
    /// </summary>
    IEnumerator ChangeBlendShape0(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        if (NowAction0 == true)
        {
            while (NowAction0 == true)
            {
                sumTime += Time.deltaTime;
                float LerpValue = sumTime / time;

                // ImmediatelySetValue writes the weight at once each frame; the ramp starts from
                // 0, not from the key's current weight.
                vbsp.ImmediatelySetValue(BlendShapeKey.CreateUnknown(element), Mathf.Lerp(0, value, LerpValue));

                // LerpValue passes 1 one frame after reaching it; Mathf.Lerp clamps the parameter
                // to 1, so the final write is exactly value.
                if (LerpValue > 1)
                {

                    Debug.Log("Action00");
                    NowAction0 = false;
                    break;
                }
                yield return null;
            }

        }
        else
        {
            NowAction0_1 = true;
            StartCoroutine(ChangeBlendShape0_1(element, value, time));
            yield break;
        }

    }
    IEnumerator ChangeBlendShape0_1(string element, float value, float time)
    {

        float sumTime = 0;
        if (NowAction0_1 == false)
        {
            while (NowAction0_1 == true)
            {
                sumTime += Time.deltaTime;
                float LerpValue = sumTime / time;

                vbsp.ImmediatelySetValue(BlendShapeKey.CreateUnknown(element), Mathf.Lerp(0, value, LerpValue));

                if (LerpValue > 1)
                {

                    Debug.Log("Action01");
                    NowAction0_1 = false;
                    break;
                }
                yield return null;
            }

        }
        else
        {
            NowAction0_2 = true;
            StartCoroutine(ChangeBlendShape0_2(element, value, time));
            yield break;
        }

    }
    IEnumerator ChangeBlendShape0_2(string element, float value, float time)
    {

        float sumTime = 0;
        if (NowAction0_2 == false)
        {
            while (NowAction0_2 == true)
            {
                sumTime += Time.deltaTime;
                float LerpValue = sumTime / time;

                vbsp.ImmediatelySetValue(BlendShapeKey.CreateUnknown(element), Mathf.Lerp(0, value, LerpValue));

                if (LerpValue > 1)
                {

                    Debug.Log("Action02");
                    NowAction0_2 = false;
                    break;
                }
                yield return null;
            }

        }
        else
        {
            NowAction0_3 = true;
            StartCoroutine(ChangeBlendShape0_3(element, value, time));
            yield break;
        }

    }

    /// <summary>
    /// Same ramp on the proxy held in the vbsp field, lasting while NowAction0_3 stays true.
    /// </summary>
    IEnumerator ChangeBlendShape0_3(string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction0_3 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateUnknown(element), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {

                Debug.Log("Action03");
                NowAction0_3 = false;
                break;
            }
            yield return null;
        }

    }

    /// <summary>
    /// Ramps the A preset from 0 to value over time seconds; clearing NowAction1 from BlendShape,
    /// or the ramp reaching its end, ends the loop.
    /// </summary>
    IEnumerator ChangeBlendShape1(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction1 == true)
        {
            sumTime += Time.deltaTime;
            // Example: time 0.5 at 0.1 s per frame gives about 0.2, 0.4, 0.6, 0.8, 1.0, 1.2; with
            // value 0.8 the weights climb 0.16, 0.32 and so on, and the frame whose LerpValue
            // first exceeds 1 writes 0.8 and ends the loop.
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.A), Mathf.Lerp(0, value, LerpValue));

            // A time of 0 makes LerpValue infinite after the first frame with nonzero deltaTime,
            // so the weight jumps straight to value.
            if (LerpValue > 1)
            {
                NowAction1 = false;
                break;
            }
            yield return null;
        }

    }
    IEnumerator ChangeBlendShape2(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction2 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.I), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {
                NowAction2 = false;
                break;
            }
            yield return null;
        }

    }
    IEnumerator ChangeBlendShape3(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction3 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.U), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {
                NowAction3 = false;
                break;
            }
            yield return null;
        }

    }
    IEnumerator ChangeBlendShape4(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction4 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.E), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {
                NowAction4 = false;
                break;
            }
            yield return null;
        }

    }
    IEnumerator ChangeBlendShape5(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction5 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.O), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {
                NowAction5 = false;
                break;
            }
            yield return null;
        }

    }
    /// <summary>
    /// Blink drives the both-eyes preset; the separate Blink_L and Blink_R slots can run alongside
    /// it, each writing its own preset.
    /// </summary>
    IEnumerator ChangeBlendShape6(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction6 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Blink), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {
                NowAction6 = false;
                break;
            }
            yield return null;
        }

    }
    IEnumerator ChangeBlendShape7(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction7 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Joy), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {
                NowAction7 = false;
                break;
            }
            yield return null;
        }

    }
    IEnumerator ChangeBlendShape8(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction8 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Angry), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {
                NowAction8 = false;
                break;
            }
            yield return null;
        }

    }
    IEnumerator ChangeBlendShape9(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction9 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Sorrow), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {
                NowAction9 = false;
                break;
            }
            yield return null;
        }

    }
    IEnumerator ChangeBlendShape10(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction10 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Fun), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {
                NowAction10 = false;
                break;
            }
            yield return null;
        }

    }
    IEnumerator ChangeBlendShape11(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction11 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Blink_L), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {
                NowAction11 = false;
                break;
            }
            yield return null;
        }

    }
    IEnumerator ChangeBlendShape12(VRMBlendShapeProxy vbsp, string element, float value, float time)
    {

        float sumTime = 0;
        while (NowAction12 == true)
        {
            sumTime += Time.deltaTime;
            float LerpValue = sumTime / time;

            vbsp.ImmediatelySetValue(BlendShapeKey.CreateFromPreset(BlendShapePreset.Blink_R), Mathf.Lerp(0, value, LerpValue));

            if (LerpValue > 1)
            {
                NowAction12 = false;
                break;
            }
            yield return null;
        }

    }

}
