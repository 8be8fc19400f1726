/*
 * Defines several interaction definitions, each a factory that builds a nested Interaction whose
 * Run coroutine drives an actor step by step. SocialA and SocialB work as a pair: the A
 * interaction chases its target, pushes a B interaction onto the target's queue with the roles
 * swapped, and waits until B reports ready or a time-out passes before both play their animations.
 * B holds a reference to A and keeps running until A has exited or it is delinked. TendFarm loops
 * routing and animating while its farm can still be tended. ViewObject routes to a target and
 * loops an animation, and gives no score or motive changes while the target's TimeEnabledComponent
 * is disabled.
 */
using System.Collections;
using Assets.Scripts.Animation;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Professions;
using Assets.Scripts.Components.Routing;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using UnityEngine;

namespace Assets.Scripts.Interactions.Definitions
{
  public class SocialA : InteractionDefinition
  {

    /// <summary>
    /// Definition used to build the B interaction; Run dereferences it whenever CanTargetRespond is
    /// true and the target has a queue, so it must be set then.
    /// </summary>
    public SocialB SocialBDefinition;
    public Interaction.InteractionPriority SocialBPushPriority = Interaction.InteractionPriority.SOCIAL_RESPONSE;
    /// <summary>
    /// Game minutes A waits for B to become ready; Run converts this to ticks with
    /// kMillisecondsPerMinute.
    /// </summary>
    public int WaitForResponseTimeOutMinutes = 5;
    /// <summary>
    /// When true, A exits with LINKED_INTERACTION_FAILED if B cannot be queued or is not ready by
    /// the deadline; when false, A plays its animation alone.
    /// </summary>
    public bool RequireTargetToRespond = true;

    protected override Interaction CreateInteractionInstance()
    {
      return new SocialAInteraction();
    }

    public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
    {
      // Rejects only self-targeting; any other pair passes.
      return actor != target;
    }

    public class SocialAInteraction : Interaction
    {
      private InteractionQueueComponent mTargetInteractionQueue;
      private SocialB.SocialBInteraction mPushedInteractionB;
      /// <summary>
      /// Absolute deadline in GameTicksElapsed units, set just before B is pushed.
      /// </summary>
      private long mTimeOutTime;

      public SocialAInteraction()
      {
      }

      public bool IsTargetInteractionBReady()
      {
        // Wait predicate for Run: the wait ends when B has reached its spot or the deadline
        // passes, whichever comes first; it must only be polled while mPushedInteractionB is
        // non-null.
        if (this.mPushedInteractionB.IsReady || Services.DateTime.GameTicksElapsed > this.mTimeOutTime)
          return true;
        return false;
      }

