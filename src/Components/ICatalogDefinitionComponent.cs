namespace Assets.Scripts.Components
{
    /// <summary>
    /// Marks a component that defines what a catalog entry is (placeable, gatherable source, recipe).
    /// </summary>
    public interface ICatalogDefinitionComponent
    {
    }
}
