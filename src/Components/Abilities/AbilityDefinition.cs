/*
 * Abstract ability contract made of a usability check, the use action and tooltip text.
 */
namespace Assets.Scripts.Components.Abilities
{
    public abstract class AbilityDefinition : TuningDefinitionComponent
    {
        public abstract bool CanBeUsed();
        public abstract void Use();

        public abstract string GetFormattedTooltip();
    }
}
