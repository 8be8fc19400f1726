/*
 * The posture a PostureComponent starts in and falls back to when a posture is popped. Entering,
 * exiting and idling do nothing, there is no transition to standing, and routing is allowed. Its
 * walk style and hand-equipment display come from the actor's current profession tuning when the
 * actor has a ProfessionComponent.
 */
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using System;
using UnityEngine;

namespace Assets.Scripts.Components.Postures
{
    [Serializable]
    public class StandingPosture : Posture
    {
        public StandingPosture(GameObject actor) : base(GlobalGameData.Tuning.StandingPostureDefinition, actor)
        {
        }

        public override string GetName()
        {
            return "Standing";
        }

        public override void Idle()
        {
        }
        public override void OnEnter()
        {
        }

        public override void OnExit()
        {
        }

        public override Assets.Scripts.Interactions.Interaction GetTransitionToStanding()
        {
            // The actor is already standing, so callers get null instead of a transition
            // interaction.
            return null;
        }

        public override RoutingComponent.WalkStyle GetGoHereWalkStyle()
        {
            GameObject go = mActorRef.Get();
            ProfessionComponent pc = go.GetComponent<ProfessionComponent>();
            if(pc != null)
            {
                // Assumes an actor with a ProfessionComponent always has a current profession.
                return pc.CurrentProfession.Tuning.GoHereWalkStyle;
            }
            return RoutingComponent.WalkStyle.Default;
        }

        public override bool AllowRouting()
        {
            return true;
        }

        public override bool ShowMainHandOffHand()
        {
            GameObject go = mActorRef.Get();
            ProfessionComponent pc = go.GetComponent<ProfessionComponent>();
            // The profession's hand-equipment setting is read only when its walk style is not
            // Default; otherwise the base answer, false, is used.
            if (pc != null && pc.CurrentProfession.Tuning.GoHereWalkStyle != RoutingComponent.WalkStyle.Default)
            {
                return pc.CurrentProfession.Tuning.AlwaysDisplayHandEquipment;
            }
            return base.ShowMainHandOffHand();
        }
    }
}
