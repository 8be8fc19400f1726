/*
 * Holds one predefined character parsed from a comma-separated line: id, name, gender, flag
 * letters and a run of integer stats. For example, "7,Name,F,RS,5,3" with statsStartIndex 4 gives
 * id 7, a female, REPEATABLE plus SPECIAL, and Stats [5, 3]. SetInstantiatedId then links the
 * description to the spawned object's id unless the description is repeatable.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Service;

namespace Assets.Scripts.Components.CharacterDescription
{
    [Serializable]
    public class SimpleCharacterDescription
    {
        /// <summary>
        /// Bit flags, so a character can combine several of them. Each letter in the flags column
        /// maps to one flag.
        /// </summary>
        [Flags]
        public enum CharacterFlags
        {
            NONE          = 0,
            REPEATABLE    = 1 << 0,
            SPECIAL       = 1 << 1,
            MAIN_CHARACTER= 1 << 2,
        }

        private static Dictionary<char, CharacterFlags> kCharToCharacterFlagsMap;

        private int mPredefinedId;
        public int Id { get { return mPredefinedId; } }

        public string FullName;
        public bool IsFemale;
        public CharacterFlags Flags;
        public int[] Stats;
        public FactionManager.FactionType DefaultFaction;

        private long mObjectId;

        public long ObjectId { get { return mObjectId; } }

        public SimpleCharacterDescription(int id)
        {
            mPredefinedId = id;
        }

        /// <summary>
        /// Repeatable descriptions keep ObjectId at 0. Setting a different id over an existing one
        /// logs an error but still replaces it, while setting the same id again is silent.
        /// </summary>
        public void SetInstantiatedId(long objectId)
        {
            if (HasFlag(CharacterFlags.REPEATABLE))
            {
                return;
            }
            if (mObjectId != 0 && objectId != mObjectId)
            {
                UnityEngine.Debug.LogError("Attempting to set instantiated object Id on Simple character description when it's already been set! old id " + mObjectId + " newId:" + objectId);
            }
            mObjectId = objectId;
        }

        /// <summary>
        /// True only when every bit of flag is set, so HasFlag(NONE) is always true.
        /// </summary>
        public bool HasFlag(CharacterFlags flag)
        {
            return (Flags & flag) == flag;
        }

        static SimpleCharacterDescription()
        {
            kCharToCharacterFlagsMap = new Dictionary<char, CharacterFlags>
            {
                {'R', CharacterFlags.REPEATABLE},
                {'S', CharacterFlags.SPECIAL},
                {'M', CharacterFlags.MAIN_CHARACTER},
            };
        }

        private static char[] kCommaSeparator = new[] { ',' };

        public static SimpleCharacterDescription CreateFromString(string characterLine, int statsStartIndex)
        {
            var chars = characterLine.Split(kCommaSeparator);
            int id = int.Parse(chars[0]);
            var simpleDec = new SimpleCharacterDescription(id);

            simpleDec.FullName = chars[1];

            // Any F anywhere in the column marks the character female, so "F" and "MF" both count.
            simpleDec.IsFemale = chars[2].Contains("F");

            simpleDec.Flags = CharacterFlags.NONE;

            char[] characterFlags = chars[3].ToCharArray();
            for (int j = 0; j < characterFlags.Length; j++)
            {
                if (kCharToCharacterFlagsMap.ContainsKey(characterFlags[j]))
                {
                    simpleDec.Flags |= kCharToCharacterFlagsMap[characterFlags[j]];
                }
                else
                {
                    // Unknown letters are logged and skipped. An empty column leaves Flags at
                    // NONE.
                    UnityEngine.Debug.LogWarning("Unable to parse Simple Character Description Flag " + characterFlags[j]);
                }
            }

            // Every column from statsStartIndex to the end is a stat, and columns between index 4
            // and statsStartIndex are not read. For example, 8 columns with statsStartIndex 5 give
            // 3 stats.
            var numberOfStats = chars.Length - statsStartIndex;

            simpleDec.Stats = new int[numberOfStats];
            for (int i = 0; i < numberOfStats; i++)
            {
                simpleDec.Stats[i] = int.Parse(chars[statsStartIndex + i]);
            }

            return simpleDec;
        }
    }
}
