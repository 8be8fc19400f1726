// Stand-in for Unity: Transform (the hierarchy and local and world placement).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Enumerating a Transform gives its children (a snapshot).</summary>
    public class Transform : Component, IEnumerable
    {
        [SerializeField] Vector3 mLocalPosition;
        [SerializeField] Quaternion mLocalRotation = Quaternion.identity;
        [SerializeField] Vector3 mLocalScale = Vector3.one;
        Transform mParent;
        readonly List<Transform> mChildren = new List<Transform>();

        protected Transform()
        {
        }

        public Vector3 localPosition
        {
            get => mLocalPosition;
            set => mLocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => mLocalRotation;
            set => mLocalRotation = value;
        }

        public Vector3 localScale
        {
            get => mLocalScale;
            set => mLocalScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => mLocalRotation.eulerAngles;
            set => mLocalRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition);
            set => mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation;
            set => mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// Parent scales are multiplied axis by axis with rotation left out, so under a rotated
        /// parent with uneven scale this differs from Unity's lossyScale, which follows the world
        /// matrix.
        /// </summary>
        internal Vector3 lossyScale => mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(mLocalPosition, mLocalRotation, mLocalScale);
                return mParent == null ? local : Matrix4x4.Multiply(mParent.localToWorldMatrix, local);
            }
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = mLocalRotation * Vector3.Scale(mLocalScale, point) + mLocalPosition;
            return mParent == null ? inParent : mParent.TransformPoint(inParent);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = mParent == null ? point : mParent.InverseTransformPoint(point);
            Vector3 unscaled = Quaternion.Inverse(mLocalRotation) * (inParent - mLocalPosition);
            return new Vector3(unscaled.x / mLocalScale.x, unscaled.y / mLocalScale.y, unscaled.z / mLocalScale.z);
        }

        public Transform parent
        {
            get => mParent;
            set => SetParent(value, true);
        }

        internal Transform root => mParent == null ? this : mParent.root;

        public void SetParent(Transform parent) => SetParent(parent, true);

        /// <summary>worldPositionStays keeps the world position, rotation and scale; else the local values are kept.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == null)
            {
                parent = null;
            }
            if (parent == mParent)
            {
                return;
            }
            for (Transform ancestor = parent; ancestor != null; ancestor = ancestor.mParent)
            {
                if (ancestor == this)
                {
                    Debug.LogError($"Cannot make '{name}' a child of its own descendant '{parent.name}'.", this);
                    return;
                }
            }
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            GameObject oldRoot = root.gameObject;
            mParent?.mChildren.Remove(this);
            mParent = parent;
            if (parent == null)
            {
                gameObject.mScene = oldRoot.mScene;
            }
            else
            {
                parent.mChildren.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                mLocalScale = parent == null ? worldScale : Divide(worldScale, parent.lossyScale);
            }
            Engine.Refresh(gameObject, true);
        }

        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);

        // Links a clone under its parent while Instantiate assembles it.
        internal void AttachClone(Transform parent)
        {
            mParent = parent;
            parent.mChildren.Add(this);
        }

        // Unlinks a destroyed object from its parent (by reference: a destroyed object Equals any other).
        internal void Detach()
        {
            mParent?.mChildren.RemoveAll(child => ReferenceEquals(child, this));
            mParent = null;
        }

        public int childCount => mChildren.Count;
        public Transform GetChild(int index) => mChildren[index];
        public IEnumerator GetEnumerator() => mChildren.ToArray().GetEnumerator();

        /// <summary>A direct child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.mChildren.Find(child => child.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        /// <summary>
        /// A root object always gives 0 in this stub, unlike Unity, which gives its place among the
        /// scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => mParent == null ? 0 : mParent.mChildren.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // A root object is left as it is in this stub, whereas Unity moves it among the
            // scene's root objects.
            if (mParent != null)
            {
                List<Transform> siblings = mParent.mChildren;
                siblings.Remove(this);
                siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
            }
        }

        public void Rotate(Vector3 eulers)
        {
            mLocalRotation = mLocalRotation * Quaternion.Euler(eulers);
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }
    }
}
