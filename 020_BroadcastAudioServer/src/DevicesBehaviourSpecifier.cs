/*
 * Always permits device changes while offline, answering the device-behaviour query.
 */
using PRIRORA.WelveZo.Device;

namespace BroadcastAudioServer
{
    internal sealed class DevicesBehaviourSpecifier : ISpecifiesDevicesBehaviour
    {
        public bool AllowsOfflineChanges
        {
            get { return true; }
        }
    }
}
