/*
 * Implements carrying: the carried object is parented to a named bone on the actor. While it is
 * held, its tag and layer are swapped to Untagged and Ignore Raycast, and they are restored when
 * it is put down on the nearest reachable navmesh point. The static helpers read or change the
 * actor's PostureComponent. Picking up sets a new CarryPosture, putting down pops back to
 * standing, and the queries test whether the current posture is a carry. Carrying allows routing
 * but forces walking.
 */
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.AI;

namespace Assets.Scripts.Components.Postures
{
    /// <summary>
    /// The target is being carried by the actor via direct parenting.
    /// The target is set to be persisted as owned by the actor
    /// </summary>
    [Serializable]
    public class CarryPosture : ObjectLinkedPosture
    {
        private const string kUntaggedName = "Untagged";
        /// <summary>
        /// Original tag and layer are saved in AttachToObject and restored in DetachFromObject.
        /// </summary>
        private string mObjectTag;
        private int mObjectLayer;

        public CarryPosture(ObjectLinkedPostureDefinition tuning, GameObject actor, GameObject carriedObject) : 
            base(tuning, actor, carriedObject) { }

        public override void Idle()
        {
        }

        protected override void AttachToObject()
        {
            ObjectLinkedPostureDefinition bpt = Tuning as ObjectLinkedPostureDefinition;
            GameObject linkedObject = mLinkedObjectRef.Get();
            GameObject actor = mActorRef.Get();
            
            // If no child has that name, Find returns null and the object is unparented.
            linkedObject.transform.parent = actor.transform.Find(bpt.AttachmentBoneName);
            // Moves the object to the bone's origin; its rotation is left as it was.
            linkedObject.transform.localPosition = Vector3.zero;

            // make usable objects temporarily untagged and a type we don't check
            mObjectTag = linkedObject.tag;
            mObjectLayer = linkedObject.layer;
            linkedObject.tag = kUntaggedName;
            linkedObject.layer = Assets.Scripts.Service.Utils.Layers.IgnoreRaycast;
        }

        protected override void DetachFromObject()
        {
            // These guards let OnExit run after the linked object is gone. In that case nothing is
            // moved and the tag and layer are not restored.
            if(mLinkedObjectRef == null)
            {
                return;
            }

            GameObject target = mLinkedObjectRef.Get();
            if (target == null)
            {
                return;
            }

            GameObject actor = mActorRef.Get();
            
            NavMeshHit hit;
            // Searches up to 100 units around the actor for a reachable navmesh point. If none is
            // found, the object is dropped at the actor's own position.
            if(!NavMesh.SamplePosition(actor.transform.position, out hit, 100, Assets.Scripts.Service.Utils.NavMeshAreas.ReacheableMask))
            {
                Debug.LogWarning(actor.name + " Unable to find acceptable position to put down held object " + target.name, actor);
                hit.position = actor.transform.position;
            }

            // Returns the object to its default persistence parent, so it no longer sits under the
            // actor.
            target.transform.parent = Services.Persistence.GetDefaultPersistenceParent(target);
            target.transform.position = hit.position;
            target.tag = mObjectTag;
            target.layer = mObjectLayer;
        }

        public static GameObject GetCarriedObject(GameObject actor)
        {
            PostureComponent pc = actor.GetComponent<PostureComponent>();
            if (pc != null)
            {
                CarryPosture cp = pc.CurrentPosture as CarryPosture;
                if (cp != null)
                {
                    return cp.mLinkedObjectRef.Get();
                }
            }
            return null;
        }

        /// <summary>
        /// True for any carry posture, even one whose linked object no longer exists.
        /// </summary>
        public static bool IsCarryingAnything(GameObject actor)
        {
            PostureComponent pc = actor.GetComponent<PostureComponent>();
            if (pc != null)
            {
                CarryPosture cp = pc.CurrentPosture as CarryPosture;
                if (cp != null)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsCarryingTarget(GameObject actor, GameObject target)
        {
            PostureComponent pc = actor.GetComponent<PostureComponent>();
            if (pc != null)
            {
                CarryPosture cp = pc.CurrentPosture as CarryPosture;
                if (cp != null)
                {
                    // Only the current posture counts; an actor without a PostureComponent is
                    // never carrying anything.
                    return cp.mLinkedObjectRef.Get() == target;
                }
            }
            return false;
        }

        /// <summary>
        /// Right now, we're making the huge assumption that we can simply set the state.  No animations for entering / exiting the carried posture...
        /// </summary>
        public static bool PickUpCarryTarget(GameObject actor, GameObject carry)
        {
            // The actor must have a PostureComponent. SetPosture exits the current posture before
            // entering the carry, so any object already being carried is put down first.
            PostureComponent pc = actor.GetComponent<PostureComponent>();
            CarryPosture cp = new CarryPosture(GlobalGameData.Tuning.CarryPostureDefinition, actor, carry);

            pc.SetPosture(cp);

            return true;
        }

        public static void PutDown(GameObject actor)
        {
            PostureComponent pc = actor.GetComponent<PostureComponent>();
            // Pops to standing whatever the current posture is, not only a carry.
            pc.PopPosture();
        }

        public override bool AllowRouting()
        {
            return true;
        }

        public override RoutingComponent.WalkStyle GetGoHereWalkStyle()
        {
            return RoutingComponent.WalkStyle.ForceWalk;
        }
    }
}
