using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Assets.Scripts.Service.Persistence;
using UnityEngine;
using Assets.Scripts.Components.Autonomy;
using Assets.Scripts.Components.Interactions;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Components.Stats;
using Assets.Scripts.HelperClasses;
using Assets.Scripts.Interactions;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using UnityEngine.Profiling;

namespace Assets.Scripts.Components
{
[DisallowMultipleComponent]
[RequireComponent(typeof(InteractionQueueComponent))]
[RequireComponent(typeof(RoutingComponent))]
[RequireComponent(typeof(BuffComponent))]
[RequireComponent(typeof(PostureComponent))]
[RequireComponent(typeof(ProfessionComponent))]
[RequireComponent(typeof(MotiveComponent))]
public class AutonomyComponent : MonoBehaviour, IPersistable
{
    public const float MotiveSolveRadius = 150f;
    public const float kMaxBestScoreDifferenceForConsideration = 5f;
    public const float kPostureNotSatisfiesMultiplier = 0.8f;

    /// <summary>
    /// The radius to ping for interaction providers. All interaction providers
    /// check if *they* can interact with the attached interaction queue's object.
    /// If they can, we create an interaction and queue it up.
    /// </summary>
    public float AutonomyPingRadius = 50;
    public float LastUserDirectedPosPingRadius = 20;
    public float LastUserDirectedPosMaxDistance = 200;

    public bool DisableInFogOfWar;

    [ReadOnly]
    [PersistedField]
    public InteractionDefinition LastUserDirectedCommand;

    private InteractionQueueComponent mInteractionQueue;
    private MotiveComponent mMotiveComponent;

    [ReadOnly]
    [PersistedField]
    public SerializedVector LastUserDirectedLocation = new SerializedVector(Vector3.zero);


    private StringBuilder mDebugAutonomyVisualizerData = new StringBuilder();
    public String DebugAutonomyVisualizerData
    {
        get
        {
            return mDebugAutonomyVisualizerData.ToString();
        }
    }

    /// <summary>
    /// When the object is selected and has a registered agent.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, AutonomyPingRadius);
    }

    /// <summary>
    /// Awake this instance.  Caches the InteractionQueue and the MotiveComponent.
    /// </summary>
    private void Awake()
    {
        mInteractionQueue = GetComponent<InteractionQueueComponent>();
        mMotiveComponent = GetComponent<MotiveComponent>();
    }

    public void OnUserQueuedCommand(InteractionDefinition command, InteractionData data)
    {
        LastUserDirectedCommand = command;
        LastUserDirectedLocation.SetVector(data.ClickedPoint);
    }

    public void OnInteractionQueueEmpty()
    {
        Services.AutonomyScheduler.Schedule(this);
    }

