// The construction of a GPI output's parameters, which the first commit's fields hold (the
// snapshot parameters, the ownership enforcer, the ConMon builder) but nothing assigned.
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.MadiBridge;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo.Ownership;

namespace MadiBridge.Driver {
    internal sealed partial class GpiOutput {
        private static readonly Dictionary<GpiOutputParameterId, SnapshottedAttribute> Snapshotted =
            AttributeHelpers.GetFromEnumEntries<GpiOutputParameterId, SnapshottedAttribute>();

        /// <summary>
        /// Builds one parameter per GpiOutputParameterId, named "MadiBridge.GpioOutput.&lt;id&gt;":
        /// the output's state, which only its owner may write, and its owner, as a name and as this
        /// host's view; those marked snapshotted are saved in snapshots.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter) {
            var localOwnership = new LocalOwnershipStateDeviceParameter(this.BuildDeviceParameterContext(nameof(GpiOutputParameterId.LocalOwnership)));
            var parameters = new Dictionary<GpiOutputParameterId, DeviceParameter> {
                { GpiOutputParameterId.State, new SwitchDeviceParameter(this.BuildDeviceParameterContext(nameof(GpiOutputParameterId.State))) },
                { GpiOutputParameterId.OwnerName, new OwnerNameDeviceParameter(this.BuildDeviceParameterContext(nameof(GpiOutputParameterId.OwnerName)), OwnershipResolver.Instance) },
                { GpiOutputParameterId.LocalOwnership, localOwnership },
            };
            foreach (KeyValuePair<GpiOutputParameterId, DeviceParameter> parameter in parameters) {
                parameter.Value.IsSnapshottable = Snapshotted[parameter.Key] != null;
            }
            DeviceParameter[] all = parameters.Values.ToArray();
            all.ConfigureStatePropagationPolicy();
            _snapshotParameters = new EnumeratedParametersCollection<GpiOutputParameterId>(parameters);
            _ownershipEnforcer = new LocalOwnershipEnforcer(
                new SpecifiedOwnershipContext<GpiOutputParameterId>(localOwnership, NetDomains, id => _snapshotParameters[id]));
            _priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<GpiOutputParameterId>(_snapshotParameters, Number, DomainId.Gpo);
            AttachParameters(all);
            base.BuildParameters(localOwnershipParameter);
        }
    }
}
