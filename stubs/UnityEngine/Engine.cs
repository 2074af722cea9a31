// Stands in for Unity's engine: the frame loop (Engine, the host's side), scenes, coroutines, Invoke,
// Time, Input, Screen, Debug and the script attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// The host: play/ and the tests register scene builders and run frames of 0.02 s.
/// </summary>
public static class Engine
{
    internal class Info
    {
        public MethodInfo awake, start, update, fixedUpdate, lateUpdate, onGUI, enter, stay, exit;
    }

    class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator it;
        public int epoch, frame;
        public double at;
        public bool fixedStep, done;
    }

    class Call
    {
        public MonoBehaviour owner;
        public MethodInfo method;
        public int epoch;
        public double at;
        public float repeat;
        public bool done;
    }

    internal static List<GameObject> objects = new List<GameObject>();
    internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    static List<MonoBehaviour> toStart = new List<MonoBehaviour>();
    static List<Routine> routines = new List<Routine>();
    static List<Call> calls = new List<Call>();
    static List<Object> toDestroy = new List<Object>();
    static List<(double at, Object obj)> timed = new List<(double, Object)>();
    static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    static Dictionary<Type, Info> infos = new Dictionary<Type, Info>();
    static Dictionary<(Type, string), MethodInfo> named = new Dictionary<(Type, string), MethodInfo>();
    internal static bool building;
    static bool inFrame, loading, compact;
    static string nextScene;
    static int frame;
    internal static double now;
    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static void RegisterScene(string name, Action build) => scenes[name] = build;

    public static void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds / 0.02f); i > 0; i--)
        {
            Step();
        }
    }

    public static void Step()
    {
        inFrame = true;
        frame++;
        now = frame * 0.02;
        Starts();
        Physics2D.Simulate();
        // Exactly one fixed step runs per frame, right after the 2D physics step, unlike Unity,
        // which runs FixedUpdate zero or more times per frame at its fixed rate and steps physics
        // after it.
        Each(i => i.fixedUpdate);
        Resume(true);
        Starts();
        Each(i => i.update);
        Resume(false);
        Invokes();
        Each(i => i.lateUpdate);
        GUI.labels.Clear();
        // OnGUI runs once per frame here, while Unity may call it several times a frame, once per
        // GUI event.
        Each(i => i.onGUI);
        for (var i = timed.Count - 1; i >= 0; i--)
        {
            if (timed[i].at <= now + 1e-6)
            {
                toDestroy.Add(timed[i].obj);
                timed.RemoveAt(i);
            }
        }
        Flush();
        inFrame = false;
        Input.pressed.Clear();
        if (nextScene != null)
        {
            string scene = nextScene;
            nextScene = null;
            Load(scene);
        }
    }

    internal static void LoadScene(string name)
    {
        if (inFrame)
        {
            nextScene = name;
        }
        else
        {
            Load(name);
        }
    }

    // Ends every object of the scene, builds the next one, then wakes what is active, in creation order.
    static void Load(string name)
    {
        foreach (GameObject go in objects)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
        }
        objects.Clear();
        behaviours.Clear();
        toStart.Clear();
        routines.Clear();
        calls.Clear();
        toDestroy.Clear();
        timed.Clear();
        Physics2D.Clear();
        // The new scene has drawn nothing yet.
        GUI.labels.Clear();
        building = true;
        scenes[name]();
        building = false;
        loading = true;
        for (var i = 0; i < behaviours.Count; i++)
        {
            MonoBehaviour b = behaviours[i];
            if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                Awake(b);
            }
        }
        loading = false;
        Flush();
    }

    internal static Info InfoOf(Type type)
    {
        if (!infos.TryGetValue(type, out Info info))
        {
            infos[type] = info = new Info
            {
                awake = Find(type, "Awake"), start = Find(type, "Start"), update = Find(type, "Update"),
                fixedUpdate = Find(type, "FixedUpdate"), lateUpdate = Find(type, "LateUpdate"), onGUI = Find(type, "OnGUI"),
                enter = Find(type, "OnTriggerEnter2D", typeof(Collider2D)), stay = Find(type, "OnTriggerStay2D", typeof(Collider2D)),
                exit = Find(type, "OnTriggerExit2D", typeof(Collider2D))
            };
        }
        return info;
    }

    // A method of the script's own classes, private ones too, found by name.
    static MethodInfo Find(Type type, string name, Type arg = null)
    {
        for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
        {
            MethodInfo m = t.GetMethod(name, Flags, null, arg == null ? Type.EmptyTypes : new[] { arg }, null);
            if (m != null)
            {
                return m;
            }
        }
        return null;
    }

    internal static void Send(MonoBehaviour b, MethodInfo m, object arg = null)
    {
        try
        {
            m.Invoke(b, arg == null ? null : new[] { arg });
        }
        catch (TargetInvocationException e)
        {
            Console.Error.WriteLine(e.InnerException);
        }
    }

    internal static void Awake(MonoBehaviour b)
    {
        b.awoken = true;
        toStart.Add(b);
        if (b.info.awake != null)
        {
            Send(b, b.info.awake);
        }
    }

    // Wakes the components of an object that has just become active, and of its active children.
    internal static void Awaken(GameObject go)
    {
        if (!go.activeSelf)
        {
            return;
        }
        for (var i = 0; i < go.components.Count; i++)
        {
            if (go.components[i] is MonoBehaviour b && !b.awoken && !b.destroyed)
            {
                Awake(b);
            }
        }
        for (var i = 0; i < go.transform.children.Count; i++)
        {
            Awaken(go.transform.children[i].gameObject);
        }
    }

    // An object that became inactive: its coroutines and Invokes stop.
    internal static void Deactivated(GameObject go)
    {
        foreach (Component c in go.components)
        {
            if (c is MonoBehaviour b)
            {
                b.routineEpoch++;
                b.invokeEpoch++;
            }
        }
        foreach (Transform child in go.transform.children)
        {
            Deactivated(child.gameObject);
        }
    }

    static bool Live(MonoBehaviour b) => b.enabled && !b.destroyed && b.gameObject.activeInHierarchy;

    // Start, once, for the woken components that are enabled and active; the others wait.
    static void Starts()
    {
        List<MonoBehaviour> waiting = toStart;
        toStart = new List<MonoBehaviour>();
        foreach (MonoBehaviour b in waiting)
        {
            if (b.destroyed)
            {
                continue;
            }
            if (!Live(b))
            {
                toStart.Add(b);
                continue;
            }
            b.started = true;
            if (b.info.start != null)
            {
                Send(b, b.info.start);
            }
        }
    }

    static void Each(Func<Info, MethodInfo> pick)
    {
        for (int i = 0, n = behaviours.Count; i < n; i++)
        {
            MonoBehaviour b = behaviours[i];
            MethodInfo m = pick(b.info);
            if (m != null && b.started && Live(b))
            {
                Send(b, m);
            }
        }
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator it)
    {
        var r = new Routine { owner = owner, it = it, epoch = owner.routineEpoch };
        Advance(r);
        if (!r.done)
        {
            routines.Add(r);
        }
    }

    static void Advance(Routine r)
    {
        try
        {
            r.done = !r.it.MoveNext();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            r.done = true;
        }
        object wait = r.done ? null : r.it.Current;
        r.frame = frame;
        r.fixedStep = wait is WaitForFixedUpdate;
        r.at = wait is WaitForSeconds w ? now + w.seconds : 0;
    }

    // Resumes the coroutines waiting on a fixed step, or on the next frame and on WaitForSeconds.
    static void Resume(bool fixedStep)
    {
        for (int i = 0, n = routines.Count; i < n; i++)
        {
            Routine r = routines[i];
            if (r.owner.destroyed || r.epoch != r.owner.routineEpoch)
            {
                r.done = true;
            }
            else if (!r.done && r.fixedStep == fixedStep && r.frame < frame && now >= r.at - 1e-6)
            {
                Advance(r);
            }
        }
        routines.RemoveAll(r => r.done);
    }

    internal static void Invoke(MonoBehaviour owner, string name, float time, float repeat)
    {
        Type type = owner.GetType();
        if (!named.TryGetValue((type, name), out MethodInfo m))
        {
            named[(type, name)] = m = Find(type, name);
        }
        calls.Add(new Call { owner = owner, method = m, epoch = owner.invokeEpoch, at = now + time, repeat = repeat });
    }

    static void Invokes()
    {
        for (int i = 0, n = calls.Count; i < n; i++)
        {
            Call c = calls[i];
            if (c.owner.destroyed || c.epoch != c.owner.invokeEpoch)
            {
                c.done = true;
            }
            else if (now >= c.at - 1e-6)
            {
                c.at += c.repeat;
                c.done = c.repeat < 0;
                Send(c.owner, c.method);
            }
        }
        calls.RemoveAll(c => c.done);
    }

    // Destroy takes effect at the end of the frame (outside a frame and a scene load, at once).
    internal static void Destroy(Object obj, float t)
    {
        if (obj is null || obj.destroyed)
        {
            return;
        }
        if (t > 0)
        {
            timed.Add((now + t, obj));
        }
        else if (inFrame || building || loading)
        {
            toDestroy.Add(obj);
        }
        else
        {
            DestroyNow(obj);
            Compact();
        }
    }

    static void Flush()
    {
        for (var i = 0; i < toDestroy.Count; i++)
        {
            DestroyNow(toDestroy[i]);
        }
        toDestroy.Clear();
        Compact();
    }

    static void DestroyNow(Object obj)
    {
        if (obj.destroyed)
        {
            return;
        }
        compact = true;
        if (obj is GameObject go)
        {
            go.transform.parentT?.children.Remove(go.transform);
            DestroyTree(go);
        }
        else if (obj is Component c)
        {
            c.gameObject.components.Remove(c);
            c.destroyed = true;
            c.Removed();
        }
        obj.destroyed = true;
    }

    static void DestroyTree(GameObject go)
    {
        go.destroyed = true;
        foreach (Component c in go.components)
        {
            c.destroyed = true;
            c.Removed();
        }
        foreach (Transform child in go.transform.children)
        {
            DestroyTree(child.gameObject);
        }
    }

    static void Compact()
    {
        if (compact)
        {
            compact = false;
            objects.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }
    }
}

