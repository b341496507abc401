namespace Rapid.Objects.Po
{
    /// <summary>
    /// Marks an audited entity that AppDbContext adds to its model.
    /// </summary>
    public interface IAuditedEntity
    {
    }
}
