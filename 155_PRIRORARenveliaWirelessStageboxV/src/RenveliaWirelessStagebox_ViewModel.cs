/*
 * Base view model shared by the stagebox device types. It adds a connection address display and a
 * connection status LED as children, and exposes a position number derived from the base Index. It
 * also names the licence feature that a connection requires. Subclasses add their own channel
 * containers.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces.Device;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.RenveliaWirelessStagebox.ViewModels
{
    public abstract class RenveliaWirelessStagebox_ViewModel : DanteDeviceViewModel, IHasSerialConnection
    {
        protected RenveliaWirelessStagebox_ViewModel()
        {
            AddChildren(ConnectionAddress = new ValueDisplayStringViewModel(), ConnectionStatus = new LedAssignerControlViewModel());
        }

        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;

        [AssignableControl("ConnectionAddress", "RenveliaWirelessStagebox.Device.ConnectionAddress")]
        public ValueDisplayStringViewModel ConnectionAddress { get; private set; }

        [AssignableControl("ConnectionStatus", "RenveliaWirelessStagebox.Device.ConnectionStatus")]
        public LedAssignerControlViewModel ConnectionStatus { get; private set; }

        /// <summary>
        /// Always RemoteControl, whatever the device's state.
        /// </summary>
        public LicensedFeature RequiredLicenceForConnection => LicensedFeature.RemoteControl;
    }
}
