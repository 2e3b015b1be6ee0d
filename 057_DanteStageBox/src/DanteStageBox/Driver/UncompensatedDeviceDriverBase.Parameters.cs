// The construction of the uncompensated stage box's own parameters, which the first commit's fields
// hold and its overrides use (the operating level and auto pad, the attention and overload
// aggregates, the recalibrate and reset switches, the ownership state and macros, the snapshot
// collection and its ConMon builder) but nothing assigned.
using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.DanteStageBox.Driver;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.IONet.Domains;

namespace DanteStageBox.Driver
{
    internal abstract partial class UncompensatedDeviceDriverBase
    {
        /// <summary>
        /// Builds one parameter per <see cref="DeviceParameterId"/>; the box's own ownership governs
        /// the parameters subject to it. Runs before the IO is built.
        /// </summary>
        protected override void BuildDeviceParameters()
        {
            var parameters = ParameterRangeBuilder.Instance.BuildParameters<DeviceParameterId>(this);
            _compensationRange = (IntDeviceParameter)parameters[DeviceParameterId.OperatingLevel];
            _hasDynamicGain = (SwitchDeviceParameter)parameters[DeviceParameterId.AutoPadEnable];
            _isAnySignalOverload = (LogicalOrDeviceParameter)parameters[DeviceParameterId.AnySignalClipped];
            _clearAllClipBroadcast = (MultiSwitchStateDeviceParameter)parameters[DeviceParameterId.AttentionClearAll];
            _isAnyClipActive = (LogicalOrDeviceParameter)parameters[DeviceParameterId.AnyAttentionEngaged];
            _localOwnership = (LocalOwnershipStateDeviceParameter)parameters[DeviceParameterId.LocalOwnership];
            _setPreampGain = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.OwnAllUnownedChannels];
            _setPhantomPower = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.OwnOrTakeAllChannels];
            _togglePhantomPower = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.ReleaseAllOwnedChannels];
            _recallCurrentSnapshot = (MultiSwitchStateDeviceParameter)parameters[DeviceParameterId.ResetAllGainCompensation];
            _recalibrateAll = (MultiSwitchStateDeviceParameter)parameters[DeviceParameterId.RecalibrateAll];
            _setSignalGain = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.OwnAllUnownedGpos];
            _setClippingThreshold = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.OwnOrTakeAllGpos];
            _setTrimGain = (OwnershipMacroDeviceParameter)parameters[DeviceParameterId.ReleaseAllOwnedGpos];
            _allEventCreationDeviceParameters = parameters;
            _deviceIoParameters = parameters.Values.ToList();
            _deviceIoParameters.ConfigureStatePropagationPolicy();
            _priroraConMonParametersBuilder = new PriroraConMonDeviceParametersBuilder<DeviceParameterId>(parameters);
            OwnershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<DeviceParameterId>(_localOwnership, new Domain[0], id => parameters[id]));
            base.BuildDeviceParameters();
        }
    }
}
