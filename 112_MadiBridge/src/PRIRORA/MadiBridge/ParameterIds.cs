// The MADI Bridge's parameter ids, written from their callers: the driver's parameter collection
// and snapshot set (MadiBridge.Driver), DriverComposer's snapshot known types, and the controls that
// the MADI Bridge view models (113) address as "MadiBridge.Device.<id>" and
// "MadiBridge.GpioOutput.<id>".
namespace PRIRORA.MadiBridge
{
    using System.ComponentModel;
    using DraneNo.PriroraVendor.Annotations;
    using IODevice.Behaviours;
    using WelveZo;

    /// <summary>
    /// The parameters of the MADI Bridge device itself.
    /// </summary>
    public enum DeviceParameterId
    {
        /// <summary>
        /// The device's owner, named; this and LocalOwnership are two views of the device's owner.
        /// </summary>
        [ParameterId(ParameterId.Owner)]
        OwnerName,

        /// <summary>
        /// This host's view of the device's owner.
        /// </summary>
        [ParameterId(ParameterId.Owner)]
        LocalOwnership,

        /// <summary>
        /// These three macros act on every GPO at once.
        /// </summary>
        OwnAllUnownedGpos,

        OwnOrTakeAllGpos,

        ReleaseAllOwnedGpos,

        /// <summary>
        /// Resets the device's parameters and its IO's; only the owner may fire it.
        /// </summary>
        [SubjectToOwnership]
        DeviceReset,
    }

    /// <summary>
    /// The parameters of a MADI Bridge GPI output channel.
    /// </summary>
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
        /// The output's owner, named; the same value as LocalOwnership.
        /// </summary>
        [ParameterId(ParameterId.Owner)]
        OwnerName,

        /// <summary>
        /// This host's view of the output's owner; a snapshot restores ownership but not the
        /// owner's name.
        /// </summary>
        [ParameterId(ParameterId.Owner)]
        [Snapshotted]
        LocalOwnership,
    }
}
