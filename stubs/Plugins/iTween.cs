// Stand-in replacement for the iTween library: Hash and RotateTo, as a component that turns its GameObject to world Euler angles over a time, frame by frame.
// Only linear easing is done (the only easeType the scripts pass); "time" defaults to 1 s. Disabling the component stops the turn;
// a new RotateTo on the same object reuses and re-enables it. At the end the rotation is exactly the target and the component removes itself.
using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 from, to;
    float duration, elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i].ToString()] = args[i + 1];
        return h;
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        iTween t = target.GetComponent<iTween>();
        if (t == null) t = target.AddComponent<iTween>();
        Vector3 now = target.transform.eulerAngles;
        t.from = now;
        t.to = new Vector3(Num(args, "x", now.x), Num(args, "y", now.y), Num(args, "z", now.z));
        t.duration = Num(args, "time", 1f);
        t.elapsed = 0;
        t.enabled = true;
    }

    static float Num(Hashtable args, string key, float fallback) =>
        args[key] == null ? fallback : Convert.ToSingle(args[key], CultureInfo.InvariantCulture);

    void Update()
    {
        elapsed += Time.deltaTime;
        float k = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
        transform.rotation = Quaternion.Euler(Mathf.LerpAngle(from.x, to.x, k), Mathf.LerpAngle(from.y, to.y, k), Mathf.LerpAngle(from.z, to.z, k));
        if (k >= 1) Destroy(this);
    }
}
