// Stands in for Unity's Object, Component, Behaviour, MonoBehaviour and GameObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    internal bool bDead, bDying;
    string m_szName = "";
    public virtual string name { get => m_szName; set => m_szName = value; }
    public override string ToString() => name + " (" + GetType().FullName + ")";
    public override bool Equals(object o) => ReferenceEquals(this, o) || (o == null && bDead);
    public override int GetHashCode() => base.GetHashCode();
    static bool Dead(Object o) => o is null || o.bDead;
    public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !Dead(o);

    public static void Destroy(Object o) => Engine.Destroy(o, 0f);
    public static void Destroy(Object o, float t) => Engine.Destroy(o, t);
    public static void DestroyImmediate(Object o) => Engine.Kill(o);
    public static void DontDestroyOnLoad(Object o)
    {
        GameObject go = o is Component c ? c.gameObject : o as GameObject;
        if (go == null || go.transform.parent != null || go.sd == null) return;   // as Unity: root objects only
        go.sd.aRoots.Remove(go);
        go.sd = Engine.sdDdol;
        go.sd.aRoots.Add(go);
    }
    public static Object FindObjectOfType(Type t) => Engine.FindAll(t, false, null).FirstOrDefault();
    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

    public static Object Instantiate(Object o) => Engine.Clone(o, null, false);
    public static Object Instantiate(Object o, Transform parent) => Engine.Clone(o, parent, false);
    public static Object Instantiate(Object o, Vector3 pos, Quaternion rot, Transform parent)
    {
        return Engine.Clone(o, parent, true, true, pos, rot);
    }
    public static T Instantiate<T>(T o) where T : Object => (T)Instantiate((Object)o);
    public static T Instantiate<T>(T o, Transform parent) where T : Object => (T)Instantiate((Object)o, parent);
    public static T Instantiate<T>(T o, Vector3 pos, Quaternion rot) where T : Object => (T)Instantiate((Object)o, pos, rot, null);
}

public class Component : Object
{
    internal GameObject go;
    internal bool bPending;
    public GameObject gameObject => go;
    public Transform transform => go?.transform;
    public string tag { get => go.tag; set => go.tag = value; }
    public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
    public T GetComponent<T>() => go.GetComponent<T>();
    public T[] GetComponentsInChildren<T>(bool bAll = false) => go.GetComponentsInChildren<T>(bAll);
}

public class Behaviour : Component
{
    internal bool bEnabled = true;
    public bool enabled { get => bEnabled; set { if (bEnabled == value) return; bEnabled = value; Engine.EnabledChanged(this); } }
}

public class MonoBehaviour : Behaviour
{
    internal bool bAwake, bStarted, bOn;
    public Coroutine StartCoroutine(IEnumerator e) => Engine.StartRoutine(this, e);
    public void StopCoroutine(IEnumerator e) { foreach (var c in Engine.aRoutines) if (c.mb == this && c.root == e && e != null) c.bDone = true; }
    public void StopAllCoroutines() => Engine.StopRoutines(this);
    /// <summary>
    /// An empty body in this stub; Unity's CancelInvoke cancels every pending Invoke on this
    /// behaviour.
    /// </summary>
    public void CancelInvoke() { }   // nothing in the game calls Invoke
}

public sealed class GameObject : Object
{
    internal List<Component> aComps = new();
    internal bool bActive = true, bTemplate, bHolder, bBlank;
    internal SceneData sd;
    /// <summary>
    /// Any string is accepted here, whereas Unity throws when the tag is not defined in the
    /// project.
    /// </summary>
    public string tag = "Untagged";
    public int layer;

    public GameObject(string name) : this(name, true) { }
    internal GameObject(string name, bool bRoot)
    {
        this.name = name;
        aComps.Add(new RectTransform { go = this });
        if (bRoot) { sd = Engine.TargetScene(); sd.aRoots.Add(this); }
    }

    public Transform transform => (Transform)aComps[0];
    public GameObject gameObject => this;
    public bool activeSelf => bActive;
    public bool activeInHierarchy
    {
        get
        {
            for (Transform t = transform; t != null; t = t.m_parent)
                if (!t.go.bActive || t.go.bDead || (t.m_parent == null && t.go.bTemplate)) return false;
            return true;
        }
    }
    internal bool InTemplate => transform.root.gameObject.bTemplate;

    public void SetActive(bool v)
    {
        if (bActive == v) return;
        bool bWas = activeInHierarchy;
        bActive = v;
        if (bWas != activeInHierarchy) Engine.ActiveChanged(this, !bWas);
    }

    public T AddComponent<T>() where T : Component => (T)Engine.Add(this, typeof(T), null);
    public Component AddComponent(Type t) => Engine.Add(this, t, null);

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type t)
    {
        foreach (var c in aComps) if (!c.bDead && t.IsInstanceOfType(c)) return c;
        // Unlike Unity, whose GetComponent returns null when the component is absent, this stub
        // adds a new one on holder or blank objects for concrete component types from its own
        // assembly.
        if ((bHolder || bBlank) && typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly && !t.IsAbstract)
            return AddComponent(t);
        return null;
    }
    public T[] GetComponentsInChildren<T>(bool bAll = false) =>
        Engine.Tree(this, bAll).SelectMany(g => g.aComps).Where(c => !c.bDead).OfType<T>().ToArray();

    public static GameObject Find(string szName)
    {
        if (szName.Contains('/'))
        {
            string[] a = szName.TrimStart('/').Split('/', 2);
            foreach (var r in Engine.Roots())
                if (r.name == a[0] && r.activeInHierarchy)
                {
                    var t = r.transform.Find(a[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            return null;
        }
        return Engine.AllObjects(false).FirstOrDefault(g => g.name == szName);
    }
    public static GameObject[] FindGameObjectsWithTag(string s) => Engine.AllObjects(false).Where(g => g.tag == s).ToArray();
}
