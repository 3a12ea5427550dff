// Stand-in for Unity's UnityEngine.Object (Destroy, Instantiate, FindObjectOfType): no engine here, plain C# that lets the game's scripts run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal bool dying;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>False for null and for a destroyed object, as in Unity.</summary>
        public static implicit operator bool(Object o)
        {
            return o != null && !o.destroyed;
        }

        /// <summary>Destroys at once: OnDisable, then OnDestroy, then the object is gone.</summary>
        public static void Destroy(Object obj)
        {
            if (!obj || obj.dying)
            {
                return;
            }
            if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                go.Collect(tree);
                foreach (var g in tree)
                {
                    g.dying = true;
                    g.components.ForEach(c => c.dying = true);
                }
                foreach (var g in tree)
                {
                    Array.ForEach(g.components.ToArray(), c => c.SendDisable());
                }
                foreach (var g in tree)
                {
                    Array.ForEach(g.components.ToArray(), c => c.SendDestroy());
                }
                go.transform.Detach();
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    g.components.ForEach(c => c.destroyed = true);
                    GameLoop.objects.Remove(g);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.dying = true;
                c.SendDisable();
                c.SendDestroy();
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
        }

        /// <summary>Copies a GameObject tree (or the tree of a component's GameObject) with its components.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var root = original as GameObject ?? (original as Component)?.gameObject;
            if (!root)
            {
                throw new NotSupportedException("Instantiate: only a GameObject or a Component can be copied here");
            }
            var map = new Dictionary<Object, Object>();
            var clone = Copy(root, map);
            clone.name = root.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    var to = (Component)pair.Value;
                    foreach (var f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (!f.IsLiteral)
                        {
                            f.SetValue(to, Remap(f.GetValue(from), map));
                        }
                    }
                    if (from is Behaviour b)
                    {
                        ((Behaviour)to).isEnabled = b.isEnabled;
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
            var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            dst.activeSelf = src.activeSelf;
            map[src] = dst;
            var t = dst.transform;
            t.CopyFrom(src.transform);
            map[src.transform] = t;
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
            foreach (var child in src.transform.children)
            {
                Copy(child.gameObject, map).transform.Attach(t);
            }
            return dst;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out var n) ? n : o;
            }
            var type = value?.GetType();
            if (value is Array a && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(Remap(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
                && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            return value;
        }

        /// <summary>First component of type T on an object active in hierarchy, in creation order.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in GameLoop.objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (var c in go.components)
                    {
                        if (c is T t)
                        {
                            return t;
                        }
                    }
                }
            }
            return null;
        }
    }
}
