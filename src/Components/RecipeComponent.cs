/*
 * Defines a recipe asset: display text and icon, learning time, item cost and a popularity value,
 * plus the pairing types professions use to list recipes by level. GetCost converts the serialized
 * cost list into a dictionary once and caches it. HasIngredientsToCraft checks that dictionary
 * against the inventory.
 */
using System;
using Assets.Scripts.Components.Catalog;
using System.Collections.Generic;
using static Assets.Scripts.Service.Services;
using Assets.Scripts.Service;
using System.Text;
using UnityEngine;
using Assets.Scripts.HelperClasses;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// This class will define all properties of a given recipe
    /// </summary>
    [DisallowMultipleComponent]
    public class RecipeComponent : TuningDefinitionComponent, ICatalogDefinitionComponent
    {
        /// <summary>
        /// Pairs a recipe with the profession level at which ProfessionInstanceData auto-learns it.
        /// </summary>
        [Serializable]
        public class RecipeLevelAndExperience
        {
            public RecipeComponent Recipe;
            public int LevelRequired;
            public int ExperienceEarned;
        }

        [Serializable]
        public class ItemCountPair : IComparable
        {
            public InventoryItemType ItemType;
            public int Count;

            /// <summary>
            /// Orders pairs by item type only; GetCost relies on this to sort the cost list.
            /// </summary>
            public int CompareTo( object obj )
            {
                ItemCountPair other = (ItemCountPair)obj;
                return ItemType.CompareTo( other.ItemType );
            }
        }

        public string LocalizedName;
        public string LocalizedDescription;
        public Sprite Icon;

        /// <summary>
        /// How long a character must work on the recipe (in minutes) before they understand it. This is scaled by the learn-time modifier
        /// so that a longer learn-time reduction will reduce this time. Only for crafting and healing recipes!
        /// </summary>
        public int MinutesRequiredToLearn;

        [SerializeField]
        private List<ItemCountPair> m_Cost;

        private Dictionary<InventoryItemType, int> mConvertedCost;

        public int PopularityContribution;

        public Dictionary<InventoryItemType, int> GetCost()
        {
            if( mConvertedCost == null )
            {
                mConvertedCost = new Dictionary<InventoryItemType, int>();
                if( m_Cost != null )
                {
                    // Sorts m_Cost in place, so the tooltip lists costs in item-type order only
                    // after GetCost has run. Each item type must appear only once, or Add throws.
                    m_Cost.Sort();
                    foreach( ItemCountPair pair in m_Cost )
                    {
                        mConvertedCost.Add( pair.ItemType, pair.Count );
                    }
                }
            }

            // Built once, so later changes to m_Cost are not reflected.
            return mConvertedCost;
        }

        public bool HasIngredientsToCraft()
        {
            InventoryManager invManager = Services.InventoryManager;

            foreach( KeyValuePair<InventoryItemType, int> pair in GetCost() )
            {
                int count = invManager.GetCount( pair.Key );
                // A single short item fails the check: a cost of 3 with 2 in stock returns false.
                // An empty cost returns true.
                if( count < pair.Value )
                {
                    return false;
                }
            }

            return true;
        }

        public string GetFormattedTooltip()
        {
            StringBuilder builder = new StringBuilder();
            // Uses rich-text b and br tags. Item types below print by their enum names.
            builder.Append( "<b>" + LocalizedName + "</b><br>" );
            builder.Append( LocalizedDescription + "<br><br>" );

            // Cost
            foreach( ItemCountPair pair in m_Cost )
            {
                builder.Append( pair.ItemType + ": " + pair.Count + "<br>" );
            }

            return builder.ToString();
        }
    }

}
