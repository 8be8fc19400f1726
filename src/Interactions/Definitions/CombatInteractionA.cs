using System.Collections;
using Assets.Scripts.Animation;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Components.Routing;
using UnityEngine;
using Random = UnityEngine.Random;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.HelperClasses;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using Assets.Scripts.UI;

namespace Assets.Scripts.Interactions.Definitions
{
    /// <summary>
    /// Attacker side of combat. It routes to the target and may push a CombatInteractionB onto the
    /// target. It then waits for that B to be ready or for the timeout, and plays the attack.
    /// Damage lands on the swing event.
    /// </summary>
    public class CombatInteractionA : BaseCombatInteractionDefinition
    {
        public CombatInteractionB CombatBDefinition;
        /// <summary>
        /// When true, the actor must be able to perform the Fight profession activity, even for
        /// player-directed attacks.
        /// </summary>
        public bool RequiresFightProfessionActivity = false;
        /// <summary>
        /// Game minutes the attacker waits for the target's B. Example: 5 gives a deadline of 5 ×
        /// kMillisecondsPerMinute ticks after the route ends.
        /// </summary>
        public int WaitForResponseTimeOutMinutes = 5;

        protected override Interaction CreateInteractionInstance()
        {
            return new CombatInteractionAInteraction();
        }
        
        /// <summary>
        /// </summary>
        /// <param name="actor">the NPC doing the interaction</param>
        /// <param name="target">the target of the interaction</param>
        /// <param name="isAutonomous">is autonomous or player-directed</param>
        /// <returns>true if this interaction is valid for the specified actor and target</returns>
        public override bool Test( GameObject actor, GameObject target, bool isAutonomous )
        {
            // A character cannot attack itself.
            if( actor == target )
                return false;

            Assets.Scripts.Service.FactionManager.FactionReaction faction = Services.Factions.GetFactionReaction( actor, target );

            if( faction == FactionManager.FactionReaction.FRIENDLY )
            {
               return false;
            }
            else
            {
                // Autonomous attacks have extra limits. They never go for HOSTILE targets, and the
                // target must not be in complete fog and must lie inside the leash.
                // Player-directed attacks skip all three.
                if( isAutonomous )
                {
                    // NPCs don't attack hostile NPCs
                    if( faction == FactionManager.FactionReaction.HOSTILE )
                    {
                        return false;
                    }
                    
                    // Can't initiate combat with characters we can't see
                    Vector3 targetTilePosition = target.transform.position;
                    if( Services.FogOfWar.IsInCompleteFog( targetTilePosition ) )
                    {
                        return false;
                    }
                    
                    // Can't attack something outside the leash
                    var leashComponent = actor.GetComponent<LeashComponent>();
                    // An actor with no LeashComponent has no leash limit.
                    if( leashComponent != null && !leashComponent.IsWithinLeash( targetTilePosition ) )
                    {
                        return false;
                    }
                }

                if( RequiresFightProfessionActivity && !CanPerformActivity( actor, ProfessionActivity.Fight ) )
                {
                    return false;
                }

                // Targets without a MotiveComponent pass. A target at zero health or below is
                // never attacked.
                var motiveComponent = target.GetComponent<MotiveComponent>();
                if( motiveComponent != null )
                {
                    MotiveIntensityPair healthMotive = motiveComponent.GetMotiveData( Motive.HEALTH );
                    if( healthMotive.Value <= 0.0f ) // health is empty
                    {
                        return false;
                    }
                }
            }

            
            return true;
        }

        public class CombatInteractionAInteraction : BaseCombatInteraction
        {
            /// <summary>
            /// Animation event id that calls OnSwingEvent, registered on this interaction and on
            /// the pushed B.
            /// </summary>
            private const int kSwingEventTriggerId = 101;

            private InteractionQueueComponent mTargetInteractionQueue;
            private CombatInteractionB.CombatInteractionBInteraction mPushedInteractionB;
            private long mTimeOutTime;
            private StatisticComponent mTargetStatComponent;
            private AttackOutcome mAttackOutcome;
            
            /// <summary>
            /// Polled by WaitUntil. It returns true once B has turned to face the attacker, or once
            /// the timeout passes. In the timeout case B is unlinked and dropped, so B stops
            /// waiting for its master and the attack goes on alone.
            /// </summary>
            public bool IsTargetInteractionBReady()
            {
                if( mPushedInteractionB.IsReady )
                {
                    return true;
                }
                else if( Services.DateTime.GameTicksElapsed > mTimeOutTime )
                {
                    mPushedInteractionB.DeLink();
                    mPushedInteractionB = null;
                    return true;
                }

                return false;
            }
            
