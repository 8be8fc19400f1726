/*
 * Tracks which faction each object belongs to, keyed by object ID, and how any two factions regard
 * each other. ServiceInit builds a symmetric reaction table from the serialized friendly and
 * hostile pairs. It must run before any reaction is set or read, because the table does not exist
 * until then. SetFaction keeps a per-faction member count in step with the ID cache and announces
 * every assignment through the global event manager. The reaction lookups resolve objects to
 * factions and then index the table.
 */
using Assets.Scripts.Service.Events;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Service
{
    [DisallowMultipleComponent]
    public class FactionManager : MonoBehaviour, IService
    {
        /// <summary>
        /// The values run on from zero, so each one can index the reaction table directly; UNKNOWN
        /// is what any object without an assigned faction reports.
        /// </summary>
        public enum FactionType
        {
            UNKNOWN = 0,
            PLAYER,
            FOREST_NEUTRAL,
            FOREST_HOSTILE,
        }

        public enum FactionReaction
        {
            /// <summary>
            /// These numbers are used directly: HighlightService adds one to pick an outline
            /// colour, so HOSTILE, NEUTRAL and FRIENDLY map to 0, 1 and 2.
            /// </summary>
            HOSTILE = -1,
            NEUTRAL = 0,
            FRIENDLY,
        }

        public FactionType PlayerFactionType = FactionType.PLAYER;

        [System.Serializable]
        public class FactionPair
        {
            public FactionType FactionA;
            public FactionType FactionB;
        }

        public FactionPair[] FriendlyFactions;
        public FactionPair[] HostileFactions;

        /// <summary>
        /// Square table indexed by the two factions' integer values, kept symmetric because
        /// SetFactionReaction always writes both orders; cells never set keep the default value
        /// zero, which is NEUTRAL.
        /// </summary>
        private FactionReaction[,] mFactionReaction;

        // Map object ID to Faction
        private Dictionary<long, FactionType> mGameObjectToFactionCache = new Dictionary<long, FactionType>();
        private Dictionary<FactionType, int> mFactionMemberCount = new Dictionary<FactionType, int>();

        public void ServiceInit()
        {
            int numFactions = System.Enum.GetValues(typeof(FactionType)).Length;

            mFactionReaction = new FactionReaction[numFactions, numFactions];

            // Everyone is friends with themselves
            for (int i = 0; i < numFactions; i++)
            {
                mFactionReaction[i, i] = FactionReaction.FRIENDLY;
            }

            for (int i = 0; i < FriendlyFactions.Length; i++)
            {
                SetFactionReaction(FriendlyFactions[i].FactionA, FriendlyFactions[i].FactionB, FactionReaction.FRIENDLY);
            }

            // Hostile pairs are applied after friendly ones, so a pair listed in both arrays ends
            // up HOSTILE, and a pair naming the same faction twice overrides the self-friendly
            // diagonal.
            for (int i = 0; i < HostileFactions.Length; i++)
            {
                SetFactionReaction(HostileFactions[i].FactionA, HostileFactions[i].FactionB, FactionReaction.HOSTILE);
            }

        }
        public void ServiceStart()
        {
        }

        public void SetFactionReaction(FactionType a, FactionType b, FactionReaction reaction)
        {
            int aInt = (int)a;
            int bInt = (int)b;
            mFactionReaction[aInt, bInt] = reaction;
            mFactionReaction[bInt, aInt] = reaction;
        }

        public void SetFaction(long ObjectId, FactionType faction)
        {
            // An object never seen before counts as UNKNOWN, and UNKNOWN is never counted as a
            // member.
            FactionType currentFaction = mGameObjectToFactionCache.ContainsKey(ObjectId) ? mGameObjectToFactionCache[ObjectId] : FactionType.UNKNOWN;

            if (currentFaction != faction)
            {
                // Example: moving an object from FOREST_HOSTILE to PLAYER lowers the
                // FOREST_HOSTILE count by one and raises PLAYER's by one; assigning the faction it
                // already has leaves both counts as they are.
                if (currentFaction != FactionType.UNKNOWN)
                {
                    mFactionMemberCount[currentFaction]--;
                }

                if (faction != FactionType.UNKNOWN)
                {
                    int factionMemberCount = mFactionMemberCount.ContainsKey(faction) ? mFactionMemberCount[faction] : 0;
                    mFactionMemberCount[faction] = factionMemberCount + 1;
                }
            }

            mGameObjectToFactionCache[ObjectId] = faction;
            // The event fires even when the faction did not change.
            Services.EventsManager.TriggerEvent(GlobalEventType.kFactionMemberChanged, new ObjectIdEventData(ObjectId));
        }

        public FactionType GetFaction(GameObject obj)
        {
            return GetFaction(Utils.GetObjectId(obj));
        }

        public FactionType GetFaction(long objId)
        {
            FactionType faction = FactionType.UNKNOWN;

            mGameObjectToFactionCache.TryGetValue(objId, out faction);

            return faction;
        }

        public FactionReaction GetFactionReaction(GameObject a, GameObject b)
        {
            return GetFactionReaction(GetFaction(a), GetFaction(b));
        }

        public FactionReaction GetFactionReaction(GameObject a, FactionType factionB)
        {
            return GetFactionReaction(GetFaction(a), factionB);
        }

        public FactionReaction GetFactionReaction(FactionType factionA, FactionType factionB)
        {
            return mFactionReaction[(int)factionA, (int)factionB];
        }
        public int GetFactionMemberCount(FactionType faction)
        {
            int ret = 0;

            mFactionMemberCount.TryGetValue(faction, out ret);

            return ret;
        }
    }
}
