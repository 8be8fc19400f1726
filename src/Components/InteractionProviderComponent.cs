using System.Collections.Generic;
using Assets.Scripts.Interactions;
using UnityEngine;

namespace Assets.Scripts.Components
{
    /// <summary>
    /// The interactions an object offers to actors, tuned on the object or added at run time.
    /// </summary>
    [DisallowMultipleComponent]
    public class InteractionProviderComponent : MonoBehaviour
    {
        [SerializeField]
        private List<InteractionDefinition> m_Interactions = new List<InteractionDefinition>();

        public IEnumerable<InteractionDefinition> Interactions
        {
            get { return m_Interactions; }
        }

        /// <summary>
        /// The provider on the object or on its nearest parent, since the hit collider may sit on a
        /// child of the providing object. Null when there is none.
        /// </summary>
        public static InteractionProviderComponent GetInteractionProvider(GameObject obj)
        {
            return obj.GetComponentInParent<InteractionProviderComponent>();
        }

        public void AddInteraction(InteractionDefinition definition)
        {
            if (!m_Interactions.Contains(definition))
            {
                m_Interactions.Add(definition);
            }
        }

        /// <summary>
        /// The offered interactions whose ComprehensiveTest passes for this data.
        /// </summary>
        public List<InteractionDefinition> GetPassingInteractions(InteractionData data)
        {
            var passing = new List<InteractionDefinition>();
            foreach (var definition in m_Interactions)
            {
                if (definition.ComprehensiveTest(data))
                {
                    passing.Add(definition);
                }
            }
            return passing;
        }
    }
}
