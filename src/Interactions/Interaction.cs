using Assets.Scripts.Animation;
using Assets.Scripts.Components;
using Assets.Scripts.Components.Interactions;
using Assets.Scripts.Components.Motives;
using Assets.Scripts.Components.Routing;
using Assets.Scripts.Service;
using Assets.Scripts.Service.DateTime;
using Assets.Scripts.HelperClasses;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Interactions
{
    /// <summary>
    /// Base class for one queued action an actor performs on a target. It owns the actor's route
    /// planner and the target reservation while it runs, and it is the object registered in the
    /// target's reference list.
    /// </summary>
    public abstract class Interaction : RoutePlanner.IRoutePlanOwner, ReferenceListComponent.IReferer
    {
        public delegate void LoopCallback(float elapsedTime);

        //--------------------------------------------------
        // Static Members
        //--------------------------------------------------
        private static int kNextInteractionId = 1;

        //--------------------------------------------------
        // Public Enums
        //--------------------------------------------------
        public enum InteractionPriority
        {
            NONE                    = 0,
            IDLE                    = 1,
            REACTION                = 2,
            AUTONOMY                = 3,            // Low end of scale used for borderline pirority situations such as two interactions of similar scale occuring simultaneously like two good impression attempts from one person to another. 
            AUTONOMOUS_CONTINUATION = 4,            // A continuation of an autonomy-based interaction that was participating in a linked interaction setup, such as npc-to-npc good impressions.
            POSTURE_TRANSITION = 5,         // Used by transition interactions, generally stand and sit
            FULFILL_NEEDS = 6,              // Used by interactions that would fulfill needs
            SOCIAL_RESPONSE = 10,           // High end of low priorty range. Given to npc-points-wand-at-player type responses and other reaction animations.
            MEDIUMHIGH = 50,                // Highest running priority a character may have and still be asked to chat.
            COMBAT_NONCRITICAL = 99,        // Noncritical combat, such as pre-attack posturing
            COMBAT = 100,                   // Admittedly vague, but higher than combat non-critical.
            COMBAT_CRITICAL = 101,          // Combat interactions that should interrupt anything
            HIGH = 500,                     // Ceiling of the autonomous levels: everything at or below it counts as autonomous.
            USER_DIRECTED = 1000,           // Part of the priority range handled by the laning system. Generally in the player's hands.
            NOINTERRUPT = 1500,             // A character running at this level or above does not respond to an attack.
            MOTIVE_DISTRESS = 2000,         // Motive has bottomed out, needs to be resolved immediately
            FORCED = 10000,                 // Part of the priority range used when the player is testing things out or a quest needs someone to perform a task immediately.
            MAX_DEATH = 1000000             // As long as there is no final cancel, die should always be able to preempt, 
        }

        public enum InteractionState
        {
            UNKNOWN = 0,            //when in doubt, add a significantly named value
            CREATED,            //created, awaiting Setup() callback from Provider
            QUEUED,             //added to queue with this Interaction instance
            TRANSITIONING,      //The queue-head is running a transition to handle any posture-changing jiggery pokery
            STARTED,            //queue-head Started but awaiting ShouldRun() to return true before Running
            RUNNING,            //queue-head has been running for one or more Tick()s
            EXITING,            //CallComplete() has been called and any necessary cleanup is being performed, this includes all state changes due to the interaction like eating and changing lanes
            EXITED              //Interaction is out of the queue and preparing to be added back to the object pool
        }

        [System.Flags]
        public enum ExitReason
        {
            NONE                         = 0,
  
            SUCCESS                      = 1 << 0,        // 1 The Interaction ran to completion and passed misc checks that found the results to be in harmony with the object's tuning values.

            USER_CANCELLED               = 1 << 1,        // 2 The player has manually cancelled one or more queued interactions
            HIGHER_PRIORITY_NEXT         = 1 << 2,        // 4 Interaction's "expected gains" are expressed via a sense of higher priorty than the next queued
            ROUTE_FAILED                 = 1 << 3,        // 8 Interaction routing was a bust
            SIMILAR_ITEM_QUEUED          = 1 << 4,       // 16 A newer interaction with the same intent was queued
            TRANSITION_FAILED            = 1 << 5,       // 32 One or more interactions that were run as part of the transition chain failed, so abort
            GENERIC_FAILURE              = 1 << 6,       // 64 Generic failure.  Please investigate as to why.
            LINKED_INTERACTION_FAILED    = 1 << 7,      // 128 An interaction that was started at the same time as this on failed, so fail this one too
            EXCEPTION_THROWN             = 1 << 8,      // 256 Something went very wrong and interactions need to clean up
            FAILED_TO_RESERVE            = 1 << 9,      // 512 Failed to reserve this object for an interaction
            TARGET_DESTROYED             = 1 << 10,     // 1024 In pretty much every case, the target was destroyed. We REALLY don't want to be here, so runtime errors due to trying to access the target or yield waiting on it will likely follow
 
            DEFAULT = USER_CANCELLED | 
                      HIGHER_PRIORITY_NEXT, // Initialized this way for backward compatibility.
        }

        //--------------------------------------------------
        // Properties
        //--------------------------------------------------
        public  InteractionPriority Priority                        { get { return mData != null ? mData.Priority : mPriority; } }
        public  GameObject          Actor                           { get { return mActor; } }
        public  GameObject          Target                          { get { return mTarget; } }
        public  InteractionDefinition InteractionDefinition         { get { return mDefinition; } }
        public  InteractionState    State                           { get { return mState; } }

        public  ExitReason          ExitReasons                     { get { return mExitReasons; } }
        /// <summary>
        /// True only when SUCCESS is the sole flag. Any other exit reason added alongside it, such
        /// as FAILED_TO_RESERVE, makes this false and skips the rewards in CallComplete.
        /// </summary>
        public bool                 IsSuccess                       { get { return mExitReasons == ExitReason.SUCCESS; } }
        public  InteractionData     Data                            { get { return mData; } }
        public  int                 Id                              { get { return mId; } }
        /// <summary>
        /// Once mIsValidToRun is cleared it is never set back, so a destroyed or cancelled queued
        /// interaction stays unrunnable whatever Test() returns.
        /// </summary>
        public  bool                ShouldRun()
        {
            if (!mIsValidToRun)
            {
                return false;
            }

            return Test();
        }

        public virtual bool Test()
        {
            // If we don't pass the "Comprehensive Test", skip running.
            return InteractionDefinition.ComprehensiveTest(mData);
        }

        public virtual string GetLocalizedName()
        {
            if (mCachedInteractionName == null)
            {
                mCachedInteractionName = InteractionDefinition.GetLocalizedName(Data);
            }

            return mCachedInteractionName;
        }

        public  void                UnlinkTarget()
        {
            ReleaseTargetReservation();
            mTarget = null;
        }

        /// <summary>
        /// Changing to a different target releases any reservation held on the old one first, so
        /// that reference is not left behind in the old target's list. Passing the same target
        /// keeps its reservation.
        /// </summary>
        public  void                UpdateTarget(GameObject target)
        {
            if (mTarget != target)
            {
                UnlinkTarget();
            }
            mTarget = target;
        }

        public  void                OnGameObjectDestroyed()     { mIsValidToRun = false; }

        //--------------------------------------------------
        // Protected members
        //--------------------------------------------------
        protected Animator mAnimator;

        protected RoutingComponent mActorRoutingComponent;
        protected AutonomyComponent mActorAutonomyComponent;
        protected MotiveComponent mActorMotiveComponent;
        protected ProfessionComponent mActorProfessionComponent;
        protected StatisticComponent mActorStatComponent;

        //--------------------------------------------------
        // Private members
        //--------------------------------------------------
        private         InteractionPriority     mPriority;
        private         GameObject              mActor;
        private         GameObject              mTarget;
        private         InteractionDefinition   mDefinition;
        private         InteractionState        mState;
        private         ExitReason              mExitReasons;
        private         InteractionData         mData;
        private         bool                    mIsValidToRun = true;
        
        //--------------------------------------------------
        // Public members
        //--------------------------------------------------
        public          float                   AutonomyScore = 0f;
        public          bool                    ReserveTargetAtEndOfRoute = true;

        //--------------------------------------------------
        // Run Methods
        //-------------------------------------------------- 
        public abstract IEnumerator     Run();

        //--------------------------------------------------
        // Private members
        //--------------------------------------------------
        private long mLoopAnimationFinishTime = 0;
        private int  mId;

        private List<Interaction>   mContinuations;
        private RoutePlanner        mRoutePlanner;
        private string              mCachedInteractionName;
        private ReferenceListComponent.ReferenceType mCurrentReferenceType = ReferenceListComponent.ReferenceType.NONE;

        protected Interaction()
        {}

        //--------------------------------------------------
        // Setup/Teardown
        //--------------------------------------------------
        public  virtual void         Setup( InteractionDefinition definition, InteractionData data )
        {
            // Ids come from a static counter shared by all interactions and are never reused. The
            // counter is not guarded, so it assumes setup happens on one thread.
            mId = kNextInteractionId;
            kNextInteractionId++;
            mDefinition     = definition;
            mActor          = data.Actor;
            // UpdateTarget runs before mData is set and before the components are fetched. It
            // touches only the reservation state, so calling it this early is fine.
            UpdateTarget( data.Target );
            mPriority       = data.Priority;
            mData           = data;
            mState          = InteractionState.CREATED;

            mActorRoutingComponent = Actor.GetComponent<RoutingComponent>();
            // The Animator may sit on a child object, so it is looked up in children. Every
            // animation helper depends on it, and they all fail once CallExit has cleared it.
            mAnimator = mActor.GetComponentInChildren<Animator>();
            mActorAutonomyComponent = mActor.GetComponent<AutonomyComponent>();
            mActorMotiveComponent = mActor.GetComponent<MotiveComponent>();
            mActorProfessionComponent = mActor.GetComponent<ProfessionComponent>();
            mActorStatComponent = mActor.GetComponent<StatisticComponent>();
        }

        public  void                OnQueued()                  { mState = InteractionState.QUEUED; }
        public  void                OnTransitioning()           { mState = InteractionState.TRANSITIONING; }

        public  virtual void                OnTransitionFailed()  {
            AddExitReason(ExitReason.TRANSITION_FAILED);
        }
        public  bool                RequiresPostureTransition() { return !InteractionDefinition.CurrentPostureSatisfiesInteraction( Data ); }

        public Interaction GetTransition()
        {
            return mActorAutonomyComponent.GetTransitionForInteraction( this );
        }

        // Called at the top of Run() to give the interaction a chance to do any needed initialization or preload
        protected virtual void      Start()                     { mState = InteractionState.STARTED; }
        /// <summary>
        /// The state is set both here and in the base Start(). An override that skips base.Start()
        /// still ends up STARTED.
        /// </summary>
        public void CallStart() {
            mState = InteractionState.STARTED;
            Start();
        }

        public  void                SetRunning()                { mState = InteractionState.RUNNING; }

        /// <summary>
        /// Adding any reason stops the current route right away. Only a still-queued interaction is
        /// also marked unrunnable; one that is already running has to notice the flags itself, for
        /// example through DoLoop's validExitReasons.
        /// </summary>
        public void AddExitReason(ExitReason reason)
        {
            mExitReasons |= reason;
            ClearExistingRoutePlanner();

            if (mState == InteractionState.QUEUED)
            {
                mIsValidToRun = false;
            }
        }

        // Use with caution.  Best to replace the exit reasons with a fresh list of reasons.
        public void ClearExitReasons()
        {
            mExitReasons = ExitReason.NONE;
        }

        public bool HasAnyExitReason
        {
            get { return mExitReasons != ExitReason.NONE; }
        }

        public bool HasOneOfExitReason(ExitReason exitReasons)
        {
            return (mExitReasons & exitReasons) != 0;
        }

        protected virtual void      OnComplete()
        {}

        /// <summary>
        /// Applies every advertised motive change, positive or negative, but only when the actor
        /// has a MotiveComponent.
        /// </summary>
        protected virtual void ApplyMotiveChanges() {
            // Advertised changes 
            var advertisements = InteractionDefinition.Tuning.AdvertisedMotives;
            if (mActorMotiveComponent != null) {
                for (int ii = 0; ii < advertisements.Length; ii++) {
                    mActorMotiveComponent.ModifyMotive(advertisements[ii].Motive, advertisements[ii].GrantedValue);
                }
            }
        }

        // Grants experience/tunings to this Interaction's actor. Only the actor can receive experience points
        public void GrantExperience(ProfessionComponent professionOwner, ProfessionFloatPair[] experiences)
        {
            if (professionOwner == null)
            {
                return;
            }

            if (experiences == null || experiences.Length == 0)
            {
                return;
            }

            // Gain the proper amount of experience points based on this Interaction's profession and exp tuning
            foreach (ProfessionFloatPair pair in experiences)
            {
                if(professionOwner.CurrentProfession.Tuning.ProfType == pair.Profession)
                {
                    professionOwner.GainExperience(pair.Value);
                }
            }
        }

        /// <summary>
        /// Each buff rolls on its own. Random.Range(0, 100) gives an integer from 0 to 99, so a
        /// Threshold of 25 succeeds when the roll is 0 through 24, about 25% of the time. A
        /// Threshold of 0 or less never adds the buff, and 100 or more always does.
        /// </summary>
        public void AddBuffs(BuffComponent owner, BuffFloatPair[] buffsWithChances)
        {
            if (owner == null)
            {
                return;
            }

            if (buffsWithChances == null || buffsWithChances.Length == 0)
            {
                return;
            }

            foreach (BuffFloatPair pair in buffsWithChances)
            {
                if (Random.Range(0, 100) < pair.Threshold)
                {
                    owner.AddBuff(pair.Buff);
                }
            }
        }

        // Returns true if the interaction will make positive change (+) to the specified motive, not the amount (only that it's greater than 0)
        public bool AddsToMotive(Motive motive)
        {
            // Advertised changes 
            var advertisements = InteractionDefinition.Tuning.AdvertisedMotives;
            for (int ii = 0; ii < advertisements.Length; ii++)
            {
                if (advertisements[ii].Motive == motive)
                {
                    return advertisements[ii].GrantedValue > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// Rewards are handed out before OnComplete, so subclasses see the actor's state after the
        /// rewards are applied.
        /// </summary>
        public  void                CallComplete()
        {
            mState = InteractionState.EXITING;

            if ( IsSuccess )
            {
                ApplyMotiveChanges();
                GrantExperience(mActorProfessionComponent, InteractionDefinition.Tuning.ExperienceGains);
                AddBuffs(mActor.GetComponent<BuffComponent>(), InteractionDefinition.Tuning.BuffAdditions);
            }

            OnComplete();
        }

        /// <summary>
        /// Puts back every animator int and bool changed through SetAnimInt and SetAnimBool, using
        /// the values saved before the first change to each one. It also detaches the animation
        /// callback and withdraws the requested walk style.
        /// </summary>
        protected virtual void      OnExit()
        {
            EquipmentHolderComponent equipment = Actor.GetComponent<EquipmentHolderComponent>();
            if (equipment != null)
            {
                PostureComponent posture = Actor.GetComponent<PostureComponent>();
                // This assumes any actor with equipment also has a PostureComponent.
                bool showMainHandOffHand = posture.CurrentPosture.ShowMainHandOffHand();
                equipment.SetMainHandVisibility(showMainHandOffHand);
            }

            if( mRegisteredAnimTrigger != null )
            {
                mRegisteredAnimTrigger.ClearCallback();
                mRegisteredAnimTrigger = null;
            }

            // Restore any changed animation data
            if ( mOriginalAnimationIntData != null)
            {
                foreach (var key in mOriginalAnimationIntData)
                {
                    mAnimator.SetInteger(key.Key, key.Value);
                }
            }

            if (mOriginalAnimationBoolData != null)
            {
                foreach (var key in mOriginalAnimationBoolData)
                {
                    mAnimator.SetBool(key.Key, key.Value);
                }
            }

            if( mRequestedWalkStyle != RoutingComponent.WalkStyle.Unspecified )
            {
                mActorRoutingComponent.UnrequestWalkStyle( mRequestedWalkStyle );
            }
        }

        public void CallExit()
        {
            // OnExit still needs mAnimator, so the animator is cleared only after it has run.
            OnExit();
            mState = InteractionState.EXITED;
            mAnimator = null;
        }

        public void OnRemovedFromQueue()
        {
            UnlinkTarget();
        }

        #region Route Methods
        private void ClearExistingRoutePlanner()
        {
            // A planner that never requested a route has nothing to stop. Any other planner is
            // stopped before the reference is dropped.
            if (mRoutePlanner != null && mRoutePlanner.Status != RoutePlanner.RouteStatus.NoRouteRequested)
            {
                mRoutePlanner.StopRouteImmediately();
            }

            mRoutePlanner = null;
        }

        public void AttachToRoutePlanner(RoutePlanner routePlanner)
        {
            if (mRoutePlanner != routePlanner)
            {
                ClearExistingRoutePlanner();
                mRoutePlanner = routePlanner;
            }
        }

        private IEnumerator SetUpSingleDestinationPlanner(Vector3 location, GameObject destinationObj, float stopDistance)
        {
            ClearExistingRoutePlanner();

            RouteToSingleDestinationPlanner routePlanner = new RouteToSingleDestinationPlanner();
            routePlanner.SetDestination(location, destinationObj, stopDistance);
            // The returned enumerator drives the route. OnRouteStatusChanged reports the outcome
            // back to this interaction.
            return routePlanner.ExecuteRoute(this, mActorRoutingComponent, InteractionDefinition.Tuning.RoutingReserve);
        }

        public IEnumerator RouteToLocation(Vector3 location)
        {
            return SetUpSingleDestinationPlanner(location, null, 0f);
        }

        public IEnumerator RouteTurnToFace(GameObject obj)
        {
            ClearExistingRoutePlanner();

            RouteToRadiusDestinationPlanner routePlanner = new RouteToRadiusDestinationPlanner();
            routePlanner.SetDestination(obj);

            return routePlanner.ExecuteRoute(this, mActorRoutingComponent, InteractionDefinition.Tuning.RoutingReserve);
        }

        public IEnumerator RouteTurnToFace( GameObject obj, float minRadius, float maxRadius )
        {
            ClearExistingRoutePlanner();

            RouteToRadiusDestinationPlanner routePlanner = new RouteToRadiusDestinationPlanner();
            // The 0.1f is passed as the third radial parameter; it is fixed for every caller.
            routePlanner.SetRadialRouteParameters(minRadius, maxRadius, 0.1f);
            routePlanner.SetDestination(obj);

            return routePlanner.ExecuteRoute(this, mActorRoutingComponent, InteractionDefinition.Tuning.RoutingReserve);
        }

        public IEnumerator RouteToSlot(GameObject obj, SlotComponent.SlotName[] slots)
        {
            ClearExistingRoutePlanner();
            RouteToSlotDestinationPlanner routePlanner = new RouteToSlotDestinationPlanner();
            // Segmenting this is pointless since the only way to route to slot is via an external destination
            routePlanner.SetDestination(obj, slots);
            return routePlanner.ExecuteRoute(this, mActorRoutingComponent, InteractionDefinition.Tuning.RoutingReserve);
        }
        #endregion


        public void PlayAnimationNoYield(string animationState)
        {
            mAnimator.SetTrigger("IsPlayingOneShot");
            mAnimator.Play(animationState);
        }

        public IEnumerator PlayAnimation( string animationState )
        {
            if( string.IsNullOrEmpty( animationState ) )
            {
                Debug.LogError( Actor.name + " is attempting to play empty animation state! This is unsupported! :(", Actor );
                // Returning null from a coroutine yields just one frame, so the caller goes on
                // without waiting.
                return null;
            }

            mAnimator.SetTrigger( "IsPlayingOneShot" );
            mAnimator.Play( animationState );

            // The wait lasts while the IsPlayingOneShot bool stays true. It ends only if the
            // animator clears that parameter, so a state that never clears it blocks forever.
            return new WaitWhile( () => mAnimator.GetBool( "IsPlayingOneShot" ) );
        }

        public IEnumerator LoopAnimation(string animationState, int minutes, ExitReason validExitReasons)
        {
            mAnimator.Play(animationState);
            return DoLoop(minutes, validExitReasons);
        }

        private LoopCallback mLoopCallback = null;
        private ExitReason mLoopExitReasons = ExitReason.NONE;
        private long mLastCallbackTime = 0;

        public IEnumerator DoLoop( int minutes, ExitReason validExitReasons, LoopCallback callback = null )
        {
            long currentTime = Services.DateTime.GameTicksElapsed;
            // Worked example: with minutes = 30 the loop ends 30 * kMillisecondsPerMinute game
            // ticks from now. A value of 0 ends on the first check after the tick count moves
            // forward.
            mLoopAnimationFinishTime = currentTime + ( minutes * TimeConstants.kMillisecondsPerMinute );
            mLoopExitReasons = validExitReasons;
            mLoopCallback = callback;
            mLastCallbackTime = currentTime;

            // Loop state is stored on the instance, so starting a second DoLoop replaces the
            // deadline, exit mask and callback of the first.
            return new WaitUntil(() => WaitForLoopToFinish( ));
        }

        public bool WaitForLoopToFinish( )
        {
            long currentTime = Services.DateTime.GameTicksElapsed;

            float elapsedTime = (currentTime - mLastCallbackTime) * TimeConstants.kMinutesPerMillisecond;
            // The callback fires about every 10 game minutes and receives the real gap since the
            // last call, which can be more than 10 when frames are long.
            if (elapsedTime > 10f)
            {
                mLastCallbackTime = currentTime;
                if(mLoopCallback != null)
                {
                    mLoopCallback( elapsedTime );
                }
            }

            // Passing NONE as validExitReasons means exit reasons never end the loop early. Only
            // the deadline ends it.
            if ( currentTime > mLoopAnimationFinishTime || HasOneOfExitReason(mLoopExitReasons) )
            {
                return true;
            }
            return false;
        }

        // Original animation values, restored on exit
        private Dictionary<string, int> mOriginalAnimationIntData = null;
        private Dictionary<string, bool> mOriginalAnimationBoolData = null;
        private AnimEventTrigger mRegisteredAnimTrigger;

        public void SetAnimInt(string name, int value)
        {
            if(mOriginalAnimationIntData == null)
            {
                mOriginalAnimationIntData = new Dictionary<string, int>();
            }

            // Only the first original value for each name is kept; every call sets the new value.
            if( !mOriginalAnimationIntData.ContainsKey( name ) )
            {
                mOriginalAnimationIntData[name] = mAnimator.GetInteger(name);
            }

            mAnimator.SetInteger(name, value);
        }

        public void SetAnimBool( string name, bool value )
        {
            if (mOriginalAnimationBoolData == null)
            {
                mOriginalAnimationBoolData = new Dictionary<string, bool>( );
            }

            if (!mOriginalAnimationBoolData.ContainsKey(name))
            {
                mOriginalAnimationBoolData[name] = mAnimator.GetBool(name);
            }

            mAnimator.SetBool(name, value);
        }

        public void AddAnimationCallback( int eventId, AnimEventTrigger.AnimationEventCallback callback )
        {
            if( mAnimator == null )
            {
                Debug.LogError( "animator is null?!" );
                return;
            }

            var triggers = mAnimator.GetBehaviours<AnimEventTrigger>();

            // Count how many triggers match the event id
            int instances_found = 0;
            // Every matching trigger gets the callback, but only the last one is remembered, so
            // OnExit clears just that one.
            for( int i = 0; i < triggers.Length; ++i )
            {
                if (triggers[i].EventId == eventId)
                {
                    mRegisteredAnimTrigger = triggers[i];
                    triggers[i].SetCallback(callback);
                    ++instances_found;
                }
            }

            // If we didn't find exactly one instance of the anim event id, throw our hands up in disgust at this animator.
            if ( instances_found != 1 )
            {
                Debug.LogWarning("Animation Trigger " + eventId + " has " + instances_found + " behaviors attached");
            }
        }

        public void ReleaseTargetReservation()
        {
            if (mTarget != null && mCurrentReferenceType != ReferenceListComponent.ReferenceType.NONE  )
            {
                var refList = mTarget.GetComponent<ReferenceListComponent>();
                // The reservation type is reset only if the reference list component still exists.
                // Otherwise it stays set.
                if (refList)
                {
                    refList.RemoveFromReferenceList(mCurrentReferenceType, this);
                    mCurrentReferenceType = ReferenceListComponent.ReferenceType.NONE;
                }
            }
        }

        public bool TryPushAsContinuation(InteractionDefinition continuationDef)
        {
            return TryPushAsContinuation( continuationDef, Target );
        }

        public bool TryPushAsContinuation( InteractionDefinition continuationDef, GameObject target )
        {
            // The continuation keeps this interaction's actor and priority. Only AUTONOMY is
            // bumped to AUTONOMOUS_CONTINUATION.
            var continuationData = new InteractionData(Actor, target, Data.Priority);

            // Unless otherwise specified, continuations of autonomous interactions should be autonomous
            if (continuationData.Priority == InteractionPriority.AUTONOMY)
            {
                continuationData.Priority = InteractionPriority.AUTONOMOUS_CONTINUATION;
            }

            if (!continuationDef.ComprehensiveTest(continuationData))
            {
                return false;
            }

            return TryPushAsContinuation(continuationDef.CreateAndSetupInstance(continuationData));
        }

        /// <summary>
        /// Always succeeds. Duplicates are not filtered.
        /// </summary>
        public bool TryPushAsContinuation(Interaction continuation)
        {
            if (mContinuations == null)
            {
                mContinuations = new List<Interaction>();
            }

            mContinuations.Add(continuation);
            return true;
        }

        /// <summary>
        /// Ownership of the list moves to the caller, and a second call returns false with null.
        /// </summary>
        public bool TransferContinuations( out List<Interaction> continuations )
        {
            continuations = mContinuations;
            mContinuations = null;
            return continuations != null;
        }

        public bool ReserveTarget()
        {
            if (mCurrentReferenceType != ReferenceListComponent.ReferenceType.NONE)
            {
                // If we're already reserving the object, but trying to reserve it again, log a warning
                // Usually, we wouldn't want to be reserving the same object multiple times
                Debug.LogWarning("Trying to reserve an interaction object for " + mCurrentReferenceType + " without releasing a previous reference " + mCurrentReferenceType);
            }

            // Needs a non-null target. The reference list is added to the target if it does not
            // have one. A reservation that is already held is not released first; it is only
            // warned about.
            var refList      = mTarget.GetOrAddComponent<ReferenceListComponent>();
            if( refList.TryReserve( InteractionDefinition.Tuning.UseReserve, this, false ) )
            {
                mCurrentReferenceType = InteractionDefinition.Tuning.UseReserve;
                return true;
            }
            return false;
        }

        public void OnRouteStatusChanged()
        {
            RoutePlanner.RouteStatus status = mRoutePlanner.Status;

            switch(status)
            {
                case RoutePlanner.RouteStatus.RoutedToDestination:
                    {
                        // This has to be read before ClearExistingRoutePlanner drops the planner.
                        bool targetIsRouteDestination = mRoutePlanner.CurrentRouteDestination == Target;

                        ClearExistingRoutePlanner();

                        // The target is reserved only when the route ended at the target itself.
                        // Routes to other objects or plain locations never reserve it.
                        if (ReserveTargetAtEndOfRoute && targetIsRouteDestination && !ReserveTarget())
                        {
                            AddExitReason(ExitReason.FAILED_TO_RESERVE);
                        }

                        // Put away equipment if required
                        if (InteractionDefinition.Tuning.PutAwayEquipmentAfterRoute)
                        {
                            EquipmentHolderComponent equipment = Actor.GetComponent<EquipmentHolderComponent>();
                            if (equipment != null)
                            {
                                equipment.SetMainHandVisibility(false);
                            }
                        }
                        break;
                    }
                // A callback that arrives while the status is still idle or requested is treated
                // as a failed route.
                case RoutePlanner.RouteStatus.NoRouteRequested:
                case RoutePlanner.RouteStatus.Requested:
                case RoutePlanner.RouteStatus.RouteFailed:
                    // Add the route failed to the exit status, clear the route and exit
                    ClearExistingRoutePlanner();
                    AddExitReason(ExitReason.ROUTE_FAILED);
                    break;
                default:
                    Debug.LogError("Unsported RouteStatus reason " + status);
                    break;
            }
        }

        private Exception mPendingException = null;
        public void OnRefDestroyed(ReferenceListComponent.ReferenceType refType, int instanceId)
        {
            // Destruction is not thrown here. It is stored, and GetPendingException hands it out
            // once and then clears it.
            mPendingException = new ResetException(Utils.GetObjectId(Actor), "Reference destroyed");
        }

        public GameObject GetRepresentativeObject()
        {
            return mActor;
        }

        public Exception GetPendingException()
        {
            Exception returnVal = mPendingException;
            mPendingException = null;
            return returnVal;
        }



        private RoutingComponent.WalkStyle mRequestedWalkStyle = RoutingComponent.WalkStyle.Unspecified;

        public void RequestWalkStyle( RoutingComponent.WalkStyle walkstyle )
        {
            mRequestedWalkStyle = walkstyle;
            mActorRoutingComponent.RequestWalkStyle( mRequestedWalkStyle );
        }

        public string GetDebugInfo()
        {
            return "Interaction " + InteractionDefinition.name + " Actor: " + (mActor != null ? mActor.name : "null Actor") + " Target: " + (mTarget != null ? mTarget.name : "null Target");
        }


        public override string ToString()
        {
            return GetType().Name + " Actor:" + Actor + " Target: " + Target;
        }
    }
}
