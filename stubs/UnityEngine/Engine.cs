// Stands in for Unity's player loop: scenes, lifecycle messages, coroutines, Destroy, Time and Input (plus the Engine API that the host and tests drive).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

/// <summary>
/// Runs a simulated Unity player loop in fixed frames that the host advances with Run or Step, and
/// keeps every scene, behaviour, coroutine and pending destroy in static lists. Each Step first
/// applies queued scene loads, then sends Start and Update, resumes coroutines and finally destroys
/// objects whose time has come. Begin and End bracket scene building and Instantiate, so Awake and
/// OnEnable wait until the whole tree exists. Reset clears this shared state between independent
/// runs.
/// </summary>
internal sealed class SceneData { public string szName; public bool bLoaded = true; public int nHandle; public List<GameObject> aRoots = new(); }

public static class Engine
{
    /// <summary>
    /// Every frame lasts exactly this long whatever the real elapsed time, so Time.deltaTime is
    /// always FRAME times timeScale, unlike Unity, where it follows the measured frame time.
    /// </summary>
    public const float FRAME = 1f / 60f;
    public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
    public static bool bQuit;
    public static List<string> Calls = new();
    public static List<Exception> Errors = new();   // exceptions thrown by game code in messages/coroutines (logged, play goes on as in Unity)

    internal static Dictionary<string, Action> dBuilders = new();
    internal static List<SceneData> aScenes = new();
    internal static SceneData sdActive, sdBuild, sdDdol = new SceneData { szName = "DontDestroyOnLoad", nHandle = -1 };
    internal static List<MonoBehaviour> aBehaviours = new();
    internal static List<Coroutine> aRoutines = new();
    internal static List<(Object o, double dDue)> aKills = new List<(Object, double)>();
    internal static List<SceneOp> aOps = new();
    static Stack<List<(Component c, bool bFill)>> stDefer = new Stack<List<(Component, bool)>>();
    internal static double dTime, dUnscaled;
    internal static int nFrame, nHandles;
    static readonly Assembly Stubs = typeof(Object).Assembly;

    public static void RegisterScene(string szName, Action build) => dBuilders[szName] = build;
    public static IEnumerable<GameObject> Roots() => aScenes.SelectMany(s => s.aRoots).Concat(sdDdol.aRoots).Where(g => !g.bDead).ToList();
    public static T AddComponent<T>(GameObject go, params (string szField, int nSize)[] sizes) where T : Component => (T)Add(go, typeof(T), sizes);
    public static void Run(float fSeconds)
    {
        for (int n = (int)Math.Ceiling(fSeconds / FRAME - 1e-4); n > 0 && !bQuit; n--) Step();
    }

    public static void Step()
    {
        nFrame++; dUnscaled += FRAME; dTime += FRAME * Time.timeScale;
        Input.BeginFrame();
        RunOps();
        for (int i = 0; i < aBehaviours.Count; i++)
        {
            var mb = aBehaviours[i];
            if (!mb.bStarted && mb.bAwake && Live(mb) && !mb.bDying && !mb.go.bDying) { mb.bStarted = true; Send(mb, START); }
        }
        Each(UPDATE);
        RunRoutines(false);
        RunRoutines(true);
        for (int n = 0; n < 10; n++)
        {
            var a = aKills.Where(k => k.dDue <= dTime).ToList();
            if (a.Count == 0) break;
            aKills.RemoveAll(k => k.dDue <= dTime);
            foreach (var k in a) Kill(k.o);
        }
        aBehaviours.RemoveAll(b => b.bDead);
        aRoutines.RemoveAll(c => c.bDone);
        Input.EndFrame();
    }

    // Clears every scene and object (with OnDestroy), time, queues, logs, PlayerPrefs cache and Resources cache. Registered scenes stay.
    public static void Reset()
    {
        aOps.Clear();
        foreach (var g in Roots()) Kill(g);
        aScenes.Clear(); sdDdol.aRoots.Clear(); sdActive = sdBuild = null;
        aBehaviours.Clear(); aRoutines.Clear(); aKills.Clear(); stDefer.Clear();
        dTime = dUnscaled = 0; nFrame = 0; Time.timeScale = 1; bQuit = false;
        Calls.Clear(); Errors.Clear(); Resources.dCache.Clear(); PlayerPrefs.szPath = null; Input.Clear();
        // The random seed is the same on every Reset, so runs repeat exactly, whereas Unity seeds
        // Random differently at each start.
        Random.InitState(12345);
    }

