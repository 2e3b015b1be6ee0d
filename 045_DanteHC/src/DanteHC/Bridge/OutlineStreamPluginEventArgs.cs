/*
 * Read-only carrier of a Blacklight port number, a VTL count and a direction, read by the
 * single-port VTL count manager to update that port's channel range.
 */
namespace DanteHC.Bridge
{
    internal class OutlineStreamPluginEventArgs
    {
        private readonly int blacklightPortNumber;
        private readonly ushort vtlCount;
        private readonly DriveListPluginEventArgs direction;

        public OutlineStreamPluginEventArgs(int blacklightPortNumber, ushort vtlCount, DriveListPluginEventArgs direction)
        {
            this.blacklightPortNumber = blacklightPortNumber;
            this.vtlCount = vtlCount;
            this.direction = direction;
        }

        public int BlacklightPortNumber => this.blacklightPortNumber;

        public ushort VtlCount => this.vtlCount;

        public DriveListPluginEventArgs Direction => this.direction;
    }
}
