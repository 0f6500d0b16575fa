// Stand-in for Unity's Transform and RectTransform: a parent/child hierarchy whose world position,
// rotation and scale follow the parent's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        [NonSerialized] Transform parentRef;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 lossyScale
        {
            get { return parentRef == null ? m_LocalScale : Vector3.Scale(parentRef.lossyScale, m_LocalScale); }
        }

        public Vector3 position
        {
            get { return parentRef == null ? m_LocalPosition : parentRef.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = parentRef == null ? value : parentRef.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentRef == null ? m_LocalRotation : parentRef.rotation * m_LocalRotation; }
            set { m_LocalRotation = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

        public Transform parent { get { return parentRef; } set { SetParent(value, true); } }

        public Transform root { get { return parentRef == null ? this : parentRef.root; } }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentRef) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            parentRef?.children.RemoveAll(x => ReferenceEquals(x, this));
            parentRef = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            // Only a change to active is handled. Moving under an inactive parent sends no
            // OnDisable here, while Unity disables the moved behaviours.
            if (gameObject.woken && !wasActive && gameObject.activeInHierarchy) gameObject.ActivateTree();
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (current == null) return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal IEnumerable<Transform> Tree()
        {
            yield return this;
            foreach (Transform child in children.ToList())
                foreach (Transform t in child.Tree()) yield return t;
        }

        // Moves in the transform's own space, as Unity's default does.
        public void Translate(Vector3 translation) { position += TransformDirection(translation); }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle);
        }
    }

    /// <summary>
    /// Adds nothing to Transform, while Unity's RectTransform carries anchors, pivot and size.
    /// </summary>
    public class RectTransform : Transform
    {
    }
}
