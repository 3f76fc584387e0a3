// Stands in for Unity's Transform, RectTransform and Rect (UI positions are screen pixels, as under an overlay canvas).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Only Self is defined in this stub; Unity's Space also has World.
/// </summary>
public enum Space { Self }

public class Transform : Component, IEnumerable
{
    internal Transform m_parent;
    internal List<Transform> aKids = new();
    internal Vector3 vPos, vScale = Vector3.one;
    internal Quaternion qRot = Quaternion.identity;

    public Vector3 localPosition { get => vPos; set => vPos = value; }
    public Vector3 localScale { get => vScale; set => vScale = value; }
    public Vector3 position
    {
        get => m_parent == null ? vPos : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, vPos);
        set
        {
            if (m_parent == null) { vPos = value; return; }
            Vector3 s = m_parent.lossyScale, v = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
            vPos = new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }
    }
    static float Div(float a, float b) => b == 0 ? 0 : a / b;
    public Quaternion rotation
    {
        get => m_parent == null ? qRot : m_parent.rotation * qRot;
        set => qRot = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
    }
    public Vector3 lossyScale => m_parent == null ? vScale : Vector3.Scale(m_parent.lossyScale, vScale);

    public Transform parent { get => m_parent; set => SetParent(value, true); }
    public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
    public int childCount => aKids.Count;
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool bWorld)
    {
        if (p == m_parent || go.bDead) return;
        for (var t = p; t != null; t = t.m_parent) if (t == this) return;
        Vector3 pos = position, sc = lossyScale; Quaternion rot = rotation;
        bool bWas = go.activeInHierarchy;
        var sdOld = root.go.sd;
        if (m_parent != null) m_parent.aKids.Remove(this); else sdOld?.aRoots.Remove(go);
        m_parent = p;
        go.sd = null;
        if (p != null) p.aKids.Add(this);
        else if (!go.bTemplate) { go.sd = sdOld ?? Engine.TargetScene(); go.sd.aRoots.Add(go); }
        if (bWorld)
        {
            position = pos; rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            vScale = new Vector3(Div(sc.x, ps.x), Div(sc.y, ps.y), Div(sc.z, ps.z));
        }
        if (bWas != go.activeInHierarchy) Engine.ActiveChanged(go, !bWas);
    }
    public Transform GetChild(int i)
    {
        while (go.bHolder && aKids.Count <= i) Engine.Holder("Child" + aKids.Count, this);
        return aKids[i];
    }
    public Transform Find(string szPath)
    {
        Transform t = this;
        foreach (var s in szPath.Split('/'))
        {
            Transform k = null;
            foreach (var c in t.aKids) if (c.go.name == s) { k = c; break; }
            // Where the parent is a holder, a name that is not found is filled from Engine.Holder;
            // Unity's Find gives null for a missing child.
            if (k == null && t.go.bHolder) k = Engine.Holder(s, t);
            if ((t = k) == null) return null;
        }
        return t;
    }
    public void SetSiblingIndex(int i)
    {
        if (m_parent == null) { if (go.sd == null) return; var l = go.sd.aRoots; l.Remove(go); l.Insert(Math.Clamp(i, 0, l.Count), go); }
        else { var l = m_parent.aKids; l.Remove(this); l.Insert(Math.Clamp(i, 0, l.Count), this); }
    }
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    public void Rotate(Vector3 axis, float fAngle, Space s = Space.Self)
    {
        var q = Quaternion.AngleAxis(fAngle, axis);
        if (s == Space.Self) qRot = qRot * q; else rotation = q * rotation;
    }
    public IEnumerator GetEnumerator() => aKids.ToArray().GetEnumerator();
    internal virtual void CopyFrom(Transform o) { vPos = o.vPos; qRot = o.qRot; vScale = o.vScale; }
}

public class RectTransform : Transform
{
    public enum Axis { Horizontal, Vertical }
    public Vector2 sizeDelta = new Vector2(100, 100);
    public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
    public Vector2 anchoredPosition { get => vPos; set => vPos = new Vector3(value.x, value.y, vPos.z); }
    /// <summary>
    /// Built from sizeDelta and pivot alone in this stub; Unity also adds the parent's size times
    /// the anchor spread, so stretched anchors give other sizes there.
    /// </summary>
    public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
    public void SetSizeWithCurrentAnchors(Axis a, float f)
    {
        if (a == Axis.Horizontal) sizeDelta.x = f; else sizeDelta.y = f;
    }
    internal override void CopyFrom(Transform o)
    {
        base.CopyFrom(o);
        if (o is RectTransform r) { sizeDelta = r.sizeDelta; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; }
    }
}

[Serializable]
public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float w, float h) { this.x = x; this.y = y; width = w; height = h; }
}
