using Assets.Scripts.HelperClasses;
using UnityEngine;


namespace Assets.Scripts.Components.Tuning
{
    /// <summary>
    /// Marker class for all game objects that are resources. At the moment it is kept as a constant.
    /// </summary>
    [ExecuteInEditMode]
    public class ResourceDBNameComponent : MonoBehaviour
    {
        [SerializeField, ReadOnly]
        private string m_ResourceName;

        public string ResourceName {  get { return m_ResourceName; } }

        public void SetResourceName(string name) { m_ResourceName = name; }

        [ContextMenu("Reset Name")]
        public void ResetName()
        {
            // Clears the stored name.
            m_ResourceName = null;
        }
    }
}
