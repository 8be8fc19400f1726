using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;

namespace Assets.Scripts.Interactions.Definitions
{
	// This Interaction adds interaction A on the actor as a continuation after successfully running
    public class CombatInteractionB : BaseCombatInteractionDefinition
    {
        /// <summary>
        /// Attack pushed against the attacker after the attack ends, as retaliation.
        /// </summary>
        public CombatInteractionA RetaliateInteraction;

        protected override Interaction CreateInteractionInstance()
        {
            return new CombatInteractionBInteraction();
        }

        /// <summary>
        /// </summary>
        /// <param name="actor">the NPC doing the interaction</param>
        /// <param name="target">the target of the interaction</param>
        /// <param name="isAutonomous">is autonomous or player-directed</param>
        /// <returns>true if this interaction is valid for the specified actor and target</returns>
        public override bool Test( GameObject actor, GameObject target, bool isAutonomous )
        {
            // Always valid; CombatInteractionA creates B directly rather than through a test.
            return true;
        }

        public class CombatInteractionBInteraction : BaseCombatInteraction
        {
            /// <summary>
            /// Null when never linked, after DeLink, or once the wait is over.
            /// </summary>
            private CombatInteractionA.CombatInteractionAInteraction mMasterInteraction;
            private bool mIsReady = false;

            public void Link( CombatInteractionA.CombatInteractionAInteraction master )
            {
                mMasterInteraction = master;
            }

            public void DeLink()
            {
                mMasterInteraction = null;
            }

            /// <summary>
            /// A null master counts as finished, so a B that timed out or was unlinked stops
            /// waiting.
            /// </summary>
            public bool IsMasterInteractionFinished()
            {
                if( mMasterInteraction == null || mMasterInteraction.State == InteractionState.EXITED )
                {
                    return true;
                }

                return false;
            }

            public bool IsReady
            {
                get { return mIsReady; }
            }

            public override IEnumerator Run()
            {
                float stoppingDistance = GetRouteStoppingDistance();
                
                // Turns to face the attacker within half a metre either side of the stop distance.
                yield return RouteTurnToFace( Target, stoppingDistance - 0.5f, stoppingDistance + 0.5f );
            
                // If turning fails, IsReady stays false and the attacker only proceeds once its
                // timeout passes.
                if( HasAnyExitReason )
                {
                    yield break;
                }

                // Actions that need to wait for an attack can begin executing
                mIsReady = true;
                
                yield return new WaitUntil( IsMasterInteractionFinished ); // Wait for the master interaction to finish
                // Dropped so a finished B no longer points at the attacker's interaction.
                mMasterInteraction = null;

            }

            /// <summary>
            /// Called by the attacker after its attack. It raises this interaction to COMBAT and
            /// pushes the retaliation against the attacker, who is B's Target.
            /// </summary>
            public void OnAttackEnd()
            {
                Data.Priority = InteractionPriority.COMBAT;
                var retaliateDef = InteractionDefinition as CombatInteractionB;
                TryPushAsContinuation( retaliateDef.RetaliateInteraction, Target );
            }
        }
    } // end class
} // end namespace
