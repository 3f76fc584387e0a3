// Stands in for Unity's UnityEngine.Events (UnityEvent, UnityAction).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 a);
[Serializable] public abstract class UnityEventBase { }
[Serializable]
public class UnityEvent : UnityEventBase
{
    [NonSerialized] List<UnityAction> l = new();
    public void AddListener(UnityAction a) => l.Add(a);
    public void RemoveListener(UnityAction a) => l.Remove(a);
    public void RemoveAllListeners() => l.Clear();
    public void Invoke() { foreach (var a in l.ToArray()) a(); }
}
[Serializable]
public class UnityEvent<T0> : UnityEventBase
{
    [NonSerialized] List<UnityAction<T0>> l = new();
    public void AddListener(UnityAction<T0> a) => l.Add(a);
    public void RemoveListener(UnityAction<T0> a) => l.Remove(a);
    public void RemoveAllListeners() => l.Clear();
    public void Invoke(T0 v) { foreach (var a in l.ToArray()) a(v); }
}
