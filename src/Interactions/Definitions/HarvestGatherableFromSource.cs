/*
 * Lets an actor chop a gatherable source (the target's catalog GatherableSourceComponent) over and
 * over until the target's durability counter runs out, then destroys it and spawns loot. Test
 * limits autonomous use to chaining on from a user command: the command must have gone to this
 * actor, or to its master when the master is near the target. After each harvest, Run looks near
 * the original clicked point for the nearest source of the same activity and pushes this same
 * definition as a continuation. If nothing is chained, Run pushes GatherItem interactions on the
 * first loot object it spawned.
 */
namespace Assets.Scripts.Interactions.Definitions
{
    using Assets.Scripts.Components;
    using Assets.Scripts.Components.Catalog;
    using Assets.Scripts.Service;
    using System.Collections;
    using UnityEngine;

    public class HarvestGatherableFromSource : InteractionDefinition
    {
        /// <summary>
        /// Largest distance, in world units, from the master to the target at which a dependant
        /// actor may autonomously harvest for the master's command. The check uses &lt;=, so with
        /// the default of 20 a target exactly 20 units away still passes.
        /// </summary>
        public int HarvestNearMasterRadius = 20;

        /// <summary>
        /// Radius around the clicked point that is searched for the next source to harvest. Zero or
        /// a negative value turns chaining off, because GetNextObjectToHarvest then returns null.
        /// </summary>
        public int HarvestMultipleRadius;

        public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
        {
            var gatherableSource = Services.Catalog.GetCatalogComponent<GatherableSourceComponent>(target);
            if (gatherableSource == null)
            {
                return false;
            }

            if (!CanPerformActivity(actor, gatherableSource.ProfessionActivity))
            {
                return false;
            }

            // Autonomous runs pass only when they continue a user-directed command. The check
            // compares references, so only this exact definition instance counts.
            if (isAutonomous)
            {
                var isMyDirectedCommand = false;

                // Get the autonomy comp on this actor
                var autonomy = actor.GetComponent<AutonomyComponent>();
                if (autonomy.LastUserDirectedCommand == this)
                {
                    isMyDirectedCommand = true;
                }
                // Not the same command on this actor, check for command on master
                else
                {
                    var master = ProfessionComponent.GetMaster(actor);
                    if (master != null)
                    {
                        var masterAutonomy = master.GetComponent<AutonomyComponent>();
                        // Example with the default radius: a master 15 units from the target
                        // passes, and one 25 units away fails even if its last command was this
                        // definition.
                        if (masterAutonomy.LastUserDirectedCommand == this && Vector3.Distance(master.transform.position, target.transform.position) <= this.HarvestNearMasterRadius)
                        {
                            isMyDirectedCommand = true;
                        }
                    }
                }

                if (!isMyDirectedCommand)
                {
                    return false;
                }
            }

            return true;
        }

        protected override Interaction CreateInteractionInstance()
        {
            return new HarvestGatherableFromSourceInteraction();
        }

