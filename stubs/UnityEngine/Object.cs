// Stand-in for Unity's UnityEngine.Object (Destroy, Instantiate, FindObjectOfType): no engine here, plain C# that lets the game's scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    internal bool dying;

    public virtual string name { get; set; }

    // False for null and for a destroyed object, as in Unity.
    public static implicit operator bool(Object o) => o != null && !o.destroyed;

    // At once: OnDisable, then OnDestroy, then the object (and its children) are gone.
    public static void Destroy(Object obj)
    {
        if (!obj || obj.dying || obj is Transform)
        {
            return;
        }
        var go = obj as GameObject;
        var parts = new List<Object>();
        if (go != null)
        {
            go.Collect(parts);
        }
        else
        {
            parts.Add(obj);
        }
        parts.ForEach(o => o.dying = true);
        var behaviours = parts.OfType<MonoBehaviour>().ToList();
        behaviours.ForEach(b => b.Disable());
        behaviours.FindAll(b => b.awoken).ForEach(b => b.Send("OnDestroy"));
        parts.ForEach(o => o.destroyed = true);
        if (go != null)
        {
            go.transform.Detach();
            GameLoop.objects.RemoveAll(g => g.destroyed);
        }
        else
        {
            ((Component)obj).gameObject.components.Remove((Component)obj);
        }
    }

    // Copies a GameObject tree (or a component's) silently, then activates it if the root is active.
    public static T Instantiate<T>(T original) where T : Object
    {
        var root = original as GameObject ?? (original as Component)?.gameObject;
        if (!root)
        {
            throw new NotSupportedException("Instantiate: only a GameObject or a Component is copied here");
        }
        var map = new Dictionary<Object, Object>();
        var clone = Copy(root, map);
        clone.name = root.name + "(Clone)";
        foreach (var pair in map)
        {
            if (pair.Key is Component from && !(from is Transform))
            {
                foreach (var f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    f.SetValue(pair.Value, Remap(f.GetValue(from), map));
                }
                if (from is Behaviour b)
                {
                    ((Behaviour)pair.Value).isEnabled = b.isEnabled;
                }
            }
        }
        if (clone.activeSelf)
        {
            clone.Sync();
        }
        return (T)map[original];
    }

    static GameObject Copy(GameObject src, Dictionary<Object, Object> map)
    {
        var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag, activeSelf = src.activeSelf };
        map[src] = dst;
        map[src.transform] = dst.transform;
        dst.transform.CopyFrom(src.transform);
        foreach (var c in src.components)
        {
            if (!(c is Transform))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = dst;
                dst.components.Add(n);
                map[c] = n;
            }
        }
        foreach (Transform child in src.transform)
        {
            Copy(child.gameObject, map).transform.Attach(dst.transform);
        }
        return dst;
    }

    // A reference into the copied tree becomes its copy, also inside T[] and List<T> of Objects (new ones).
    static object Remap(object value, Dictionary<Object, Object> map)
    {
        if (value is Object o)
        {
            return map.TryGetValue(o, out var n) ? n : o;
        }
        var type = value?.GetType();
        var item = type == null ? null : type.IsArray ? type.GetElementType()
            : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
        if (item == null || !typeof(Object).IsAssignableFrom(item))
        {
            return value;
        }
        var list = (IList)value;
        var copy = type.IsArray ? (IList)((Array)value).Clone() : (IList)Activator.CreateInstance(type);
        for (int i = 0; i < list.Count; i++)
        {
            if (type.IsArray)
            {
                copy[i] = Remap(list[i], map);
            }
            else
            {
                copy.Add(Remap(list[i], map));
            }
        }
        return copy;
    }

    // The first component of type T on an object active in hierarchy, in creation order.
    public static T FindObjectOfType<T>() where T : Object
    {
        foreach (var go in GameLoop.objects)
        {
            var found = go.activeInHierarchy ? go.GetComponent<T>() : null;
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
