namespace PRIRORA.DanteHC
{
    using DanteHC;
    using DanteHC.Annotations;
    using WelveZo;
    using WelveZo.Annotations;
    using IODevice.Behaviours;
    using System.ComponentModel;
    using DraneNo.PriroraVendor.Annotations;

    /// <summary>
    /// Defines all parameters for the Dante HC device.
    /// </summary>
    [OriginalDanteHcFeature]
    public enum DeviceParameterId
    {
        [ReadOnly(true)]
        Name,

        /// <summary>
        /// Reported as always true and read-only, because the card is declared to have GPIO fitted.
        /// </summary>
        [BoolValue(true)]
        [ParameterId(ParameterId.GpioFitted)]
        [ReadOnly(true)]
        [VersionTwoPointZeroDanteHcFeature]
        GpioFitted,

        /// <summary>
        /// These three macros act on every GPO at once, and like the per-GPO ownership they require
        /// contract 2.0.
        /// </summary>
        [VersionTwoPointZeroDanteHcFeature]
        [GpoOwnershipMacro]
        OwnAllUnownedGpos,

        [VersionTwoPointZeroDanteHcFeature]
        [GpoOwnershipMacro]
        OwnOrTakeAllGpos,

        [VersionTwoPointZeroDanteHcFeature]
        [GpoOwnershipMacro]
        ReleaseAllOwnedGpos,

        /// <summary>
        /// Unlike the other device parameters, a reset can only be applied by the owner.
        /// </summary>
        [SubjectToOwnership]
        DeviceReset
    }

    /// <summary>
    /// Defines the parameters implemented by HC diagnosic entities.
    /// </summary>
    [VersionTwoPointZeroDanteHcFeature]
    public enum DiagnosticEventParameterId
    {
        /// <summary>
        /// Returns the number of error events.
        /// </summary>
        [ParameterId(ParameterId.EventCount)]
        [ReadOnly(true)]
        Count
    }

    /// <summary>
    /// Defines all parameters for HC GPI device input channels.
    /// </summary>
    [OriginalDanteHcFeature]
    public enum GpiInputParameterId
    {
        /// <summary>
        /// Inputs are read-only, so they carry no ownership or snapshot markers.
        /// </summary>
        [ParameterId(ParameterId.GpiState)]
        [ReadOnly(true)]
        State
    }

    /// <summary>
    /// Defines all parameters for HC GPI device output channels.
    /// </summary>
    [OriginalDanteHcFeature]
    public enum GpiOutputParameterId
    {
        /// <summary>
        /// Only the owner may write this value, and it is saved in snapshots.
        /// </summary>
        [SubjectToOwnership]
        [ParameterId(ParameterId.GpoState)]
        [Snapshotted]
        State,

        /// <summary>
        /// Shares the Owner vendor id with LocalOwnership, giving two views of the same
        /// underlying value.
        /// </summary>
        [ParameterId(ParameterId.Owner)]
        [VersionTwoPointZeroDanteHcFeature]
        OwnerName,

        /// <summary>
        /// Only the local-ownership view is snapshotted, so a restore brings back ownership but not
        /// the owner's name.
        /// </summary>
        [ProvidesLocalOwnershipState]
        [ParameterId(ParameterId.Owner)]
        [VersionTwoPointZeroDanteHcFeature]
        [Snapshotted]
        LocalOwnership
    }

    /// <summary>
    /// The metadata about HC devices that is visible from the public API.
    /// </summary>
    public static class HcConstants
    {
        //// ReSharper disable IntroduceOptionalParameters.Global
        //// ReSharper disable MemberCanBePrivate.Global
        public const string Title = "DanteHC";
        /// <summary>
        /// Each HC variant has its own names and channel count, and HcSrcConstants must differ from
        /// these.
        /// </summary>
        public const string UserFriendlyTitle = "System T Dante HC";
        public const string DefaultName = "PRIRORA-SysT-DanteHC";
        public const int AudioChannelCount = 512;
        //// ReSharper restore MemberCanBePrivate.Global
        //// ReSharper restore IntroduceOptionalParameters.Global
    }

    /// <summary>
    /// The metadata about Dante HC SRC devices that is visible from the public API.
    /// </summary>
    public static class HcSrcConstants
    {
        //// ReSharper disable IntroduceOptionalParameters.Global
        //// ReSharper disable MemberCanBePrivate.Global
        public const string Title = "Dante HC SRC";
        public const string UserFriendlyTitle = "System T Dante HC SRC";
        public const string DefaultName = "PRIRORA-SysT-DanteHC-SRC";
        /// <summary>
        /// Has half the channels of the HC card, which has 512.
        /// </summary>
        public const int AudioChannelCount = 256;
        //// ReSharper restore MemberCanBePrivate.Global
        //// ReSharper restore IntroduceOptionalParameters.Global
    }
}
