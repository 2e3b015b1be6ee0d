// The construction of a GPI output's parameters, which the first commit's fields hold (the snapshot
// collection, the ownership enforcer, the ConMon builder) but nothing assigned.
using System.Linq;
using PRIRORA.DanteStageBox;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;

namespace DanteStageBox.Driver
{
    internal sealed partial class GpiOutput
    {
        /// <summary>
        /// Builds one parameter per <see cref="GpiOutputParameterId"/>: the output's state, which
        /// only its owner may set, and its owner.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            gpioOutputParameters = ParameterRangeBuilder.Instance.BuildParameters<GpiOutputParameterId>(this);
            ownershipEnforcer = new LocalOwnershipEnforcer(new SpecifiedOwnershipContext<GpiOutputParameterId>(
                (LocalOwnershipStateDeviceParameter)gpioOutputParameters[GpiOutputParameterId.LocalOwnership], NetDomains, id => gpioOutputParameters[id]));
            priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<GpiOutputParameterId>(gpioOutputParameters, Number, OwnershipDomainId);
            var all = gpioOutputParameters.Values.ToList();
            all.ConfigureStatePropagationPolicy();
            AttachParameters(all.ToArray());
            base.BuildParameters(localOwnershipParameter);
        }
    }
}