    /// <summary>
    /// Runs the autonomy for given desires.
    /// </summary>
    /// <returns>
    /// Returns the interaction with the highest score. This can be null.
    /// </returns>
    public Interaction RunAutonomyForDesires(AutonomyRequestParameters parameters, Interaction.InteractionPriority priority)
    {
        // Candidate colliders come either from physics overlaps around the actor and the last
        // user-directed point, or from the restricted target alone.
        List<Collider> colliders;
        if (parameters.RestrictedTarget == null)
        {
            var pos = transform.position;
            colliders = new List<Collider>(Physics.OverlapSphere(pos, parameters.SearchRadius, Utils.LayersMasks.GameObject));
            // A carried object may sit outside the physics layer or radius, so it is added
            // explicitly to stay a candidate.
            var carriedObject = Postures.CarryPosture.GetCarriedObject(gameObject);
            if (carriedObject != null)
            {
                colliders.Add(carriedObject.GetComponent<Collider>());
            }

            var motivePos = LastUserDirectedLocation.GetUnityVector();
            // A zero vector means no user-directed location was recorded; the extra ping only runs
            // when that point is within LastUserDirectedPosMaxDistance of the actor.
            if (motivePos != Vector3.zero && Vector3.Distance(pos, motivePos) < LastUserDirectedPosMaxDistance)
            {
                // Objects found by both spheres are listed once.
                colliders.AddRange(Physics.OverlapSphere(motivePos, LastUserDirectedPosPingRadius,
                    Utils.LayersMasks.GameObject).Except(colliders));
            }
        }
        else
        {
            colliders = new List<Collider>();
            colliders.Add(parameters.RestrictedTarget.GetComponent<Collider>());
        }

        // Starts below zero so the first positive score always becomes the best; only scores above
        // zero are kept.
        var bestScore = -1f;
        var interactions = new List<InteractionDefData>();
        // get interactions for nearby objects
        foreach (var collider in colliders)
        {
            var interactionObject = collider.gameObject;

            var provider = InteractionProviderComponent.GetInteractionProvider(interactionObject);
            if (provider != null)
            {
                // The provider may sit on a parent or other object, so the target becomes the
                // provider's object rather than the hit collider.
                interactionObject = provider.gameObject;
                var interactionData = new InteractionData(gameObject, interactionObject, priority);
                var passingInteractions = provider.GetPassingInteractions(interactionData);
                foreach (var passingInteraction in passingInteractions)
                {
					float score = passingInteraction.GetScore(interactionData, parameters, this, mMotiveComponent);

                    if (score > 0)
                    {
                        if (score > bestScore)
                        {
                            bestScore = score;
                        }
                        // we'll pick from the interactions randomly?
                        var iData = new InteractionDefData(passingInteraction, interactionData);
                        iData.Score = score;
                        interactions.Add(iData);
                    }
                }
            }
        }

        // we only want to queue interactions that are 'close' to the highest pick
        if (bestScore > 0)
        {
            // sort the interactions by scores from highest to lowest
            interactions.Sort();

            if (parameters.ShouldLog)
            {
                mDebugAutonomyVisualizerData = new StringBuilder();
                var time = Services.DateTime.GetFormattedDate();

                var status = "day: " + time.Days + " " + time.Hours + ":" + time.Minutes;

                mDebugAutonomyVisualizerData.AppendLine(status);
                for (int i = 0; i < interactions.Count; i++)
                {
                    mDebugAutonomyVisualizerData.AppendLine(interactions[i].Def.name + " : " +
                                                             interactions[i].Data.Target.name + "(" + Utils.GetObjectId(interactions[i].Data.Target) + ") = " + interactions[i].Score);
                }
            }

            // we're going to use some filtering to help narrow down the selected choices
            var bestInteractions = new List<InteractionDefData>();
            float totalScore = 0;
            for (int i = 0; i < interactions.Count; i++)
            {
                var interactionData = interactions[i];
                // With best 12, scores 10 and 7.5 pass (diff 2 and 4.5) but 7 does not (diff 5),
                // and the loop stops there.
                if (bestScore - interactionData.Score < kMaxBestScoreDifferenceForConsideration)
                {
                    bestInteractions.Add(interactionData);
                    totalScore += interactionData.Score;
                }
                else
                {
                    break;
                }
            }

            // now pick randomly between them, weighted by their scores
            var selection = UnityEngine.Random.Range(0f, totalScore);
            float selectionScore = 0;
            // Defaults to the top entry in case float rounding leaves the running sum just under
            // the roll.
            InteractionDefData selected = interactions[0];
            for (int i = 0; i < bestInteractions.Count; i++)
            {
                var interactionData = bestInteractions[i];
                selectionScore += interactionData.Score;
                if (selectionScore >= selection)
                {
                    selected = interactionData;
                    break;
                }
            }

            var interaction = selected.Def.CreateAndSetupInstance(selected.Data);
            // have to set this before queueing it to allow queue items to examine it
            interaction.AutonomyScore = selected.Score;
            return interaction;
        }

        return null;
    }

    /// <summary>
    /// Pings the objects that have registered agents and have neeed attributes
    /// </summary>
    public void Ping()
    {
        // Do not do anything if Fog Of War is enabled and object is covered by it
        if (DisableInFogOfWar && Services.FogOfWar.IsInCompleteFog(transform.position))
        {
            return;
        }

        var motives = mMotiveComponent.GetMotiveTypes();
        var autoParams = new AutonomyRequestParameters(motives, AutonomyPingRadius);
        var interaction = RunAutonomyForDesires(autoParams, Interaction.InteractionPriority.AUTONOMY);
        if (interaction != null)
        {
            mInteractionQueue.Add(interaction);
        }
    }
    