    internal static void Report(Exception ex) { Errors.Add(ex); Console.Error.WriteLine("Exception: " + ex); }

    // ---- messages
    const int AWAKE = 0, ONENABLE = 1, START = 2, UPDATE = 3, ONDESTROY = 4;
    /// <summary>
    /// Only these five messages are ever sent. OnDisable, LateUpdate, FixedUpdate and Unity's other
    /// messages never run here, so disabling, deactivating or destroying an object calls no
    /// OnDisable.
    /// </summary>
    static readonly string[] aMsgNames = { "Awake", "OnEnable", "Start", "Update", "OnDestroy" };
    static Dictionary<Type, MethodInfo[]> dMsgs = new();
    internal static MethodInfo FindMethod(Type t, string szName, bool bArg = false)
    {
        for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (mi.Name == szName && mi.GetParameters().Length == (bArg ? 1 : 0)) return mi;
        return null;
    }
    static MethodInfo Msg(MonoBehaviour mb, int i)
    {
        var t = mb.GetType();
        if (!dMsgs.TryGetValue(t, out var a)) dMsgs[t] = a = aMsgNames.Select(s => FindMethod(t, s)).ToArray();
        return a[i];
    }
    static void Send(MonoBehaviour mb, int i)
    {
        var mi = Msg(mb, i);
        if (mi == null) return;
        try { if (mi.Invoke(mb, null) is IEnumerator e) StartRoutine(mb, e); }
        catch (TargetInvocationException ex) { Report(ex.InnerException); }
    }
    static bool Live(MonoBehaviour mb) => !mb.bDead && mb.bEnabled && mb.go.activeInHierarchy;
    static void Each(int i)
    {
        for (int k = 0, n = aBehaviours.Count; k < n; k++)
        {
            var mb = aBehaviours[k];
            if (mb.bStarted && Msg(mb, i) != null && Live(mb)) Send(mb, i);
        }
    }
    static void Wake(Component c)
    {
        if (!(c is MonoBehaviour mb) || mb.bDead || mb.bPending || !mb.go.activeInHierarchy) return;
        if (!mb.bAwake) { mb.bAwake = true; Send(mb, AWAKE); }
        if (mb.bEnabled && !mb.bOn && !mb.bDead && mb.go.activeInHierarchy) { mb.bOn = true; Send(mb, ONENABLE); }
    }
    static void Sleep(MonoBehaviour mb)
    {
        mb.bOn = false;
    }
    internal static void ActiveChanged(GameObject go, bool bOn)
    {
        var l = new List<GameObject>();
        Walk(go, l, false, true);
        foreach (var g in l)
            foreach (var c in g.aComps.ToArray())
                if (c is MonoBehaviour mb && !mb.bPending)
                {
                    if (bOn) Wake(mb); else { Sleep(mb); StopRoutines(mb); }
                }
    }
    internal static void EnabledChanged(Behaviour b)
    {
        if (!(b is MonoBehaviour mb) || mb.bPending || mb.bDead || !mb.go.activeInHierarchy) return;
        if (mb.bEnabled) Wake(mb); else Sleep(mb);
    }

    // ---- objects
    internal static SceneData TargetScene()
    {
        if (sdBuild != null) return sdBuild;
        if (sdActive == null) { sdActive = new SceneData { szName = "Untitled", nHandle = ++nHandles }; aScenes.Add(sdActive); }
        return sdActive;
    }
    static void Walk(GameObject g, List<GameObject> l, bool bAll, bool bTop = false)
    {
        if (g.bDead || (!bAll && !bTop && !g.bActive)) return;
        l.Add(g);
        foreach (var k in g.transform.aKids) Walk(k.go, l, bAll);
    }
    internal static List<GameObject> Tree(GameObject g, bool bAll)
    {
        var l = new List<GameObject>();
        if (bAll || g.activeInHierarchy) Walk(g, l, bAll);
        return l;
    }
    internal static List<GameObject> AllObjects(bool bAll, SceneData sd = null)
    {
        var l = new List<GameObject>();
        foreach (var r in sd != null ? sd.aRoots.ToList() : Roots()) Walk(r, l, bAll);
        return l;
    }
    internal static IEnumerable<Component> FindAll(Type t, bool bAll, SceneData sd) =>
        AllObjects(bAll, sd).SelectMany(g => g.aComps.ToArray()).Where(c => !c.bDead && t.IsInstanceOfType(c));
    internal static Transform NewChild(string szName, Transform parent, bool bHolder)
    {
        var g = new GameObject(szName, false) { bHolder = bHolder };
        g.transform.m_parent = parent;
        parent.aKids.Add(g.transform);
        return g.transform;
    }
    internal static Transform Holder(string szName, Transform parent) => NewChild(szName, parent, true);

