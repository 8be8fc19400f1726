/*
 * Tracks one buff applied to an actor: an expiry time in game ticks taken from the definition's
 * minutes, a stack count capped at MaxStacks, and the stat modifiers the buff adds. The owning
 * BuffComponent creates it through BuffDefinition.CreateInstance, calls OnAdd once after storing
 * it, calls OnReAdd when the same definition is added again, polls IsExpired, and calls OnRemove
 * after dropping it.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Components.Stats;
using UnityEngine;
using Assets.Scripts.Service;

namespace Assets.Scripts.Components.Buff
{
public class BuffInstance
{
    protected GameObject mActor;

    public BuffInstance(GameObject actor, BuffDefinition definition)
    {
        Definition = definition;
        mActor = actor;
        // Expiry stays 0 unless the duration is positive, and IsExpired reads 0 as never expiring.
        if (definition.ExpireTimeInMinutes > 0)
        {
            // A 60-minute buff expires at the current elapsed ticks plus 60 times
            // kMillisecondsPerMinute.
            mExpireTime = Services.DateTime.GameTicksElapsed + definition.ExpireTimeInMinutes * Service.DateTime.TimeConstants.kMillisecondsPerMinute;
        }
    }

    public BuffDefinition Definition { get; private set; }

    private long mExpireTime = 0;
    private List<StatModifier> mStatModifications;

    public long ExpireTime
    {
        get { return mExpireTime; }
    }

    private int mStacks = 1;

    private long Stacks
    {
        get { return mStacks; }
    }

    public void TryToSolve()
    {
        // Nothing is attempted when MotiveToSolve is UNKNOWN, when the actor's current interaction
        // already satisfies the motive, or when the actor has no AutonomyComponent.
        if (Definition.MotiveToSolve != Motives.Motive.UNKNOWN)
        {
            if (!Utils.CurrentInteractionSatisfiesMotive(mActor, Definition.MotiveToSolve))
            {
                var autonomy = mActor.GetComponent<AutonomyComponent>();
                if (autonomy != null)
                {
                    autonomy.TrySolveForMotive(Definition.MotiveToSolve);
                }
            }
        }
    }

    public void OnAdd()
    {
        var stats = mActor.GetComponent<StatisticComponent>();
        // Without a StatisticComponent or applied stats, mStatModifications stays null, so
        // OnRemove has nothing to undo.
        if (stats != null && Definition.AppliedStats != null && Definition.AppliedStats.Length > 0)
        {
            mStatModifications = new List<StatModifier>();
            foreach (var stat in Definition.AppliedStats)
            {
                // Each modifier is created without being applied, and a single ApplyModifiers call
                // after the loop applies them all. A stat the owner lacks is logged and skipped.
                var modifier = stats.CreateModifierNoApply(stat.Type);
                if (modifier != null)
                {
                    modifier.ModType = StatModifier.ModificationType.ADD;
                    modifier.ModifierValue = stat.BaseValue;
                    mStatModifications.Add(modifier);
                }
                else
                {
                    Debug.Log("Could not apply stat " + stat.Type + " because owner doesn't have that stat");
                }
            }
            stats.ApplyModifiers();
        }

        if (Definition.AutoSolveForMotiveOnApply)
        {
            TryToSolve();
        }
    }

    public void OnReAdd()
    {
        // With MaxStacks 1, the count stays at 1. Re-adding leaves the stat modifiers created in
        // OnAdd unchanged.
        if (mStacks < Definition.MaxStacks)
        {
            mStacks++;
        }

        // A buff that never expires (no positive expiry time) keeps its zero marker.
        switch (Definition.ExpireTimeInMinutes > 0 ? Definition.ReAddAction : BuffDefinition.ReAddActionType.NONE)
        {
            case BuffDefinition.ReAddActionType.EXTEND_TIME:
                // EXTEND_TIME adds a full duration to the current expiry, e.g. 30 minutes
                // remaining plus a 60-minute buff leaves 90.
                mExpireTime += Definition.ExpireTimeInMinutes * Service.DateTime.TimeConstants.kMillisecondsPerMinute;
                break;
            // REFRESH_TIME restarts the full duration from now, so 30 minutes remaining on a
            // 60-minute buff becomes 60.
            case BuffDefinition.ReAddActionType.REFRESH_TIME:
                mExpireTime = Services.DateTime.GameTicksElapsed + Definition.ExpireTimeInMinutes * Service.DateTime.TimeConstants.kMillisecondsPerMinute;
                break;
        }
    }

    public void OnRemove()
    {
        if (mStatModifications != null)
        {
            foreach (var mod in mStatModifications)
            {
                mod.RemoveFromOwner();
            }
            // Clearing the list means a second OnRemove call removes nothing.
            mStatModifications = null;
            var stats = mActor.GetComponent<StatisticComponent>();
            stats.ApplyModifiers();
        }
    }

    public bool IsExpired()
    {
        if (mExpireTime == 0)
        {
            return false;
        }
        // A buff counts as expired from the tick that equals its expiry.
        return Services.DateTime.GameTicksElapsed >= mExpireTime;
    }

    public string GetTooltip()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("<b>" + Definition.LocalizedName + "</b><br>");
        builder.Append(Definition.Description);
        if (Definition.AppliedStats != null && Definition.AppliedStats.Length > 0)
        {
            builder.Append("<br>");
            foreach (var stat in Definition.AppliedStats)
            {
                // The sign is written separately and the magnitude uses Math.Abs, so -5 shows as
                // "-5", 5 as "+5" and 0 as "+0".
                var sign = (stat.BaseValue < 0) ? '-' : '+';
                builder.Append("<br>" + stat.Type + " " + sign + Math.Abs(stat.BaseValue));
            }
        }

        return builder.ToString();
    }
}
}
