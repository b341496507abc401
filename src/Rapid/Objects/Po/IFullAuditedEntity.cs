namespace Rapid.Objects.Po
{
    /// <summary>
    /// Marks a fully audited entity that AppDbContext adds to its model.
    /// </summary>
    public interface IFullAuditedEntity
    {
    }
}
