/*
 * Fixed server environment settings: metering is off, while heavyweight controller and SDP
 * browsing are both on.
 */
using PRIRORA.DraneNo.IODevice;
using PRIRORA.BroadcastAudioServer.IO;

namespace BroadcastAudioServer
{
   sealed class ServerEnvironmentConfiguration : ISpecifiesEnvironmentConfiguration
   {
      public bool MeteringIsEnabled { get { return false; } }
      public bool HeavyweightController { get { return true; } }
      public bool BrowseForSdps { get { return true; } }
   }
}
