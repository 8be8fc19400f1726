/*
 * Plays an eating animation, releases the target, pops the actor's current posture and destroys
 * the eaten object. Test always passes.
 */
using System.Collections;
using Assets.Scripts.Components;
using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
    public class Eat : InteractionDefinition
    {
        private class EatInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                yield return PlayAnimation("ChopTree");

                // The target is kept in a local because UnlinkTarget detaches it from the
                // interaction, and it must still be destroyed afterwards.
                var tempTarget = Target;
                UnlinkTarget();
                // Posture is popped before the object is destroyed, so the actor leaves its
                // current posture, such as carrying the food, first.
                Actor.GetComponent<PostureComponent>().PopPosture();
                Utils.DestroyObjectSafe(tempTarget);
            }
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new EatInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            return true;
        }
    }
}
