/*
 * Tuning asset for a posture. It holds the posture's type, its name string, and the interaction
 * definition that object-linked postures instantiate to transition back to standing.
 */
using Assets.Scripts.Interactions;
using UnityEngine;

namespace Assets.Scripts.Components.Postures
{
    public class PostureDefinition : TuningDefinitionComponent
    {
        public PostureType PostureType{ get { return m_PostureType; } }
        public string LocalizedName { get { return m_LocalizedName; } }
        public InteractionDefinition TransitionToStanding { get { return m_TransitionToStanding; } }

        [SerializeField]
        private PostureType m_PostureType;
        [SerializeField]
        private string m_LocalizedName;
        [SerializeField]
        private InteractionDefinition m_TransitionToStanding;
    }
}
