namespace PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures
{
    /// <summary>
    /// A feature that the console's licence may grant. The default (0) is no feature: a device whose connection needs
    /// no licence gives it (150's StageBoxSetupView). The features are added by the parts that name them.
    /// </summary>
    public enum LicensedFeature
    {
        /// <summary>Control of the licensed microphone Dante devices (153's DeviceDriver).</summary>
        Microphone = 1,

        /// <summary>Control of the RedNet MP8R stage box (135's Mp8rDeviceDriver): unlicensed, its parameters are read-only.</summary>
        RedNetMp8r = 2,

        /// <summary>Remote control of the wireless receivers (154's DeviceDriver): unlicensed, no control connection is made.</summary>
        RemoteControl = 3,

        /// <summary>Dynamic automation (196's LicensedFeaturesViewModel).</summary>
        DynamicAutomation = 4,

        /// <summary>A console that can run as a backup (196's LicensedFeaturesViewModel).</summary>
        BackupModeCapable = 5,

        /// <summary>The licence the setup menu (151's SetupViewModel) reads to offer its MixPass page.</summary>
        SurfaceLock = 6,
    }
}
