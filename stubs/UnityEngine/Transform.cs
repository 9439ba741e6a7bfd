// Stand-in for the Unity engine's transforms: the hierarchy, local and world placement, and the
// RectTransform fields of the UI layout.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each transform keeps its local position, rotation and scale, and world values walk the
    /// parent chain. SetParent, TakePlaceOf and Copy keep the parent and children links in step.
    /// </summary>
    public class Transform : Component
    {
        private Transform _parent;

        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition = Vector3.zero;

        public Quaternion localRotation = Quaternion.identity;

        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
        }

        public int childCount { get { return children.Count; } }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        /// <summary>
        /// Keeps the local values, so the world position changes with the new parent, unlike
        /// Unity's SetParent, which keeps the world position by default.
        /// </summary>
        public void SetParent(Transform parent)
        {
            if (_parent != null)
            {
                _parent.children.Remove(this);
            }
            _parent = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// A path such as "a/b", inactive children included.
        /// </summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (var name in path.Split('/'))
            {
                found = found.children.Find(child => child.name == name);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = localRotation * Quaternion.Euler(eulers);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            for (var t = this; t != null; t = t._parent)
            {
                point = t.localRotation * Vector3.Scale(point, t.localScale) + t.localPosition;
            }
            return point;
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            if (_parent != null)
            {
                point = _parent.InverseTransformPoint(point);
            }
            point = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(point.x / localScale.x, point.y / localScale.y, point.z / localScale.z);
        }

        internal void TakePlaceOf(Transform old)
        {
            localPosition = old.localPosition;
            localRotation = old.localRotation;
            localScale = old.localScale;
            children = old.children;
            foreach (var child in children)
            {
                child._parent = this;
            }
            if (old._parent != null)
            {
                _parent = old._parent;
                _parent.children[_parent.children.IndexOf(old)] = this;
            }
        }

        internal override Component Copy()
        {
            var copy = (Transform)base.Copy();
            copy._parent = null;
            copy.children = new List<Transform>();
            return copy;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta = Vector2.zero;

        public Vector2 anchoredPosition = Vector2.zero;
    }
}
