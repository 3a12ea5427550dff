// Stand-in for Unity's Transform and RectTransform: a parent/children tree with local values; world position is translation only.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        /// <summary>World position: the parent's position plus the local one.</summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>Reparents; sends the activation messages when that changes active-in-hierarchy.</summary>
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

        public Transform Find(string name)
        {
            return children.Find(c => c.name == name);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>Enumerates the direct children (a snapshot).</summary>
        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        /// <summary>Copies the local values (Instantiate).</summary>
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
            if (src is RectTransform r)
            {
                offsetMin = r.offsetMin;
                offsetMax = r.offsetMax;
            }
        }
    }
}
