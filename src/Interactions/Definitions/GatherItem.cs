/*
 * Picks up a gatherable item, then keeps collecting matching items nearby until the carried stack
 * is full or no reachable match is left, and finally sends the carried load to storage. A custom
 * planner finds candidates with a physics sphere around the actor, keeping same-catalog objects
 * that are free to reserve. GatherTarget either picks up the first item or merges later items'
 * stack counts into the carried one and destroys them. CurrentPostureSatisfiesInteraction and
 * IsAtMaxStacks apply the same stacking rules, so an actor already carrying a different, full or
 * unstackable item does not gather.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Components.Routing;
using Assets.Scripts.Service;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
    public class GatherItem : InteractionDefinition
    {

        /// <summary>
        /// Radius of the sphere searched for more items after each pickup.
        /// </summary>
        public float ContinueGatheringRadius = 10.0f;

        /// <summary>
        /// Supplies the candidate destinations from which the base planner picks and routes.
        /// </summary>
        private class RouteToBestGatherable : RouteToBestDestinationPlanner
        {
            private Components.Catalog.CatalogData mCanonicalItem = null;
            float SphereRadius = 1f;

            public RouteToBestGatherable(Components.Catalog.CatalogData canonicalItem, float radius)
            {
                mCanonicalItem = canonicalItem;
                SphereRadius = radius;
            }

            /// <summary>
            /// Returns only colliders whose own GameObject sits on the GameObject layer, whose
            /// catalog entry is the same object as the carried item's, and whose reference list
            /// either is absent or can still accept a ROUTING_SINGLE reservation for this actor.
            /// </summary>
            public override IEnumerable<GameObject> GetPossibleDestinations(GameObject actor)
            {
                List<GameObject> results = new List<GameObject>();

                Collider[] things = Physics.OverlapSphere(actor.transform.position, SphereRadius, Utils.LayersMasks.GameObject);
                foreach (Collider thing in things)
                {
                    GameObject go = thing.gameObject;
                    if (go.layer != Utils.Layers.GameObject)
                    {
                        continue;
                    }

                    Components.Catalog.CatalogData itemCatalog = Services.Catalog.GetCatalog(go);
                    if (itemCatalog != null && itemCatalog == mCanonicalItem)
                    {
                        var reference = go.GetComponent<ReferenceListComponent>();
                        if (reference == null || reference.CanReserve(ReferenceListComponent.ReferenceType.ROUTING_SINGLE, actor))
                        {
                            results.Add(go);
                        }
                    }
                }

                return results;
            }
        }

        private class GatherItemInteraction : Interaction
        {
            /// <summary>
            /// Returns false when nothing is carried. Returns true when the carried object has no
            /// StackedGatherableComponent, since it cannot absorb more, or when its stack is full.
            /// </summary>
            private bool IsAtMaxStacks()
            {
                var actorCarriedObject = Components.Postures.CarryPosture.GetCarriedObject(Actor);
                if (actorCarriedObject != null)
                {
                    StackedGatherableComponent actorStackedGatherableComponent = actorCarriedObject.GetComponent<StackedGatherableComponent>();
                    if(actorStackedGatherableComponent == null || actorStackedGatherableComponent.IsAtMaxStacks)
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// The first gathered item is picked up and carried itself. Later items add their
            /// NumStacks to the carried stack and are then destroyed. Motive changes apply in both
            /// cases, once per gathered item.
            /// </summary>
            private void GatherTarget()
            {
                GameObject target = Target;
                if(target == null)
                {
                    return;
                }

                GameObject actorCarriedObject = Components.Postures.CarryPosture.GetCarriedObject(Actor);
                if (actorCarriedObject == null)
                {
                    Components.Postures.CarryPosture.PickUpCarryTarget(Actor, target);
                    ApplyMotiveChanges();
                    return;
                }

                StackedGatherableComponent actorStackedGatherableComponent = actorCarriedObject.GetComponent<StackedGatherableComponent>();
                if (actorStackedGatherableComponent != null)
                {
                    StackedGatherableComponent targetStackedGatherableComponent = target.GetComponent<StackedGatherableComponent>();
                    actorStackedGatherableComponent.NumStacks += targetStackedGatherableComponent.NumStacks;
                }

                // The target is unlinked before destruction so the interaction no longer refers to
                // the destroyed object.
                UnlinkTarget();
                Utils.DestroyObjectSafe(target);

                ApplyMotiveChanges();
            }

            public override IEnumerator Run()
            {
                GameObject carriedObject = Components.Postures.CarryPosture.GetCarriedObject(Actor);
                // The id is taken before gathering, because the target may be picked up or
                // destroyed below.
                int targetId = Target.GetInstanceID();

                // When a continuation starts this interaction on the object already carried, the
                // first pickup is skipped and only the search loop runs.
                if (carriedObject != Target)
                {
                    yield return RouteTurnToFace(Target);

                    if (HasAnyExitReason)
                    {
                        yield break;
                    }

                    yield return PlayAnimation("PickUp");

                    GatherTarget();
                }

                GatherItem definition = this.InteractionDefinition as GatherItem;
                // Read after the first gather, so it is the object now carried; later merges keep
                // this same object.
                GameObject carried = Components.Postures.CarryPosture.GetCarriedObject(Actor);
                if (!IsAtMaxStacks())
                {
                    RouteToBestGatherable customPlanner = new RouteToBestGatherable(Services.Catalog.GetCatalog(carried), definition.ContinueGatheringRadius);
                    // The original target is excluded so the planner does not choose the item the
                    // actor now carries, which lies inside the search sphere.
                    customPlanner.ForceIgnoreObject(targetId);
                    RoutingComponent routingComponent = Actor.GetComponent<RoutingComponent>();

                    bool shouldContinue = true;
                    while (shouldContinue)
                    {
                        yield return customPlanner.ExecuteRoute(this, routingComponent, InteractionDefinition.Tuning.RoutingReserve);

                        // The loop stops on a failed route, any exit reason or a missing
                        // destination; otherwise it gathers the destination and continues until
                        // the stack is full.
                        if (customPlanner.Status != RoutePlanner.RouteStatus.RoutedToDestination
                            || HasAnyExitReason || customPlanner.CurrentRouteDestination == null)
                        {
                            shouldContinue = false;

                            // When the recorded exit reasons equal ROUTE_FAILED exactly, they are
                            // cleared so the storage continuation below still runs with what was
                            // collected.
                            if(ExitReasons == ExitReason.ROUTE_FAILED)
                            {
                                // Ignore this condition and use our targets we collected regardless of if we got to the actual location/target or not.
                                ClearExitReasons();
                            }
                        }
                        else
                        {
                            // The reached object becomes the interaction's target so GatherTarget
                            // acts on it.
                            UpdateTarget(customPlanner.CurrentRouteDestination);
                            yield return PlayAnimation("PickUp");
                            GatherTarget();

                            shouldContinue = !IsAtMaxStacks();
                        }
                    }

                    customPlanner.StopRouteImmediately();
                }

                // Carried items need to be put in storage when done.
                if (!HasAnyExitReason)
                {
                    // The load carried after the last gather is handed to the tuned put-in-storage
                    // interaction.
                    TryPushAsContinuation(GlobalGameData.Tuning.PutInStorageInteraction, carried);
                }
            }
        }

        public GatherItem()
        {

        }

        /// <summary>
        /// Uses the icon set on the target's catalog GatherableItemComponent, otherwise the base
        /// icon.
        /// </summary>
        public override Sprite GetIcon(InteractionData data)
        {
            // Kind of a hack, but not necessarily worth storing the type in the interaction definition.
            GatherableItemComponent gatherableItemComponent = Services.Catalog.GetCatalogComponent<GatherableItemComponent>(data.Target);
            if (gatherableItemComponent != null && gatherableItemComponent.CollectInteractionIcon != null)
            {
                return gatherableItemComponent.CollectInteractionIcon;
            }

            return base.GetIcon(data);
        }

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            if (!CanPerformActivity(actor, ProfessionActivity.StockGatherables))
            {
                return false;
            }

            GatherableItemComponent itemComponent = Services.Catalog.GetCatalogComponent<GatherableItemComponent>(target);
            if(itemComponent == null)
            {
                return false;
            }

            // Only autonomous use requires storage containers; an order given directly skips this
            // check.
            if (isAutonomous && !Services.InventoryManager.HasContainers())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Allows gathering while carrying something else only if the carried object stacks, is
        /// below its maximum and has the same catalog entry as the target. If the target is the
        /// carried object itself, the base check decides.
        /// </summary>
        public override bool CurrentPostureSatisfiesInteraction(InteractionData data)
        {
            // If someone is already carrying something, ensure they don't need to alter storage [inventory] first.
            var actorCarriedObject = Components.Postures.CarryPosture.GetCarriedObject(data.Actor);
            if (actorCarriedObject != null && actorCarriedObject != data.Target)
            {
                // Check to see we aren't pushing the limits with stacks.
                StackedGatherableComponent actorStackedGatherableComponent = actorCarriedObject.GetComponent<StackedGatherableComponent>();
                if (actorStackedGatherableComponent == null || actorStackedGatherableComponent.IsAtMaxStacks)
                {
                    return false;
                }

                // Same as above but check Catalog vs actual instance, catalog is the canonical representation of the object at runtime.
                Components.Catalog.CatalogData actorCatalogData = Services.Catalog.GetCatalog(actorCarriedObject);
                Components.Catalog.CatalogData targetCatalogData = Services.Catalog.GetCatalog(data.Target);
                if (actorCatalogData != targetCatalogData)
                {
                    return false;
                }
            }

            return base.CurrentPostureSatisfiesInteraction(data);
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new GatherItemInteraction();
        }
    }
}