    /// <summary>
    /// Does nothing unless the character has this motive; the search uses the larger
    /// MotiveSolveRadius and requires the given motive.
    /// </summary>
    public void TrySolveForMotive(Motive motive)
    {
        if (mMotiveComponent.HasMotive(motive))
        {
            var motives = mMotiveComponent.GetMotiveTypes();
            var autoParams = new AutonomyRequestParameters(motives, MotiveSolveRadius);
            // Logging is off so a motive-driven search does not overwrite the debug visualizer
            // text from the regular ping.
            autoParams.ShouldLog = false;
            autoParams.RequiredMotives.Add(motive);
            var interaction = RunAutonomyForDesires(autoParams, Interaction.InteractionPriority.FULFILL_NEEDS);
            if (interaction != null)
            {
                mInteractionQueue.Add(interaction);
            }
        }
    }

    /// <summary>
    /// Returns a transition between this players postures that can satisify the interaction.
    /// </summary>
    /// <param name="interaction"></param>
    /// <returns></returns>
    public Interaction GetTransitionForInteraction(Interaction interaction)
    {
		GameObject actor = interaction.Actor;
		GameObject target = interaction.Target;
		PostureComponent pc = actor.GetComponent<PostureComponent>();
		Postures.Posture posture = pc.CurrentPosture;
        // best case scenario if the interaction can play with standing
        var possibilities = new List<InteractionDefData>();
        var autoParams = new AutonomyRequestParameters(mMotiveComponent.GetMotiveTypes(), AutonomyPingRadius);
            autoParams.ShouldLog = false;

        var standing = posture.GetTransitionToStanding();

        if (interaction.InteractionDefinition.StandingSatisfiesInteraction(interaction.Data) && standing != null)
        {
            var idData = new InteractionDefData(standing.InteractionDefinition, standing.Data);
			idData.Score = idData.Def.GetScore(idData.Data, autoParams, this, mMotiveComponent);
            possibilities.Add(idData);
        }

        var allowedPostures = interaction.InteractionDefinition.Tuning.AllowedPostures;
        // An interaction with no allowed postures is treated as allowing plain standing with no
        // stipulation.
        if (allowedPostures == null || allowedPostures.Length <= 0)
        {
            allowedPostures = new AllowedPosture[1];
            allowedPostures[0] = new AllowedPosture();
            allowedPostures[0].PostureType = Postures.PostureType.STANDING;
            allowedPostures[0].Stipulation = Postures.PostureStipulation.NONE;
        }
        // next best is facing the target if they will be able to use the interaction
        if (target != null && target != actor)
        {
            // if it has an interaction provider interactions we want to score
            var provider = InteractionProviderComponent.GetInteractionProvider(target);
            if (provider != null)
            {
                target = provider.gameObject;
                foreach (var offeredInteraction in provider.Interactions)
                {

                    foreach (var allowedPosture in allowedPostures)
                    {
                        if (!offeredInteraction.ProvidesPosture(allowedPosture))
                        {
                            continue;
                        }

                        var interactionData = new InteractionData(actor,
                            target, Interaction.InteractionPriority.POSTURE_TRANSITION);
                        var canTest = offeredInteraction.ComprehensiveTest(interactionData);
                        if (!canTest)
                        {
                            continue;
                        }
                        var idData = new InteractionDefData(offeredInteraction, interactionData);
						idData.Score = idData.Def.GetScore(idData.Data, autoParams, this, mMotiveComponent);
                        possibilities.Add(idData);
                        // One candidate per offered interaction: stop at the first allowed posture
                        // it can provide.
                        break;
                    }
                }
            }
        }

        if (possibilities.Count > 0)
        {
            possibilities.Sort();
            var best = possibilities[0];

            var useOriginalInteraction = false;
            if (standing != null && best.Def == standing.InteractionDefinition)
            {
                useOriginalInteraction = true;
            }

            // When standing wins, the existing standing transition instance is reused instead of
            // building a new one.
            var interationInstance = useOriginalInteraction
                ? standing
                : best.Def.CreateAndSetupInstance(best.Data);
            interationInstance.AutonomyScore = best.Score;

            var finalInteraction = interationInstance;

            // this is a check to see if the object requires standing to fulfill the interaction,
            // we want to force the character to stand before they use it.
            if (!useOriginalInteraction && best.Def.RequiresStanding(best.Data) && posture.Tuning.PostureType != Postures.PostureType.STANDING)
            {
                finalInteraction = standing;
            }

            return finalInteraction;
        }

        return null;
    }
}
}
