// The construction of the driver's own parameters, which the first commit's fields hold and its
// overrides use (the ownership macros, the local ownership state and its enforcer, the parameter
// collection and its ConMon builder) but nothing assigned.
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet.Domains;
using PRIRORA.MadiBridge;
using PRIRORA.WelveZo.Device;

namespace MadiBridge.Driver {
    internal sealed partial class MadiBridgeDeviceDriver {
        /// <summary>
        /// Builds one parameter per DeviceParameterId, named "MadiBridge.Device.&lt;id&gt;"; the
        /// owner's name and this host's view of it are one ConMon component, and the device's
        /// ownership governs the parameters marked subject to it.
        /// </summary>
        protected override void BuildDeviceParameters() {
            var localOwnership = new LocalOwnershipStateDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.LocalOwnership)));
            _localOwnershipState = localOwnership;
            _firstOwnershipMacro = new OwnAllUnownedDomainsDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.OwnAllUnownedGpos)));
            _secondOwnershipMacro = new OwnOrTakeAllDomainsDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.OwnOrTakeAllGpos)));
            _thirdOwnershipMacro = new ReleaseAllOwnedDomainsDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.ReleaseAllOwnedGpos)));
            var parameters = new Dictionary<DeviceParameterId, DeviceParameter> {
                { DeviceParameterId.OwnerName, new OwnerNameDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.OwnerName)), OwnershipResolver.Instance) },
                { DeviceParameterId.LocalOwnership, localOwnership },
                { DeviceParameterId.OwnAllUnownedGpos, _firstOwnershipMacro },
                { DeviceParameterId.OwnOrTakeAllGpos, _secondOwnershipMacro },
                { DeviceParameterId.ReleaseAllOwnedGpos, _thirdOwnershipMacro },
                { DeviceParameterId.DeviceReset, new ResetDeviceMacroDeviceParameter(this.BuildDeviceParameterContext(nameof(DeviceParameterId.DeviceReset))) },
            };
            _parametersCollection = new EnumeratedParametersCollection<DeviceParameterId>(parameters);
            _deviceParameters = parameters.Values.ToList();
            _deviceParameters.ConfigureStatePropagationPolicy();
            _priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceParametersBuilder<DeviceParameterId>(_parametersCollection);
            _ownershipEnforcer = new LocalOwnershipEnforcer(
                new SpecifiedOwnershipContext<DeviceParameterId>(localOwnership, new Domain[0], id => _parametersCollection[id]));
            base.BuildDeviceParameters();
        }
    }
}
