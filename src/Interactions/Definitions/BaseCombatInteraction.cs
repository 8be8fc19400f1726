/*
 * Gives combat interactions a shared stopping distance for routing toward the target. Each side's
 * spacing is its NavMeshAgent radius plus kDistanceBetweenEnemies, or kDefaultStopDistance if it
 * has no agent. The larger of the two is returned.
 */
using Assets.Scripts.Animation;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Motives;
using UnityEngine;
using Random = UnityEngine.Random;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Components.Routing;
using Assets.Scripts.HelperClasses;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using Assets.Scripts.UI;
using UnityEngine.AI;

namespace Assets.Scripts.Interactions.Definitions
{
	public abstract class BaseCombatInteraction : Interaction
	{
		public const float kDistanceBetweenEnemies = 2.0f; // Meters between two overlapping enemies (added to the radius of both enemies)
		public const float kDefaultStopDistance = 1.5f;
		
		public float GetRouteStoppingDistance()
		{
			var targetRadius = kDefaultStopDistance;
			var actorRadius = kDefaultStopDistance;
			
			var targetAgent = Target.GetComponent<NavMeshAgent>();
			if ( targetAgent != null )
			{
				targetRadius = targetAgent.radius + kDistanceBetweenEnemies;
			}

			var actorAgent = Actor.GetComponent<NavMeshAgent>();
			if ( actorAgent != null )
			{
				actorRadius = actorAgent.radius + kDistanceBetweenEnemies;
			}

			// Example: an actor agent with radius 0.5 gives 2.5, and a target with no agent gives
			// 1.5, so 2.5 is returned.
			return actorRadius > targetRadius ? actorRadius : targetRadius;
		}
	} 
} // namespace Assets.Scripts.Interactions.Definitions
