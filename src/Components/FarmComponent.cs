/*
 * Runs a farm whose child plots are tended one at a time through a crop's growth phases. Each
 * OnTend acts on the plot at mTendObjectIndex: it plants, harvests into the inventory, or clears a
 * withered plot, then moves to the next plot. After the last plot the farm stops being tendable.
 * It then either arms an alarm for the next phase or resets to unplanted (-1).
 * OnGrowthPhaseFinished advances the phase, redraws all plots and allows tending again. Phase,
 * tend index, alarm handle and tendable flag are persisted, and OnRestore arms the alarm again.
 */
using UnityEngine;
using Assets.Scripts.Components.Farm;
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using Assets.Scripts.Service.DateTime;

namespace Assets.Scripts.Components
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(InteractionProviderComponent))]
    public class FarmComponent : MonoBehaviour, IPersistable
    {
        private CropTuning mSelectedCrop;

        public Transform Plots;

        public bool UseDebugGrowthTime = false;

        [PersistedField]
        private int mTendObjectIndex;

        /// <summary>
        /// -1 means unplanted; plots then show no crop model.
        /// </summary>
        [PersistedField]
        public int CurrentGrowthPhase = -1;

        /// <summary>
        /// 0 means no alarm is pending. Both the harvest path and OnGrowthPhaseFinished reset it to
        /// 0.
        /// </summary>
        [PersistedField]
        private int mGrowthPhaseAlarm;

        [PersistedField]
        private bool mCanBeTended = true;
        
        public bool CanBeTended { get { return mCanBeTended; } }

        private void Awake()
        {
            // The crop comes from this object's catalog definition. If there is none, UpdatePlots
            // does nothing until SetCrop is called.
            mSelectedCrop = Services.Catalog.GetCatalogComponent<CropTuning>(gameObject);

            UpdatePlots();
        }

        public bool SetCrop(CropTuning crop)
        {
            mSelectedCrop = crop;
            UpdatePlots();
            return true;
        }

        private void UpdatePlots()
        {
            if (mSelectedCrop == null)
            {
                return;
            }
            foreach (Transform child in Plots)
            {
                mSelectedCrop.SetUpCropPlot(child.gameObject, CurrentGrowthPhase);
            }
        }

        public void OnTend(GameObject farmer)
        {
            GameObject currentObject = GetCurrentTendObject();
            // For phase -1 this is null, so canHarvest is false while the farm is unplanted.
            var growthData = mSelectedCrop.GetGrowthPhaseData(CurrentGrowthPhase);
            var canHarvest = growthData != null ? growthData.PhaseType == GrowthPhaseType.HARVESTABLE : false ;

            if (CurrentGrowthPhase < 0)
            {
                // Planting changes only this plot's model. CurrentGrowthPhase stays -1 until the
                // round reaches the last plot.
                mSelectedCrop.SetUpCropPlot(currentObject, 0);
            }
            else if (canHarvest)
            {
                Services.InventoryManager.AddItem(mSelectedCrop.CropFoodObject, mSelectedCrop.FoodStacksPerCrop);
                mSelectedCrop.SetUpCropPlot(currentObject, -1);
            }
            else if (growthData != null && growthData.PhaseType == GrowthPhaseType.WITHERED)
            {
                mSelectedCrop.SetUpCropPlot(currentObject, -1);
            }

            ++mTendObjectIndex;

            // With 4 plots, the fourth OnTend brings the index to 4 and closes the round.
            if (mTendObjectIndex >= Plots.childCount)
            {
                mCanBeTended = false;

                mTendObjectIndex = 0;
                // Closing a planting round moves the farm to phase 0.
                if (CurrentGrowthPhase < 0)
                {
                    CurrentGrowthPhase = 0;
                }

                // Null when the current phase is the last one.
                var nextGrowthPhase = mSelectedCrop.GetGrowthPhaseData(CurrentGrowthPhase + 1);

                if (nextGrowthPhase != null)
                {
                    // A harvest round resets the farm to unplanted and makes it tendable at once.
                    // It also cancels any pending growth alarm, such as the one
                    // OnGrowthPhaseFinished set for the stage after harvest.
                    if (canHarvest)
                    {
                        CurrentGrowthPhase = -1;
                        mCanBeTended = true;
                        UpdatePlots();

                        if (mGrowthPhaseAlarm != 0)
                        {
                            Services.AlarmService.CancelAlarm(mGrowthPhaseAlarm);
                            mGrowthPhaseAlarm = 0;
                        }
                    }
                    else
                    {
                        // The wait is the next phase's HoursTillNextPhase, or 0.5 when
                        // UseDebugGrowthTime is set.
                        mGrowthPhaseAlarm = Services.AlarmService.AddAlarm(gameObject, "GrowthAlarm",
                            UseDebugGrowthTime ? 0.5f : nextGrowthPhase.HoursTillNextPhase,
                                OnGrowthPhaseFinished);
                    }
                }
                else
                {
                    // With no next phase, for example a withered final stage just cleared, the
                    // farm goes back to unplanted.
                    CurrentGrowthPhase = -1;
                    mCanBeTended = true;
                    UpdatePlots();
                }
            }
        }

        /// <summary>
        /// Runs when the growth alarm fires. Only a harvestable phase that has a following phase
        /// arms a new alarm, so an unharvested crop moves on to that phase. Any other phase waits
        /// for tending, and OnTend arms the next alarm.
        /// </summary>
        public void OnGrowthPhaseFinished()
        {
            CurrentGrowthPhase++;
            mGrowthPhaseAlarm = 0;
            UpdatePlots();
            mCanBeTended = true;
            var growthData = mSelectedCrop.GetGrowthPhaseData(CurrentGrowthPhase);
            var canHarvest = growthData != null ? growthData.PhaseType == GrowthPhaseType.HARVESTABLE : false;

            if (canHarvest)
            {
                var nextGrowthPhase = mSelectedCrop.GetGrowthPhaseData(CurrentGrowthPhase + 1);
                if (nextGrowthPhase != null)
                {
                    mGrowthPhaseAlarm = Services.AlarmService.AddAlarm(gameObject, "GrowthAlarm",
                        UseDebugGrowthTime ? 0.5f : nextGrowthPhase.HoursTillNextPhase,
                            OnGrowthPhaseFinished);
                }
            }
        }

        /// <summary>
        /// The alarm queue is not saved, so the saved handle points at nothing: a restored farm
        /// that waits on growth arms its alarm again, for the whole wait of its next phase.
        /// </summary>
        private void OnRestore()
        {
            UpdatePlots();
            // Uses the next phase's data directly. That phase exists whenever a handle was saved,
            // since both places that set the alarm first check that the next phase is non-null.
            if (mGrowthPhaseAlarm != 0)
            {
                mGrowthPhaseAlarm = Services.AlarmService.AddAlarm(gameObject, "GrowthAlarm",
                    UseDebugGrowthTime ? 0.5f : mSelectedCrop.GetGrowthPhaseData(CurrentGrowthPhase + 1).HoursTillNextPhase,
                        OnGrowthPhaseFinished);
            }
        }

        /// <summary>
        /// The index wraps to 0 when it reaches the plot count, so it stays in range as long as the
        /// number of plots does not change.
        /// </summary>
        public GameObject GetCurrentTendObject()
        {
            return Plots.GetChild(mTendObjectIndex).gameObject;
        }
    }
}
