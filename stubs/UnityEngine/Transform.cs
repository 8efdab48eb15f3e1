// Stand-in for Unity's Transform (UnityEngine), written for this game's build; not Unity's code.
// Keeps the hierarchy and local position, rotation and scale; world values go through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parent_transform;
        internal List<Transform> children = new List<Transform>();
        private Vector3 local_position = Vector3.zero;
        private Quaternion local_rotation = Quaternion.identity;
        private Vector3 local_scale = Vector3.one;

        public Vector3 localPosition
        {
            get { return local_position; }
            set { local_position = value; }
        }

        public Quaternion localRotation
        {
            get { return local_rotation; }
            set { local_rotation = value; }
        }

        public Vector3 localScale
        {
            get { return local_scale; }
            set { local_scale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return local_rotation.eulerAngles; }
            set { local_rotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return parent_transform == null ? local_position : parent_transform.TransformPoint(local_position); }
            set { local_position = parent_transform == null ? value : parent_transform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent_transform == null ? local_rotation : parent_transform.rotation * local_rotation; }
            set { local_rotation = parent_transform == null ? value : Quaternion.Inverse(parent_transform.rotation) * value; }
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
                // The local scales are multiplied axis by axis with no regard to rotation. Unity
                // derives lossyScale from the world matrix, so under a rotated parent with
                // non-uniform scale the two give different answers.
                Vector3 s = local_scale;
                for (Transform p = parent_transform; p != null; p = p.parent_transform)
                {
                    s = Vector3.Scale(s, p.local_scale);
                }
                return s;
            }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        /// <summary>Setting the parent keeps the world position, rotation and scale, as Unity does.</summary>
        public Transform parent
        {
            get { return parent_transform; }
            set
            {
                if (value == parent_transform)
                {
                    return;
                }
                // Unity sends OnTransformParentChanged and OnTransformChildrenChanged when the
                // hierarchy changes. This stub sends no message when the parent changes.
                Vector3 world_position = position;
                Quaternion world_rotation = rotation;
                Vector3 world_scale = lossyScale;
                if (parent_transform != null)
                {
                    parent_transform.children.Remove(this);
                }
                parent_transform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                position = world_position;
                rotation = world_rotation;
                Vector3 parent_scale = value == null ? Vector3.one : value.lossyScale;
                local_scale = new Vector3(Divide(world_scale.x, parent_scale.x), Divide(world_scale.y, parent_scale.y), Divide(world_scale.z, parent_scale.z));
            }
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parent_transform != null)
                {
                    t = t.parent_transform;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public int GetChildCount()
        {
            return children.Count;
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException here. Unity
            // throws a UnityException saying the child is out of bounds.
            return children[index];
        }

        /// <summary>Finds a child by name, or a descendant by a path such as "a/b".</summary>
        public Transform Find(string name)
        {
            Transform current = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public IEnumerator GetEnumerator()
        {
            // The loop runs over a copy of the child list taken at this call, so children added or
            // removed during the loop are not seen. Unity's enumerator reads the live children by
            // index as it goes.
            return children.ToArray().GetEnumerator();
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(local_position, local_rotation, local_scale);
                return parent_transform == null ? local : parent_transform.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix
        {
            get { return localToWorldMatrix.inverse; }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = local_rotation * Vector3.Scale(position, local_scale) + local_position;
            return parent_transform == null ? p : parent_transform.TransformPoint(p);
        }

        public Vector3 TransformPoint(float x, float y, float z)
        {
            return TransformPoint(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = parent_transform == null ? position : parent_transform.InverseTransformPoint(position);
            p = Quaternion.Inverse(local_rotation) * (p - local_position);
            return new Vector3(Divide(p.x, local_scale.x), Divide(p.y, local_scale.y), Divide(p.z, local_scale.z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World)
            {
                position += translation;
            }
            else
            {
                position += TransformDirection(translation);
            }
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z), Space.Self);
        }

        public void Translate(Vector3 translation, Transform relativeTo)
        {
            position += relativeTo == null ? translation : relativeTo.TransformDirection(translation);
        }

        public void Rotate(Vector3 eulerAngles)
        {
            Rotate(eulerAngles, Space.Self);
        }

        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self)
            {
                local_rotation = local_rotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        }

        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis, angle, Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                local_rotation = local_rotation * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        /// <summary>Unity 3: turns by an angle in radians about an axis in local space.</summary>
        public void RotateAroundLocal(Vector3 axis, float angle)
        {
            local_rotation = local_rotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        internal override void AfterClone(Object original)
        {
            children = new List<Transform>();
            parent_transform = null;
        }
    }
}
