/*
 * Tracks town popularity and the population limit, and offers batches of applicant character ids
 * twice a day through self-renewing alarms. The applicant count depends on which popularity band
 * the town is in. Accepting an applicant spawns that character at the entrance and queues the
 * go-to-town interaction for it, but only while player faction members number fewer than the
 * population limit. Changes to popularity or to the limit fire global events.
 */
using System.Collections.Generic;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Autonomy;
using Assets.Scripts.Interactions;
using Assets.Scripts.Service.DateTime;
using Assets.Scripts.Service.Events;
using Assets.Scripts.Service.Persistence;

using UnityEngine;
using System;

namespace Assets.Scripts.Service
{
    public class TownManager : MonoBehaviour, IPersistable, IService
    {
        /// <summary>
        /// One applicant count per popularity band, and the array length sets the number of bands.
        /// An empty array produces index -1 in OnNewApplicantTimer.
        /// </summary>
        public int[] TownApplicationsPerPopularityLevel;
        public Transform EntranceExitPoint;

        public int StartingPopularity = 20;
        public int NewApplicantHour1 = 8;
        public int NewApplicantHour2 = 16;

        public int MaxPopularity = 100;

        [PersistedField]
        private float mPopularity;
        [PersistedField]
        public List<int> CurrentApplicants = new List<int>();
        /// <summary>
        /// Not saved, and starts at 0: each finished building adds its Housing on every load
        /// (BuildingComponent.OnCompleted).
        /// </summary>
        private int mPopulationLimit = 0;

        public int MaxPopulationForLevel = 50;
        public float Popularity
        {
            get { return this.mPopularity; }
        }

        public int PopulationLimit
        {
            get { return this.mPopulationLimit;  }
        }
        /**
         * IService Implementation
         */
        public void ServiceInit()
        {
        }

        /// <summary>
        /// The alarms are set on every start, including after a restore, because they are not part
        /// of the saved fields.
        /// </summary>
        public void ServiceStart()
        {
            if (!Services.Persistence.IsRestore)
            {
                mPopularity = StartingPopularity;
            }
            Services.AlarmService.SetAlarmForTime(this.gameObject, "New Town Applicants Time 1", NewApplicantHour1, new AlarmCallback(OnNewApplicantTimer1));
            Services.AlarmService.SetAlarmForTime(this.gameObject, "New Town Applicants Time 2", NewApplicantHour2, new AlarmCallback(OnNewApplicantTimer2));
        }

        public void ChangePopularity(float popularityChange)
        {
            // The value is clamped to the range 0 to MaxPopularity. The event fires even when
            // clamping leaves the value unchanged.
            this.mPopularity = Mathf.Clamp(this.mPopularity + popularityChange, 0, this.MaxPopularity);

            Services.EventsManager.TriggerEvent(GlobalEventType.kPopularityChanged, null);
        }

        /// <summary>
        /// After generating applicants, this re-arms the same alarm name at the same hour for the
        /// next day. OnNewApplicantTimer2 does the same for its own alarm.
        /// </summary>
        public void OnNewApplicantTimer1()
        {
            OnNewApplicantTimer(isMorning : true);
            Services.AlarmService.SetAlarmForTime(this.gameObject, "New Town Applicants Time 1", NewApplicantHour1, new AlarmCallback(OnNewApplicantTimer1));
        }

        public void OnNewApplicantTimer2()
        {
            OnNewApplicantTimer(isMorning : false);
            Services.AlarmService.SetAlarmForTime(this.gameObject, "New Town Applicants Time 2", NewApplicantHour2, new AlarmCallback(OnNewApplicantTimer2));
        }

        private void OnNewApplicantTimer(bool isMorning)
        {
            if (isMorning)
            {
                //Skip the first day
                if (Services.DateTime.GetFormattedDate().Days == 0)
                {
                    return;
                }
            }
            // Example: with popularity 45, MaxPopularity 100 and 5 bands, floor(0.45 × 5) = 2. At
            // popularity 100 the formula gives 5, which Math.Min caps at 4.
            int numRankings = TownApplicationsPerPopularityLevel.Length;
            int rankingIndex = Math.Min(Mathf.FloorToInt(this.mPopularity / MaxPopularity * numRankings) , numRankings - 1);
            // Each band's count is split in half between the two timers. A count of 7 gives 3.5,
            // so the morning batch gets floor(3.5) = 3 and the evening batch gets ceil(3.5) = 4,
            // for 7 in total. No morning batch is produced on day 0.
            float numApplicants = TownApplicationsPerPopularityLevel[rankingIndex] / 2f;
            int numApplicantsToGenerate = isMorning ? Mathf.FloorToInt(numApplicants) : Mathf.CeilToInt(numApplicants);
            // Replaces the whole list, so applicants not accepted from the previous batch are
            // dropped.
            CurrentApplicants = Services.CharacterManager.GetUnusedSimpleCharacterDescriptions(Services.Factions.PlayerFactionType, numApplicantsToGenerate);
        }

        // Ability to accept more townspeople available if the faction current number of players is less than population limit
        public bool CanTownAcceptApplicants()
        {
            int numPlayerMembers = Services.Factions.GetFactionMemberCount(FactionManager.FactionType.PLAYER);
            return numPlayerMembers < this.mPopulationLimit;
        }

        // Spawn accepted town member and send him to the town via interaction queue
        // town member is given the GoToTownInteraction
        public void AcceptTownApplicant(int id)
        {
            // Once an id is spawned it is removed from the list, so a repeated call with the same
            // id does nothing.
            if (!CanTownAcceptApplicants()) { return; }
            if (CurrentApplicants.Contains(id))
            {
                GameObject newTownPerson = Services.CharacterManager.SpawnCharacter(id, EntranceExitPoint.position, EntranceExitPoint.rotation);
                CurrentApplicants.Remove(id);
                InteractionData interactionData = new InteractionData(newTownPerson, newTownPerson, Interaction.InteractionPriority.AUTONOMY);
                InteractionQueueComponent queue = newTownPerson.GetComponent<InteractionQueueComponent>();
                queue.Add(GlobalGameData.Tuning.GoToTownInteraction.CreateAndSetupInstance(interactionData));

            }
        }

        public void ModifyPopulationLimit(int change)
        {
            // The value is clamped to the range 0 to MaxPopulationForLevel. The event fires even
            // when the value does not change.
            this.mPopulationLimit = Mathf.Clamp(this.mPopulationLimit + change, 0, this.MaxPopulationForLevel);

            Services.EventsManager.TriggerEvent(GlobalEventType.kPopulationLimitChanged, null);
        }
    }
}
