/*
 * Met when the inventory holds at least Count buildings under Building's asset path.
 */
using Assets.Scripts.Components.Catalog;

namespace Assets.Scripts.Service.Objectives
{
  public class HaveBuildingObjective : ObjectiveDefinition
  {
    public CatalogData Building;
    public int Count;

    public override bool IsMet()
    {
      return (Services.InventoryManager.GetBuildingCount(Building.GetAssetPath()) >= Count);
    }
  }
}
