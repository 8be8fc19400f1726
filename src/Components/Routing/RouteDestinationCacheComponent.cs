/*
 * Builds and caches reachable NavMesh points around this object as destinations for characters
 * approaching it. AutoGenerate reads the NavMeshObstacle shape and uses rings for a capsule or
 * edge-parallel rows for a box; with no obstacle it falls back to rings around the transform. Each
 * candidate is snapped with NavMesh.SamplePosition. Hits become Destinations, and misses are kept
 * only for gizmo drawing.
 */
using Assets.Scripts.Service;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts.Components.Routing
{
    public class RouteDestinationCacheComponent : MonoBehaviour
    {
        private enum CacheShape
        {
            None,
            Radial,
            Rectangular
        }

        /// <summary>
        /// Distance by which each successive ring of points expands outward from the shape.
        /// </summary>
        public float ExpandOutwardInterval = .5f;
        /// <summary>
        /// Min and Max are offsets from the shape's edge that bound the band where points are
        /// placed.
        /// </summary>
        public float MinDistanceFromShape = .5f;
        public float MaxDistanceFromShape = 1.5f;

        /// <summary>
        /// The desired spacing between points, as a fraction of a full circle or of an edge's length. Note that this spacing is not garuenteed between every pair of points,
        /// as points will be rejected if there is not a valid waypoint within the NavMesh
        /// </summary>
        public float Spacing = .1f;

        private const float k2PI = Mathf.PI * 2;
        /// <summary>
        /// Also the NavMesh sampling radius, so a candidate farther than this from reachable mesh
        /// is rejected.
        /// </summary>
        private const float kMinDistanceBetweenPoints = .25f;
        
        // Rectangle points
        private Vector3 mTopLeft;
        private Vector3 mBottomRight;
        private Vector3 mTopRight;
        private Vector3 mBottomLeft;

        private Vector3 mGenerationPosition;
        private CacheShape mCurrentCacheShape;

        private List<Vector3> mSuccessfulDestinations = new List<Vector3>();
        private List<Vector3> mFailedDestinations = new List<Vector3>();

        public List<Vector3> Destinations
        {
            get { return mSuccessfulDestinations; }
        }

        public void AutoGenerate()
        {
            NavMeshObstacle obstacle = GetComponent<NavMeshObstacle>();
            if( obstacle != null )
            {
                // The obstacle center is taken to world space, but its height is replaced by the
                // transform's. Only localScale.x scales the radius or size.
                Vector3 center = transform.localToWorldMatrix.MultiplyPoint( obstacle.center );
                float parentScaleX = transform.localScale.x;
                center.y = transform.position.y;

                switch( obstacle.shape )
                {
                    case NavMeshObstacleShape.Capsule:
                        GenerateRadialCache( center, obstacle.radius * parentScaleX );
                        break;
                    case NavMeshObstacleShape.Box:
                        GenerateRectangularCache( center, obstacle.size * parentScaleX );
                        break;
                    default:
                        Debug.LogWarning( "Unhandled NavMeshObstacle shape in GenerateDestinations. Shape: " + obstacle.shape );
                        break;
                }
            }
            else
            {
                // With no obstacle, the shape radius is MinDistanceFromShape itself, so the first
                // ring sits at twice that distance (1 with defaults).
                GenerateRadialCache( transform.position, MinDistanceFromShape );
            }
        }

        /// <summary>
        /// Only shape and center are compared for reuse, so a call with a different radius at the
        /// same center keeps the previous points.
        /// </summary>
        public void GenerateRadialCache( Vector3 center, float startRadius )
        {
            // No need to regenerate
            if( mCurrentCacheShape == CacheShape.Radial && center == mGenerationPosition )
            {
                return;
            }

            mCurrentCacheShape = CacheShape.Radial;
            mGenerationPosition = center;

            mSuccessfulDestinations.Clear();
            mFailedDestinations.Clear();

            // Calculate radial points
            float minRadius = startRadius + MinDistanceFromShape;
            float maxRadius = startRadius + MaxDistanceFromShape;
            // Spacing is a fraction of a full turn: 0.1 gives 36-degree steps, about ten points
            // per ring.
            float angleIncrement = k2PI * Spacing;

            bool offsetAngle = false;
            // With defaults and startRadius 1, rings fall at 1.5, 2.0 and 2.5; the upper bound is
            // inclusive. Every other ring starts half a step round, so points alternate between
            // rings.
            for( float radius = minRadius; radius <= maxRadius; radius += ExpandOutwardInterval )
            {
                for( float angle = offsetAngle ? angleIncrement / 2 : 0; angle < k2PI; angle += angleIncrement )
                {
                    float x = Mathf.Sin( angle ) * radius;
                    float z = Mathf.Cos( angle ) * radius;

                    Vector3 point = new Vector3( center.x + x, center.y, center.z + z );
                    NavMeshHit navHit;
                    // The stored point is the snapped mesh position, which may lie up to 0.25 from
                    // the candidate.
                    if( NavMesh.SamplePosition( point, out navHit, kMinDistanceBetweenPoints, Utils.NavMeshAreas.ReacheableMask ) )
                    {
                        mSuccessfulDestinations.Add( navHit.position );
                    }
                    else
                    {
                        mFailedDestinations.Add( point );
                    }
                }
                offsetAngle = !offsetAngle;
            }

            if( mSuccessfulDestinations.Count <= 0 )
            {
                Debug.Log( "Generate radial destinations for " + this.name + " got NO valid points" );
            }
        }

        public void GenerateRectangularCache( Vector3 center, Vector3 size )
        {
            // No need to regenerate
            if( mCurrentCacheShape == CacheShape.Rectangular && center == mGenerationPosition )
            {
                return;
            }

            mCurrentCacheShape = CacheShape.Rectangular;
            mGenerationPosition = center;

            mSuccessfulDestinations.Clear();
            mFailedDestinations.Clear();

            Matrix4x4 scaleMat = transform.localToWorldMatrix;
            // mTopLeft takes the minimum x and z and mBottomRight the maximum; the other two
            // corners mix these.
            Vector3 halfSize = size / 2;

            // Get all points and extremities
            mTopLeft = center - halfSize;
            // Corners are flattened to height 0, so rectangular candidates are sampled at y 0, not
            // at the center's height.
            mTopLeft.y = 0;
            mBottomRight = center + halfSize;
            mBottomRight.y = 0;
            mTopRight = new Vector3( mTopLeft.x, mTopLeft.y, mBottomRight.z );
            mBottomLeft = new Vector3( mBottomRight.x, mBottomRight.y, mTopLeft.z );

            // Walk the borders
            WalkVector( mTopLeft, mTopRight, mTopLeft - mBottomLeft, Spacing );
            WalkVector( mBottomLeft, mBottomRight, mBottomLeft - mTopLeft, Spacing );
            WalkVector( mTopLeft, mBottomLeft, mTopLeft - mTopRight, Spacing );
            WalkVector( mTopRight, mBottomRight, mTopRight - mTopLeft, Spacing );

            if( mSuccessfulDestinations.Count <= 0 )
            {
                Debug.Log( "Route to rectangular destinations for " + this.name + " got NO valid points" );
            }
        }

        /// <summary>
        /// The expand direction runs from the opposite parallel edge toward this one, so rows move
        /// away from the rectangle. For example, the first edge lies at minimum x and expands
        /// toward negative x.
        /// </summary>
        private void WalkVector( Vector3 start, Vector3 end, Vector3 expandDirection, float spacing )
        {
            float currentRadius = MinDistanceFromShape;
            Vector3 normalizedExpandDirection = expandDirection.normalized;

            // Used for zig-zag pattern
            bool offsetPoints = false;

            Vector3 lineVector = end - start;
            // The step is Spacing times the edge length, e.g. 0.4 on a 4-unit edge. Steps under
            // 0.25 are raised to 0.25, so a 2-unit edge steps 0.25 instead of 0.2.
            Vector3 spacedVec = lineVector * spacing;

            // Clamp minimum
            if( spacedVec.magnitude < kMinDistanceBetweenPoints )
            {
                spacedVec = spacedVec.normalized * kMinDistanceBetweenPoints;
            }

            float sqrNumSpacedVecToEnd = lineVector.sqrMagnitude;

            // Unlike the radial loop, the bound is exclusive: with defaults, rows lie 0.5 and 1.0
            // from the edge, not 1.5.
            while( currentRadius < MaxDistanceFromShape )
            {
                // Offset the start of this iteration
                Vector3 startDelta = normalizedExpandDirection * currentRadius;

                Vector3 newStart = start + startDelta;
                Vector3 startPoint = offsetPoints ? newStart + ( spacedVec / 2 ) : newStart;
                // The first point of a row is always sampled. Later points are sampled only while
                // their squared distance from the row start is within the squared edge length.
                float sqrMagnitude = 0;

                // Do this radial iteration
                while( sqrMagnitude <= sqrNumSpacedVecToEnd )
                {
                    NavMeshHit navHit;
                    if( NavMesh.SamplePosition( startPoint, out navHit, kMinDistanceBetweenPoints, Utils.NavMeshAreas.ReacheableMask ) )
                    {
                        mSuccessfulDestinations.Add( navHit.position );
                    }
                    else
                    {
                        mFailedDestinations.Add( startPoint );
                    }

                    startPoint += spacedVec;
                    sqrMagnitude = (startPoint - newStart ).sqrMagnitude;
                }

                currentRadius += ExpandOutwardInterval;

                offsetPoints = !offsetPoints;
            }
        }

        private void OnDrawGizmos()
        {
            // Hits are drawn in green and misses in red, as 0.2-radius wire spheres.
            if(null != mSuccessfulDestinations)
            {
                Gizmos.color = Color.green;
                foreach( Vector3 vec in mSuccessfulDestinations )
                {
                    Gizmos.DrawWireSphere( vec, .2f );
                }
            }

            if( null != mFailedDestinations )
            {
                Gizmos.color = Color.red;
                foreach( Vector3 vec in mFailedDestinations )
                {
                    Gizmos.DrawWireSphere( vec, .2f );
                }
            }
        }


    }
}
