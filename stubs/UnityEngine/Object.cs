// Stands in for Unity's engine: Object, GameObject, Component, Behaviour, MonoBehaviour and Transform,
// with Instantiate's deep copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;
    internal bool destroyed;

    public static bool operator ==(Object a, Object b)
    {
        bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
        return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);

    public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

    public override bool Equals(object other) => ReferenceEquals(this, other);

    public override int GetHashCode() => base.GetHashCode();

    public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

    public static Object FindObjectOfType(Type type)
    {
        foreach (GameObject go in Engine.objects)
        {
            if (!go.destroyed && go.activeInHierarchy)
            {
                foreach (Component c in go.components)
                {
                    if (type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
        }
        return null;
    }

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

    public static T[] FindObjectsOfType<T>() where T : Object
    {
        var list = new List<T>();
        foreach (GameObject go in Engine.objects)
        {
            if (!go.destroyed && go.activeInHierarchy)
            {
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        list.Add(t);
                    }
                }
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// Copies the original's whole hierarchy: new components (their field initializers run), their
    /// serialized fields copied, lists and arrays new, references into the hierarchy pointed at the copies.
    /// </summary>
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        var pairs = new List<Component>();
        GameObject copy = CloneTree(source, null, map, pairs);
        copy.name = source.name + "(Clone)";
        // Unity keeps the original's own active state, so an inactive prefab gives an inactive
        // clone, but this stub always makes the clone active.
        copy.activeSelf = true;
        copy.transform.lp = position;
        // Only the z angle of the rotation is kept, because every Transform here turns only about
        // z, whereas Unity applies the full rotation.
        copy.transform.la = rotation.angle;
        for (var i = 0; i < pairs.Count; i += 2)
        {
            foreach (FieldInfo f in Fields(pairs[i].GetType()))
            {
                f.SetValue(pairs[i + 1], Copy(f.GetValue(pairs[i]), map));
            }
        }
        if (!Engine.building)
        {
            Engine.Awaken(copy);
        }
        return (T)map[original];
    }

    static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<Component> pairs)
    {
        var go = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
        Transform s = source.transform, t = go.transform;
        t.lp = s.lp;
        t.la = s.la;
        t.ls = s.ls;
        t.parentT = parent;
        parent?.children.Add(t);
        map[source] = go;
        map[s] = t;
        for (var i = 1; i < source.components.Count; i++)
        {
            Component c = source.components[i];
            var copy = (Component)Activator.CreateInstance(c.GetType(), true);
            copy.Attach(go);
            map[c] = copy;
            pairs.Add(c);
            pairs.Add(copy);
        }
        foreach (Transform child in s.children)
        {
            CloneTree(child.gameObject, t, map, pairs);
        }
        return go;
    }

    static readonly Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();

    // The serialized fields: public or [SerializeField] instance fields of the whole class chain.
    static List<FieldInfo> Fields(Type type)
    {
        if (!fields.TryGetValue(type, out List<FieldInfo> list))
        {
            fields[type] = list = new List<FieldInfo>();
            for (Type t = type; t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                    {
                        list.Add(f);
                    }
                }
            }
        }
        return list;
    }

    static object Copy(object value, Dictionary<object, object> map)
    {
        switch (value)
        {
            case null:
                return null;
            case Object o:
                return map.TryGetValue(o, out object copy) ? copy : o;
            case Array a:
                var array = (Array)a.Clone();
                for (var i = 0; i < a.Length; i++)
                {
                    array.SetValue(Copy(a.GetValue(i), map), i);
                }
                return array;
            case IList l when value.GetType().IsGenericType:
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in l)
                {
                    list.Add(Copy(e, map));
                }
                return list;
        }
        Type type = value.GetType();
        if (!type.IsClass || value is string || value is Delegate || !type.IsDefined(typeof(SerializableAttribute), false))
        {
            return value;
        }
        object clone = Activator.CreateInstance(type, true);
        foreach (FieldInfo f in Fields(type))
        {
            f.SetValue(clone, Copy(f.GetValue(value), map));
        }
        return clone;
    }
}

