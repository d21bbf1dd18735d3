// Stand-in for iTween (only what src/ calls): linear moves and turns run on the engine's frame loop.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each call adds one of these to the target. After "delay" seconds it moves or turns the
/// object linearly over "time" seconds (default 1), then sends "oncomplete" and removes itself.
/// Easing is not modelled; every tween is linear.
/// </summary>
public class iTween : MonoBehaviour
{
    enum Kind { MoveTo, MoveBy, RotateTo }

    Kind kind;
    Hashtable args;
    float delay;
    float time;
    float elapsed;
    bool started;
    Vector3 from;
    Vector3 to;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.MoveTo, args);
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Launch(target, Kind.MoveTo, Hash("position", position, "time", time));
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, Kind.MoveBy, args);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.RotateTo, args);
    }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.delay = Number("delay", args, 0f);
        tween.time = Number("time", args, 1f);
    }

    static float Number(string key, Hashtable args, float otherwise)
    {
        return args.Contains(key) ? Convert.ToSingle(args[key]) : otherwise;
    }

    bool IsLocal
    {
        get { return args.Contains("islocal") && (bool)args["islocal"]; }
    }

    Vector3 Current
    {
        get
        {
            if (kind == Kind.RotateTo) return IsLocal ? transform.localEulerAngles : transform.eulerAngles;
            return IsLocal ? transform.localPosition : transform.position;
        }
        set
        {
            if (kind == Kind.RotateTo) { if (IsLocal) transform.localEulerAngles = value; else transform.eulerAngles = value; }
            else if (IsLocal) transform.localPosition = value;
            else transform.position = value;
        }
    }

    // Start values are taken when the delay has passed, as the tween begins.
    void Begin()
    {
        from = Current;
        string whole = kind == Kind.MoveTo ? "position" : kind == Kind.MoveBy ? "amount" : "rotation";
        Vector3 v = args.Contains(whole) ? (Vector3)args[whole] : (kind == Kind.MoveBy ? new Vector3(0, 0, 0) : from);
        v = new Vector3(Number("x", args, v.x), Number("y", args, v.y), Number("z", args, v.z));
        if (kind == Kind.MoveBy) to = from + v;
        else to = v;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        if (!started)
        {
            started = true;
            Begin();
        }
        float p = time > 0f ? (elapsed - delay) / time : 1f;
        if (p < 1f)
        {
            Current = Vector3.Lerp(from, to, p);
            return;
        }
        Current = to;
        string method = args["oncomplete"] as string;
        if (method != null) SendMessage(method);
        Destroy(this);
    }
}
