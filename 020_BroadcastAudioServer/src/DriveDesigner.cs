/*
 * Fixed environment settings: metering off, heavyweight controller on, SDP browsing on; every
 * property returns a constant.
 */
using PRIRORA.DraneNo.IODevice;

namespace BroadcastAudioServer
{
    internal sealed class DriveDesigner : ISpecifiesEnvironmentConfiguration
    {
        public bool MeteringIsEnabled
        {
            get { return false; }
        }

        public bool HeavyweightController
        {
            get
            {
                return true;
            }
        }

        public bool BrowseForSdps { get { return true; } }
    }
}
