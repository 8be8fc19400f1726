/*
 * Makes any type implementing ITuningDefinition resolve to the surrogate registered for
 * ITuningDefinition itself, so one registration covers every tuning definition. Other types use
 * the normal lookup.
 */
using System;
using System.Runtime.Serialization;

namespace Assets.Scripts.Service.Persistence
{
  public class PersistenceSurrogateSelector : SurrogateSelector
  {
    public PersistenceSurrogateSelector()
    {
    }

    public override ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
    {
      Type iTuningDefType = typeof(ITuningDefinition);
      if (iTuningDefType.IsAssignableFrom(type))
      {
        return base.GetSurrogate(iTuningDefType, context, out selector);
      }

      return base.GetSurrogate(type, context, out selector);
    }
  }
}
