// The construction of a GPI output's parameters, which the first commit's fields hold (the
// snapshot parameters, the ownership enforcer, the ConMon builder) but nothing assigned.
using System.Collections.Generic;
using System.Linq;
using PRIRORA.DanteHC;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.WelveZo.Device;

namespace DanteHC.Driver
{
    internal sealed partial class GpiOutput
    {
        /// <summary>
        /// Builds one parameter per <see cref="GpiOutputParameterId"/>, named
        /// "DanteHC.GpioOutput.&lt;id&gt;": the output's state, which only its owner may write, and its
        /// owner, as a name and as this console's view; the state and the view are snapshotted.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var state = new SwitchDeviceParameter(this.BuildDeviceParameterContext(nameof(GpiOutputParameterId.State))) { IsSnapshottable = true };
            var localOwnership = new LocalOwnershipStateDeviceParameter(this.BuildDeviceParameterContext(nameof(GpiOutputParameterId.LocalOwnership))) { IsSnapshottable = true };
            var parameters = new Dictionary<GpiOutputParameterId, DeviceParameter>
            {
                { GpiOutputParameterId.State, state },
                { GpiOutputParameterId.OwnerName, new OwnerNameDeviceParameter(this.BuildDeviceParameterContext(nameof(GpiOutputParameterId.OwnerName)), OwnershipResolver.Instance) },
                { GpiOutputParameterId.LocalOwnership, localOwnership },
            };
            gpiOutputParameters = new EnumeratedParametersCollection<GpiOutputParameterId>(parameters);
            localOwnershipEnforcer = new LocalOwnershipEnforcer(
                new SpecifiedOwnershipContext<GpiOutputParameterId>(localOwnership, NetDomains, id => gpiOutputParameters[id]));
            deviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<GpiOutputParameterId>(gpiOutputParameters, Number, OwnershipDomainId);
            DeviceParameter[] all = parameters.Values.ToArray();
            all.ConfigureStatePropagationPolicy();
            AttachParameters(all);
            base.BuildParameters(localOwnershipParameter);
        }
    }
}
