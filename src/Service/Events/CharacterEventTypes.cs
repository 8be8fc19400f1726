/*
 * Payload types for global events. Each is built on Unity's BaseEventData with a null EventSystem
 * and carries one read-only value: a GameObject, an object id or an inventory item type.
 */
using Assets.Scripts.Components;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Service.Events
{
    public class GameObjectEventData : BaseEventData
    {
        private GameObject mGameObject;
        public GameObjectEventData(GameObject gameObject) : base(null)
        {
            mGameObject = gameObject;
        }

        public GameObject TriggeringGameObject { get { return mGameObject; } }
    }

    public class ObjectIdEventData : BaseEventData
    {
        private long mId;
        /// <summary>
        /// CharacterDescriptionManager sends this with the id of a character whose selectable
        /// status changed.
        /// </summary>
        public ObjectIdEventData(long id) : base(null)
        {
            mId = id;
        }

        public long ObjectId { get { return mId; } }
    }

    public class InventoryItemCountChangedEvent : BaseEventData
    {
        private InventoryItemType mItemType;

        public InventoryItemCountChangedEvent(InventoryItemType itemType) : base(null)
        {
            mItemType = itemType;
        }

        public InventoryItemType ItemType { get { return mItemType; } }
    }
}
