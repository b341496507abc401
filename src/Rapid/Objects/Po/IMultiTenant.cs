namespace Rapid.Objects.Po
{
    /// <summary>
    /// Marks a tenant-owned entity that AppDbContext adds to its model.
    /// </summary>
    public interface IMultiTenant
    {
    }
}