        private class HarvestGatherableFromSourceInteraction : Interaction
        {
            public override IEnumerator Run()
            {
                var gatherable = Services.Catalog.GetCatalogComponent<GatherableSourceComponent>(Target);
                var activity = gatherable.ProfessionActivity;
                var lootDropRadius = gatherable.LootDropRadius;

                yield return RouteTurnToFace(Target);
                if (HasAnyExitReason)
                {
                    yield break;
                }

                // Target and its position are cached here because the target is destroyed below,
                // and the final loot is still spawned at this position.
                var target = Target;
                var position = target.transform.position;

                GameObject firstInstantiated = null;

                // Show main hand
                var equipmentHolder = Actor.GetComponent<EquipmentHolderComponent>();
                if (equipmentHolder != null)
                {
                    equipmentHolder.SetMainHandVisibility(true);
                }

                var durablity = Target.GetComponent<DurabilityComponent>();
                // If this is the first time this durability is used. Populate its durability counter
                if (durablity.DurabilityPoints == -1)
                {
                    durablity.DurabilityPoints = 0;
                }

                // Each pass plays one animation and lowers durability by one. Trace from 3: it
                // drops to 2 and to 1, with a per-loop loot roll each time if enabled, then to 0
                // and the loop ends. A fresh source (-1 reset to 0) ends after one pass, at -1.
                do
                {
                    yield return PlayAnimation("ChopTree");

                    durablity.DurabilityPoints--;

                    ApplyMotiveChanges();

                    // Loot is rolled per loop only while durability remains. The loop that
                    // depletes the source leaves its loot to the single final roll below.
                    if (gatherable.RollLootPerAnimationLoop
                        && durablity.DurabilityPoints > 0)
                    {
                        var instantiated = gatherable.RollAndInstantiateLoot(position, lootDropRadius);
                        if (firstInstantiated == null)
                        {
                            firstInstantiated = instantiated;
                        }
                    }
                }
                while (durablity.DurabilityPoints > 0 && !HasAnyExitReason);

                // An exit reason can end the loop with points left. In that case the source
                // survives with its lowered counter, and no experience or final loot is granted,
                // but chaining below is still attempted.
                if (durablity.DurabilityPoints <= 0)
                {
                    GrantExperience(Actor.GetComponent<ProfessionComponent>(), gatherable.ExperienceGains);
                    // The target is unlinked before it is destroyed, so the interaction no longer
                    // refers to it.
                    UnlinkTarget();
                    Utils.DestroyObjectSafe(target);

                    var instantiated = gatherable.RollAndInstantiateLoot(position, lootDropRadius);
                    if (firstInstantiated == null)
                    {
                        firstInstantiated = instantiated;
                    }
                }

                var definition = this.InteractionDefinition as HarvestGatherableFromSource;
                var harvestRadius = definition.HarvestMultipleRadius;
                GameObject nextObjectToHarvest = GetNextObjectToHarvest(target, activity, harvestRadius);

                var continuingToHarvest = false;

                if (nextObjectToHarvest != null)
                {
                    // The continuation keeps the same priority and clicked point, so every chained
                    // search stays centred on the original click, not on the latest tree.
                    var data = new InteractionData(Actor, nextObjectToHarvest, Data.Priority, Data.ClickedPoint);
                    var continuation = this.InteractionDefinition;
                    // The candidate must pass the definition's full test, including the autonomy
                    // rules in Test, and TryPushAsContinuation must also succeed. Only then is the
                    // fallback pickup skipped.
                    if (continuation.ComprehensiveTest(data))
                    {
                        continuingToHarvest = TryPushAsContinuation(continuation.CreateAndSetupInstance(data));
                    }
                }

                if (!continuingToHarvest && firstInstantiated != null)
                {
                    var interactionComp = firstInstantiated.GetComponent<InteractionProviderComponent>();

                    if (interactionComp != null)
                    {
                        foreach (var intDef in interactionComp.Interactions)
                        {
                            // Every GatherItem definition on the first loot object is pushed, not
                            // just the first one found.
                            if (intDef is GatherItem)
                            {
                                TryPushAsContinuation(intDef, firstInstantiated);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the qualifying source closest to the actor, taken from colliders that
            /// overlap a sphere around the clicked point. It returns null when chaining is off or
            /// when nothing qualifies.
            /// </summary>
            private GameObject GetNextObjectToHarvest(GameObject target, Components.Professions.ProfessionActivity activity, int harvestMultipleRadius)
            {
                GameObject result = null;
                if (harvestMultipleRadius > 0)
                {
                    var nearbyColliders = Physics.OverlapSphere(Data.ClickedPoint, harvestMultipleRadius, Utils.LayersMasks.GameObject);
                    // The starting cutoff is three times the radius, and it then shrinks to the
                    // best distance found so far. Example with radius 10: candidates must first be
                    // under 30 units from the actor; after a candidate at 12, one at 8 replaces it
                    // and one at 15 is skipped.
                    float nextValidHarvestDistance = harvestMultipleRadius * 3;
                    for (var i = 0; i < nearbyColliders.Length; ++i)
                    {
                        var nearbyGameObject = nearbyColliders[i].gameObject;
                        var catalogItem = Services.Catalog.GetCatalogComponent<GatherableSourceComponent>(nearbyGameObject);

                        // The source that was just harvested is skipped so it is never picked as
                        // its own successor.
                        if (nearbyGameObject == target)
                        {
                            continue;
                        }
                        if (catalogItem == null)
                        {
                            continue;
                        }
                        // Only sources of the same profession activity can be chained, so
                        // finishing a tree never leads on to a different kind of source.
                        if (catalogItem.ProfessionActivity != activity)
                        {
                            continue;
                        }

                        var distanceToSubject = Vector3.Distance(nearbyGameObject.transform.position, Actor.transform.position);
                        if (distanceToSubject >= nextValidHarvestDistance)
                        {
                            continue;
                        }

                        result = nearbyGameObject;
                        nextValidHarvestDistance = distanceToSubject;
                    }
                }
                return result;
            }
        }
    }
}
