using Assets.Scripts.Components;
using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
/// <summary>
/// This interaction chats with the target
/// </summary>
public class Chat : SocialA
{
	/// <see cref="Interaction.Test(UnityEngine.GameObject, UnityEngine.GameObject, bool)"/>
	public override bool Test( GameObject actor, GameObject target, bool isAutonomous )
	{
		if ( target == actor )
			return false;

		// Must be friends
		var targetFaction = Services.Factions.GetFactionReaction( actor, target );
		// Only a FRIENDLY reaction passes; every other reaction is refused.
		if ( targetFaction != FactionManager.FactionReaction.FRIENDLY )
		{
			return false;
		}

		// Player-directed chats skip the checks below. Autonomous ones need a target that can be
		// interrupted for socials and whose running priority is MEDIUMHIGH or lower.
		if ( isAutonomous )
		{
			// Only start chats with nice characters who aren't already in an interaction
			if ( !Utils.CanBeInterruptedForSocials( target ) || Utils.GetRunningInteractionPriority( target ) > Interaction.InteractionPriority.MEDIUMHIGH )
			{
				return false;
			}

			// Don't attempt to chat if we're already chatting
			if ( Tuning.BuffAdditions != null )
			{
				// Any buff from this chat's tuning already on the actor counts as already
				// chatting.
				for ( var index = 0; index < Tuning.BuffAdditions.Length; ++index )
				{
					var buff = Tuning.BuffAdditions[ index ].Buff;
					if ( BuffComponent.HasBuff( actor, buff ) )
					{
						return false;
					}
				}
			}
		}

		return true;
	}

	protected override Interaction CreateInteractionInstance()
	{
		return new ChatInteraction();
	}

// the actual interaction
private class ChatInteraction : SocialAInteraction
{
	protected override void OnSocialEvent( int eventId )
	{
	}

	protected override int GetAnimationTriggerId()
	{
		return ( 105 );
	}

	protected override string GetBAnimationName()
	{
		return "Chat_OneShot";
	}

	protected override string GetAnimationName()
	{
		return "Chat_OneShot";
	}

	/// <summary>
	/// The tuning buffs are added to the target here, while Test checks the same list on the actor.
	/// </summary>
	protected override void OnSocialEnd()
	{
		// add any additional buffs specified in the tuning
		AddBuffs(Target.GetComponent<BuffComponent>(), InteractionDefinition.Tuning.BuffAdditions);
	}

	protected override bool CanTargetRespond()
	{
		// Same rule as the autonomous check in Test, applied to every chat including
		// player-directed ones; MEDIUMHIGH itself is still allowed.
		return Utils.CanBeInterruptedForSocials( Target ) && Utils.GetRunningInteractionPriority( Target ) <= Interaction.InteractionPriority.MEDIUMHIGH;
	}
}
}
}
