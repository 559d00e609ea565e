// Stand-in for Unity's Transform (UnityEngine): the parent/child tree and local and world
// position, rotation and scale. World values compose down the tree: position = parent position +
// parent rotation * (parent scale * local position), rotation = parent rotation * local rotation,
// scale = parent scale * local scale (per axis, as lossyScale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        private Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
        private Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
        private Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        // ---- tree ----

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            // The loop runs over a copy of the child list, so children moved or destroyed during
            // the loop are still visited; Unity's enumerator reads the live child list by index on
            // each step.
            return m_Children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, null) ? m_Parent == null : ReferenceEquals(p, m_Parent))
            {
                return;
            }
            // Unity throws when a destroyed transform is used; this stub just returns and leaves
            // the tree unchanged.
            if (m_Destroyed || (!ReferenceEquals(p, null) && p.m_Destroyed))
            {
                return;
            }
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent: " + name + " cannot be a child of itself or of its own child");
                    return;
                }
            }

            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            Vector3 scale = Vector3.one;
            if (worldPositionStays)
            {
                GetWorld(out pos, out rot, out scale);
            }

            GameObject go = m_GameObject;
            if (m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            else
            {
                Engine.RemoveRoot(go);
            }
            m_Parent = p;
            if (p != null)
            {
                p.m_Children.Add(this);
                go.m_IsAsset = false;
                go.m_KeepOnLoad = false;
            }
            else
            {
                Engine.AddRoot(go);
            }

            if (worldPositionStays)
            {
                SetWorld(pos, rot, scale);
            }
            Engine.RefreshTree(go);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null)
            {
                Engine.MoveRoot(m_GameObject, index);
                return;
            }
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            if (index < 0)
            {
                index = 0;
            }
            if (index > list.Count)
            {
                index = list.Count;
            }
            list.Insert(index, this);
        }

        public int GetSiblingIndex()
        {
            return m_Parent == null ? Engine.RootIndex(m_GameObject) : m_Parent.m_Children.IndexOf(this);
        }

        /// <summary>
        /// Finds a child by name, or by a path of names separated by '/'. On placeholder art a
        /// missing child is added as a blank placeholder.
        /// </summary>
        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in t.m_Children)
                {
                    if (child.m_GameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    // Unlike Unity, whose Find returns null for any missing child, this stub
                    // creates a blank child when the parent is a placeholder. Otherwise it returns
                    // null as Unity does.
                    if (t.m_Destroyed || !t.m_GameObject.isPlaceholder)
                    {
                        return null;
                    }
                    next = CoreCloner.NewPlaceholderChild(t.m_GameObject, part).m_Transform;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        // ---- local values ----

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = Quaternion.Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        // ---- world values ----

        internal void GetWorld(out Vector3 pos, out Quaternion rot, out Vector3 scale)
        {
            if (m_Parent == null)
            {
                pos = m_LocalPosition;
                rot = m_LocalRotation;
                scale = m_LocalScale;
                return;
            }
            Vector3 pp;
            Quaternion pr;
            Vector3 ps;
            m_Parent.GetWorld(out pp, out pr, out ps);
            pos = pp + pr * Vector3.Scale(ps, m_LocalPosition);
            rot = pr * m_LocalRotation;
            // Parent scale is applied per axis before rotation, so the skew that Unity's matrices
            // give under a rotated child with non-uniform parent scale is not modelled here.
            scale = Vector3.Scale(ps, m_LocalScale);
        }

        private void SetWorld(Vector3 pos, Quaternion rot, Vector3 scale)
        {
            if (m_Parent == null)
            {
                m_LocalPosition = pos;
                m_LocalRotation = rot;
                m_LocalScale = scale;
                return;
            }
            Vector3 pp;
            Quaternion pr;
            Vector3 ps;
            m_Parent.GetWorld(out pp, out pr, out ps);
            m_LocalPosition = Divide(Quaternion.Inverse(pr) * (pos - pp), ps);
            m_LocalRotation = Quaternion.Normalize(Quaternion.Inverse(pr) * rot);
            m_LocalScale = Divide(scale, ps);
        }

        private static Vector3 Divide(Vector3 v, Vector3 by)
        {
            return new Vector3(by.x == 0f ? 0f : v.x / by.x, by.y == 0f ? 0f : v.y / by.y, by.z == 0f ? 0f : v.z / by.z);
        }

        public Vector3 position
        {
            get
            {
                Vector3 p;
                Quaternion r;
                Vector3 s;
                GetWorld(out p, out r, out s);
                return p;
            }
            set
            {
                if (m_Parent == null)
                {
                    m_LocalPosition = value;
                    return;
                }
                m_LocalPosition = m_Parent.InverseTransformPoint(value);
            }
        }

        public Quaternion rotation
        {
            get
            {
                Vector3 p;
                Quaternion r;
                Vector3 s;
                GetWorld(out p, out r, out s);
                return r;
            }
            set
            {
                m_LocalRotation = Quaternion.Normalize(m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value);
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 p;
                Quaternion r;
                Vector3 s;
                GetWorld(out p, out r, out s);
                return s;
            }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = FromTo(Vector3.right, value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = FromTo(Vector3.up, value); }
        }

        private static Quaternion FromTo(Vector3 from, Vector3 to)
        {
            Vector3 f = from.normalized;
            Vector3 t = to.normalized;
            if (t == Vector3.zero)
            {
                return Quaternion.identity;
            }
            Vector3 axis = Vector3.Cross(f, t);
            float dot = Vector3.Dot(f, t);
            if (axis.sqrMagnitude < 1e-12f)
            {
                if (dot > 0f)
                {
                    return Quaternion.identity;
                }
                Vector3 side = System.Math.Abs(f.x) < 0.9f ? Vector3.right : Vector3.up;
                return Quaternion.AngleAxis(180f, Vector3.Cross(f, side));
            }
            float angle = (float)System.Math.Atan2(axis.magnitude, dot) * Mathf.Rad2Deg;
            return Quaternion.AngleAxis(angle, axis);
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 wp;
            Quaternion wr;
            Vector3 ws;
            GetWorld(out wp, out wr, out ws);
            return wp + wr * Vector3.Scale(ws, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 wp;
            Quaternion wr;
            Vector3 ws;
            GetWorld(out wp, out wr, out ws);
            return Divide(Quaternion.Inverse(wr) * (p - wp), ws);
        }

        // ---- turning ----

        public void LookAt(Transform target)
        {
            if (target != null)
            {
                LookAt(target.position);
            }
        }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude > 1e-12f)
            {
                rotation = Quaternion.LookRotation(dir, Vector3.up);
            }
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }
}
