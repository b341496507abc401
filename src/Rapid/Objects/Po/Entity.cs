namespace Rapid.Objects.Po
{
    /// <summary>
    /// Base class of every entity that the partial-update helpers take.
    /// </summary>
    public abstract class Entity : IEntity
    {
    }
}