public class WaitForSeconds
{
    internal float seconds;

    public WaitForSeconds(float seconds)
    {
        this.seconds = seconds;
    }
}

public class WaitForFixedUpdate
{
}

public static class Time
{
    /// <summary>
    /// Every frame lasts exactly 0.02 s here, scaled or not, unlike Unity, where these report the
    /// measured time of the last frame.
    /// </summary>
    public static float deltaTime => 0.02f;

    public static float unscaledDeltaTime => 0.02f;

    public static float time => (float)Engine.now;
}

public enum KeyCode
{
    A,
    D,
    G,
    S,
    W
}

public static class Input
{
    public static HashSet<KeyCode> held = new HashSet<KeyCode>();
    public static HashSet<KeyCode> pressed = new HashSet<KeyCode>();

    public static bool GetKey(KeyCode key) => held.Contains(key) || pressed.Contains(key);

    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
}

public static class Screen
{
    /// <summary>
    /// A fixed 1280 by 720, unlike Unity, which reports the real screen or window size.
    /// </summary>
    public static int width => 1280;

    public static int height => 720;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

[AttributeUsage(AttributeTargets.Field)]
public class SerializeField : Attribute
{
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header)
    {
    }
}

public class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max)
    {
    }
}

public class ContextMenu : Attribute
{
    public ContextMenu(string itemName)
    {
    }
}
