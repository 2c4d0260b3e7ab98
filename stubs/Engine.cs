// Stand-in for the Unity engine's player loop: the scene registry and loading, script messages,
// the frame (fixed steps, Update, coroutines, Invoke, destroys), Instantiate, and the host API that
// the console start and the tests use to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Runs a frame loop over scripts held in static lists. LoadScene drops every object whose root is
/// not kept, builds a registered scene and then wakes its scripts. Step starts new scripts and runs
/// the fixed steps with physics, then Update, coroutines, due Invokes, deferred destroys and any
/// scene load that was requested. Reset clears all of this state between runs.
/// </summary>
public static class Engine
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<MonoBehaviour> scripts = new();
    internal static readonly List<Rigidbody2D> bodies = new();
    internal static readonly List<Collider2D> colliders = new();
    internal static readonly List<Camera> cameras = new();
    static readonly Dictionary<int, (string name, Action build)> scenes = new();
    static readonly List<Object> toDestroy = new();
    static readonly List<Routine> routines = new();
    static readonly List<Pending> invokes = new();
    static readonly Dictionary<(Type, string, bool), MethodInfo> methods = new();
    static bool building;
    static int suppressAwake;
    static int? pendingLoad;
    internal static double time, fixedTime;
    internal static int frameCount;

    sealed class Routine { public MonoBehaviour owner; public Stack<IEnumerator> stack = new(); public object wait; public int resumeFrame; public Coroutine handle = new Coroutine(); }
    sealed class Pending { public MonoBehaviour owner; public string method; public double due; }

    // ---- host API ----
    public static string SceneName { get; private set; }
    public static IEnumerable<GameObject> Objects => objects.Where(o => !o.destroyed).ToArray();
    // Exceptions thrown by scripts: like Unity, they are reported (stderr) and the frame goes on.
    public static readonly List<Exception> Errors = new();
    public static int Seed { set => Random.Seed(value); }

    public static void RegisterScene(int index, string name, Action build) => scenes[index] = (name, build);
    public static GameObject Find(string name) => objects.FirstOrDefault(o => !o.destroyed && o.name == name && o.activeInHierarchy);
    public static void SetMouse(Vector3 screenPos, bool held) => Input.Set(screenPos, held);
    public static void PressKey(KeyCode key) => Input.keysDown.Add(key);

    // Takes the object (and its children) out of the scene: no messages, no physics, not found
    // by Find. Instantiate makes live copies of it, as of a prefab asset.
    public static GameObject MakePrefab(GameObject go)
    {
        go.transform.DetachRaw(); ToPrefab(go);
        return go;
    }
    static void ToPrefab(GameObject go) { foreach (var g in Tree(go)) { g.prefab = true; objects.Remove(g); foreach (var c in g.components) Unregister(c); } }

    public static void SendPause(bool paused)
    {
        foreach (var mb in scripts.ToArray())
            if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy) Call(mb, "OnApplicationPause", paused, true);
    }

    public static void LoadScene(int index)
    {
        if (!scenes.TryGetValue(index, out var scene)) throw new ArgumentException("no scene registered with index " + index);
        foreach (var go in objects.ToArray())
            if (!go.destroyed && !go.transform.root.gameObject.keep) Kill(go);
        Sweep();
        SceneName = scene.name;
        building = true;
        try { scene.build?.Invoke(); }
        finally { building = false; }
        foreach (var go in objects.ToArray())
            if (!go.destroyed && go.activeInHierarchy) AwakeScripts(go);
    }

    public static void Step()
    {
        frameCount++;
        // Each Step is a frame of exactly 1/60 second times timeScale, while Unity's frames last
        // as long as they really take.
        time += 1f / 60f * Time.timeScale;
        RunStarts();
        while (Time.fixedDeltaTime > 0 && fixedTime + Time.fixedDeltaTime <= time + 1e-9)
        {
            fixedTime += Time.fixedDeltaTime;
            foreach (var mb in scripts.ToArray()) if (Runs(mb)) Call(mb, "FixedUpdate");
            Physics2D.Step(Time.fixedDeltaTime);
        }
        foreach (var mb in scripts.ToArray()) if (Runs(mb)) Call(mb, "Update");
        RunRoutines();
        foreach (var p in invokes.ToArray())
        {
            if (p.due > time + 1e-9 || !invokes.Contains(p)) continue;
            invokes.Remove(p);
            if (p.owner.destroyed) continue;
            if (FindMethod(p.owner.GetType(), p.method, false) == null) Console.Error.WriteLine("Invoke: no method " + p.method);
            else Call(p.owner, p.method);
        }
        foreach (var o in toDestroy.ToArray()) DestroyNow(o);
        toDestroy.Clear();
        Sweep();
        if (pendingLoad is int load) { pendingLoad = null; LoadScene(load); }
        Input.EndFrame();
    }

    public static void Reset()
    {
        foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
        objects.Clear(); scripts.Clear(); bodies.Clear(); colliders.Clear(); cameras.Clear();
        scenes.Clear(); toDestroy.Clear(); routines.Clear(); invokes.Clear(); Errors.Clear();
        building = false; suppressAwake = 0; pendingLoad = null;
        time = fixedTime = 0; frameCount = 0;
        SceneName = null;
        Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
        Screen.width = 960; Screen.height = 640;
        Application.targetFrameRate = -1;
        Input.Reset(); PlayerPrefs.ResetCache(); Resources.ClearCache(); Random.Unseed(); Physics2D.ResetContacts();
        Heyzap.HZIncentivizedAd.ResetState(); Heyzap.HZVideoAd.ResetState(); com.ralnozo.unityplugins.Main.ResetState();
    }

    // ---- internals ----
    internal static void RequestLoad(int index, string name = null)
    {
        foreach (var s in scenes) if (name == null ? s.Key == index : s.Value.name == name) { pendingLoad = s.Key; return; }
        Debug.LogError("Level " + (name ?? index.ToString()) + " couldn't be loaded: it is not registered");
    }

    internal static void Register(GameObject go) => objects.Add(go);

    internal static void ComponentAdded(Component c)
    {
        if (c.owner.prefab) return;
        switch (c)
        {
            case MonoBehaviour mb: scripts.Add(mb); break;
            case Rigidbody2D rb: bodies.Add(rb); break;
            case Collider2D col: colliders.Add(col); break;
            case Camera cam: cameras.Add(cam); break;
        }
        if (c is MonoBehaviour m && !building && suppressAwake == 0 && c.owner.activeInHierarchy) Awake(m);
    }

    static void Unregister(Component c) { scripts.Remove(c as MonoBehaviour); bodies.Remove(c as Rigidbody2D); colliders.Remove(c as Collider2D); cameras.Remove(c as Camera); }

    // A child put under a prefab becomes part of it; otherwise the move may wake the subtree.
    internal static void HierarchyChanged(GameObject go)
    {
        if (go == null || go.prefab) return;
        if (go.transform.parent != null && go.transform.parent.gameObject.prefab) ToPrefab(go); else AwakeTree(go);
    }

    // Awake for every script in this subtree that is active in the hierarchy and not yet awake.
    internal static void AwakeTree(GameObject go)
    {
        if (building || suppressAwake > 0 || go.prefab || !go.activeInHierarchy) return;
        AwakeScripts(go);
        foreach (var child in go.transform.children.ToArray()) AwakeTree(child.gameObject);
    }
    static void AwakeScripts(GameObject go)
    {
        foreach (var c in go.components.ToArray())
            if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed && go.activeInHierarchy) Awake(mb);
    }
    /// <summary>
    /// Only Awake is sent here; Unity sends OnEnable right after Awake, and this stub never sends
    /// OnEnable.
    /// </summary>
    static void Awake(MonoBehaviour mb) { mb.awoken = true; Call(mb, "Awake"); }

    static bool Runs(MonoBehaviour mb)
    {
        if (mb.destroyed || !mb.awoken || !mb.enabled || !mb.gameObject.activeInHierarchy) return false;
        if (!mb.started) { DoStart(mb); if (mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) return false; }
        return true;
    }
    static void DoStart(MonoBehaviour mb) { mb.started = true; if (Call(mb, "Start") is IEnumerator e) StartCoroutine(mb, e); }
    static void RunStarts()
    {
        foreach (var mb in scripts.ToArray())
            if (!mb.started && !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) DoStart(mb);
    }

    internal static MethodInfo FindMethod(Type type, string name, bool withArg)
    {
        if (methods.TryGetValue((type, name, withArg), out var found)) return found;
        for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
        {
            var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToList();
            found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? candidates.FirstOrDefault();
        }
        return methods[(type, name, withArg)] = found;
    }

    // Calls a message by name (private methods too); exceptions are reported, as Unity logs them.
    internal static object Call(MonoBehaviour mb, string name, object arg = null, bool withArg = false)
    {
        var m = FindMethod(mb.GetType(), name, withArg);
        if (m == null) return null;
        var ps = m.GetParameters();
        object[] args = null;
        if (ps.Length == 1)
        {
            var pt = ps[0].ParameterType;
            if (arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible) arg = Convert.ChangeType(arg, pt);
            args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
        }
        try { return m.Invoke(mb, args); }
        catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
    }

    internal static void Report(Exception e) { Errors.Add(e); Console.Error.WriteLine(e); }

    // ---- coroutines and Invoke ----
    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
    {
        if (e == null) return null;
        if (!owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started: " + owner.name + " is inactive"); return null; }
        var r = new Routine { owner = owner };
        r.stack.Push(e); Advance(r);
        if (!r.handle.done) routines.Add(r);
        return r.handle;
    }

    static void Advance(Routine r)
    {
        while (true)
        {
            var top = r.stack.Peek();
            bool more;
            try { more = top.MoveNext(); }
            catch (Exception ex) { Report(ex); r.handle.done = true; return; }
            if (!more) { r.stack.Pop(); if (r.stack.Count == 0) { r.handle.done = true; return; } continue; }
            var cur = top.Current;
            if (cur is IEnumerator nested) { r.stack.Push(nested); continue; }
            r.wait = cur; r.resumeFrame = frameCount + 1; return;
        }
    }

    static void RunRoutines()
    {
        foreach (var r in routines.ToArray())
        {
            if (r.handle.done) continue;
            if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { r.handle.done = true; continue; }
            if (frameCount < r.resumeFrame) continue;
            // Only a WWW or a Coroutine holds the routine past the next frame. Any other yielded
            // value, a WaitForSeconds included, resumes it one frame later, whereas Unity waits
            // out the given time.
            if (r.wait is WWW w ? w.isDone : r.wait is Coroutine c ? c.done : true) Advance(r);
        }
        routines.RemoveAll(r => r.handle.done);
    }

    internal static void AddInvoke(MonoBehaviour owner, string method, float delay) =>
        invokes.Add(new Pending { owner = owner, method = method, due = time + Math.Max(0f, delay) });

    // ---- destroy ----
    internal static void MarkDestroy(Object obj)
    {
        if (obj == null) return;
        // Destroy on a Transform is dropped silently here, whereas Unity logs an error that
        // destroying the transform component is not permitted.
        if (!(obj is Transform) && !toDestroy.Contains(obj)) toDestroy.Add(obj);
    }

    static void DestroyNow(Object obj)
    {
        if (obj.destroyed) return;
        if (obj is GameObject go) { go.transform.DetachRaw(); Kill(go); }
        else if (obj is Component c) { c.destroyed = true; c.owner.components.Remove(c); Unregister(c); }
        else obj.destroyed = true;
    }

    static IEnumerable<GameObject> Tree(GameObject go)
    {
        yield return go;
        foreach (var child in go.transform.children.ToArray())
            foreach (var g in Tree(child.gameObject)) yield return g;
    }

    /// <summary>
    /// Marks the object, its children and all their components destroyed without sending OnDisable
    /// or OnDestroy, which Unity sends to each script it destroys.
    /// </summary>
    static void Kill(GameObject root) { foreach (var g in Tree(root).ToList()) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; } }

    static void Sweep()
    {
        objects.RemoveAll(o => o.destroyed); scripts.RemoveAll(o => o.destroyed); bodies.RemoveAll(o => o.destroyed);
        colliders.RemoveAll(o => o.destroyed); cameras.RemoveAll(o => o.destroyed);
        routines.RemoveAll(r => r.owner.destroyed); invokes.RemoveAll(p => p.owner.destroyed);
    }

    // ---- Instantiate ----
    // Deep copy of the object and its children; fields of the copied components that referred to
    // objects or components inside the original now refer to their copies.
    internal static T Instantiate<T>(T original) where T : Object
    {
        var src = original as GameObject ?? (original as Component)?.gameObject;
        if (src == null) throw new ArgumentException("Instantiate needs a GameObject or a Component");
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        suppressAwake++;
        GameObject copy;
        try
        {
            copy = CloneTree(src, null, map);
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = src.transform.position;
            copy.transform.localRotation = src.transform.rotation;
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
        }
        finally { suppressAwake--; }
        AwakeTree(copy);
        return (T)map[original];
    }

    static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
    {
        var g = new GameObject(src.name) { tag = src.tag, layer = src.layer };
        g.active = src.active;
        map[src] = g; map[src.transform] = g.transform;
        if (parent != null) g.transform.AttachRaw(parent);
        g.transform.localPosition = src.transform.localPosition;
        g.transform.localRotation = src.transform.localRotation;
        g.transform.localScale = src.transform.localScale;
        foreach (var c in src.components.ToArray())
            if (!(c is Transform) && !c.destroyed) map[c] = g.AddComponent(c.GetType());
        foreach (var child in src.transform.children.ToArray()) CloneTree(child.gameObject, g.transform, map);
        return g;
    }

    static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
    {
        if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
        // Every instance field below MonoBehaviour is copied, private and non-serialized ones too.
        // Unity's Instantiate copies only serialized fields and leaves the rest at the values a
        // new instance gets.
        for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                f.SetValue(dst, Remap(f.GetValue(src), map));
    }

    static object Remap(object v, Dictionary<Object, Object> map)
    {
        switch (v)
        {
            case null: return null;
            case Object o: return map.TryGetValue(o, out var m) ? m : o;
            case Array a when a.Rank == 1:
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) nl.Add(Remap(e, map));
                return nl;
            default: return v;
        }
    }
}
