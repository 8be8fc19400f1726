/*
 * Lets an actor take a Villager as its apprentice through a social exchange. Test rejects
 * self-targeting, actors without a profession or whose profession won't accept this target, and
 * targets that are not Villagers. CanTargetRespond repeats the Villager check. OnSocialEvent then
 * moves the target into the actor's linked profession and records the pairing on both sides.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
	/// <summary>
	/// This interaction assigns the target as an Apprentice of the Actor
	/// </summary>
	public class AskToBecomeApprentice : SocialA
	{
		/// <see cref="Interaction.Test(UnityEngine.GameObject, UnityEngine.GameObject, bool)"/>
		public override bool Test( GameObject actor, GameObject target, bool isAutonomous )
		{
			if ( target == actor )
				return false;
			
			var targetId = Utils.GetObjectId( target );
			var actorProfession = actor.GetComponent<ProfessionComponent>();
			if ( actorProfession == null || !actorProfession.CurrentProfession.CanAddApprentice( targetId ) )
			{
				return false;
			}

			var targetProfession = target.GetComponent<ProfessionComponent>();
			if ( targetProfession == null || targetProfession.CurrentProfessionType != ProfessionType.Villager )
			{
				return false;
			}
			
			return true;
		}

		protected override Interaction CreateInteractionInstance()
		{
			return new AskToBecomeApprenticeInteraction();
		}

		// the actual interaction
		private class AskToBecomeApprenticeInteraction : SocialAInteraction
		{
			protected override bool CanTargetRespond()
			{
				var targetProfession = Target.GetComponent<ProfessionComponent>();
				// Same rule as Test, checked again here because the target's profession may have
				// changed since Test ran.
				if ( targetProfession == null || targetProfession.CurrentProfessionType != ProfessionType.Villager )
				{
					return false;
				}

				return true;
			}
			
			protected override void OnSocialEvent( int eventId )
			{
				var targetId = Utils.GetObjectId( Target );
				var actorId = Utils.GetObjectId( Actor );
			
				var targetProfession = Target.GetComponent<ProfessionComponent>();
				var actorProfession = Actor.GetComponent<ProfessionComponent>();

				// Test ran before the social began, so the profession's rule for this target is
				// checked again; if it now refuses, nothing changes.
				if ( !actorProfession.CurrentProfession.CanAddApprentice( targetId ) )
				{
					return;
				}
			
				// Assumes that this interaction is only available to professions with an apprentice opposite version
				targetProfession.RequestChangeToProfession( actorProfession.CurrentProfession.Tuning.LinkedProfession );

				// These run after the change request, so SetMaster goes to whatever profession the
				// target holds once that request has been made.
				actorProfession.CurrentProfession.AddApprentice( targetId );
				targetProfession.CurrentProfession.SetMaster( actorId );
			}

		} // end private class
	} // end class
} // end namespace
