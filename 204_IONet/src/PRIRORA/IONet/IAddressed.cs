namespace PRIRORA.IONet
{
    /// <summary>
    /// Something found at an address of the I/O network (every <see cref="Domains.Domain"/>; the
    /// routing engine's query results (143) weigh a subject by it).
    /// </summary>
    public interface IAddressed
    {
        Address Address { get; }
    }
}
