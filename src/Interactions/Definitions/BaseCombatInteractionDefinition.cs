/*
 * Declares an empty abstract base for combat interaction definitions that adds nothing to
 * InteractionDefinition and gives combat definitions a common type.
 */
using Assets.Scripts.Animation;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Motives;
using UnityEngine;
using Random = UnityEngine.Random;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.HelperClasses;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using Assets.Scripts.UI;

namespace Assets.Scripts.Interactions.Definitions
{
	public abstract class BaseCombatInteractionDefinition : InteractionDefinition
	{
	}
} // end namespace
