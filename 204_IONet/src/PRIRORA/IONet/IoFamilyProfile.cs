using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;

namespace PRIRORA.IONet
{
    /// <summary>
    /// The slot that a family of I/Os is built into and the style they take there.
    /// </summary>
    public sealed class IoFamilyProfile
    {
        public IoFamilyProfile(Slot slot, IoStyle ioStyle)
        {
            Slot = slot;
            IoStyle = ioStyle;
        }

        public Slot Slot { get; }
        public IoStyle IoStyle { get; }
    }
}
