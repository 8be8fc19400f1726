/*
 * Base for interactions that run at once instead of becoming queued instances: queuing a request
 * calls RunImmediate on its first data directly, and creating an instance throws. Subclasses
 * supply RunImmediate and a two-argument Test, to which the autonomy-aware Test forwards without
 * its flag.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Assets.Scripts.Interactions
{
  public abstract class ImmediateInteractionDefinition : InteractionDefinition
  {
    public abstract void RunImmediate(GameObject actor, GameObject target);

    public abstract bool Test(GameObject actor, GameObject target);

    protected ImmediateInteractionDefinition()
    {
    }

    public virtual void RunImmediate(InteractionData data)
    {
      this.RunImmediate(data.Actor, data.Target);
    }

    protected override Interaction CreateInteractionInstance()
    {
      throw new NotSupportedException("Attempting to create an instance of an immediate interaction. You are wrong!");
    }

    public override bool Test(GameObject actor, GameObject target, bool isAutonomous)
    {
      return this.Test(actor, target);
    }

    public override bool ComprehensiveTest(InteractionData data)
    {
      // Only USER_DIRECTED priority passes; the Test call then ignores autonomy.
      if (!(data.Priority == Interaction.InteractionPriority.USER_DIRECTED))
        return false;
      if (!this.Test(data.Actor, data.Target, false))
        return false;
      return true;
    }
    public override void Queue(List<InteractionData> datas)
    {
      // Requires at least one entry; any further entries are ignored.
      InteractionData data = datas[0];
      this.RunImmediate(data);
    }
  }
}
