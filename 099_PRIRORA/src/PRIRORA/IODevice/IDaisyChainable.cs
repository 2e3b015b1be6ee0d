/*
 * Exposes a settable daisy-chained flag and a read-only position in the chain.
 */
namespace PRIRORA.IODevice
{
    public interface IDaisyChainable
    {
        bool IsDaisyChained { get; set; }

        ushort IndexInChain { get; }
    }
}