      public override IEnumerator Run()
      {
        float stopDistance = 3f;
        RouteToMovingDestinationPlanner movingTargetPlanner = new RouteToMovingDestinationPlanner();
        // With stopDistance 3 the actor stops anywhere between 2 and 4 units from the moving
        // target.
        movingTargetPlanner.ChaseDestination(this.Target, stopDistance - 1f, stopDistance + 1f);
        yield return movingTargetPlanner.ExecuteRoute(this, this.mActorRoutingComponent, this.InteractionDefinition.Tuning.RoutingReserve);
        if (this.HasAnyExitReason)
        {
          yield break;
        }

				SocialA defA = (this.InteractionDefinition as SocialA);
				this.mTargetInteractionQueue = this.Target.GetComponent<InteractionQueueComponent>();

        if (this.CanTargetRespond())
        {
          // With the default 5 minutes, the deadline is the current tick count plus 5 ×
          // kMillisecondsPerMinute.
          this.mTimeOutTime = Services.DateTime.GameTicksElapsed + defA.WaitForResponseTimeOutMinutes * TimeConstants.kMillisecondsPerMinute;
          if (this.mTargetInteractionQueue != null)
          {
						// Actor and target are swapped, so B's actor is A's target and B routes
						// toward A's actor.
						InteractionData interactionData = new InteractionData(this.Target, this.Actor, defA.SocialBPushPriority);
						this.mPushedInteractionB = defA.SocialBDefinition.CreateAndSetupInstance(interactionData) as SocialB.SocialBInteraction;
            // Link comes before Add so B already knows its master when queued; a refused Add nulls
            // the reference, which the check below treats as failure.
            this.mPushedInteractionB.Link(this);
            if (!this.mTargetInteractionQueue.Add(this.mPushedInteractionB))
              this.mPushedInteractionB = null;
          }
        }
        // Fails without waiting when a response is required but none was queued, including when
        // CanTargetRespond returned false.
        if (defA.RequireTargetToRespond && this.mPushedInteractionB == null)
        {
          this.AddExitReason(Interaction.ExitReason.LINKED_INTERACTION_FAILED);
          yield break;
        }

        else
        {
          if (this.mPushedInteractionB != null)
            yield return new UnityEngine.WaitUntil(new System.Func<bool>(this.IsTargetInteractionBReady));
          // After the wait, a B that is still not ready means the deadline passed.
          if (defA.RequireTargetToRespond 
            && (this.mPushedInteractionB == null 
                || !this.mPushedInteractionB.IsReady))
          {
            this.AddExitReason(ExitReason.LINKED_INTERACTION_FAILED);
            yield break;
          }

          else
          {
            // The same handler receives the trigger from both sides' animations.
            this.AddAnimationCallback(this.GetAnimationTriggerId(), new AnimEventTrigger.AnimationEventCallback(this.OnSocialEvent));
            if (this.mPushedInteractionB != null)
              this.mPushedInteractionB.AddAnimationCallback(this.GetAnimationTriggerId(), new AnimEventTrigger.AnimationEventCallback(this.OnSocialEvent));
            if (!this.HasAnyExitReason)
            {
              // B's animation starts without yielding so both play together while A's is awaited;
              // a B that timed out in the optional case is not animated.
              if (this.mPushedInteractionB != null && this.mPushedInteractionB.IsReady)
                this.mPushedInteractionB.PlayAnimationNoYield(this.GetBAnimationName());
              yield return this.PlayAnimation(this.GetAnimationName());
            }
            // Both end hooks run even when an exit reason skipped the animations.
            this.OnSocialEnd();
            if (this.mPushedInteractionB != null)
              this.mPushedInteractionB.OnSocialEnd();
          }
        }
      }

      protected virtual int GetAnimationTriggerId()
      {
        return 101;
      }

      protected virtual string GetBAnimationName()
      {
        return "BeAttacked_OneShot";
      }

      protected virtual string GetAnimationName()
      {
        return "Attack_OneShot";
      }

      /// <summary>
      /// Returning false skips pushing B; with RequireTargetToRespond set, A then fails at once.
      /// </summary>
      protected virtual bool CanTargetRespond()
      {
        return true;
      }

      protected virtual void OnSocialEvent(int eventId)
      {
      }

      protected virtual void OnSocialEnd()
      {
      }
    }
  }

  //  B side of a social interaction.
  //  The interaction routes to face the A side actor, then waits
  //  until the A interaction finishes.
  public class SocialB : InteractionDefinition
  {
    protected override Interaction CreateInteractionInstance()
    {
      return new SocialBInteraction();
    }

    public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
    {
      return true;
    }

    public class SocialBInteraction : Interaction
    {
      private Interaction mMasterInteraction;
      private bool mIsReady;
      private float mRouteStoppingDistance = 3f;

      public SocialBInteraction()
      {
      }

      public void Link(Interaction master)
      {
        this.mMasterInteraction = master;
      }

      public void SetRouteStoppingDistance(float distance)
      {
        this.mRouteStoppingDistance = distance;
      }

      public void DeLink()
      {
        this.mMasterInteraction = null;
      }

      public bool IsMasterInteractionFinished()
      {
        // A null master covers both DeLink and a B that was never linked, so B's final wait then
        // ends at once.
        if (this.mMasterInteraction == null || this.mMasterInteraction.State == InteractionState.EXITED)
          return true;

        return false;
      }

      public bool IsReady
      {
        get
        {
          return this.mIsReady;
        }
      }

