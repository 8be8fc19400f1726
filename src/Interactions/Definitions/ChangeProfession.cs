using Assets.Scripts.Components.Professions;
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using Assets.Scripts.Service;
using Assets.Scripts.Components;

namespace Assets.Scripts.Interactions.Definitions
{
    /// <!--<summary>
    ///  The Interaction changes the actor's profession using a profession token from the inventory
    ///  Uses up the token
    ///  </summary>-->
    public class ChangeProfession : InteractionDefinition
    {
        protected override Interaction CreateInteractionInstance()
        {
            return new ChangeProfessionInteraction();
        }

        /// <summary>
        /// </summary>
        /// <param name="actor">the NPC doing the interaction</param>
        /// <param name="target">the target of the interaction</param>
        /// <param name="isAutonomous">is autonomous or player-directed</param>
        /// <returns>true if this interaction is valid for the specified actor and target</returns>
        public override bool Test( GameObject actor, GameObject target, bool isAutonomous )
        {
            // Always valid at the definition level; the instance Test checks for the token.
            return true;
        }

        /// <summary>
        /// Actually perform the interaction.
        /// </summary>
        public class ChangeProfessionInteraction : Interaction
        {
            // The compononent defining which profession we are going to apply
            public ProfessionTokenItemComponent TokenType;
            
            /// <summary>
            /// The pick-up animation plays before any check, so it plays even when the profession
            /// does not change.
            /// </summary>
            public override IEnumerator Run()
            {
                yield return PlayAnimation( "PickUp" );
                
                // A token for the profession already held is kept and nothing changes.
                var characterProfession = Actor.GetComponent<ProfessionComponent>();

                // is this a valid change
                if( TokenType.Profession != characterProfession.CurrentProfession.Tuning )
                {
                    // let's remove the Token from the inventory
                    if( Services.InventoryManager.RemoveOne( TokenType ) )
                    {
                        // The change is only requested after a token was actually removed; if
                        // removal fails, the profession stays.
                        characterProfession.RequestChangeToProfession( TokenType.Profession );
                    }
                }

                yield break;
            }
            
            public override bool Test()
            {
                // Base checks run before the token checks.
                if( !base.Test() )
                    return false;

                // only if we have the Token
                if( TokenType == null )
                    return false;
                
                // At least one token of this kind must be in the inventory.
                if( Services.InventoryManager.GetCount( TokenType ) < 1 )
                    return false;

                return true;
            }
        }
    }
} // end namespace
