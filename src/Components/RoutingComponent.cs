using Assets.Scripts.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// RoutingComponent keeps track of an object's destination.
    /// It handles path planning, finding the shortest path, avoiding obstacles (and more!).
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(NavMeshAgent))]
    public class RoutingComponent : MonoBehaviour
    {
        public bool LogVector = false;
        public static bool kAlwaysLog = false;

        /// <summary>
        /// The pedestrian's intended walk style.
        /// </summary>
        #region Serialized Fields
        [SerializeField, 
         Assets.Scripts.HelperClasses.ReadOnly]
        private WalkStyle m_RequestedWalkStyle = WalkStyle.Default;
        #endregion

        #region Private Fields
        // The pedestrian's current walk style
        private WalkStyle mCurrentRouteWalkStyle;

        // References to components needed for routing
        private Animator mAnimator;
        private NavMeshAgent mNavMeshAgent;

        // Callback to notify the outside world about the end of the route
        private IRouteCallback mCallback;

        // Target object, so that when we pass by it we can take care of triggering
        private long mTargetObjectId;

        // How about run speed vs walk speed?
        public float WalkSpeed = 2.0f;
        public float RunSpeed = 4.0f;

        // Routing
        // Flag indicating that this pedestrian is en route
        private bool mRouting = false;
        // Flag indicating that we should abort routing
        private bool mRouteCancelled = false;


        /// <summary>
        /// Collection of objects that this intelligence considers unreachable.
        /// </summary>
        private HashSet<long> mUnreachableObjectIds = new HashSet<long>();
        #endregion

        #region Private Methods

        private void Start()
        {
            mAnimator = GetComponentInChildren<Animator>();
            mNavMeshAgent = GetComponent<NavMeshAgent>();

            ClearMoveDistancesArray();
        }

        private void ClearMoveDistancesArray()
        {
            for (int i = 0; i < mLastCoupleMoveDistances.Length; i++)
            {
                mLastCoupleMoveDistances[i] = -1f;
            }
        }

        bool mJustStarted; // Hack to stop the routing from finishing the first frame it's set.
        string mDebugCallStack;

        /// <summary>
        /// Check if we are there yet.
        /// </summary>
        private void Update()
        {
            // The first Update after a route starts is skipped, so a path that SetDestination has
            // not yet filled in cannot be read as already arrived.
            if (mJustStarted)
            {
                mJustStarted = false;
                return;
            }

            if (!mRouting)
            {
                return;
            }

            // With time effectively paused, frame movement is zero, so checking now would wrongly
            // fill the stall window and cancel the route.
            if (Time.timeScale <= 0.0001)
            {
                return;
            }

            if (mRouteCancelled)
            {
                OnRouteFinished();
                return;
            }

            if (mNavMeshAgent.pathPending)
            {
                return;
            }

            // A partial path only fails the route when FAIL_IF_PARTIAL is set; otherwise the agent
            // walks to the closest reachable point and finishes there.
            if (mNavMeshAgent.pathStatus == NavMeshPathStatus.PathPartial && CurrentRouteHasRouteOption(RouteOptions.FAIL_IF_PARTIAL))
            {
                OnRouteFinished();
            }
            else if (mNavMeshAgent.remainingDistance > mNavMeshAgent.stoppingDistance)
            {
                // Keep a rolling record of how far we moved each frame
                float moveDistance = Vector3.Distance(mLastPos, transform.position);
                mLastPos = transform.position;
                // Ring buffer of the last kNumMoveDistancesToTrack per-frame distances; the index
                // wraps to 0 after slot 19.
                mLastCoupleMoveDistances[mCurrentMoveDistanceIndex] = moveDistance;
                mCurrentMoveDistanceIndex++;
                if (mCurrentMoveDistanceIndex >= mLastCoupleMoveDistances.Length)
                {
                    mCurrentMoveDistanceIndex = 0;
                }

                bool stoppedMoving = true;
                for (int i = 0; i < mLastCoupleMoveDistances.Length; i++)
                {
                    // Slots still holding -1 have not been filled since the route started, so a
                    // stall is only declared after 20 full frames of movement at or below 0.01.
                    if (mLastCoupleMoveDistances[i] > kEffectivelyZeroMovement || mLastCoupleMoveDistances[i] < 0f)
                    {
                        stoppedMoving = false;
                    }
                }

                if (stoppedMoving)
                {
                    // Stalled within 0.1 of the end: snap onto the destination and finish; a stall
                    // farther away is treated as a cancel, which takes effect on the next Update.
                    if (mNavMeshAgent.remainingDistance < kStoppedMovingFinishRouteDistance)
                    {
                        transform.position = mNavMeshAgent.destination;
                        OnRouteFinished();
                    }
                    else
                    {
                        mRouteCancelled = true;
                    }
                }

                AnimateMovement(mNavMeshAgent.desiredVelocity);
            }
            else
            {
                // Remaining distance within the stopping distance means arrival, and
                // OnRouteFinished decides success from path status.
                OnRouteFinished();
            }
        }

        public bool CurrentRouteHasRouteOption(RouteOptions option)
        {
            return (mCurrentRouteOptions & option) != 0;
        }

        /// <summary>
        /// Call this when a route has been successfully set up
        /// </summary>
        private void OnRouteStarted()
        {
            // Guard so a second call during a route does not reset speed, walk style or the stall
            // window.
            if (!mRouting)
            {
                mNavMeshAgent.updateRotation = true;
                mNavMeshAgent.updatePosition = true;
                // The end of the last route stopped the agent.
                mNavMeshAgent.isStopped = false;

                mCurrentRouteWalkStyle = m_RequestedWalkStyle;
                if (mCurrentRouteWalkStyle == WalkStyle.Default)
                {
                    PostureComponent posture = GetComponent<PostureComponent>();
                    if (posture != null)
                    {
                        // Only a Default request defers to the posture; an explicit Run or
                        // ForceWalk wins.
                        mCurrentRouteWalkStyle = posture.CurrentPosture.GetGoHereWalkStyle();
                    }
                }

                // ForceWalk and Default both fall through to WalkSpeed; only Run uses RunSpeed.
                mNavMeshAgent.speed = mCurrentRouteWalkStyle == WalkStyle.Run ? RunSpeed : WalkSpeed;

                mRouting = true;
                mJustStarted = true;

                // Reset the stall window and last position so movement from a previous route
                // cannot count toward this one.
                ClearMoveDistancesArray();
                mLastPos = transform.position;
            }
        }

        /// <summary>
        /// Options that can influence how a route behaves.
        /// May apply some initial checks to check validity of route request,
        /// and affects route failure conditions.
        /// </summary>
        #region RouteOptions
        [Flags]
        public enum RouteOptions
        {
            None = 0,
            /// <summary>
            /// Bit flag; combine options with |, and test them with CurrentRouteHasRouteOption.
            /// </summary>
            FAIL_IF_PARTIAL = 1 << 0, // If nav mesh returns pending that the navigation can't reach the full path
                                      //  this will make the route _FAIL_ instead of ending where the nav mesh thinks is close enough.
        }
        #endregion

        /// <summary>
        /// The mask for the route options for this route.
        /// </summary>
        /// 
        #region Private Fields
        private RouteOptions mCurrentRouteOptions;
        #endregion
        #region Public Methods

        /// <summary>
        /// Returns the requested walk style
        /// </summary>
        public WalkStyle RequestedWalkStyle { get { return m_RequestedWalkStyle; } }
        #endregion

        // How long to pause before breaking out of a stopped movement check
        const float kStoppedMovingFinishRouteDistance = 0.1f;

        // Check to see if we stopped moving by keeping a rolling count of frame movements and averaging them against kEffectivelyZeroMovement
        const int kNumMoveDistancesToTrack = 20;
        const float kEffectivelyZeroMovement = 0.01f;
        int mCurrentMoveDistanceIndex;
        float[] mLastCoupleMoveDistances = new float[kNumMoveDistancesToTrack];
        Vector3 mLastPos;

        // The position we're trying to move to. Note - this might not match the navmesh agent's destination
        Vector3 mRequestedDestination;


        /// <summary>
        /// Returns whether this component considers an object unreachable least until objects change.
        /// </summary>
        /// <param name="objId">The object id.</param>
        /// <returns>Whether or not the object is known to be unreachable.</returns>
        public bool IsUnreachable(long objId)
        {
            return mUnreachableObjectIds.Contains(objId);
        }
        public void AddToUnreachableObjects(long objId)
        {
            mUnreachableObjectIds.Add(objId);
        }
        #region IRouteCallback

        /// <summary>
        /// Interface for receiving signals when routing is finished. The callback has to be passed in when the
        /// route request is made.
        /// </summary>
        public interface IRouteCallback
        {
            void OnRouteStopped(RouteStopReason stopReason);
        }
        #endregion

        #region RouteStopReason
        public enum RouteStopReason
        {
            Success,
            CouldNotReachDestination,
            Cancelled
        };
        #endregion

        /// <summary>
        /// Walk styles defines how a pedestrian should walk
        /// </summary>
        #region WalkStyle
        public enum WalkStyle
        {
            Default = 0,
            Run,
            ForceWalk,
            Unspecified
        };
        #endregion

        /// <summary>
        /// Call this when any other stopping condition is met
        /// </summary>
        void OnRouteFinished()
        {
            // Finishing is idempotent: the body runs once per route, but the animator is reset to
            // idle on every call.
            if (mRouting)
            {
                bool success = false;
                // Stop moving, disable components that we don't want to run when not actually walking
                mNavMeshAgent.updateRotation = false;
                mNavMeshAgent.updatePosition = false;
                mDebugDrawDestinations = null;
                mDebugDrawErrorDestinations = null;

                // Reset current flags
                mRouting = false;

                // Agent path queries are only valid on the nav mesh; off it the route is reported
                // as a failure.
                if (mNavMeshAgent.isOnNavMesh)
                {
                    bool reachedDestination = mNavMeshAgent.remainingDistance <= mNavMeshAgent.stoppingDistance;
                    bool pathSuccessful = mNavMeshAgent.pathStatus == NavMeshPathStatus.PathComplete;

                    // An incomplete path to a tracked object marks it unreachable for the life of
                    // this component; nothing here ever removes an entry.
                    if (!pathSuccessful && mTargetObjectId != 0)
                    {
                        // This object isn't directly reachable by the nav mesh agent.
                        // Save this fact so that we don't try this route again for this object
                        mUnreachableObjectIds.Add(mTargetObjectId);
                    }

                    // Check success, based only on whether the routing component finished it's run.
                    success = reachedDestination && pathSuccessful;

                    if (success && mTargetObjectId != 0)
                    {
                        // If we're trying to get to an object and could get there, face it before leaving.
                        GameObject targetObject = Services.ObjectManager.GetObject(mTargetObjectId);
                        if (targetObject != null)
                        {
                            TurnToFace(targetObject);
                        }
                    }

                    // Disable movement updates.
                    mNavMeshAgent.ResetPath();
                    mNavMeshAgent.isStopped = true;
                }

                // Reset other flags
                mTargetObjectId = 0;

                // Captured before the flag is reset, so the callback still sees the cancellation.
                bool routeCancelled = mRouteCancelled;
                // HACK: To kind of enforce the sense that we really have to get to he destination or the object we're trying to reach,
                // if we are reporting that we think we're DONE, but we're really not.
                if (success && !routeCancelled)
                {
                    float remainingDistanceFromRequestedDestination = Vector3.Distance(mRequestedDestination, transform.position);
                    // Tolerance is the stopping distance but never less than 5 units; for example
                    // a stopping distance of 1 allows up to 5 units of error before logging.
                    float estimatedWalkRemaining = Math.Max(mNavMeshAgent.stoppingDistance, 5f);

                    if (remainingDistanceFromRequestedDestination > estimatedWalkRemaining)
                    {
                        Debug.LogError(this.name + "'s route is being counted as success even though actor never reached requested destination", gameObject);
                    }
                }
                mRouteCancelled = false;

                // Notify the client about route end
                if (mCallback != null)
                {
                    // The callback is cleared before being invoked so a callback that starts a new
                    // route keeps its new callback.
                    IRouteCallback oldCallback = mCallback;
                    mCallback = null;
                    RouteStopReason reason = success ? RouteStopReason.Success : RouteStopReason.CouldNotReachDestination;
                    // Cancellation overrides the success or failure result.
                    if (routeCancelled)
                    {
                        reason = RouteStopReason.Cancelled;
                    }
                    oldCallback.OnRouteStopped(reason);
                }
            }
            // Stop procedural locomotion 
            AnimateMovement(Vector3.zero);
        }

        public void TurnToFace(GameObject target)
        {
            Vector3 targetDirection = target.transform.position - transform.position;
            // LookRotation of a zero vector is invalid, so a target at the same position leaves
            // rotation unchanged.
            if (targetDirection != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(targetDirection);
            }
        }

        /// <summary>
        /// Start routing to a target position.
        /// </summary>
        /// <param name="location">Target position.</param>
        /// <param name="callback">Optional callback to notify when chosen route is finished.</param>
        #region RouteToLocation
        public void RouteToLocation(Vector3 location,
            float stoppingDistance,
            IRouteCallback callback)
        {
            RouteToLocation(location, stoppingDistance, null, callback, RouteOptions.None);
        }

        public void RouteToLocation(Vector3 location,
            float stoppingDistance,
            GameObject trackedObject,
            IRouteCallback callback,
            RouteOptions options = RouteOptions.None)
        {
            if (mRouting)
            {
                string fullCallStack = StackTraceUtility.ExtractStackTrace();
                Debug.Log("Attempting to RouteToLocation when already routing! call cancelroute first! stack: " + fullCallStack + "\n\n Previous call was from: " + mDebugCallStack);
                // A new request while routing finishes the old route first, so its callback fires
                // with a success or failure reason rather than Cancelled.
                OnRouteFinished();
            }
            mDebugCallStack = StackTraceUtility.ExtractStackTrace();

            // The callback must be set before SetDestination, because OnRouteStarted and the
            // immediate failure paths below rely on it.
            mCallback = callback;

            mNavMeshAgent.stoppingDistance = stoppingDistance;
            mNavMeshAgent.ResetPath();

            mCurrentRouteOptions = options;

            mRequestedDestination = location;
            // When SetDestination fails no route starts, and the callback is invoked synchronously
            // before this method returns.
            if (mNavMeshAgent.SetDestination(location))
            {
                mTargetObjectId = trackedObject != null ? Utils.GetObjectId(trackedObject) : 0;
                OnRouteStarted();
            }
            else
            {
                float remainingDistance = Vector3.Distance(mRequestedDestination, transform.position);
                // Already within stopping distance of an unroutable target counts as success.
                if (remainingDistance <= stoppingDistance)
                {
                    if (callback != null)
                    {
                        callback.OnRouteStopped(RouteStopReason.Success);
                    }
                }
                else
                {
                    Debug.LogWarning(gameObject + " Could not even set destination " + location + " stop distance " + stoppingDistance, gameObject);
                    if (callback != null)
                    {
                        callback.OnRouteStopped(RouteStopReason.CouldNotReachDestination);
                    }
                }
            }


        }

        public void UpdateDestinationWithoutCancellingRoute(Vector3 destination)
        {
            mRequestedDestination = destination;
            // Keeps the current callback, options and tracked object; only the goal moves.
            mNavMeshAgent.SetDestination(destination);
        }
        #endregion

        /// <summary>
        /// Call CancelRoute if you want to abort pedestrian's current navigation
        /// </summary>
        public void CancelRoute()
        {
            if (mRouting)
            {
                // Stop the mover
                mRouteCancelled = true;
                OnRouteFinished();
            }
        }

        /// <summary>
        /// Convenience method to request a run. Calling this will signal routing component to use run speed.
        /// </summary>
        public void RequestWalkStyle(WalkStyle style)
        {
            m_RequestedWalkStyle = style;
        }

        public void UnrequestWalkStyle(WalkStyle style)
        {
            // Resets to Default whatever style is passed.
            m_RequestedWalkStyle = WalkStyle.Default;
        }

        // Choose which animation to use for our character.
        const float kMultiplierForRunSpeed = 1;
        const float kMaxAngleForRun = 45.0f;
        const float kWalkSpeed = 0.4f;
        const float kRunSpeed = 1.0f;
        void AnimateMovement(Vector3 move)
        {
            if (mAnimator.isActiveAndEnabled)
            {
                // If we're mostly not running
                float moveMagnitude = move.magnitude;
                float absAngle = Math.Abs(Vector3.Angle(transform.forward, move));
                float runMagnitude = mCurrentRouteWalkStyle == WalkStyle.Run ? kRunSpeed : kWalkSpeed;
                // The animator receives a fixed 0.4 walk or 1.0 run value, not the actual speed;
                // below 0.01 magnitude it receives 0.
                float moveSpeed = moveMagnitude > kEffectivelyZeroMovement ? runMagnitude : 0.0f;
                
                if (LogVector || kAlwaysLog)
                {
                    Debug.Log("Move vector magnitude " + moveMagnitude + " speed:" + moveSpeed + " angle:" + absAngle);
                }

                mAnimator.SetFloat("Speed_f", moveSpeed);
            }
        }

        public void SetDebugDestinationsToDraw(List<Vector3> destinations, List<Vector3> failures)
        {
            mDebugDrawDestinations = destinations;
            mDebugDrawErrorDestinations = failures;
        }

        List<Vector3> mDebugDrawDestinations;
        List<Vector3> mDebugDrawErrorDestinations;
        void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            if (mNavMeshAgent != null)
            {
                NavMeshPath path = mNavMeshAgent.path;
                Vector3[] positions = path.corners;
                // Draws the agent's current path as line segments between consecutive corners.
                for (int ii = 1; ii < positions.Length; ii++)
                {
                    Gizmos.DrawLine(positions[ii - 1], positions[ii]);
                }
                if (mDebugDrawDestinations != null)
                {
                    foreach (Vector3 pos in mDebugDrawDestinations)
                    {
                        Gizmos.DrawWireSphere(pos, 0.2f);
                    }
                }
                if (mDebugDrawErrorDestinations != null)
                {
                    // Failure spheres are drawn red after the green success ones.
                    Gizmos.color = Color.red;
                    foreach (Vector3 pos in mDebugDrawErrorDestinations)
                    {
                        Gizmos.DrawWireSphere(pos, 0.2f);
                    }
                }
            }
        }
        #endregion
    }
}