public class GameObject : Object
{
    internal List<Component> components = new List<Component>();
    internal Rigidbody2D body;
    public string tag = "Untagged";
    public int layer;

    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform();
        transform.gameObject = this;
        components.Add(transform);
        Engine.objects.Add(this);
    }

    public Transform transform { get; }

    public bool activeSelf { get; internal set; } = true;

    internal bool activeInHierarchy
    {
        get
        {
            for (Transform t = transform; t != null; t = t.parentT)
            {
                if (!t.gameObject.activeSelf)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public void SetActive(bool value)
    {
        if (activeSelf == value)
        {
            return;
        }
        bool was = activeInHierarchy;
        activeSelf = value;
        if (was && !value)
        {
            Engine.Deactivated(this);
        }
        else if (!was && activeInHierarchy && !Engine.building)
        {
            Engine.Awaken(this);
        }
    }

    public bool CompareTag(string tag) => this.tag == tag;

    public T GetComponent<T>()
    {
        foreach (Component c in components)
        {
            if (c is T t)
            {
                return t;
            }
        }
        return default;
    }

    public T GetComponentInChildren<T>()
    {
        T[] all = GetComponentsInChildren<T>();
        return all.Length > 0 ? all[0] : default;
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var list = new List<T>();
        Collect(list, includeInactive);
        return list.ToArray();
    }

    void Collect<T>(List<T> list, bool includeInactive)
    {
        if (!includeInactive && !activeSelf)
        {
            return;
        }
        foreach (Component c in components)
        {
            if (c is T t)
            {
                list.Add(t);
            }
        }
        foreach (Transform child in transform.children)
        {
            child.gameObject.Collect(list, includeInactive);
        }
    }

    public T AddComponent<T>() where T : Component
    {
        var c = (T)Activator.CreateInstance(typeof(T), true);
        c.Attach(this);
        if (c is MonoBehaviour mb && !Engine.building && activeInHierarchy)
        {
            Engine.Awake(mb);
        }
        return c;
    }

    /// <summary>
    /// A tag that no active object carries gives null here, and the tag itself is never checked;
    /// Unity throws when the tag is not defined in its tag list.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag)
    {
        foreach (GameObject go in Engine.objects)
        {
            if (go.tag == tag && !go.destroyed && go.activeInHierarchy)
            {
                return go;
            }
        }
        return null;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public string tag
    {
        get { return gameObject.tag; }
        set { gameObject.tag = value; }
    }

    internal void Attach(GameObject go)
    {
        gameObject = go;
        go.components.Add(this);
        Added();
    }

    internal virtual void Added()
    {
    }

    internal virtual void Removed()
    {
    }

    public bool CompareTag(string tag) => gameObject.tag == tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
}

public class Behaviour : Component
{
    /// <summary>
    /// This is a plain field here, so changing it calls nothing, whereas in Unity setting enabled
    /// on an active object calls OnEnable or OnDisable.
    /// </summary>
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal Engine.Info info;
    internal bool awoken, started;
    internal int routineEpoch, invokeEpoch;

    internal override void Added()
    {
        info = Engine.InfoOf(GetType());
        Engine.behaviours.Add(this);
    }

    /// <summary>
    /// This returns nothing, unlike Unity's StartCoroutine, which returns a Coroutine handle that
    /// StopCoroutine can take.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

    public void StopAllCoroutines() => routineEpoch++;

    public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time, -1f);

    public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Invoke(this, methodName, time, repeatRate);
}

/// <summary>
/// Position, z rotation and scale, local to the parent; the world values are cached and follow the parent.
/// </summary>
public class Transform : Component
{
    internal Transform parentT;
    internal List<Transform> children = new List<Transform>();
    internal Vector3 lp, ls = Vector3.one;
    internal float la;
    Vector3 wp, ws;
    float wa;
    bool dirty = true;

    void Clean()
    {
        if (!dirty)
        {
            return;
        }
        if (parentT == null)
        {
            wp = lp;
            wa = la;
            ws = ls;
        }
        else
        {
            parentT.Clean();
            Vector3 s = parentT.ws;
            ws = new Vector3(s.x * ls.x, s.y * ls.y, s.z * ls.z);
            wa = parentT.wa + la;
            wp = parentT.wp + Rotate(parentT.wa, new Vector3(s.x * lp.x, s.y * lp.y, lp.z));
        }
        dirty = false;
    }

    void Dirty()
    {
        if (dirty)
        {
            return;
        }
        dirty = true;
        foreach (Component c in gameObject.components)
        {
            if (c is Collider2D col)
            {
                Physics2D.Queue(col);
            }
        }
        foreach (Transform child in children)
        {
            child.Dirty();
        }
    }

    static Vector3 Rotate(float angle, Vector3 v)
    {
        double r = angle * Math.PI / 180;
        float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
        return new Vector3(c * v.x - s * v.y, s * v.x + c * v.y, v.z);
    }

    Vector3 ToLocal(Vector3 p)
    {
        Clean();
        Vector3 d = Rotate(-wa, p - wp);
        return new Vector3(d.x / ws.x, d.y / ws.y, d.z);
    }

    public Vector3 position
    {
        get
        {
            Clean();
            return wp;
        }
        set
        {
            lp = parentT == null ? value : parentT.ToLocal(value);
            Dirty();
        }
    }

    public Vector3 localPosition
    {
        get { return lp; }
        set
        {
            lp = value;
            Dirty();
        }
    }

    public Vector3 localScale
    {
        get { return ls; }
        set
        {
            ls = value;
            Dirty();
        }
    }

    public Vector3 lossyScale
    {
        get
        {
            Clean();
            return ws;
        }
    }

    internal float angle
    {
        get
        {
            Clean();
            return wa;
        }
        set
        {
            la = value - (parentT == null ? 0f : parentT.angle);
            Dirty();
        }
    }

    public Quaternion rotation
    {
        get { return new Quaternion(angle); }
        set { angle = value.angle; }
    }

    public Vector3 eulerAngles
    {
        get { return rotation.eulerAngles; }
        // Only z is kept and x and y are dropped, whereas Unity sets the rotation from all three
        // angles.
        set { angle = value.z; }
    }

    public Vector3 up => Rotate(angle, new Vector3(0, 1, 0));

    /// <summary>
    /// Only the z part is used, whereas Unity turns the transform by all three angles.
    /// </summary>
    public void Rotate(Vector3 eulers)
    {
        la += eulers.z;
        Dirty();
    }

    public Transform parent => parentT;

    public Transform root => parentT == null ? this : parentT.root;

    public int childCount => children.Count;

    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform parent)
    {
        Clean();
        parentT?.children.Remove(this);
        parentT = parent;
        if (parent != null)
        {
            parent.children.Add(this);
            parent.Clean();
            lp = parent.ToLocal(wp);
            la = wa - parent.wa;
            ls = new Vector3(ws.x / parent.ws.x, ws.y / parent.ws.y, ws.z / parent.ws.z);
        }
        else
        {
            lp = wp;
            la = wa;
            ls = ws;
        }
        Dirty();
    }
}
