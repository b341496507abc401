namespace Rapid.Objects.Po
{
    /// <summary>
    /// An entity whose rows AppDbContext hides from queries while IsDeleted is true.
    /// </summary>
    public interface ISoftDelete
    {
        bool IsDeleted { get; set; }
    }
}
