/*
 * Base component for a kind of interaction: it holds the serialized tuning, decides whether an
 * actor may run the interaction on a target, scores it for autonomous choice, and builds and
 * queues runtime Interaction instances. ComprehensiveTest gates a candidate in order by priority
 * flags, then reservation and reachability, then posture support, and last the subclass Test.
 * GetScore turns advertised motives, current posture and distance into a number scaled by
 * GetScoreMultiplier. Subclasses supply CreateInteractionInstance and Test, and may override the
 * display, variant and scoring hooks.
 */
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Autonomy;
using Assets.Scripts.Components.Interactions;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Components.Postures;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Service;
using UnityEngine;

namespace Assets.Scripts.Interactions
{
	[DisallowMultipleComponent]
	public abstract class InteractionDefinition : TuningDefinitionComponent
	{
        /// <summary>
        /// Lower bound of the distance multiplier in GetScore, and also the smallest autonomy
        /// radius allowed there, which keeps the division positive.
        /// </summary>
        private const float kMinScoreMultiplierFromDistance = 0.1f;
        private const float kMaxScoreMultiplierFromDistance = 1.0f;

		[SerializeField]
		private InteractionTuning m_Tuning;

		public InteractionTuning Tuning
		{
			get { return m_Tuning; }
		}

		protected abstract Interaction CreateInteractionInstance();

		public virtual Sprite GetIcon(InteractionData data)
		{
			// A variant icon takes precedence; without a variant, or with a variant that has no
			// icon, the tuning icon is used.
			if (data.Variant != null && data.Variant.Icon != null)
			{
				return data.Variant.Icon;
			}
			return Tuning.Icon;
		}

		public virtual Texture2D GetCursor(InteractionData data)
		{
			return Tuning.Cursor != null ? Tuning.Cursor : GlobalGameData.Tuning.MouseCursorInteractable;
		}

		public virtual string GetLocalizedName(InteractionData data)
		{
			var name = Tuning.LocalizedName;
			// A variant name replaces the tuning name before localization, so each variant can
			// show its own text for the same actor and target.
			if (data.Variant != null && data.Variant.LocalizedName != null)
			{
				name = data.Variant.LocalizedName;
			}

			return Services.Localization.LocalizeString(name, data.Actor, data.Target);
		}

		/// <summary>
		/// Setup runs before the instance is returned, so Queue and other callers always receive a
		/// configured interaction.
		/// </summary>
		public virtual Interaction CreateAndSetupInstance(InteractionData data)
		{
			var interaction = CreateInteractionInstance();
			interaction.Setup(this, data);
			return interaction;
		}

		public virtual bool ComprehensiveTest(InteractionData data)
		{
			if (data.Target == null || data.Actor == null)
			{
				return false;
			}

			// Priorities whose underlying value is at or below HIGH count as autonomous.
			// USER_DIRECTED is tested on its own, so a priority that is neither skips both flag
			// checks and also skips reservation.
			var isAutonomous = (int)data.Priority <= (int)Interaction.InteractionPriority.HIGH;
			var isUserDirected = data.Priority == Interaction.InteractionPriority.USER_DIRECTED;

			if (isAutonomous && !Tuning.AllowAutonomous)
			{
				return false;
			}

			if (isUserDirected && !Tuning.AllowUserDirected)
			{
				return false;
			}

			if (isAutonomous)
			{
				// Reservation and reachability are checked only for autonomous requests.
				// GetOrAddComponent gives the target a ReferenceListComponent the first time it is
				// tested.
				var reservationComponent = Utils.GetOrAddComponent<ReferenceListComponent>(data.Target);
				if (!reservationComponent.CanReserve(Tuning.RoutingReserve, data.Actor))
				{
					return false;
				}

				var routingComponent = data.Actor.GetComponent<RoutingComponent>();
				if (routingComponent != null && routingComponent.IsUnreachable(Utils.GetObjectId(data.Target)))
				{
					return false;
				}
			}

			// The actor is expected to carry a PostureComponent. It must have tuning for at least
			// one allowed posture, or for standing when no allowed postures are listed.
			var postureComponent = data.Actor.GetComponent<PostureComponent>();
			var interactable = false;
			if (Tuning.AllowedPostures != null && Tuning.AllowedPostures.Length > 0)
			{
				//	Interaction overrides allowed postures
				foreach (var allowedPosture in Tuning.AllowedPostures)
				{
					if (postureComponent.HasTuningForPosture(allowedPosture.PostureType))
					{
						interactable = true;
						break;
					}
				}
			}
			else if (postureComponent.HasTuningForPosture(PostureType.STANDING))
			{
				//	Interaction uses default standing posture, check tuning to make sure the actor has a standing posture type
				interactable = true;
			}

			if (!interactable)
			{
				return false;
			}

			// The subclass check runs only after every generic check passes, and it receives
			// whether the request is autonomous.
			if (!Test(data.Actor, data.Target, isAutonomous))
			{
				return false;
			}

			return true;
		}

