// Stand-in for Unity's GameObject (components, active state, layer, tag): no engine here, plain C# that lets the game's scripts run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        readonly RectTransform rectTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            rectTransform = new RectTransform { gameObject = this };
            components.Add(rectTransform);
            GameLoop.objects.Add(this);
        }

        public Transform transform
        {
            get { return rectTransform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get
            {
                var parent = rectTransform.parent;
                return activeSelf && !destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public int layer { get; set; }

        public string tag { get; set; } = "Untagged";

        /// <summary>Sends Awake / OnEnable or OnDisable through the subtree when its active state changes.</summary>
        public void SetActive(bool value)
        {
            if (activeSelf != value && !destroyed)
            {
                activeSelf = value;
                Sync();
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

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

        public Component GetComponent(Type type)
        {
            return components.Find(type.IsInstanceOfType);
        }

        /// <summary>Self first, then the children depth-first, inactive ones included.</summary>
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
            foreach (var c in components.ToArray())
            {
                c.Sync();
            }
            foreach (Transform child in rectTransform)
            {
                child.gameObject.Sync();
            }
        }

        internal void Collect(List<GameObject> tree)
        {
            tree.Add(this);
            foreach (Transform child in rectTransform)
            {
                child.gameObject.Collect(tree);
            }
        }
    }
}
