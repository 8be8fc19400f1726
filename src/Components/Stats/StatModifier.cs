using System;

namespace Assets.Scripts.Components.Stats
{
    /// <summary>
    /// Stat modifier describes how the stat data should be modified before played by the game (UI, threshold checks...)
    /// </summary>
    public class StatModifier : IComparable
    {
        /// <summary>
        /// Stat modifier behavior types
        /// </summary>
        public enum ModificationType
        {
            UNKNOWN = 0, // Do nothing
            MULTIPLY, // Multiply current stat by value
            ADD, // Add value to the current stat
            SET // Override the current stat with value
        };

        private StatData mOwner;
        public ModificationType ModType = ModificationType.UNKNOWN;
        public float ModifierValue = 0;

        /// <summary>
        /// Create a new modifier instance
        /// </summary>
        /// <param name="owner">The owner stat data</param>
        public StatModifier(StatData owner)
        {
            mOwner = owner;
        }

        /// <summary>
        /// Comparison used to decide how the modifiers are sorted in the stat data modifier list
        /// </summary>
        /// <param name="obj">The object to compare with</param>
        /// <returns>Object comparison result</returns>
        public int CompareTo(object obj)
        {
            StatModifier mod = obj as StatModifier;
            if (mod != null)
            {
                // Orders modifiers by type rank: UNKNOWN, then MULTIPLY, then ADD, then SET.
                return ((int)ModType).CompareTo((int)mod.ModType);
            }

            return 0;
        }

        /// <summary>
        /// Get the value after applying stat modifier logic
        /// </summary>
        /// <param name="currentValue">The current stat data base value</param>
        /// <returns>The stat value with stat modifier as would be used by the game</returns>
        public float GetAppliedValue(float currentValue)
        {
            switch (ModType)
            {
                case ModificationType.MULTIPLY:
                    return currentValue * ModifierValue;
                case ModificationType.ADD:
                    return currentValue + ModifierValue;
                case ModificationType.SET:
                    return ModifierValue;
            }

            // UNKNOWN does nothing.
            return currentValue;
        }

        /// <summary>
        /// Remove this stat from it's owners stat data
        /// </summary>
        public void RemoveFromOwner()
        {
            if (mOwner != null)
            {
                mOwner.RemoveModifier(this);
                // Clearing the owner makes a second call do nothing.
                mOwner = null;
            }
        }
    }
}
