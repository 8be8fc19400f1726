using Assets.Scripts.Components.Motives;
using UnityEngine;

namespace Assets.Scripts.Components.Buff
{
public class BuffDefinition : TuningDefinitionComponent
{
    public string LocalizedName;
    public string Description;
    public Sprite Icon;
    /// <summary>
    /// Expiry is stored in game ticks derived from this many minutes.
    /// </summary>
    [Tooltip("If <=0, will not expire through time")]
    public int ExpireTimeInMinutes = 0;
    /// <summary>
    /// Re-adds beyond this count do not raise the stack count, but ReAddAction still changes the
    /// timer.
    /// </summary>
    public int MaxStacks = 1;

    public enum BuffAlignment
    {
        NEGATIVE = -1,
        NEUTRAL = 0,
        POSITIVE = 1
    }

    public BuffAlignment Alignment = BuffAlignment.NEUTRAL;

    public enum ReAddActionType
    {
        NONE,
        REFRESH_TIME,
        EXTEND_TIME
    }

    public ReAddActionType ReAddAction;

    public float ThoughtBalloonWeight = 0f;

    public StatisticComponent.StatValuePair[] AppliedStats;

    /// <summary>
    /// A try-to-solve motive is one that the sim will attempt to solve *if it can*,
    /// it does not provide the motive to the sim, just attempts to take care of it.
    /// This is useful for buffs that have a little pangs of missing certain things.
    /// </summary>
    public Motive MotiveToSolve;

    public bool AutoSolveForMotiveOnApply = false;

    public BuffInstance CreateInstance(GameObject actor)
    {
        return new BuffInstance(actor, this);
    }
}
}
