/*
 * Objective that sums the member counts of every faction in FactionsToCheck and compares the sum
 * with TotalCount, inclusively, in the direction Comparison picks. For example, counts 3 and 4
 * give 7, which fails LessThanOrEqual against 5 but passes GreaterThanOrEqual. An empty list sums
 * to 0.
 */
using Assets.Scripts.Components.Catalog;

namespace Assets.Scripts.Service.Objectives
{
  public class FactionCountObjective : ObjectiveDefinition
  {
    public FactionManager.FactionType[] FactionsToCheck;

    public int TotalCount; // total count of all combined populations

    public enum ComparisonType
    {
      LessThanOrEqual,
      GreaterThanOrEqual
    }

    public ComparisonType Comparison;

    public override bool IsMet()
    {
      int count = 0;
      foreach (FactionManager.FactionType type in FactionsToCheck)
      {
        count +=  Services.Factions.GetFactionMemberCount(type);
      }

      if (Comparison == ComparisonType.LessThanOrEqual)
      {
        if (count <= TotalCount)
        {
          return true;
        }
      }
      else if (Comparison == ComparisonType.GreaterThanOrEqual)
      {
        if (count >= TotalCount)
        {
          return true;
        }
      }

      return false;
    }
  }
}