            public override IEnumerator Run()
            {
                var equipmentHolder = Actor.GetComponent<EquipmentHolderComponent>();
                if( equipmentHolder != null )
                {
                    equipmentHolder.SetMainHandVisibility( true );
                }
                
                // Taken before routing so the chase stops where both agents keep their spacing.
                float stopDistance = GetRouteStoppingDistance();

                RequestWalkStyle( RoutingComponent.WalkStyle.Run );
                
                var movingTargetPlanner = new RouteToMovingDestinationPlanner();
                
                // The chase stops between stopDistance and stopDistance + 1 from the target.
                movingTargetPlanner.ChaseDestination( Target, stopDistance, stopDistance + 1 );

                yield return movingTargetPlanner.ExecuteRoute( this, mActorRoutingComponent, InteractionDefinition.Tuning.RoutingReserve);

                // A failed or cancelled route ends the attack before the priority rises or a B is
                // pushed.
                if( HasAnyExitReason )
                {
                    yield break;
                }
                
                // Priority rises to COMBAT only after the attacker has reached the target.
                Data.Priority = InteractionPriority.COMBAT;

                var combatDefA = InteractionDefinition as CombatInteractionA;
                // Set before CanTargetRespond and WillTargetRespond, which both read it.
                mTargetInteractionQueue = Target.GetComponent<InteractionQueueComponent>();

                // If the target can respond then tell the target they are attacked and start it a combat B
                if( CanTargetRespond() && WillTargetRespond() )
                {
                    mTimeOutTime = Services.DateTime.GameTicksElapsed + combatDefA.WaitForResponseTimeOutMinutes * TimeConstants.kMillisecondsPerMinute;
                    
                    // Start B on the other character
                    if( mTargetInteractionQueue != null )
                    {
                        // B is built with the target as its actor and this actor as its target, so
                        // B faces the attacker.
                        InteractionData data = new InteractionData( Target, Actor, InteractionPriority.COMBAT_NONCRITICAL );
                        mPushedInteractionB = combatDefA.CombatBDefinition.CreateAndSetupInstance( data ) as CombatInteractionB.CombatInteractionBInteraction;
                        // Linked before queueing so B sees its master from the moment it runs.
                        mPushedInteractionB.Link( this );
                        // If the target's queue rejects B, the attack goes on with no wait and no
                        // retaliation.
                        if( !mTargetInteractionQueue.Add( mPushedInteractionB ) )
                        {
                            mPushedInteractionB = null;
                        }
                    }
                }

                // Null when the target has no queue, cannot or will not respond, or rejected B.
                if( mPushedInteractionB != null )
                {
                    yield return new WaitUntil( IsTargetInteractionBReady );
                }
                
                // Both stat components are fetched after the wait; CalculateAttackOutcome reads
                // them.
                mActorStatComponent = Actor.GetComponent<StatisticComponent>();
                mTargetStatComponent = Target.GetComponent<StatisticComponent>();

                // Damage is applied from the swing event of either animation, not when the
                // animation ends.
                AddAnimationCallback( kSwingEventTriggerId, OnSwingEvent );
                if( mPushedInteractionB != null )
                {
                    mPushedInteractionB.AddAnimationCallback( kSwingEventTriggerId, OnSwingEvent );
                }
                
                // The combat situation is registered before the exit check, so it exists even when
                // the attack is skipped.
                Services.Combat.GetOrStartCombatSituation( Actor, Target );
                if( !HasAnyExitReason )
                {
                    // Rolled before any animation so B can show a hit or a dodge to match.
                    mAttackOutcome = CalculateAttackOutcome();

                    // play attack animation on the target character first, this allows the attacked AI  
                    // to react before the actual attack animation is played
                    if( mPushedInteractionB != null && mPushedInteractionB.IsReady )
                    {
                        // Started without waiting, so the target reacts alongside the attack
                        // animation.
                        mPushedInteractionB.PlayAnimationNoYield(
                            mAttackOutcome.AttackLanded ? "BeAttacked_OneShot" : "BeAttacked_Dodge" ); 
                    }
                    
                    yield return PlayAnimation( "Attack_OneShot" );

                }

                // Runs even when an exit reason skipped the attack, so a ready B still queues its
                // retaliation.
                if( mPushedInteractionB != null )
                {
                    mPushedInteractionB.OnAttackEnd();
                }
            }

