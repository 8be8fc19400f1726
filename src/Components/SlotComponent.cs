using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// Slot component defines special locations on objects to host users and containees
    /// </summary>
    [DisallowMultipleComponent]
    public class SlotComponent : MonoBehaviour
    {
        /// <summary>
        /// Posible slot names
        /// </summary>
        public enum SlotName
        {
            UNKNOWN = 0,

            /// <summary>
            /// Numbering groups slot kinds by range: routing from 100, containment from 1000,
            /// decoration from 10000.
            /// </summary>
            ROUTING_SLOT_0 = 100,
            ROUTING_SLOT_1 = 101,
            ROUTING_SLOT_2 = 102,
            ROUTING_SLOT_3 = 103,
            ROUTING_SLOT_4 = 104,
            ROUTING_SLOT_5 = 105,
            ROUTING_SLOT_6 = 106,
            ROUTING_SLOT_7 = 107,

            CONTAINMENT_SLOT_0 = 1000,
            CONTAINMENT_SLOT_1 = 1001,
            CONTAINMENT_SLOT_2 = 1002,
            CONTAINMENT_SLOT_3 = 1003,

            DECORATION_SLOT_0 = 10000,
            DECORATION_SLOT_1 = 10001,
            DECORATION_SLOT_2 = 10002,
            DECORATION_SLOT_3 = 10003,
        }

        /// <summary>
        /// Slot definitions, modifiable by the editor
        /// </summary>
        [Serializable]
        public class Slot
        {
            public SlotName Name;
            public Vector3 Position;
            public Vector3 Rotation;
        }

        /// <summary>
        /// All slot definitions belonging to this object
        /// </summary>
        public Slot[] Slots;

        // Runtime map for easier access
        private Dictionary<SlotName, Slot> mSlotsMap = new Dictionary<SlotName,Slot>();

        private void Start()
        {
            if (Slots != null)
            {
                for (int i = 0; i < Slots.Length; i++)
                {
                    Slot slot = Slots[i];
                    // On duplicate names the first definition wins and later ones are only logged.
                    if (mSlotsMap.ContainsKey(slot.Name))
                    {
                        Debug.LogError(this.gameObject + "'s slots contain more than one slot definition for slot name " + slot.Name, gameObject);
                    }
                    else
                    {
                        mSlotsMap[slot.Name] = slot;
                    }
                }
            }
        }

        /// <summary>
        /// Returns slot by name
        /// </summary>
        /// <param name="name">The slot name</param>
        /// <returns>The slot with the given name. Null if the slot could not be found.</returns>
        public Slot GetSlot(SlotName name)
        {
            Slot slot;
            if (mSlotsMap.TryGetValue(name, out slot))
            {
                return slot;
            }

            return null;
        }

        /// <summary>
        /// Gets the slot world position
        /// </summary>
        /// <param name="name">Slot name</param>
        /// <returns>World position of the slot</returns>
        public Vector3 GetSlotWorldPosition(SlotName name)
        {
            Slot slot = GetSlot(name);
            if (slot == null)
            {
                // A missing slot falls back to the object's origin, so callers cannot tell a
                // missing slot from a slot at zero.
                return this.transform.position;
            }

            // Slot.Position is local, so the object's scale and rotation apply to it.
            return gameObject.transform.localToWorldMatrix.MultiplyPoint(slot.Position);
        }

        /// <summary>
        /// Gets the slot world rotation
        /// </summary>
        /// <param name="name">Slot name</param>
        /// <returns>World rotation of the slot</returns>
        public Quaternion GetSlotWorldRotation(SlotName name)
        {
            Slot slot = GetSlot(name);
            if (slot == null)
            {
                // A missing slot yields identity, not the object's own rotation, unlike the
                // position fallback.
                return Quaternion.identity;
            }

            Quaternion localRot = Quaternion.Euler(slot.Rotation);
            // Slot.Rotation is in Euler degrees relative to the object.
            return gameObject.transform.rotation * localRot;
        }
    }

}
