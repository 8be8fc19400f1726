/*
 * Serializable pairs used as tuning fields: motive advertisements that feed interaction scoring,
 * posture requirements checked against an actor's postures, and profession or catalog entries
 * paired with a number.
 */
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Components.Postures;
using Assets.Scripts.Components.Professions;

namespace Assets.Scripts.Components.Interactions
{
	#region Interaction Classes

	[System.Serializable]
	public class MotiveAdvertisement
	{
		public Motive Motive;
		/// <summary>
		/// InteractionDefinition.GetScore multiplies this by the actor's current intensity for the
		/// motive; only a positive total across motives lets an interaction score above zero.
		/// </summary>
		public float AdvertisedValue;
		public float GrantedValue;
	}

	[System.Serializable]
	public class AllowedPosture
	{
		public PostureType PostureType;
		/// <summary>
		/// NONE here, in a required posture, accepts a provided posture of the same type with any
		/// stipulation.
		/// </summary>
		public PostureStipulation Stipulation;
	}

	[System.Serializable]
	public class ProfessionFloatPair
	{
		public ProfessionType Profession;
		public float Value;
	}

	[System.Serializable]
	public class ProfessionIntPair
	{
		public ProfessionType Profession;
		public int Value;
	}

	[System.Serializable]
	public class CatalogDataIntPair
	{
		public CatalogData Catalog;
		public int Value;
	}

	#endregion
}