            /// <summary>
            /// An attack that ends before its swing was rolled (the chase failed or was called off,
            /// or the target may no longer be attacked), or whose swing drew no response while the
            /// target does not fight this attacker back (it is busy with someone or something else),
            /// ends the fight for the attacker: it leaves its combat situation, which ends once no
            /// two members are left to fight each other. When either side is dying the situation
            /// is left to Die, which first shares the experience among its members.
            /// </summary>
            protected override void OnExit()
            {
                base.OnExit();
                // The target fights back when it attacks this actor, or when its defence against this
                // actor was told of an attack's end (raised to COMBAT), after which it replies.
                Interaction targetBusyWith = mTargetInteractionQueue != null ? mTargetInteractionQueue.CurrentVisibleInteraction : null;
                bool fightsBack = targetBusyWith != null && targetBusyWith.Target == Actor && ( targetBusyWith is CombatInteractionAInteraction
                    || targetBusyWith is CombatInteractionB.CombatInteractionBInteraction && targetBusyWith.Priority == InteractionPriority.COMBAT );
                bool unanswered = mPushedInteractionB == null && !fightsBack;
                if( ( mAttackOutcome == null || unanswered ) && IsAlive( Actor ) && IsAlive( Target ) )
                {
                    Services.Combat.RemoveFromCombat( Actor );
                }
            }

            private static bool IsAlive( GameObject character )
            {
                var motives = character != null ? character.GetComponent<MotiveComponent>() : null;
                return motives != null && motives.GetMotiveData( Motive.HEALTH ).Value > 0.0f;
            }

            /// <summary>
            /// The target can respond if it can fight, or if it has no visible interaction running.
            /// </summary>
            private bool CanTargetRespond()
            {
                if( Utils.CanPerformActivity( Target, ProfessionActivity.Fight ) )
                {
                    return true;
                }

                if( mTargetInteractionQueue != null && mTargetInteractionQueue.CurrentVisibleInteraction == null )
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// A visible interaction at NOINTERRUPT priority or above means the target will not
            /// fight back.
            /// </summary>
            private bool WillTargetRespond()
            {
                // If I'm interrupting something important, then target will not fight
                if( mTargetInteractionQueue != null && 
                    mTargetInteractionQueue.CurrentVisibleInteraction != null && 
                    mTargetInteractionQueue.CurrentVisibleInteraction.Priority >= InteractionPriority.NOINTERRUPT )
                {
                    return false;
                }

                return true;
            }

            public void OnSwingEvent( int eventId )
            {
                ResolveAttack();
            }

            /// <summary>
            /// Does nothing when no outcome was rolled, when the attack missed, or when the target
            /// is gone or has no motives.
            /// </summary>
            public void ResolveAttack()
            {
                if( mAttackOutcome != null )
                {
                    if( mAttackOutcome.AttackLanded )
                    {
                        // Test lets through targets without motives, which take no damage.
                        if( Target != null && Target.GetComponent<MotiveComponent>() != null )
                        {
                            MotiveIntensityPair motive = Target.GetComponent<MotiveComponent>().GetMotiveData( Motive.HEALTH );
                            motive.ChangeValue( -mAttackOutcome.DamageDone );
                        }
                    }
                }
            }

            /// <summary>
            /// Example: target dexterity 30 gives a 30 in 100 chance to dodge. Otherwise strength
            /// 12 against armour 5 gives 7, doubled to 14 on a critical, with a chance equal to the
            /// attacker's dexterity. Stats of 100 or more make the dodge or the critical certain.
            /// </summary>
            private AttackOutcome CalculateAttackOutcome()
            {
                AttackOutcome outcome = new AttackOutcome();
                var targetDexterityStatValue = mTargetStatComponent.GetStatValue( StatisticComponent.StatType.DEXTERITY );
                var targetArmorStatValue = mTargetStatComponent.GetStatValue( StatisticComponent.StatType.ARMOR );

                if( Random.Range( 0f, 100f ) < targetDexterityStatValue )
                {
                    outcome.AttackLanded = false;
                }
                else
                {
                    var attackStrengthAttr = mActorStatComponent.GetStatValue( StatisticComponent.StatType.STRENGTH );
                    var attackDexterityAttr = mActorStatComponent.GetStatValue( StatisticComponent.StatType.DEXTERITY );

                    // Strength damage...afterArmor
                    var strengthMod = attackStrengthAttr - targetArmorStatValue;
                    // Armour above strength gives 0, never a negative value that would heal.
                    if( strengthMod < 0 ) { strengthMod = 0; }

                    // getDexterityCriticalChance
                    if( Random.Range( 0f, 100f ) < attackDexterityAttr ) // You're a little quick on the draw, "more critical hit dough"
                    {
                        strengthMod *= 2;
                    }

                    if( strengthMod < 1 ) // Crappy hit
                    {
                        outcome.DamageDone = Random.Range( 0, 2 );
                    }
                    else
                    {
                        outcome.DamageDone = (int)strengthMod;
                    }
                }

                return outcome;
            }

            /// <summary>
            /// Defaults to a hit for 0 damage; only the dodge branch sets AttackLanded to false.
            /// </summary>
            private class AttackOutcome
            {
                public int DamageDone = 0;
                public bool AttackLanded = true;
            }
        }
    } // end class
} // namespace Assets.Scripts.Interactions.Definitions
