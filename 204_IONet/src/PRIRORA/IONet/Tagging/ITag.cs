namespace PRIRORA.IONet.Tagging
{
    /// <summary>
    /// A tag on a domain: a plain <see cref="Tag"/>, a <see cref="GlobalTag"/> or a reference to one.
    /// </summary>
    public interface ITag
    {
        string Name { get; }
    }
}
