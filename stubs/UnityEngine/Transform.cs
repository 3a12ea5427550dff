// Stand-in for Unity's Transform and RectTransform: a parent/children tree with local values; world position is translation only.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

// Enumerates its direct children (a snapshot).
public class Transform : Component, IEnumerable
{
    readonly List<Transform> children = new List<Transform>();

    public Transform parent { get; private set; }

    public Vector3 localPosition { get; set; }

    public Vector3 localScale { get; set; } = Vector3.one;

    public Quaternion localRotation { get; set; } = Quaternion.identity;

    public Vector3 localEulerAngles
    {
        get => localRotation.eulerAngles;
        set => localRotation = Quaternion.Euler(value.x, value.y, value.z);
    }

    // The parent's position plus the local one.
    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public int childCount => children.Count;

    public void SetParent(Transform p) => SetParent(p, true);

    // Sends the activation messages when this changes active-in-hierarchy.
    public void SetParent(Transform p, bool worldPositionStays)
    {
        var world = position;
        bool wasActive = gameObject.activeInHierarchy;
        Detach();
        if (p != null)
        {
            Attach(p);
        }
        if (worldPositionStays)
        {
            position = world;
        }
        if (wasActive != gameObject.activeInHierarchy)
        {
            gameObject.Sync();
        }
    }

    // The direct child of that name, else null.
    public Transform Find(string name) => children.Find(c => c.name == name);

    public Transform GetChild(int index) => children[index];

    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

    // Copies the local values (Instantiate).
    internal virtual void CopyFrom(Transform src)
    {
        localPosition = src.localPosition;
        localRotation = src.localRotation;
        localScale = src.localScale;
    }

    internal void Attach(Transform p)
    {
        parent = p;
        p.children.Add(this);
    }

    internal void Detach()
    {
        parent?.children.Remove(this);
        parent = null;
    }
}

public class RectTransform : Transform
{
    public Vector2 offsetMin { get; set; }

    public Vector2 offsetMax { get; set; }

    internal override void CopyFrom(Transform src)
    {
        base.CopyFrom(src);
        offsetMin = ((RectTransform)src).offsetMin;
        offsetMax = ((RectTransform)src).offsetMax;
    }
}
