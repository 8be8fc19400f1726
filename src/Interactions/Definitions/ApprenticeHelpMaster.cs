using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
    /// <!--<summary>
    ///  Interaction to command an Apprentice to follow its assigned master
    ///  </summary>-->
    public class ApprenticeHelpMaster : InteractionDefinition
    {
        /// <summary>
        /// Distance in world units. The apprentice only starts following at this distance or more;
        /// at exactly this value the test still passes.
        /// </summary>
        public float MinDistanceAwayBeforeStartFollowing = 20;

        protected override Interaction CreateInteractionInstance()
        {
            return new ApprenticeHelpMasterInteraction();
        }

        /// <summary>
        /// </summary>
        /// <param name="actor">the NPC doing the interaction</param>
        /// <param name="target">the target of the interaction</param>
        /// <param name="isAutonomous">is autonomous or player-directed</param>
        /// <returns>true if this interaction is valid for the specified actor and target</returns>
        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            // Only an actor whose current profession is tuned as an apprentice profession
            // qualifies.
            ProfessionComponent professionComponent = actor.GetComponent<ProfessionComponent>();
            if( professionComponent == null || !professionComponent.CurrentProfession.Tuning.IsApprenticeProfession )
            {
                return false;
            }
            
            // The master is found by id; if no character has that id, there is no one to follow.
            var masterCharacter = Services.CharacterManager.GetCharacter( professionComponent.CurrentProfession.MasterId );
            if( masterCharacter == null )
            {
                return false;
            }
            
            // Already close enough to the master, so there is nothing to do.
            if( Vector3.Distance( masterCharacter.transform.position, actor.transform.position ) < MinDistanceAwayBeforeStartFollowing )
            {
                return false;
            }
            
            return true;
        }
    
        private class ApprenticeHelpMasterInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                // Run does not repeat Test's checks; it chases whichever character the master id
                // resolves to now.
                ProfessionComponent professionComponent = Actor.GetComponent<ProfessionComponent>();
                var masterCharacter = Services.CharacterManager.GetCharacter( professionComponent.CurrentProfession.MasterId );
                // The chase runs as a continuation and Run ends at once; the following is done by
                // the pushed chase.
                TryPushAsContinuation( GlobalGameData.Tuning.ChaseTargetInteraction, masterCharacter );
                yield break;
            }        
        }
    }
} // namespace Assets.Scripts.Interactions.Definitions
