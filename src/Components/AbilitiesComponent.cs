/*
 * Component that holds a list of ability definitions on a game object.
 */
using Assets.Scripts.Components.Abilities;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Components
{
    public class AbilitiesComponent : MonoBehaviour
    {
        public List<AbilityDefinition> Abilities;
    }
}
