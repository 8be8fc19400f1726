/*
 * Met when the town's popularity is at or below, or at or above, PopularityThreshold, as
 * Comparison chooses. For example, popularity 0.5 with threshold 0.5 passes either way.
 */
namespace Assets.Scripts.Service.Objectives
{
  public class PopularityObjective : ObjectiveDefinition
  {
    public float PopularityThreshold;

    public enum ComparisonType
    {
      LessThanOrEqual,
      GreaterThanOrEqual
    }

    public ComparisonType Comparison;

    public override bool IsMet()
    {
      float popularity = Services.Town.Popularity;
      if ((Comparison == ComparisonType.LessThanOrEqual && popularity <= PopularityThreshold) ||
          (Comparison == ComparisonType.GreaterThanOrEqual && popularity >= PopularityThreshold))
      {
        return true;
      }

      return false;
    }
  }
}
