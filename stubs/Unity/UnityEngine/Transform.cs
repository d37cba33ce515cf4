// Stand-in for the Unity engine's Transform and RectTransform: the parent/child hierarchy with local position,
// rotation and scale; world values are composed through the parents. No layout: a RectTransform's
// anchoredPosition is its local x/y, sizeDelta and the offsets are plain values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal List<Transform> Children => children;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = Valid(value); } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? Valid(value) : Quaternion.Inverse(parentTransform.rotation) * Valid(value); }
        }

        // `new Quaternion()` (all zero) is no rotation at all; it is taken as the identity.
        static Quaternion Valid(Quaternion q) { return q.x == 0 && q.y == 0 && q.z == 0 && q.w == 0 ? Quaternion.identity : q; }

        /// <summary>
        /// lossyScale, TransformPoint and InverseTransformPoint are internal in this stub, so
        /// client code cannot call them, whereas Unity exposes all three publicly on Transform.
        /// </summary>
        internal Vector3 lossyScale => parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl);

        internal Vector3 TransformPoint(Vector3 point) { return position + rotation * Vector3.Scale(lossyScale, point); }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            return Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale);
        }

        static Vector3 Divide(Vector3 v, Vector3 by)
        {
            return new Vector3(by.x == 0 ? 0 : v.x / by.x, by.y == 0 ? 0 : v.y / by.y, by.z == 0 ? 0 : v.z / by.z);
        }

        // ---- Hierarchy -------------------------------------------------------------------------------------

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        /// <summary>Moves this transform under newParent; with worldPositionStays the world position, rotation and scale are kept.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent != null && newParent.IsUnder(this))
            {
                Debug.LogError("Cannot make '" + name + "' a child of itself or of one of its children.");
                return;
            }
            var worldPos = position;
            var worldRot = rotation;
            var worldScale = lossyScale;
            DetachFromParent();
            if (newParent != null) AttachToParent(newParent);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                if (parentTransform != null)
                {
                    var parentScale = parentTransform.lossyScale;
                    if (parentScale.x != 0 && parentScale.y != 0 && parentScale.z != 0) localScl = Divide(worldScale, parentScale);
                }
                else localScl = worldScale;
            }
            PlayerLoop.RefreshActivation(gameObject);
        }

        bool IsUnder(Transform ancestor)
        {
            for (var t = this; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, ancestor)) return true;
            }
            return false;
        }

        internal void AttachToParent(Transform newParent)
        {
            parentTransform = newParent;
            newParent.children.Add(this);
        }

        internal void DetachFromParent()
        {
            if (ReferenceEquals(parentTransform, null)) return;
            parentTransform.children.Remove(this);
            parentTransform = null;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// A root transform always reports index 0 here, and SetSiblingIndex, SetAsFirstSibling and
        /// SetAsLastSibling do nothing on it; in Unity, root objects keep an order among the
        /// scene's roots, and that order can be read and changed.
        /// </summary>
        public int GetSiblingIndex() { return parentTransform == null ? 0 : parentTransform.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null) return;
            var siblings = parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        /// <summary>Enumerates the direct children (a copy, so children may be moved or destroyed meanwhile).</summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        internal virtual void CopyLocalValues(Transform source)
        {
            localPos = source.localPos;
            localRot = source.localRot;
            localScl = source.localScl;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 size = new Vector2(100, 100);
        Vector2 pivotPoint = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get { return size; } set { size = value; } }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(size, pivotPoint); }
            set
            {
                var change = value - offsetMin;
                size -= change;
                anchoredPosition += Vector2.Scale(change, Vector2.one - pivotPoint);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(size, Vector2.one - pivotPoint); }
            set
            {
                var change = value - offsetMax;
                size += change;
                anchoredPosition += Vector2.Scale(change, pivotPoint);
            }
        }

        internal override void CopyLocalValues(Transform source)
        {
            base.CopyLocalValues(source);
            if (source is RectTransform rect)
            {
                size = rect.size;
                pivotPoint = rect.pivotPoint;
            }
        }
    }
}
