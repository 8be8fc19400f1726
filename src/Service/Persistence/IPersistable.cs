namespace Assets.Scripts.Service.Persistence
{
    /// <summary>
    /// Marks a component whose [PersistedField] fields PersistenceService saves and restores by
    /// reflection.
    /// </summary>
    public interface IPersistable
    {
    }
}
