using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.HelperClasses
{
    /// <summary>
    /// An instance of this class can be used for choosing from a range of weighted values, using a weighted-random-selection
    /// algorithm
    /// </summary>
    public class WeightedRandomSelector
    {
        private float mTotalWeight;
        /// <summary>
        /// Sum of all stored weights, kept in step with mWeightMap by every add, remove and clear.
        /// </summary>
        private Dictionary<object, float> mWeightMap = new Dictionary<object, float>();

        /// <summary>
        /// Construct an empty WeightedRandomSelector instance.
        /// </summary>
        public WeightedRandomSelector() { }

        /// <summary>
        /// Adds a key/weight combination to the selector.
        /// </summary>
        /// <param name="key">key this option can map to</param>
        /// <param name="weight">weight value associated with this option.(This value can be anything but should be
        ///     relative to the values given to other options)
        /// </param>
        public void AddWeightedOption(object key, float weight)
        {
            // Dictionary.Add throws on a duplicate key before the total is touched, so a repeated
            // key leaves the total unchanged.
            mWeightMap.Add(key, weight);
            mTotalWeight += weight;
        }

        /// <summary>
        /// Removes an option from the weighted random selector. The option will no longer be selectable.
        /// </summary>
        /// <param name="key">option to remove</param>
        public void RemoveOption(object key)
        {
            float weight = 0;
            // Removing a key that was never added does nothing and leaves the total as it is.
            if (mWeightMap.TryGetValue(key, out weight))
            {
                mWeightMap.Remove(key);
                mTotalWeight -= weight;
            }
        }

        /// <summary>
        /// Makes a weighted-random-choice among the options and returns it
        /// </summary>
        /// <returns>the option chosen at random, according to its weight</returns>
        public object ChooseWeightedRandom()
        {
            // Example: weights A=1 and B=3 give a total of 4; a roll below 1 picks A and anything
            // from 1 up picks B. With no options the total is 0 and the method returns null.
            float randValue = Random.Range(0.0f, mTotalWeight);
            float weightSum = 0;
            foreach (KeyValuePair<object, float> entry in mWeightMap)
            {
                weightSum += entry.Value;
                if (randValue < weightSum)
                {
                    // Found it! Return it.
                    return entry.Key;
                }
            }
            // No option was found. This can happen rarely due to rounding errors
            // when comparing floating point numbers.
            return null;
        }

        /// <summary>
        /// Resets the total as well, so later picks only see options added after this call.
        /// </summary>
        public void Clear()
        {
            mWeightMap.Clear();
            mTotalWeight = 0;
        }
    }

} // namespace Assets.Scripts.HelperClasses
