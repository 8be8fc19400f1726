using System.Collections.Generic;
using Assets.Scripts.Components.Motives;
using UnityEngine;

namespace Assets.Scripts.Components.Autonomy
{
public class AutonomyRequestParameters
{
    /// <summary>
    /// Motives used when scoring; RequiredMotives narrows the search to interactions for those
    /// motives.
    /// </summary>
    public HashSet<Motive> ScoredMotives;
    public HashSet<Motive> RequiredMotives = new HashSet<Motive>();
    /// <summary>
    /// The radius to search for things to interact with.
    /// </summary>
    public float SearchRadius = 50;

    public bool ShouldLog = true;

    /// <summary>
    /// If this field is set, only the restricted target's interactions will be considered.
    /// </summary>
    public GameObject RestrictedTarget;

    public AutonomyRequestParameters(IEnumerable<Motive> scoredMotives, float radius)
    {
        // Copied into a set so later changes to the caller's collection do not affect the request.
        ScoredMotives = new HashSet<Motive>(scoredMotives);
        SearchRadius = radius;
    }

}
}
