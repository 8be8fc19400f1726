/*
 * Sends actors to a clicked point and spreads a group around it. Queue creates one instance per
 * selected actor and gives each a GroupOffset on a circle around the click before adding it to
 * that actor's queue. Run routes to the clicked point plus the offset. GetRouteDestination
 * supplies the marker position, computed once on first request.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
    public class GoHere : InteractionDefinition
    {
        private class GoHereInteraction : Interaction, IDisplayRouteDestination
        {
            private bool mCalculatedDestinationPos = false;
            /// <summary>
            /// Set by Queue; left at zero when only one actor is ordered.
            /// </summary>
            public Vector3 GroupOffset = Vector3.zero;
            private Vector3 mDisplayedPos = Vector3.zero;

            public override IEnumerator Run()
            {
                yield return RouteToLocation(GroupOffset + Data.ClickedPoint);
            }

            /// <summary>
            /// Computed once and cached. If a TerrainLevelModifier surface lies within 2 units
            /// above the point, the marker is raised onto it; the route in Run still uses the
            /// unadjusted point.
            /// </summary>
            public Vector3 GetRouteDestination()
            {
                if(!mCalculatedDestinationPos)
                {
                    mCalculatedDestinationPos = true;
                    mDisplayedPos = GroupOffset + Data.ClickedPoint;
                    RaycastHit hit;
                    if(Physics.Raycast(mDisplayedPos, Vector3.up, out hit, 2f, Utils.LayersMasks.TerrainLevelModifier))
                    {
                        mDisplayedPos = hit.point;
                    }
                }

                return mDisplayedPos;
            }

            public bool ShouldDisplayRouteDestination()
            {
                return true;
            }
        }

        private const float kDistanceBetweenGroupRouteActors = 1f;

        public GoHere()
        {
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new GoHereInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            return true;
        }

        public override void Queue(List<InteractionData> datas)
        {
            int numActors = datas.Count;
            // The base offset is (1, 0, 1), about 1.41 from the click, when more than one actor is
            // ordered; a single actor gets no offset.
            Vector3 newOffsetPos = numActors > 1 ? new Vector3(kDistanceBetweenGroupRouteActors, 0, kDistanceBetweenGroupRouteActors) : Vector3.zero;

            float rotation = 0f;
            // Actors are spread evenly by angle around the Y axis; for example, 4 actors get 360 /
            // 4 = 90 degree steps, so the offset is rotated by 0, 90, 180 and 270 degrees.
            float rotationStep = (float)360 / numActors;

            foreach (InteractionData data in datas)
            {
                InteractionQueueComponent queue = data.Actor.GetComponent<InteractionQueueComponent>();

                Quaternion rot = Quaternion.Euler(0f, rotation * rotationStep, 0f);
                GoHereInteraction interaction = CreateAndSetupInstance(data) as GoHereInteraction;

                // Handle routing group differently.
                interaction.GroupOffset = rot * newOffsetPos;

                // The step index advances once per actor, in list order.
                ++rotation;
                queue.Add(interaction);
            }
        }
    }
}
