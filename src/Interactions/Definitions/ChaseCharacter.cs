using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Routing;

namespace Assets.Scripts.Interactions.Definitions
{
    /// <!--<summary>
    ///  Interaction to chase after a character
    ///  </summary>-->
    public class ChaseCharacter : InteractionDefinition
    {
        protected override Interaction CreateInteractionInstance()
        {
            return new ChaseCharacterInteraction();
        }
        
        /// <see cref="Interaction.Test(UnityEngine.GameObject, UnityEngine.GameObject, bool)"/>
        public override bool Test(UnityEngine.GameObject actor, UnityEngine.GameObject target, bool isAutonomous)
        {
            // A character cannot chase itself.
            return actor != target;
        }

        // the actual interaction
        private class ChaseCharacterInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                RouteToMovingDestinationPlanner movingTargetPlanner = new RouteToMovingDestinationPlanner();
    
                // The combat chase passes its stop distance and that distance plus one in these
                // two places.
                movingTargetPlanner.ChaseDestination( Target, 1, 5 );

                // Run ends when the route ends.
                yield return movingTargetPlanner.ExecuteRoute( this, Actor.GetComponent<RoutingComponent>(), InteractionDefinition.Tuning.RoutingReserve);

            } // end function
        } // end private class
    } // end class
} // end namespace