    internal static Component Add(GameObject go, Type t, (string, int)[] aSizes)
    {
        if (typeof(Transform).IsAssignableFrom(t)) return go.transform;
        var c = (Component)Activator.CreateInstance(t, true);
        c.go = go; go.aComps.Add(c);
        if (aSizes != null) AddSizes(c, aSizes);
        if (go.InTemplate) return c;
        if (c is MonoBehaviour mb) aBehaviours.Add(mb);
        if (stDefer.Count > 0) { c.bPending = true; stDefer.Peek().Add((c, true)); }
        else { Fill(c); Wake(c); }
        return c;
    }
    internal static void Begin() => stDefer.Push(new List<(Component, bool)>());
    internal static void End()
    {
        var l = stDefer.Peek();
        for (int i = 0; i < l.Count; i++) if (l[i].bFill) Fill(l[i].c);
        stDefer.Pop();
        foreach (var (c, _) in l) c.bPending = false;
        foreach (var (c, _) in l) Wake(c);
    }

    // ---- serialized fields
    static Dictionary<Type, FieldInfo[]> dFields = new();
    internal static FieldInfo[] Fields(Type t)
    {
        if (dFields.TryGetValue(t, out var a)) return a;
        bool bEngine = t.Assembly == Stubs && typeof(Object).IsAssignableFrom(t);
        var l = new List<FieldInfo>();
        for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType) && b != typeof(MonoBehaviour) && b != typeof(Behaviour)
            && b != typeof(Component) && b != typeof(Object) && (bEngine || b.Assembly != Stubs || !typeof(Object).IsAssignableFrom(b)); b = b.BaseType)
            l.InsertRange(0, b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (bEngine || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly))));
        return dFields[t] = l.ToArray();
    }
    internal static Type Elem(Type t) => t.IsArray ? t.GetElementType() : t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object);
    internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
    internal static void AddSizes(Component c, params (string szField, int nSize)[] a)
    {
        foreach (var (s, n) in a)
        {
            var f = Fields(c.GetType()).FirstOrDefault(x => x.Name == s);
            if (f == null) continue;
            Type et = Elem(f.FieldType);
            if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(et, n));
            else if (IsList(f.FieldType))
            {
                var l = (IList)Activator.CreateInstance(f.FieldType);
                for (int i = 0; i < n; i++) l.Add(et.IsValueType ? Activator.CreateInstance(et) : null);
                f.SetValue(c, l);
            }
        }
    }
    static int nFillDepth;
    /// <summary>
    /// Unlike Unity, which leaves an unassigned object reference null, this gives each null
    /// serialized field of a game component a value from Make. That value is a blank child object
    /// or component, an existing component of that type in the owner's scene, an empty string, list
    /// or array, or a new [Serializable] instance.
    /// </summary>
    static void Fill(Component c)
    {
        if (c.bDead || c.GetType().Assembly == Stubs || nFillDepth > 6) return;
        nFillDepth++;
        try
        {
            foreach (var f in Fields(c.GetType()))
            {
                if (f.IsDefined(typeof(HideInInspector))) continue;
                try
                {
                    object v = f.GetValue(c);
                    if (v == null) f.SetValue(c, v = Make(f.FieldType, f.Name, c));
                    if (v is IList l && (f.FieldType.IsArray || IsList(f.FieldType)))
                        for (int i = 0; i < l.Count; i++) if (l[i] == null) l[i] = Make(Elem(f.FieldType), f.Name + i, c, true);
                }
                catch (Exception ex) { Report(ex); }
            }
        }
        finally { nFillDepth--; }
    }
    static object Make(Type t, string szName, Component owner, bool bElem = false)
    {
        if (t == typeof(string)) return "";
        if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
        if (IsList(t)) return Activator.CreateInstance(t);
        if (t == typeof(GameObject)) return Blank(szName, owner).go;
        if (typeof(Component).IsAssignableFrom(t))
        {
            if (t.IsAbstract || t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)) return null;
            if (typeof(Transform).IsAssignableFrom(t)) return Blank(szName, owner);
            if (t.Assembly != Stubs && !bElem)
            {
                var f = FindAll(t, true, owner.transform.root.go.sd ?? sdDdol).FirstOrDefault(x => x != owner && !x.go.bBlank);
                if (f != null) return f;
            }
            var g = Blank(szName, owner).go;
            return g.GetComponent(t) ?? g.AddComponent(t);
        }
        if (typeof(Object).IsAssignableFrom(t)) return t.IsAbstract ? null : Blank(t, szName);
        if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null)
            return Activator.CreateInstance(t);
        return null;
    }
    // a blank child made for an owner's field (an array element is one of its own), or the prefab's part of that name at any depth: no other field takes it
    static Transform Blank(string szName, Component owner) { var t = Tree(owner.go, true).Select(g => g.transform).FirstOrDefault(k => k != owner.transform && k.go.name == szName && !k.go.bBlank) ?? NewChild(szName, owner.transform, false); t.go.bBlank = true; return t; }
    internal static Object Blank(Type t, string szName) { var o = (Object)Activator.CreateInstance(t, true); o.name = szName; return o; }

    // ---- Instantiate
    static readonly MethodInfo miClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    internal static Object Clone(Object o, Transform parent, bool bWorld, bool bPos = false, Vector3 pos = default, Quaternion rot = default)
    {
        if (o == null) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject src = o is Component oc ? oc.go : o as GameObject;
        if (src == null) { var a = (Object)miClone.Invoke(o, null); a.name = o.name + "(Clone)"; return a; }
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject dst;
        Begin();
        try
        {
            dst = CloneTree(src, map, src.InTemplate);
            foreach (var kv in map.ToList())
                if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
            dst.name = src.name + "(Clone)";
            Transform t = dst.transform;
            if (parent != null) { t.m_parent = parent; parent.aKids.Add(t); }
            else { dst.sd = TargetScene(); dst.sd.aRoots.Add(dst); }
            if (bPos) { t.position = pos; t.rotation = rot; }
            else if (bWorld || parent == null) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
        }
        finally { End(); }
        return (Object)map[o];
    }
    static GameObject CloneTree(GameObject s, Dictionary<object, object> map, bool bFill)
    {
        var g = new GameObject(s.name, false) { tag = s.tag, bActive = s.bActive, bHolder = s.bHolder, bBlank = s.bBlank, layer = s.layer };
        map[s] = g; map[s.transform] = g.transform;
        g.transform.CopyFrom(s.transform);
        foreach (var c in s.aComps.Skip(1).Where(x => !x.bDead))
        {
            var n = (Component)Activator.CreateInstance(c.GetType(), true);
            n.go = g; g.aComps.Add(n); map[c] = n;
            if (n is MonoBehaviour mb) aBehaviours.Add(mb);
            n.bPending = true; stDefer.Peek().Add((n, bFill));
        }
        foreach (var k in s.transform.aKids.ToArray())
        {
            var kt = CloneTree(k.go, map, bFill).transform;
            kt.m_parent = g.transform; g.transform.aKids.Add(kt);
        }
        return g;
    }
    /// <summary>
    /// Nested [Serializable] objects get a shallow MemberwiseClone, so lists and objects inside
    /// them stay shared with the source, whereas Unity's Instantiate copies serialized data by
    /// value. Arrays and lists are copied one level deep, and elements that point into the cloned
    /// tree are remapped to their clones.
    /// </summary>
    static void CopyFields(Component s, Component d, Dictionary<object, object> map)
    {
        if (s is Behaviour b) ((Behaviour)d).bEnabled = b.bEnabled;
        foreach (var f in Fields(s.GetType()))
        {
            object v = f.GetValue(s), r;
            switch (v)
            {
                case null: r = null; break;
                case Object ob: r = map.TryGetValue(ob, out var m) ? m : ob; break;
                case string _: case ValueType _: r = v; break;
                case Array arr:
                    var na = (Array)arr.Clone();
                    for (int i = 0; i < na.Length; i++) if (na.GetValue(i) is Object e && map.TryGetValue(e, out var m2)) na.SetValue(m2, i);
                    r = na; break;
                case IList list when IsList(v.GetType()):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in list) nl.Add(e is Object eo && map.TryGetValue(eo, out var m3) ? m3 : e);
                    r = nl; break;
                default:
                    if (v.GetType().Assembly == typeof(object).Assembly || !v.GetType().IsDefined(typeof(SerializableAttribute), false)) continue;
                    r = miClone.Invoke(v, null); break;
            }
            f.SetValue(d, r);
        }
    }

    // ---- Destroy
    internal static void Destroy(Object o, float t)
    {
        if (o == null) return;
        if (t <= 0) o.bDying = true;
        aKills.Add((o, t <= 0 ? double.MinValue : dTime + t));
    }
    /// <summary>
    /// Destroying a Transform does nothing here; Unity refuses it and logs an error.
    /// </summary>
    internal static void Kill(Object o)
    {
        if (o == null) return;
        if (o is GameObject g)
        {
            var l = new List<GameObject>();
            Walk(g, l, true);
            var t = g.transform;
            if (t.m_parent != null) t.m_parent.aKids.Remove(t); else g.sd?.aRoots.Remove(g);
            foreach (var x in l) foreach (var c in x.aComps.ToArray()) if (c is MonoBehaviour mb) Sleep(mb);
            foreach (var x in l) { foreach (var c in x.aComps.ToArray()) KillComp(c); x.bDead = true; }
        }
        else if (o is Transform) { }
        else if (o is Component c) { KillComp(c); c.go.aComps.Remove(c); }
        else o.bDead = true;
    }
    static void KillComp(Component c)
    {
        if (c.bDead) return;
        if (c is MonoBehaviour mb)
        {
            Sleep(mb);
            if (mb.bAwake) Send(mb, ONDESTROY);
            StopRoutines(mb);
        }
        c.bDead = true;
    }

    // ---- coroutines
    internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e)
    {
        if (e == null) return null;
        if (mb.bDead || !mb.go.activeInHierarchy)
        {
            Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
            return null;
        }
        var co = new Coroutine { mb = mb, root = e };
        co.st.Push(e);
        aRoutines.Add(co);
        Advance(co);
        return co;
    }
    internal static void StopRoutines(MonoBehaviour mb) { foreach (var c in aRoutines) if (c.mb == mb) c.bDone = true; }
    static void Advance(Coroutine co)
    {
        while (!co.bDone)
        {
            if (co.st.Count == 0)
            {
                co.bDone = true;
                foreach (var p in aRoutines.ToArray()) if (p.oWait == co && !p.bDone) Advance(p);
                break;
            }
            var e = co.st.Peek();
            bool bMore;
            try { bMore = e.MoveNext(); }
            catch (Exception ex) { Report(ex); co.bDone = true; break; }
            if (co.bDone) break;
            if (!bMore) { co.st.Pop(); continue; }
            object y = e.Current;
            if (y is IEnumerator sub) { co.st.Push(sub); continue; }
            co.oWait = y; co.nFrame = nFrame;
            co.dUntil = y is WaitForSeconds w ? dTime + w.fSeconds - 1e-6 : y is WaitForSecondsRealtime r ? dUnscaled + r.fSeconds - 1e-6 : 0;
            break;
        }
    }
    static void RunRoutines(bool bEnd)
    {
        foreach (var co in aRoutines.ToArray())
        {
            if (co.bDone || (co.oWait is WaitForEndOfFrame) != bEnd || (!bEnd && co.nFrame >= nFrame)) continue;
            if (co.mb.bDead) { co.bDone = true; continue; }
            bool bReady = co.oWait switch
            {
                WaitForSeconds _ => dTime >= co.dUntil,
                WaitForSecondsRealtime _ => dUnscaled >= co.dUntil,
                AsyncOperation op => op.isDone,
                Coroutine c => c.bDone,
                _ => true
            };
            if (bReady) Advance(co);
        }
    }

    // ---- scenes
    static void RunOps()
    {
        while (aOps.Count > 0)
        {
            var op = aOps[0];
            if (op.bLoad)
            {
                // A load stops at 0.9 while allowSceneActivation is false, as in Unity. Otherwise
                // the whole scene is built at the start of the next Step, where Unity may spread
                // an async load over several frames.
                op.progress = 0.9f;
                if (!op.allowSceneActivation) break;
                LoadNow(op.szName, op.eMode);
            }
            else { var sd = aScenes.FirstOrDefault(s => s.szName == op.szName); if (sd != null) UnloadNow(sd); }
            aOps.RemoveAt(0);
            op.Finish();
        }
    }
    static void LoadNow(string szName, LoadSceneMode eMode)
    {
        if (!dBuilders.TryGetValue(szName, out var build)) { Report(new ArgumentException("Scene '" + szName + "' is not registered")); return; }
        if (eMode == LoadSceneMode.Single) foreach (var s in aScenes.ToArray()) UnloadNow(s);
        var sd = new SceneData { szName = szName, nHandle = ++nHandles };
        aScenes.Add(sd);
        if (eMode == LoadSceneMode.Single || sdActive == null) sdActive = sd;
        var old = sdBuild;
        sdBuild = sd;
        Begin();
        try { build(); }
        catch (Exception ex) { Report(ex); }
        finally { sdBuild = old; End(); }
    }
    static void UnloadNow(SceneData sd)
    {
        foreach (var g in sd.aRoots.ToArray()) Kill(g);
        sd.bLoaded = false;
        aScenes.Remove(sd);
        if (sdActive == sd) sdActive = aScenes.FirstOrDefault();
    }
}