		public bool CanEnterPosture(GameObject actor, PostureType posture)
		{
			return false;
		}

		protected bool CanPerformActivity(GameObject actor, ProfessionActivity activity)
		{
			return Utils.CanPerformActivity(actor, activity);
		}

		/// <summary>
		/// True when the allowed list is empty or missing, or when every entry is STANDING with no
		/// stipulation. Any other posture or any stipulation means standing alone is not what the
		/// interaction requires.
		/// </summary>
		public bool RequiresStanding(InteractionData data)
		{
			if (Tuning.AllowedPostures != null && Tuning.AllowedPostures.Length > 0)
			{
				foreach (var allowedPosture in Tuning.AllowedPostures)
				{
					if (allowedPosture.PostureType != PostureType.STANDING || allowedPosture.Stipulation != PostureStipulation.NONE)
					{
						return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Unlike RequiresStanding, a single plain STANDING entry is enough here. An empty or
		/// missing list also counts, because the default posture is standing.
		/// </summary>
		public bool StandingSatisfiesInteraction(InteractionData data)
		{
			if (Tuning.AllowedPostures != null && Tuning.AllowedPostures.Length > 0)
			{
				foreach (var allowedPosture in Tuning.AllowedPostures)
				{
					if (allowedPosture.PostureType == PostureType.STANDING && allowedPosture.Stipulation == PostureStipulation.NONE)
					{
						return true;
					}
				}
				return false;
			}

			return true;
		}

		/// <summary>
		/// With no current posture this always fails. Otherwise the posture must match an allowed
		/// entry both by type and by its own stipulation check; when no list is given, only
		/// STANDING passes.
		/// </summary>
		public virtual bool CurrentPostureSatisfiesInteraction(InteractionData data)
		{
			var postureToCheck = PostureComponent.GetCurrentPosture(data.Actor);
			if (postureToCheck == null)
			{
				return false;
			}
			var postureToCheckType = postureToCheck.Tuning.PostureType;

			if (Tuning.AllowedPostures != null && Tuning.AllowedPostures.Length > 0)
			{
				var satisfied = false;
				foreach (var allowedPosture in Tuning.AllowedPostures)
				{
					if (postureToCheckType == allowedPosture.PostureType && postureToCheck.SatisfiesStipulation(allowedPosture.Stipulation, data))
					{
						satisfied = true;
						break;
					}
				}
				return satisfied;
			}

			return postureToCheckType == PostureType.STANDING;
		}

		/// <summary>
		/// Provided X with stipulation S satisfies a request for X with NONE, and a request for X
		/// with S, but not a request for X with another stipulation. A provided type of NONE
		/// satisfies nothing.
		/// </summary>
		public virtual bool ProvidesPosture(AllowedPosture requiredPosture)
		{
			if (Tuning.ProvidedPosture.PostureType == PostureType.NONE)
			{
				return false;
			}

			if (Tuning.ProvidedPosture.PostureType != requiredPosture.PostureType)
			{
				return false;
			}

			if (requiredPosture.Stipulation != PostureStipulation.NONE)
			{
				return Tuning.ProvidedPosture.Stipulation == requiredPosture.Stipulation;
			}

			return true;
		}

		/// <summary>
		/// The base returns null rather than an empty list, so callers must read null as "no
		/// variants".
		/// </summary>
		public virtual List<InteractionVariant> GetVariants(InteractionData data)
		{
			return null;
		}

		public virtual float GetScoreMultiplier(InteractionData data)
		{
			return 1;
		}

		/// <summary>
		/// Sums intensity times AdvertisedValue over the advertised motives that appear in
		/// ScoredMotives. When RequiredMotives is non-empty, at least one of them must also be
		/// advertised, or the score is 0.
		/// </summary>
		public virtual float GetScore(InteractionData data, AutonomyRequestParameters parameters, AutonomyComponent autonomyComponent, MotiveComponent motiveComponent)
		{
			var motives = Tuning.AdvertisedMotives;
			if (motives == null || motives.Length == 0)
			{
				return 0;
			}

			var score = 0f;
			var motiveScore = 0f;
			var hasMotive = parameters.RequiredMotives.Count <= 0;

			for (var i = 0; i < motives.Length; i++)
			{
				var motive = motives[i].Motive;
				if (parameters.ScoredMotives.Contains(motive))
				{
					motiveScore += motiveComponent.GetMotiveData(motive).GetIntensity() * motives[i].AdvertisedValue;
				}
				if (parameters.RequiredMotives.Contains(motive))
				{
					hasMotive = true;
				}
			}

			if (!hasMotive || motiveScore <= 0)
			{
				return 0;
			}

			score = motiveScore;

			// The posture bonus is added only after a positive motive score, so the motive sum
			// alone decides whether the interaction scores at all.
			var postureConstant = 20f; //	Arbitrary

			if (!CurrentPostureSatisfiesInteraction(data))
			{
				postureConstant *= 0.8f; //	Arbitrary
			}

			// Closer targets keep more of the bonus. With radius 10 and distance 4 the multiplier
			// is (10-4)/10 = 0.6, so a bonus of 20 becomes 12. Distance 0 gives 1.0, and at or
			// beyond the radius the multiplier bottoms out at 0.1.
			var distanceScoreMultiplier = 1f;
			if (Tuning.ConsiderDistanceInScore && data.Target != null)
			{
				var distance = Vector3.Distance(data.Actor.transform.position, data.Target.transform.position);
				var autonomyRadius = autonomyComponent.AutonomyPingRadius;
				if (autonomyRadius <= kMinScoreMultiplierFromDistance)
				{
					autonomyRadius = kMinScoreMultiplierFromDistance;
				}
				distanceScoreMultiplier = Mathf.Clamp((autonomyRadius - distance) / autonomyRadius, kMinScoreMultiplierFromDistance, kMaxScoreMultiplierFromDistance);
				postureConstant *= distanceScoreMultiplier;
			}
			score += postureConstant;

			// Example: a motive sum of 30 plus a bonus of 12 gives 42 before the subclass
			// multiplier, which defaults to 1.
			return score * GetScoreMultiplier(data);
		}

		/// <summary>
		/// Each data's actor must carry an InteractionQueueComponent. One instance is created and
		/// added per entry, in list order.
		/// </summary>
		public virtual void Queue(List<InteractionData> datas)
		{
			foreach (var data in datas)
			{
				var interactionQueue = data.Actor.GetComponent<InteractionQueueComponent>();
				interactionQueue.Add(CreateAndSetupInstance(data));
			}
		}

		/// <summary>
		/// Subclass-specific rule, called last by ComprehensiveTest.
		/// </summary>
		public abstract bool Test(GameObject actor, GameObject target, bool isAutonomous);

		[System.Serializable]
		public class InteractionVariant
		{
			public string LocalizedName;
			public Sprite Icon;
			public object Tag;

			public InteractionVariant(string name, Sprite Icon, object tag)
			{
				this.LocalizedName = name;
				this.Icon = Icon;
				this.Tag = tag;
			}
		}
	}

	[System.Serializable]
	public class InteractionTuning
	{
		/// <summary>
		/// Selects which reference types RoutingReserve and UseReserve report. NONE maps to
		/// ReferenceType.NONE in both.
		/// </summary>
		public enum InteractionReserve
		{
			NONE,
			SINGLE,
			MULTIPLE,
			GENERIC
		}

		public string LocalizedName;
		public Sprite Icon;
		public Sprite Overlay;
		public Texture2D Cursor;
		[Header("Autonomy")]
		public bool AllowUserDirected = true;
		public bool AllowAutonomous = true;
		public InteractionReserve ReserveType = InteractionReserve.SINGLE;
		public MotiveAdvertisement[] AdvertisedMotives;
		[Header("Gains")]
		public ProfessionFloatPair[] ExperienceGains;
		public BuffFloatPair[] BuffAdditions;
		[Header("Postures")]
		public AllowedPosture[] AllowedPostures;
		public AllowedPosture ProvidedPosture;
		public bool ConsiderDistanceInScore;
		[Header("Equipment Requirements")]
		public bool PutAwayEquipmentAfterRoute = true;
		public int MinutesAfterFinishBeforeRunAutonomy = 5;
		public bool CanBeInterruptedForSocials;

		/// <summary>
		/// The reference type that ComprehensiveTest passes to CanReserve for autonomous requests.
		/// </summary>
		public ReferenceListComponent.ReferenceType RoutingReserve
		{
			get
			{
				switch (ReserveType)
				{
					case InteractionReserve.SINGLE:
						return ReferenceListComponent.ReferenceType.ROUTING_SINGLE;
					case InteractionReserve.MULTIPLE:
						return ReferenceListComponent.ReferenceType.ROUTING_MULTIPLE;
					case InteractionReserve.GENERIC:
						return ReferenceListComponent.ReferenceType.GENERIC;
					default:
						return ReferenceListComponent.ReferenceType.NONE;
				}
			}
		}

		/// <summary>
		/// Same mapping as RoutingReserve, but uses the reserved counterparts; GENERIC maps to
		/// GENERIC in both properties.
		/// </summary>
		public ReferenceListComponent.ReferenceType UseReserve
		{
			get
			{
				switch (ReserveType)
				{
					case InteractionReserve.SINGLE:
						return ReferenceListComponent.ReferenceType.RESERVED_SINGLE;
					case InteractionReserve.MULTIPLE:
						return ReferenceListComponent.ReferenceType.RESERVE_MULTIPLE;
					case InteractionReserve.GENERIC:
						return ReferenceListComponent.ReferenceType.GENERIC;
					default:
						return ReferenceListComponent.ReferenceType.NONE;
				}
			}
		}
	}
}
