/*
 * Base tuning for a level objective: display text, the global event that prompts re-checking it,
 * and its IsMet test.
 */
using Assets.Scripts.Components;

namespace Assets.Scripts.Service.Objectives
{
  public abstract class ObjectiveDefinition : TuningDefinitionComponent
  {
    public string LocalizedName;
    public string LocalizedDescription;

    public Events.GlobalEventType UpdateOnEvent;

    public abstract bool IsMet();
  }
}
