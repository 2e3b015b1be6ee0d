/*
 * Turns a detected Blacklight device type into MADI port status reporting settings for the port
 * range it inherits. Noise4816AX enables reporting on primary MADI ports and disables it on
 * secondary ones, and MadiX32Pro enables it on all ports. NoDevice, either converter type or any
 * other value disables it on all ports.
 */
using PRIRORA.BulkIO;
using PRIRORA.BulkIO.GenericControl;
using PRIRORA.NetworkTypes.IODevice;

namespace PRIRORA.Blacklight.GenericControl
{
    public class MadiOnBlacklightController : MadiPortRangeController
    {
        /// <summary>
        /// The device manager is optional and passed to the base as null when omitted.
        /// </summary>
        public MadiOnBlacklightController(MadiPortRangeDriver madiPortRangeDriver, DeviceManager deviceManager = null)
            : base(madiPortRangeDriver, deviceManager)
        {
        }

        public void ApplyDeviceType(BlacklightDeviceType blacklightDeviceType)
        {
            switch (blacklightDeviceType)
            {
                case BlacklightDeviceType.NoDevice:
                    NotConnected();
                    break;
                case BlacklightDeviceType.Noise4816AX:
                    Noise4816AX();
                    break;
                case BlacklightDeviceType.MadiX32Pro:
                    MadiDevice();
                    break;
                case BlacklightDeviceType.SampleRateConverter:
                case BlacklightDeviceType.DualSampleRateConverter:
                    SampleRateConverterDevice();
                    break;
                // Unlisted types fall back to the same result as NoDevice: all reporting off.
                default:
                    DisableAllMadiPortStatusReporting();
                    break;
            }
        }

        private void NotConnected()
        {
            DisableAllMadiPortStatusReporting();
        }

        /// <summary>
        /// Split setting: primary ports report status and secondary ports are silenced.
        /// </summary>
        private void Noise4816AX()
        {
            foreach (var portController in PrimaryMadiPortControllers)
            {
                portController.EnableStatusReporting();
            }

            foreach (var portController in SecondaryMadiPortControllers)
            {
                portController.DisableStatusReporting();
            }
        }

        private void MadiDevice()
        {
            foreach (var portController in AllMadiPortControllers)
            {
                portController.EnableStatusReporting();
            }
        }

        private void SampleRateConverterDevice()
        {
            DisableAllMadiPortStatusReporting();
        }
    }
}