      public override IEnumerator Run()
      {
        float stoppingDistance = this.mRouteStoppingDistance;
        // With the default distance 3, B stops between 2.5 and 3.5 units from A's actor, facing
        // it.
        yield return this.RouteTurnToFace(this.Target, (stoppingDistance - 0.5f), (stoppingDistance + 0.5f));
        if (this.HasAnyExitReason)
        {
          yield break;
        }

        // Set only after a successful route; if routing exits, IsReady stays false and A waits out
        // its deadline.
        this.mIsReady = true;
        yield return new UnityEngine.WaitUntil(new System.Func<bool>(this.IsMasterInteractionFinished));
        // Drops the master reference so the finished B holds no link to A.
        this.mMasterInteraction = null;
      }

      public virtual void OnSocialEnd()
      {
      }
    }
  }

	public class TendFarm : InteractionDefinition
	{
		public override Sprite GetIcon(InteractionData data)
		{
			return GlobalGameData.Tuning.InteractionIconBuild;
		}

		public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
		{
			FarmComponent farm = target.GetComponent<FarmComponent>();
			// A missing or untendable farm makes the interaction unavailable regardless of
			// profession.
			if (farm == null || !farm.CanBeTended) 
				return false;

			return CanPerformActivity(actor, ProfessionActivity.TendFarm);
		}

		protected override Interaction CreateInteractionInstance()
		{
			return new TendFarmInteraction();
		}

		private class TendFarmInteraction : Interaction
		{
			public TendFarmInteraction()
			{
			}

			public override IEnumerator Run()
			{
				FarmComponent farm = this.Target.GetComponent<FarmComponent>();

				// CanBeTended is rechecked each pass, so the loop ends once the farm becomes
				// untendable; the exit checks let a cancel stop it between steps.
				while (farm.CanBeTended)
				{
					if (this.HasAnyExitReason)
					{
						yield break;
					}

					yield return this.RouteTurnToFace(farm.GetCurrentTendObject());
					if (this.HasAnyExitReason)
					{
						yield break;
					}

					yield return this.PlayAnimation("ChopTree");
					this.ApplyMotiveChanges();
					farm.OnTend(this.Actor);
				}
			}
		}
	}

  //  ViewObject makes characters go to a specific target
  //  and stare at it in an idle animation or a given one.
  //  
  public class ViewObject : InteractionDefinition
  {

    public int ViewTime = 10;
    public int AnimationToPlay;
    public bool RequireRoute;

    public ViewObject()
    {
    }

    public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
    {
      return true;
    }

    public override float GetScoreMultiplier(InteractionData data)
    {
      TimeEnabledComponent component = data.Target.GetComponent<TimeEnabledComponent>();
      // A disabled time-enabled target scores zero; targets without the component keep the base
      // score.
      if (component != null && !component.IsEnabled())
        return 0.0f;
      return base.GetScoreMultiplier(data);
    }

    protected override Interaction CreateInteractionInstance()
    {
      return new ViewObjectInteraction();
    }

    private class ViewObjectInteraction : Interaction
    {
      public ViewObjectInteraction()
      {
      }

      public override IEnumerator Run()
      {
        ViewObject def = this.InteractionDefinition as ViewObject;
        if (def.RequireRoute)
        {
          yield return this.RouteTurnToFace(this.Target);
        }
        // Checked even when no route was taken, so an exit reason already set stops the
        // interaction before looping.
        if (this.HasAnyExitReason)
          yield break;
        int viewTime = def.ViewTime;
        // Zero means no custom animation, and Animation_int is left unchanged.
        if (def.AnimationToPlay != 0)
          this.SetAnimInt("Animation_int", def.AnimationToPlay);
        yield return this.DoLoop(viewTime, ExitReason.DEFAULT, null);
      }

      protected override void ApplyMotiveChanges()
      {
        TimeEnabledComponent component = this.Target.GetComponent<TimeEnabledComponent>();
        // Motive changes are withheld while the target is disabled, matching the zero score.
        if (component == null || component.IsEnabled())
          base.ApplyMotiveChanges();
      }
    }
  }
}
