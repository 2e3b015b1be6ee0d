using System.Net.NetworkInformation;
using System.Text;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using Options;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Blacklight device status is a set of attributes containing status of the Blacklight hardware and containing information necessary to deduce the device type.
    /// </summary>
    public sealed class BlacklightDeviceStatus
    {
        /// <summary>
        /// The minimum expected low part of MCU1 version, required to detect device type from MCU1 version info.
        /// </summary>
        public const int MinimumDanteVer = 0x8000;

        
        private RedundancyRank _dspCoreRedundancyRank;
        private int _blacklightPortIndex;
        private uint _lowerVer;
        private uint _upperVer;
        private HcDeviceType _hcType;
        private BlacklightDeviceLocation _deviceLocation;
        private bool _deviceHasSrc;
        private SampleRateStatus _danteSampleRateStatus;
        private PhysicalAddress _macAddress;

        /// <summary>
        /// Ctor.
        /// </summary>
        public BlacklightDeviceStatus()
        {
            // New statuses default to an external location, which selects the Internal Dante
            // variants in InferDeviceType.
            DeviceLocation = BlacklightDeviceLocation.External;
        }

        /// <summary>
        /// Redundancy rank of the Dsp Core.
        /// </summary>
        public RedundancyRank DspCoreRedundancyRank
        {
            get => _dspCoreRedundancyRank;
            set => _dspCoreRedundancyRank = value;
        }

        /// <summary>
        /// Common slot index within DSP cards grid.
        /// </summary>
        public int BlacklightPortIndex
        {
            get => _blacklightPortIndex;
            set => _blacklightPortIndex = value;
        }

        /// <summary>
        /// Low part of FMU1 version.
        /// </summary>
        public uint LowerVer
        {
            get => _lowerVer;
            set => _lowerVer = value;
        }

        /// <summary>
        /// High part of FMU1 version.
        /// </summary>
        public uint UpperVer
        {
            get => _upperVer;
            set => _upperVer = value;
        }

        /// <summary>
        /// Indicates if device is a Dante or OmniDrive. 
        /// </summary>
        public HcDeviceType HcType
        {
            get => _hcType;
            set => _hcType = value;
        }

        /// <summary>
        /// The location of a device.
        /// </summary>
        public BlacklightDeviceLocation DeviceLocation
        {
            get => _deviceLocation;
            set => _deviceLocation = value;
        }

        /// <summary>
        /// Indicates if Dante device is Src capable.
        /// </summary>
        public bool DeviceHasSrc
        {
            get => _deviceHasSrc;
            set => _deviceHasSrc = value;
        }

        /// <summary>
        /// The status of Dante! sample rate in ethernet interface.
        /// </summary>
        public SampleRateStatus DanteSampleRateStatus
        {
            get => _danteSampleRateStatus;
            set => _danteSampleRateStatus = value;
        }

        /// <summary>
        /// MAC Address (or address).
        /// </summary>
        public PhysicalAddress MacAddress
        {
            get => _macAddress;
            set => _macAddress = value;
        }

        /// <summary>
        /// Device type being deduced based on provided info.
        /// </summary>
        public BlacklightDeviceType? DeviceType
        {
            // The checks run in this order: a zero low version means no device, a non-zero high
            // version means XliteFako, and a low version below 0x8000 means SixtyTwoXLite. Only
            // after that does the bridge type decide.
            get
            {
                // If MCU1 version null - device is not present.
                if (LowerVer == 0)
                {
                    return BlacklightDeviceType.NoDevice;
                }

                if (UpperVer != 0)
                {
                    return BlacklightDeviceType.XliteFako;
                }

                // For example, a low version of 0x7FFF gives SixtyTwoXLite, while 0x8000 falls
                // through to bridge inference.
                if (LowerVer < MinimumDanteVer)
                {
                    return BlacklightDeviceType.SixtyTwoXLite;
                }

                // May return null when the bridge type is not one that is recognised.
                return this.InferDeviceType();
            }
        }

        /// <summary>
        /// Forces MCU1 version.
        /// </summary>
        /// <param name="lowerVer">Low part of FMU1 version.</param>
        /// <param name="upperVer">High part of FMU1 version.</param>
        /// <param name="hcDeviceType">Hc device being on.</param>
        public void ForceDeviceType(uint lowerVer, uint upperVer, HcDeviceType hcDeviceType)
        {
            // This overwrites the version and bridge type, so DeviceType is recomputed from them
            // on the next read.
            LowerVer = lowerVer;
            UpperVer = upperVer;
            HcType = hcDeviceType;
        }

        /// <summary>
        /// The device specification.
        /// </summary>
        public BlacklightDeviceSpecification DeviceSpecification
        {
            get
            {
                // The type is read once because DeviceType is computed on every access.
                var varDeviceType = DeviceType;
                if (varDeviceType.HasValue)
                {
                    return new BlacklightDeviceSpecification(
                        DspCoreRedundancyRank,
                        BlacklightPortIndex,
                        varDeviceType.Value,
                        MacAddress);
                }

                // Null means the device type could not be inferred; a device that is absent still
                // yields a specification of type NoDevice.
                return null;
            }
        }

        /// <summary>
        /// @inheritdoc
        /// </summary>
        public override string ToString()
        {
            // Reading it once keeps the printed type consistent within a single call.
            var varDeviceType = DeviceType;

            return new StringBuilder(nameof(BlacklightDeviceStatus))
                .Append(" [DSP core: ").Append(DspCoreRedundancyRank).Append(']')
                .Append("[BL port: ").Append(BlacklightPortIndex).Append("]")
                .Append("[").Append(varDeviceType.HasValue ? (object) varDeviceType.Value : "n/a").Append("]")
                .Append("[").Append(DeviceLocation).Append("]")
                .Append("[SRC: ").Append(DeviceHasSrc).Append("]")
                .Append("[Dante Sample Rate: ").Append(DanteSampleRateStatus.SampleRate).Append("]")
                .Append("[MAC Address: ").Append(MacAddress).Append("]")
                .Append("[ver: ").Append(UpperVer).Append("|").Append(LowerVer).Append("]")
                .ToString();
        }

        /// <summary>
        /// Infers exact Blacklight device type that is being installed.
        /// </summary>
        /// <returns></returns>
        private BlacklightDeviceType? InferDeviceType()
        {
            // Dante bridges count only on the broadcast family, and Blacklight or XLight bridges
            // only on the live family; on any other family they report NoDevice.
            switch (HcType)
            {
                case HcDeviceType.None:
                    return BlacklightDeviceType.NoDevice;
                case HcDeviceType.DanteHcBridge:
                {
                    if (!Options.Options.IsBroadcastFamily)
                    {
                        return BlacklightDeviceType.NoDevice;
                    }

                    // An External location maps to the Internal variants and any other location
                    // maps to Onboard.
                    return DeviceLocation == BlacklightDeviceLocation.External ? BlacklightDeviceType.DanteInternal : BlacklightDeviceType.DanteOnboard;
                }

                case HcDeviceType.DanteHcBridgeSrc:
                {
                    if (!Options.Options.IsBroadcastFamily)
                    {
                        return BlacklightDeviceType.NoDevice;
                    }

                    return DeviceLocation == BlacklightDeviceLocation.External ? BlacklightDeviceType.DanteSrcInternal : BlacklightDeviceType.DanteSrcOnboard;
                }


                case HcDeviceType.BlacklightBridge:
                {
                    return Options.Options.IsLiveFamily ? BlacklightDeviceType.BlacklightBridge : BlacklightDeviceType.NoDevice;
                }

                case HcDeviceType.XLightBridge:
                {
                    return Options.Options.IsLiveFamily ? BlacklightDeviceType.XLightBridge : BlacklightDeviceType.NoDevice;
                }

            }

            // Reached only for HcDeviceType values that no case handles.
            return null;
        }
    }
}
