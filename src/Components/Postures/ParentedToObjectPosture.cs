/*
 * Attaches the actor to an object such as a bed. The actor is parented either to a bone of the
 * object, or to the object root and then optionally moved to a slot. It may get its box collider
 * resized and can play an idle animation chosen by an integer. On exit the actor is reparented to
 * its persistence parent and moved to the reachable navmesh point nearest the position recorded
 * when the posture was created. The animation and collider are restored at the same time. Routing
 * is not allowed in this posture.
 */
using Assets.Scripts.Service;
using Assets.Scripts.Service.Persistence;
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Assets.Scripts.Components.Postures
{
    /// <summary>
    /// This posture links an actor and a target in the hierarchy together, 
    /// putting the actor at an attachment bone of the target.
    /// </summary>
    [Serializable]
    public class ParentedToObjectPosture : ObjectLinkedPosture
    {
        public ParentedToObjectPosture(ObjectLinkedPostureDefinition tuning, GameObject actor, GameObject bed) :
            base(tuning, actor, bed) 
        {
            if(mEnterPosition == null) // it's possible we already had posture
            {
                // Records where the actor stood, so DetachFromObject can put it back near that
                // spot.
                mEnterPosition = new SerializedVector(actor.transform.position);
            }
        }

        public override bool AllowRouting()
        {
            return false;
        }

        protected override void AttachToObject()
        {
            ObjectLinkedPostureDefinition bpt = Tuning as ObjectLinkedPostureDefinition;
            GameObject linkedObject = mLinkedObjectRef.Get();
            GameObject actor = mActorRef.Get();

            // A bone name takes priority; slots and collider changes apply only when attaching to
            // the object root.
            if (!string.IsNullOrEmpty(bpt.AttachmentBoneName))
            {
                // If the bone is missing, Find returns null and the actor is unparented and placed
                // at the world origin.
                Transform attachmentBone = linkedObject.transform.Find(bpt.AttachmentBoneName);
                actor.transform.parent = attachmentBone;
                actor.transform.localPosition = Vector3.zero;
                actor.transform.localRotation = Quaternion.identity;
            }
            else
            {
                actor.transform.parent = linkedObject.transform;
                actor.transform.localPosition = Vector3.zero;
                actor.transform.localRotation = Quaternion.identity;

                // Slot position and rotation are local to the linked object because the actor is
                // already its child.
                if (bpt.AttachmentSlotName != SlotComponent.SlotName.UNKNOWN)
                {
                    SlotComponent sc = linkedObject.GetComponent<SlotComponent>();
                    if (sc != null)
                    {
                        SlotComponent.Slot slot = sc.GetSlot(bpt.AttachmentSlotName);
                        if (slot != null)
                        {
                            actor.transform.localPosition = slot.Position;
                            actor.transform.localEulerAngles = slot.Rotation;
                        }
                    }
                }

                if (bpt.ModifyCollider)
                {
                    BoxCollider boxCollider = actor.GetComponent<BoxCollider>();
                    if (boxCollider != null)
                    {
                        // The originals are saved only when a BoxCollider exists;
                        // mModifiedCollider then tells DetachFromObject to restore them.
                        mOriginalBoundsCenter = boxCollider.center;
                        mOriginalBoundsSize = boxCollider.size;
                        boxCollider.center = bpt.NewColliderCenter;
                        boxCollider.size = bpt.NewColliderSize;
                        mModifiedCollider = true;
                    }
                }
            }

            // 0 means no idle animation. Any other value is written to the Animation_int parameter
            // and is reset to 0 on detach.
            if(bpt.IdleAnimation != 0)
            {
                // nest because some objects have a controller on a graphics child
                Animator animator = actor.GetComponentInChildren<Animator>();
                animator.SetInteger("Animation_int", bpt.IdleAnimation);
            }
        }

        protected override void DetachFromObject()
        {
            GameObject actor = mActorRef.Get();

            // Reparents before moving, so the position set below is in world terms again.
            actor.transform.parent = Services.Persistence.GetDefaultPersistenceParent(actor);

            Vector3 exitPosition = mEnterPosition != null ? mEnterPosition.GetUnityVector() : actor.transform.position;
            NavMeshHit hit;
            // Uses a 6-unit search radius. On failure the actor stays wherever it ended up after
            // reparenting.
            if (!NavMesh.SamplePosition(exitPosition, out hit, 6.0f, Assets.Scripts.Service.Utils.NavMeshAreas.ReacheableMask))
            {
                // During shutdown the warning, the animator reset and the collider restore are all
                // skipped.
                if (!Services.IsShuttingDown)
                {
                    Debug.LogWarning("Unable to find acceptable position to get out of bed", actor);
                }
            }
            else
            {
                actor.transform.position = hit.position;
            }

            if (!Services.IsShuttingDown)
            {
                ObjectLinkedPostureDefinition bpt = Tuning as ObjectLinkedPostureDefinition;
                if (bpt.IdleAnimation != 0)
                {
                    Animator animator = actor.GetComponentInChildren<Animator>();
                    animator.SetInteger("Animation_int", 0);
                }

                if (mModifiedCollider)
                {
                    BoxCollider boxCollider = actor.GetComponent<BoxCollider>();
                    boxCollider.center = mOriginalBoundsCenter;
                    boxCollider.size = mOriginalBoundsSize;
                    mModifiedCollider = false;
                }
            }
        }

        /// <summary>
        /// The collider fields are not serialized, so after a load mModifiedCollider is false and
        /// no restore is attempted.
        /// </summary>
        [NonSerialized]
        private Vector3 mOriginalBoundsCenter;
        [NonSerialized]
        private Vector3 mOriginalBoundsSize;
        [NonSerialized]
        private bool mModifiedCollider;
        /// <summary>
        /// Serialized, unlike the collider fields, so a saved posture still knows where to return
        /// the actor.
        /// </summary>
        private SerializedVector mEnterPosition;
    }
}
