namespace Rapid.Objects.Po
{
    /// <summary>
    /// Marks a class as an entity that AppDbContext adds to its model.
    /// </summary>
    public interface IEntity
    {
    }
}
