// Stand-in for Unity's Component, Behaviour and MonoBehaviour with its messages (Awake, OnEnable, Start, Update, ...): plain C# reflection, no engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

public class Component : Object
{
    public GameObject gameObject { get; internal set; }

    public Transform transform => gameObject.transform;

    public override string name
    {
        get => gameObject.name;
        set => gameObject.name = value;
    }

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

    // Brings the messages up to date with the object's state (MonoBehaviour only).
    internal virtual void Sync()
    {
    }
}

public class Behaviour : Component
{
    internal bool isEnabled = true;

    // Setting it sends OnEnable / OnDisable when the object is active in hierarchy.
    public bool enabled
    {
        get => isEnabled;
        set
        {
            if (isEnabled != value)
            {
                isEnabled = value;
                Sync();
            }
        }
    }
}

public class MonoBehaviour : Behaviour
{
    static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

    internal bool awoken;
    internal bool started;
    internal bool live;

    // Runs the routine at once up to its first yield; the frame loop resumes it.
    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return null;
        }
        var c = new Coroutine(this, routine);
        GameLoop.coroutines.Add(c);
        c.Step();
        return c;
    }

    // Awake once the object is active in hierarchy; OnEnable / OnDisable as enabled-and-active changes.
    internal override void Sync()
    {
        if (!dying && !awoken && gameObject.activeInHierarchy)
        {
            awoken = true;
            Send("Awake");
        }
        bool on = !dying && enabled && gameObject.activeInHierarchy;
        if (on != live && !dying)
        {
            live = on;
            Send(on ? "OnEnable" : "OnDisable");
        }
        if (!gameObject.activeInHierarchy)
        {
            GameLoop.coroutines.ForEach(c => c.done |= c.owner == this);
        }
    }

    internal void Disable()
    {
        if (live)
        {
            live = false;
            Send("OnDisable");
        }
    }

    // Calls the parameterless method of that name at any access level, most-derived first; logs what it throws.
    internal void Send(string message)
    {
        var key = (GetType(), message);
        if (!messages.TryGetValue(key, out var method))
        {
            for (var t = GetType(); t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
            {
                method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                    | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            messages[key] = method;
        }
        try
        {
            method?.Invoke(this, null);
        }
        catch (TargetInvocationException e)
        {
            GameLoop.LogException(e.InnerException);
        }
    }
}
