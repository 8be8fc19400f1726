using Assets.Scripts.Service;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
/// <summary>
/// This Interaction puts the player asleep because they are too tired
/// </summary>
public class CollapseFromExhaustion : InteractionDefinition
{
	protected override Interaction CreateInteractionInstance()
	{
		return new CollapseFromExhaustionInteraction();
	}

	/// <summary>
	/// </summary>
	/// <param name="actor">the NPC doing the interaction</param>
	/// <param name="target">the target of the interaction</param>
	/// <param name="isAutonomous">is autonomous or player-directed</param>
	/// <returns>true if this interaction is valid for the specified actor and target</returns>
	public override bool Test( GameObject actor, GameObject target, bool isAutonomous )
	{
		// Always valid; whatever queues this decides when it runs.
		return true;
	}

	// the actual interaction
	private class CollapseFromExhaustionInteraction : Interaction
	{
		public override IEnumerator Run()
		{
			// The sleep pose is set before the loop so it shows for its whole length.
			SetAnimBool( "Asleep_b", true );

			// Keeps the sleep pose through DoLoop with 60, then exits with SUCCESS.
			yield return DoLoop( 60, ExitReason.SUCCESS );

			yield break;
		}
	}
}
}
