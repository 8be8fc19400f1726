// Stand-in for Unity: colliders, layers and physics queries (box geometry only, no simulation).
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get { return OrientedBox.Of(this).GetBounds(); }
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public struct LayerMask
    {
        private static readonly string[] sLayerNames = new string[32];

        static LayerMask()
        {
            sLayerNames[0] = "Default";
            sLayerNames[1] = "TransparentFX";
            sLayerNames[2] = "Ignore Raycast";
            sLayerNames[4] = "Water";
            sLayerNames[5] = "UI";
        }

        // Stand-in only: the project's content names its own layers (project settings in Unity).
        public static void SetLayerName(int layer, string layerName)
        {
            sLayerNames[layer] = layerName;
        }

        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(sLayerNames, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // The nearest hit within maxDistance; like Unity, a ray starting inside a box does not hit it.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 unitDirection = direction.normalized;
            bool found = false;
            foreach (BoxCollider collider in Candidates(layerMask))
            {
                float distance;
                if (OrientedBox.Of(collider).Raycast(origin, unitDirection, out distance) && distance <= maxDistance)
                {
                    maxDistance = distance;
                    hitInfo.point = origin + unitDirection * distance;
                    hitInfo.collider = collider;
                    found = true;
                }
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (BoxCollider collider in Candidates(layerMask))
            {
                if (OrientedBox.Of(collider).OverlapsSphere(position, radius))
                {
                    result.Add(collider);
                }
            }
            return result.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            OrientedBox query = new OrientedBox(center, orientation,
                Mathf.Abs(halfExtents.x), Mathf.Abs(halfExtents.y), Mathf.Abs(halfExtents.z));
            List<Collider> result = new List<Collider>();
            foreach (BoxCollider collider in Candidates(layerMask))
            {
                if (OrientedBox.Of(collider).OverlapsBox(query))
                {
                    result.Add(collider);
                }
            }
            return result.ToArray();
        }

        // Enabled box colliders of active scene objects whose layer is in the mask.
        private static IEnumerable<BoxCollider> Candidates(int layerMask)
        {
            // Only BoxCollider components are gathered, so a collider of any other type is never
            // hit or returned by these queries, unlike Unity, which tests every collider shape.
            foreach (BoxCollider collider in Object.FindObjectsOfType<BoxCollider>())
            {
                if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0)
                {
                    yield return collider;
                }
            }
        }
    }

    // A box in world space: its centre, unit axes and half extents along them.
    internal struct OrientedBox
    {
        private readonly Vector3 mCenter;
        private readonly Vector3[] mAxes;
        private readonly float[] mExtents;

        public OrientedBox(Vector3 center, Quaternion rotation, float extentX, float extentY, float extentZ)
        {
            mCenter = center;
            mAxes = new[] { rotation * new Vector3(1, 0, 0), rotation * new Vector3(0, 1, 0), rotation * new Vector3(0, 0, 1) };
            mExtents = new[] { extentX, extentY, extentZ };
        }

        // The collider's box through its transform: rotation and (parents') scale included.
        public static OrientedBox Of(BoxCollider collider)
        {
            Matrix4x4 localToWorld = collider.transform.localToWorldMatrix;
            Vector3 half = collider.size * 0.5f;
            Vector3 worldCenter = localToWorld.MultiplyPoint(collider.center);
            float extentX = (localToWorld.MultiplyPoint(collider.center + new Vector3(half.x, 0, 0)) - worldCenter).magnitude;
            float extentY = (localToWorld.MultiplyPoint(collider.center + new Vector3(0, half.y, 0)) - worldCenter).magnitude;
            float extentZ = (localToWorld.MultiplyPoint(collider.center + new Vector3(0, 0, half.z)) - worldCenter).magnitude;
            return new OrientedBox(worldCenter, collider.transform.rotation, extentX, extentY, extentZ);
        }

        public Bounds GetBounds()
        {
            Vector3 extents = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                extents += new Vector3(Mathf.Abs(mAxes[i].x), Mathf.Abs(mAxes[i].y), Mathf.Abs(mAxes[i].z)) * mExtents[i];
            }
            return new Bounds(mCenter, extents * 2f);
        }

        // Slab test; distance is along the unit direction, and only hits in front of the origin count.
        public bool Raycast(Vector3 origin, Vector3 unitDirection, out float distance)
        {
            distance = 0f;
            float near = float.NegativeInfinity;
            float far = float.PositiveInfinity;
            Vector3 toCenter = mCenter - origin;
            for (int i = 0; i < 3; i++)
            {
                float offset = Vector3.Dot(mAxes[i], toCenter);
                float speed = Vector3.Dot(mAxes[i], unitDirection);
                if (Mathf.Abs(speed) < 1e-6f)
                {
                    if (Mathf.Abs(offset) > mExtents[i])
                    {
                        return false;
                    }
                    continue;
                }
                float first = (offset - mExtents[i]) / speed;
                float second = (offset + mExtents[i]) / speed;
                near = Mathf.Max(near, Mathf.Min(first, second));
                far = Mathf.Min(far, Mathf.Max(first, second));
            }
            distance = near;
            return near <= far && near >= 0f;
        }

        public bool OverlapsSphere(Vector3 position, float radius)
        {
            Vector3 offset = position - mCenter;
            Vector3 closest = mCenter;
            for (int i = 0; i < 3; i++)
            {
                closest += mAxes[i] * Mathf.Clamp(Vector3.Dot(offset, mAxes[i]), -mExtents[i], mExtents[i]);
            }
            return (position - closest).sqrMagnitude <= radius * radius;
        }

        // Separating axis test: the six face normals and their nine cross products.
        public bool OverlapsBox(OrientedBox other)
        {
            List<Vector3> axes = new List<Vector3>(mAxes);
            axes.AddRange(other.mAxes);
            foreach (Vector3 mine in mAxes)
            {
                foreach (Vector3 theirs in other.mAxes)
                {
                    Vector3 cross = Vector3.Cross(mine, theirs);
                    if (cross.sqrMagnitude > 1e-8f)
                    {
                        axes.Add(cross);
                    }
                }
            }
            Vector3 between = other.mCenter - mCenter;
            foreach (Vector3 axis in axes)
            {
                if (Mathf.Abs(Vector3.Dot(between, axis)) > ProjectedRadius(axis) + other.ProjectedRadius(axis))
                {
                    return false;
                }
            }
            return true;
        }

        private float ProjectedRadius(Vector3 axis)
        {
            float radius = 0f;
            for (int i = 0; i < 3; i++)
            {
                radius += mExtents[i] * Mathf.Abs(Vector3.Dot(mAxes[i], axis));
            }
            return radius;
        }
    }
}