public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction { internal float fSeconds; public WaitForSeconds(float f) => fSeconds = f; }
public sealed class WaitForSecondsRealtime : YieldInstruction { internal float fSeconds; public WaitForSecondsRealtime(float f) => fSeconds = f; }
public sealed class WaitForEndOfFrame : YieldInstruction { }
public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
}
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour mb; internal IEnumerator root; internal Stack<IEnumerator> st = new();
    internal object oWait; internal double dUntil; internal int nFrame; internal bool bDone;
}
public class AsyncOperation : YieldInstruction
{
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
    public bool allowSceneActivation { get; set; } = true;
    internal void Finish() { isDone = true; progress = 1; }
}
internal sealed class SceneOp : AsyncOperation { public string szName; public bool bLoad; public LoadSceneMode eMode; }

public static class Time
{
    public static float timeScale { get; set; } = 1;
    /// <summary>
    /// Both delta times are fixed values, and realtimeSinceStartup is the sum of simulated frames
    /// rather than a real clock.
    /// </summary>
    public static float deltaTime => Engine.FRAME * timeScale;
    public static float unscaledDeltaTime => Engine.FRAME;
    public static float realtimeSinceStartup => (float)Engine.dUnscaled;
}

public static class Input
{
    static bool bHeld, bDownQ, bUpQ, bDown, bUp;
    static HashSet<KeyCode> hKeysQ = new(), hKeys = new HashSet<KeyCode>();
    public static bool multiTouchEnabled { get; set; } = true;
    public static Vector3 mousePosition { get; private set; }
    /// <summary>
    /// Only mouse button 0 exists: any other button number reads false. The pointer and keys come
    /// only from the host's Press, Move, Release and PressKey calls.
    /// </summary>
    public static bool GetMouseButtonDown(int n) => n == 0 && bDown;
    public static bool GetMouseButton(int n) => n == 0 && bHeld;
    public static bool GetMouseButtonUp(int n) => n == 0 && bUp;
    public static bool GetKeyDown(KeyCode k) => hKeys.Contains(k);
    // Fed by the host: each Down/Up/key flag holds during the next frame only.
    public static void Press(Vector2 p) { mousePosition = p; bHeld = true; bDownQ = true; }
    public static void Move(Vector2 p) => mousePosition = p;
    public static void Release(Vector2 p) { mousePosition = p; bHeld = false; bUpQ = true; }
    public static void PressKey(KeyCode k) => hKeysQ.Add(k);
    internal static void BeginFrame() { bDown = bDownQ; bUp = bUpQ; bDownQ = bUpQ = false; (hKeys, hKeysQ) = (hKeysQ, hKeys); hKeysQ.Clear(); }
    internal static void EndFrame() { bDown = bUp = false; hKeys.Clear(); }
    internal static void Clear() { EndFrame(); bHeld = bDownQ = bUpQ = false; hKeysQ.Clear(); mousePosition = Vector3.zero; }
}
