using System;
using Assets.Scripts.Interactions;
using System.Collections.Generic;
using Assets.Scripts.Components.Interactions;

namespace Assets.Scripts.Components.Autonomy
{
/// <summary>
/// Part of the autonomy planning system. We package data about an interaction
/// and a definition.
/// </summary>
public class InteractionDefData : IComparable
{
    public InteractionDefinition Def;
    public InteractionData Data;
    public List<InteractionData> AdditionalData;
    public float Score;

    public InteractionDefData(InteractionDefinition def, InteractionData data)
    {
        Def = def;
        Data = data;
        Score = 0;
    }

    public int CompareTo(object obj)
    {
        var other = obj as InteractionDefData;

        // normally we would pick the larger object for sorting in ascending order,
        // however, we want descending order so higher scores get priority.
        return other.Score.CompareTo(Score);
    }

    /// <summary>
    /// if the data has not been invalidated, queue the interaction on it.
    /// </summary>
    public void QueueInteractionOnData()
    {
        // Invalid primary data cancels the whole queue; invalid additional data is only dropped,
        // and the primary always comes first.
        if (Data != null && Data.IsStillValid())
        {
            var allTargets = new List<InteractionData>();
            allTargets.Add(Data);
            if (AdditionalData != null)
            {
                foreach (var additionalData in AdditionalData)
                {
                    if (additionalData.IsStillValid())
                    {
                        allTargets.Add(additionalData);
                    }
                }
            }
            Def.Queue(allTargets);
        }
    }
}
}
