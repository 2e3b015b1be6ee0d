/*
 * Pairs a Blacklight port number with a VTL count and a direction, all set in the constructor and
 * read-only from outside.
 */
namespace DanteHC.Bridge
{
    internal class VtlCountEntry
    {
        public VtlCountEntry(int blacklightPortNumber, ushort vtlCount, AssistantSetTarget direction)
        {
            this.BlacklightPortNumber = blacklightPortNumber;
            this.VtlCount = vtlCount;
            this.Direction = direction;
        }

        public int BlacklightPortNumber { get; private set; }
        /// <summary>
        /// Being ushort, the count ranges from 0 to 65535.
        /// </summary>
        public ushort VtlCount { get; private set; }
        public AssistantSetTarget Direction { get; private set; }
    }
}
