/*
 * Spawns a configured character when the level loads, then destroys the spawn point object. The
 * character is created inactive from its catalog entry and given a fresh registered object id, a
 * description, selectability, extra equipment and an optional leash. It is then activated,
 * levelled up and, for apprentice professions, linked to a master found by faction and id.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Components.Catalog;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using UnityEngine;

namespace Assets.Scripts.LevelInitialization
{
	public class CharacterSpawnPoint : MonoBehaviour, ILevelLoadedListener, IPersistable
	{
		public int PredefinedCharacterId = -1;
		public CatalogData CharacterCatalog;
		public ProfessionDefinition InitialProfession;
		public int LinkApprenticeToId;
		public int ProfessionLevel;
		public EquipmentDefinitionComponent[] AdditionalEquipment;
		public bool SetLeash;

		public void OnLevelLoaded()
		{
			SpawnAndReturnCharacter(transform.parent);
		}

		public GameObject SpawnAndReturnCharacter(Transform parent)
		{
			// The spawn point object is destroyed once its character exists; the character is
			// placed under the given parent, not under the point.
			var charObj = SpawnCharacterStatic(PredefinedCharacterId, parent, transform.position, transform.rotation);
			Utils.DestroyObjectSafe(gameObject);

			return charObj;
		}

		public GameObject SpawnCharacterStatic(int characterId, Transform parent, Vector3 position, Quaternion rotation)
		{
			// Created inactive and activated only after profession, id, description, equipment and
			// leash are set.
			var characterObject = CharacterCatalog.CreateNewObject(false, parent, position, rotation);
			var profComponent = characterObject.GetComponent<ProfessionComponent>();
			profComponent.InitialProfession = InitialProfession;

			var objectIdComponent = Utils.GetOrAddComponent<ObjectIdComponent>(characterObject);
			objectIdComponent.AssignNewInstancedObjectId();
            Services.ObjectManager.RegisterObject(objectIdComponent);

			var characterDescription = characterObject.GetComponent<CharacterDescriptionComponent>();
			characterDescription.OnCreate(characterId);
			// Only player-faction characters that have a starting profession become selectable.
			if (InitialProfession != null && characterDescription.Faction == Services.Factions.PlayerFactionType)
			{
				characterDescription.SetSelectable(true);
			}

			if (AdditionalEquipment != null && AdditionalEquipment.Length > 0)
			{
				var equipmentComponent = characterObject.GetComponent<EquipmentHolderComponent>();
				for (var i = 0; i < AdditionalEquipment.Length; i++)
				{
					equipmentComponent.EquipItem(AdditionalEquipment[i]);
				}
			}

			// The leash centre is taken when the character wakes, i.e. at the spawn position.
			if (SetLeash)
			{
				Utils.GetOrAddComponent<LeashComponent>(characterObject);
			}

            characterObject.SetActive(true);

			// Level-ups run after activation. A ProfessionLevel of 3 calls LevelUp three times,
			// and zero or negative values skip the loop.
			for (var level = 0; level < ProfessionLevel; level++)
			{
				profComponent.LevelUp();
			}

			// The link is made both ways: the master's profession records the apprentice, and the
			// apprentice records its master. A missing description or master object is only
			// logged.
			if (InitialProfession != null && InitialProfession.IsApprenticeProfession)
			{
				var simpleDesc = Services.CharacterManager.GetSimpleCharacterDescription(characterDescription.Faction, LinkApprenticeToId);
				if (simpleDesc != null)
				{
					// Found through the object manager: a master spawned in the same pass joins the
					// character manager only at its Start, a frame later.
					var masterChar = Services.ObjectManager.GetObject(simpleDesc.ObjectId);
					if (masterChar != null)
					{
						var masterProfComponent = masterChar.GetComponent<ProfessionComponent>();
						masterProfComponent.CurrentProfession.AddApprentice(Utils.GetObjectId(characterObject));
						profComponent.CurrentProfession.SetMaster(Utils.GetObjectId(masterChar));
					}
					else
					{
						Debug.Log("Apprentice " + characterDescription.FullName + " 's master " + simpleDesc.ObjectId +
						          " does not exist");
					}
				}
				else
				{
					Debug.Log("Apprentice " + characterDescription.FullName + " has no master!");
				}
			}
			return characterObject;
		}
	}
}
