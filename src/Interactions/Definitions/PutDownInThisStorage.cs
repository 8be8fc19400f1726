/*
 * Stores the actor's carried object in the container that is the interaction's target. Test
 * requires a carried object with a catalog InventoryObjectComponent and an enabled
 * ContainerComponent on the target. Run walks the actor to face the container, reads the carried
 * object again, adds it to the inventory manager, pops the carry posture and destroys the object.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using Assets.Scripts.Components;
    using Assets.Scripts.Components.Postures;
    using Assets.Scripts.Service;
    using System.Collections;
    using UnityEngine;

    public class PutDownInThisStorage : InteractionDefinition
    {
        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            var carriedObject = CarryPosture.GetCarriedObject(actor);
            if (carriedObject == null)
            {
                return false;
            }

            var targetStorage = target.GetComponent<ContainerComponent>();
            // A container whose component is disabled is treated as having no container.
            if (targetStorage == null || !targetStorage.enabled)
            {
                return false;
            }

            if (Services.Catalog.GetCatalogComponent<InventoryObjectComponent>(carriedObject) == null)
            {
                return false;
            }

            return true;
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new PutDownInThisStorageInteraction();
        }

        private class PutDownInThisStorageInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                yield return RouteTurnToFace(Target);
                if (HasAnyExitReason)
                {
                    yield break;
                }

                // The carried object is read again after routing, because Test ran earlier; if
                // nothing is carried now, the interaction ends with GENERIC_FAILURE.
                var carried = CarryPosture.GetCarriedObject(Actor);
                if (carried == null)
                {
                    AddExitReason(ExitReason.GENERIC_FAILURE);
                    yield break;
                }
                // The object is added to the inventory before it is destroyed, so the item
                // survives as inventory.
                Services.InventoryManager.AddGameObject(carried);

                var postureComp = Actor.GetComponent<PostureComponent>();
                postureComp.PopPosture();

                Utils.DestroyObjectSafe(carried);
                carried = null;
            }
        }
    }
}
