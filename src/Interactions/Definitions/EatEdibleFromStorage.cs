/*
 * Takes one food item from the town's shared inventory while standing at a storage container and
 * hands it to an eat interaction. The container is only where the actor goes; the food count and
 * removal use the inventory manager, not this container. Run faces the container, checks again
 * that food exists, plays a pickup animation and removes one unit of the first listed food type.
 * It then creates an object for that food, makes the actor carry it and pushes EatContinuation
 * targeting that object.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Postures;
using Assets.Scripts.Service;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
    public class EatEdibleFromStorage : InteractionDefinition
    {
        /// <summary>
        /// Interaction pushed with the newly created food object as its target.
        /// </summary>
        public InteractionDefinition EatContinuation;

        private class EatEdibleFromStorageInteraction : Interaction
        {
            /// <summary>
            /// Checks the global FOOD count, which Test and Run share.
            /// </summary>
            public static bool HasEdibleInStorage()
            {
                return Services.InventoryManager.GetCount(InventoryItemType.FOOD) > 0;
            }

            public override IEnumerator Run()
            {
                yield return RouteTurnToFace(Target);

                // Food is checked again after turning, because the inventory can change between
                // Test and Run.
                if (HasAnyExitReason || !HasEdibleInStorage())
                {
                    yield break;
                }

                yield return PlayAnimation("PickUp");

                List<KeyValuePair<CatalogData, int>> foods = Services.InventoryManager.GetCanonicalsInInventory(InventoryItemType.FOOD);
                if (foods.Count <= 0)
                {
                    AddExitReason(ExitReason.GENERIC_FAILURE);
                    yield break;
                }

                // The first food type in the list is always chosen; no preference is applied.
                CatalogData chosenFoodCatalog = foods[0].Key;
                // A failed removal ends the interaction with GENERIC_FAILURE before any object is
                // created.
                if(!Services.InventoryManager.RemoveOne(InventoryItemType.FOOD, chosenFoodCatalog))
                {
                    AddExitReason(ExitReason.GENERIC_FAILURE);
                    yield break;
                }

                GameObject chosenFoodInstance = chosenFoodCatalog.CreateNewObject(true);

                // Carry the newly created object.
                CarryPosture.PickUpCarryTarget(Actor, chosenFoodInstance);

                // As a carried object, it isn't routable and therefore not able to be targeted via inventory like other objects IE Pop->Eat
                TryPushAsContinuation((this.InteractionDefinition as EatEdibleFromStorage).EatContinuation, chosenFoodInstance);

            }
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new EatEdibleFromStorageInteraction();
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            // Targets without a ContainerComponent, or with a disabled one, are rejected before
            // the inventory is checked.
            ContainerComponent container = target.GetComponent<ContainerComponent>();
            if (container == null || !container.enabled)
            {
                return false;
            }

            return EatEdibleFromStorageInteraction.HasEdibleInStorage();

        }
    }
}
