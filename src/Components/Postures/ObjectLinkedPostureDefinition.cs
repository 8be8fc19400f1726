/*
 * Tuning for postures linked to an object. It sets where to attach (a bone name, otherwise a
 * slot), the animation names, the idle animation value (0 means none), and an optional replacement
 * box collider for the actor while attached.
 */
using UnityEngine;

namespace Assets.Scripts.Components.Postures
{
    public class ObjectLinkedPostureDefinition : PostureDefinition
    {
        public string AttachmentBoneName;
        public SlotComponent.SlotName AttachmentSlotName;

        public string GetInAnimationName;
        public string GetOutAnimationName;
        public int IdleAnimation;
        [Header("Modify Collider")]
        public bool ModifyCollider;
        public Vector3 NewColliderCenter;
        public Vector3 NewColliderSize;
    }
}
