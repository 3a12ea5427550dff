// Stand-in for Unity's Component, Behaviour and MonoBehaviour with its messages (Awake, OnEnable, Start, Update, ...): plain C# reflection, no engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        /// <summary>Brings the messages up to date with the object's state (MonoBehaviour only).</summary>
        internal virtual void Sync()
        {
        }

        internal virtual void SendDisable()
        {
        }

        internal virtual void SendDestroy()
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        /// <summary>Setting it sends OnEnable / OnDisable when the object is active in hierarchy.</summary>
        public bool enabled
        {
            get { return isEnabled; }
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

        /// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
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

        internal override void Sync()
        {
            if (destroyed || dying)
            {
                return;
            }
            if (!awoken && gameObject.activeInHierarchy)
            {
                awoken = true;
                Send("Awake");
            }
            bool on = enabled && gameObject.activeInHierarchy && !destroyed && !dying;
            if (on && !live)
            {
                live = true;
                Send("OnEnable");
            }
            else if (!on && live)
            {
                live = false;
                Send("OnDisable");
            }
            if (!gameObject.activeInHierarchy)
            {
                GameLoop.coroutines.ForEach(c => c.done |= c.owner == this);
            }
        }

        internal override void SendDisable()
        {
            if (live)
            {
                live = false;
                Send("OnDisable");
            }
        }

        internal override void SendDestroy()
        {
            if (awoken)
            {
                Send("OnDestroy");
            }
        }

        /// <summary>Calls the parameterless method of that name at any access level, most-derived first.</summary>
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
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                GameLoop.LogException(e.InnerException);
            }
        }
    }
}
