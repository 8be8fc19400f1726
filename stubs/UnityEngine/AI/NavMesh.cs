// Stand-in for Unity's navigation (and the NavMeshComponents package's NavMeshModifierVolume): a flat walkable world at y = 0.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial
    }

    public enum NavMeshObstacleShape
    {
        Capsule,
        Box
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public static class NavMesh
    {
        // The ground is everywhere at y = 0, so the nearest point is straight below or above.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            if (Mathf.Abs(sourcePosition.y) > maxDistance)
            {
                return false;
            }
            hit.position = new Vector3(sourcePosition.x, 0f, sourcePosition.z);
            return true;
        }
    }

    // Walks straight to its destination at speed each frame; there is nothing to path around.
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public float radius = 0.5f;

        private bool mHasPath;
        private Vector3 mDestination;

        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool pathPending { get { return false; } }
        public bool isOnNavMesh { get { return true; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }

        public Vector3 destination
        {
            get { return mDestination; }
            set { SetDestination(value); }
        }

        public float remainingDistance
        {
            get { return mHasPath ? Vector3.Distance(transform.position, mDestination) : 0f; }
        }

        public Vector3 desiredVelocity
        {
            get
            {
                bool walking = mHasPath && !isStopped && remainingDistance > stoppingDistance;
                return walking ? (mDestination - transform.position).normalized * speed : Vector3.zero;
            }
        }

        public NavMeshPath path
        {
            get
            {
                NavMeshPath result = new NavMeshPath();
                if (mHasPath)
                {
                    result.corners = new[] { transform.position, mDestination };
                }
                return result;
            }
        }

        // A new destination does not resume a stopped agent: isStopped holds until cleared.
        public bool SetDestination(Vector3 target)
        {
            NavMeshHit hit;
            NavMesh.SamplePosition(target, out hit, float.PositiveInfinity, 0);
            mDestination = hit.position;
            mHasPath = true;
            return true;
        }

        public void ResetPath()
        {
            mHasPath = false;
        }

        internal override void EngineUpdate()
        {
            if (!mHasPath || isStopped || !updatePosition)
            {
                return;
            }
            Vector3 position = transform.position;
            float distance = Vector3.Distance(position, mDestination);
            if (distance <= stoppingDistance)
            {
                return;
            }
            Vector3 direction = (mDestination - position) / distance;
            // Stops just inside the stopping distance, so rounding cannot leave remainingDistance above it.
            float walk = Mathf.Min(speed * Time.deltaTime, distance - stoppingDistance * 0.999f);
            transform.position = walk >= distance ? mDestination : position + direction * walk;
            if (updateRotation && (direction.x != 0f || direction.z != 0f))
            {
                transform.rotation = Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.z));
            }
        }
    }

    public class NavMeshObstacle : Behaviour
    {
        public NavMeshObstacleShape shape;
        public Vector3 center;
        public float radius = 0.5f;
        public Vector3 size = Vector3.one;
    }

    // src only finds these volumes and switches their objects on and off.
    public class NavMeshModifierVolume : MonoBehaviour
    {
    }
}
