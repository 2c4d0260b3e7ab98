// Stand-in for the Unity engine's object model: Object (null when destroyed), GameObject, Component,
// Behaviour, MonoBehaviour (coroutines, Invoke) and the Transform hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Models objects, components and the transform tree. A destroyed Object compares equal to null and
/// tests false. A new GameObject registers itself with Engine and gets its Transform first, and
/// AddComponent hands each component to Engine, which may wake it. The Transform converts between
/// local and world space through its parent chain.
/// </summary>
public class Object
{
    static int nextId;
    internal readonly int id = ++nextId;
    internal bool destroyed;
    string objectName;
    public virtual string name { get => objectName; set => objectName = value; }

    static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);
    public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
    public override int GetHashCode() => id;

    public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original);
    public static void Destroy(Object obj) => Engine.MarkDestroy(obj);
    public static void DontDestroyOnLoad(Object obj)
    {
        var go = obj as GameObject ?? (obj as Component)?.gameObject;
        // Any object is kept by marking its root, while Unity keeps only root objects and warns
        // when it is given a child.
        if (go != null) go.transform.root.gameObject.keep = true;
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal bool active = true, keep, prefab;
    public string tag = "Untagged";
    public int layer;
    public Transform transform { get; }

    public GameObject() : this("New Game Object") { }
    public GameObject(string name)
    {
        this.name = name;
        transform = new Transform { owner = this };
        components.Add(transform);
        Engine.Register(this);
    }

    public GameObject gameObject => this;
    public bool activeSelf => active;
    public bool activeInHierarchy => !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value)
    {
        if (active == value) return;
        active = value;
        // Activation only wakes scripts that are not yet awake. Unity also sends OnEnable on
        // activation and OnDisable on deactivation, which this stub never does.
        if (value) Engine.AwakeTree(this);
    }
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        var c = (Component)Activator.CreateInstance(type, true);
        c.owner = this;
        components.Add(c);
        Engine.ComponentAdded(c);
        return c;
    }
    public T GetComponent<T>()
    {
        foreach (var c in components) if (!c.destroyed && c is T t) return t;
        return default;
    }
    public Component GetComponent(Type type)
    {
        foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
        return null;
    }
    public T[] GetComponents<T>()
    {
        var list = new List<T>();
        foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
        return list.ToArray();
    }

    // Calls the named method on every script of this object (nothing on an inactive one).
    public void SendMessage(string methodName, object value = null)
    {
        if (!activeInHierarchy) return;
        foreach (var c in components.ToArray())
            if (c is MonoBehaviour mb && !mb.destroyed) Engine.Call(mb, methodName, value, value != null);
    }

    public static GameObject Find(string name) => Engine.Find(name);
}

public class Component : Object
{
    internal GameObject owner;
    public GameObject gameObject => owner;
    public Transform transform => owner?.transform;
    public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }
    public string tag => owner.tag;
    public T GetComponent<T>() => owner.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public sealed class Coroutine { internal bool done; }

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
}

public class Transform : Component
{
    Transform parentT;
    internal readonly List<Transform> children = new();
    Vector3 lpos;
    Quaternion lrot = Quaternion.identity;
    Vector3 lscale = Vector3.one;

    public Vector3 localPosition { get => lpos; set => lpos = value; }
    public Quaternion localRotation { get => lrot; set => lrot = value; }
    public Vector3 localScale { get => lscale; set => lscale = value; }

    public Vector3 position
    {
        get => parentT == null ? lpos : parentT.TransformPoint(lpos);
        set => lpos = parentT == null ? value : parentT.InverseTransformPoint(value);
    }
    public Quaternion rotation
    {
        get => parentT == null ? lrot : parentT.rotation * lrot;
        set => lrot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
    }
    public Vector3 lossyScale => parentT == null ? lscale : Vector3.Scale(parentT.lossyScale, lscale);

    // Re-parenting keeps the world position, rotation and (as far as possible) scale.
    public Transform parent
    {
        get => parentT;
        set
        {
            if (ReferenceEquals(value, parentT)) return;
            for (var t = value; t != null; t = t.parentT) if (ReferenceEquals(t, this)) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = value;
            value?.children.Add(this);
            rotation = wr; position = wp;
            lscale = value == null ? ws : Div(ws, value.lossyScale);
            Engine.HierarchyChanged(gameObject);
        }
    }
    public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
    public int childCount => children.Count;
    public Transform GetChild(int i) => children[i];

    internal void DetachRaw() { parentT?.children.Remove(this); parentT = null; }
    internal void AttachRaw(Transform p) { parentT = p; p.children.Add(this); }

    public Vector3 TransformPoint(Vector3 p)
    {
        var w = lrot * Vector3.Scale(lscale, p) + lpos;
        return parentT == null ? w : parentT.TransformPoint(w);
    }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        if (parentT != null) p = parentT.InverseTransformPoint(p);
        return Div(Quaternion.Inverse(lrot) * (p - lpos), lscale);
    }
    public void Translate(Vector3 t) => position += rotation * t;
    public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

    static float SafeDiv(float a, float b) => b == 0 ? 0 : a / b;
    static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(SafeDiv(a.x, b.x), SafeDiv(a.y, b.y), SafeDiv(a.z, b.z));
}
