// Stand-in for Unity's GameObject (components, active state, layer, tag): no engine here, plain C# that lets the game's scripts run.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    readonly RectTransform rectTransform;

    public GameObject() : this("New Game Object")
    {
    }

    // Every GameObject gets a RectTransform.
    public GameObject(string name)
    {
        this.name = name;
        rectTransform = new RectTransform { gameObject = this };
        components.Add(rectTransform);
        GameLoop.objects.Add(this);
    }

    public Transform transform => rectTransform;

    public GameObject gameObject => this;

    public bool activeSelf { get; internal set; } = true;

    public bool activeInHierarchy => activeSelf && !destroyed && (rectTransform.parent == null || rectTransform.parent.gameObject.activeInHierarchy);

    public int layer { get; set; }

    public string tag { get; set; } = "Untagged";

    // Sends Awake / OnEnable or OnDisable through the subtree when its state changes.
    public void SetActive(bool value)
    {
        if (activeSelf != value && !destroyed)
        {
            activeSelf = value;
            Sync();
        }
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    // On an object active in hierarchy, Awake and OnEnable run at once.
    public Component AddComponent(Type t)
    {
        if (typeof(Transform).IsAssignableFrom(t))
        {
            return rectTransform;
        }
        var c = (Component)Activator.CreateInstance(t, true);
        c.gameObject = this;
        components.Add(c);
        c.Sync();
        return c;
    }

    // The first component assignable to T (an interface type too), else null.
    public T GetComponent<T>()
    {
        foreach (var c in components)
        {
            if (c is T t)
            {
                return t;
            }
        }
        return default(T);
    }

    public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

    // Self first, then the children depth-first, inactive ones included.
    public T GetComponentInChildren<T>()
    {
        var found = GetComponent<T>();
        for (int i = 0; found == null && i < rectTransform.childCount; i++)
        {
            found = rectTransform.GetChild(i).gameObject.GetComponentInChildren<T>();
        }
        return found;
    }

    internal void Sync()
    {
        Array.ForEach(components.ToArray(), c => c.Sync());
        foreach (Transform child in rectTransform)
        {
            child.gameObject.Sync();
        }
    }

    internal void Collect(List<Object> parts)
    {
        parts.Add(this);
        parts.AddRange(components);
        foreach (Transform child in rectTransform)
        {
            child.gameObject.Collect(parts);
        }
    }
}
