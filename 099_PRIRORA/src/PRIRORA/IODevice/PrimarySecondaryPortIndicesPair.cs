/*
 * Holds the primary and secondary state indices for one port.
 */
namespace PRIRORA.IODevice
{
    public struct PrimarySecondaryPortIndicesPair
    {
        public int PrimaryIndex { get; set; }

        public int SecondaryIndex { get; set; }
    }
}
