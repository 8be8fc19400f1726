/*
 * Groups fighting characters into combat situations, each with a positive id, and keeps a reverse
 * map from member object id to situation id so a character's situation is found directly.
 * GetOrStartCombatSituation puts two characters into one situation by creating, extending or
 * merging situations as needed. Removing a member can end its situation when no non-friendly pair
 * is left, and Update prunes destroyed members every frame. The nested situation class edits the
 * manager's two dictionaries directly, so both must change together.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


namespace Assets.Scripts.Service
{
    [DisallowMultipleComponent]
    public class CombatManager : MonoBehaviour, IService
    {
        /// <summary>
        /// Situation ids start at 1, so 0 marks a character that is in no combat.
        /// </summary>
        private const int kInvalidSituationId = 0;

        public class CombatSituation
        {
            private int mSituationId = kInvalidSituationId;
            private CombatManager mManager;

            /// <summary>
            /// Members keyed by object id; a destroyed member stays here until PruneDeadMembers or
            /// a removal.
            /// </summary>
            protected Dictionary<long, GameObject> mMembers = new Dictionary<long, GameObject>();

            public CombatSituation(int id, CombatManager manager)
            {
                mSituationId = id;
                mManager = manager;
            }

            public int SituationId
            {
                get { return mSituationId; }
            }

            public bool ContainsMember(long memberId)
            {
                return mMembers.ContainsKey(memberId);
            }

            /// <summary>
            /// Makes sure the combat situation has no dead members. This shouldn't be a necessary call.
            /// </summary>
            public void PruneDeadMembers()
            {
                // The keys are copied because RemoveMember changes mMembers and may End the
                // situation, which empties it; the ContainsKey check skips keys that are already
                // gone.
                List<long> keys = new List<long>(mMembers.Keys);
                foreach (long key in keys)
                {
                    // Unity's overloaded == makes destroyed GameObjects compare equal to null.
                    if (mMembers.ContainsKey(key) && mMembers[key] == null)
                    {
                        RemoveMember(key, true);
                    }
                }
            }

            public void AddMember(GameObject member)
            {
                long objectId = Utils.GetObjectId(member);
                // Dictionary.Add throws if the member is already in this situation; the reverse
                // map entry is overwritten and points the member at this situation.
                mMembers.Add(objectId, member);
                mManager.mMemberToSituationMapping[objectId] = mSituationId;
            }

            public void RemoveMember(long memberId, bool autoEndCombat)
            {
                mManager.mMemberToSituationMapping.Remove(memberId);
                mMembers.Remove(memberId);

                // A combat in which no two members are left that may fight each other (one or
                // zero members, or only friends) ends automatically unless the caller suppresses it.
                if (autoEndCombat && !HasOpponents())
                {
                    End();
                }
            }

            /// <summary>
            /// Tests every ordered pair, each member paired with itself included, and stops at the
            /// first non-FRIENDLY reaction between their factions; a situation with no members has
            /// no opponents.
            /// </summary>
            private bool HasOpponents()
            {
                FactionManager factions = Services.Factions;
                foreach (long a in mMembers.Keys)
                {
                    foreach (long b in mMembers.Keys)
                    {
                        if (factions.GetFactionReaction(factions.GetFaction(a), factions.GetFaction(b)) != FactionManager.FactionReaction.FRIENDLY)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }

            public void Merge(CombatSituation other)
            {
                // GetMembers returns a copy, so removing from the other situation while iterating
                // is allowed. The emptied situation then ends, which unregisters it.
                foreach (GameObject player in other.GetMembers())
                {
                    // autoEndCombat is false so the other situation does not end itself midway;
                    // AddMember then points the mapping at this situation.
                    other.RemoveMember(Utils.GetObjectId(player), false);
                    AddMember(player);
                }
                other.End();
            }

            public void End()
            {
                // RemoveMember is called with false so ending does not recurse into End; each call
                // also clears that member's entry in the reverse map.
                List<long> keys = new List<long>(mMembers.Keys);
                foreach (long key in keys)
                {
                    RemoveMember(key, false);
                }

                mMembers.Clear();
                mManager.mAllSituations.Remove(mSituationId);
            }

            public IEnumerable<GameObject> GetMembers()
            {
                // Returns a copy, so callers may add or remove members while iterating.
                return new List<GameObject>(mMembers.Values);
            }
        };

        /// <summary>
        /// Static, so ids keep increasing across all CombatManager instances.
        /// </summary>
        private static int sSituationIdCounter = 0;

        protected Dictionary<int, CombatSituation> mAllSituations = new Dictionary<int, CombatSituation>();
        protected Dictionary<long, int> mMemberToSituationMapping = new Dictionary<long, int>();

        public void ServiceInit() { }
        public void ServiceStart() { }

        private void Update()
        {
            // The keys are copied because pruning can End a situation, which removes it from
            // mAllSituations.
            List<int> keys = new List<int>(mAllSituations.Keys);
            foreach (int key in keys)
            {
                mAllSituations[key].PruneDeadMembers();
            }
        }

        public IEnumerable<long> GetMembersInCombat()
        {
            return new List<long>(mMemberToSituationMapping.Keys);
        }

        public bool IsInCombat(GameObject member)
        {
            return GetCombatSituation(member) != kInvalidSituationId;
        }

        public int GetCombatSituation(GameObject member)
        {
            long objectId = Utils.GetObjectId(member);
            int situationId = kInvalidSituationId;
            if (mMemberToSituationMapping.TryGetValue(objectId, out situationId))
            {
                return situationId;
            }

            return kInvalidSituationId;
        }

        public IEnumerable<GameObject> GetCombatSituationMembers(int combatId)
        {
            if(!mAllSituations.ContainsKey(combatId))
            {
                // Unknown or ended situation ids give null.
                return null;
            }

            return mAllSituations[combatId].GetMembers();
        }

        public void RemoveFromCombat(GameObject member)
        {
            long objectId = Utils.GetObjectId(member);
            int situationId = kInvalidSituationId;
            if (!mMemberToSituationMapping.TryGetValue(objectId, out situationId))
            {
                return;
            }

            if (!mAllSituations.ContainsKey(situationId))
            {
                return;
            }

            // With autoEndCombat true, removing one of two hostile members leaves one member, so
            // the situation ends.
            mAllSituations[situationId].RemoveMember(objectId, true);
        }

        /// <summary>
        /// Returns the id of the situation both members share afterwards. No faction check is made
        /// here, but a later removal ends the situation if the members left are all friendly.
        /// </summary>
        public int GetOrStartCombatSituation(GameObject member1, GameObject member2)
        {
            int situation1 = GetCombatSituation(member1);
            int situation2 = GetCombatSituation(member2);

            int returnSituation = kInvalidSituationId;

            if (situation1 != kInvalidSituationId && situation2 == kInvalidSituationId)
            {
                //easiest case: situation 1 includes the member, but not the new member. To fix, just add it
                mAllSituations[situation1].AddMember(member2);
                returnSituation = situation1;
            }
            else if (situation1 == kInvalidSituationId && situation2 != kInvalidSituationId)
            {
                //easy case: opposite of first case (member 2 has situation but member 1 doesn't)
                mAllSituations[situation2].AddMember(member1);
                returnSituation = situation2;
            }
            else if (situation1 != kInvalidSituationId && situation2 != kInvalidSituationId)
            {
                if (situation1 == situation2)
                {
                    //pretty much ideal case, they already have the same situation
                    returnSituation = situation1;
                }
                else
                {
                    //both have situations, we need to select one, use the situation 1
                    mAllSituations[situation1].Merge(mAllSituations[situation2]);
                    returnSituation = situation1;
                }
            }
            else
            {
                //create new situation
                CombatSituation newSituation = new CombatSituation(++sSituationIdCounter, this);
                newSituation.AddMember(member1);
                newSituation.AddMember(member2);
                mAllSituations.Add(newSituation.SituationId, newSituation);
                returnSituation = newSituation.SituationId;
            }

            return returnSituation;
        }
    }
}
