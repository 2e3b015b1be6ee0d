/*
 * Drives a single plug-in module in a device slot as one audio source IO. The constructor
 * describes its network domains. BuildParameters then creates the module's parameters, keeps a
 * builder over them for GetPriroraConMonDeviceParametersBuilder, and attaches them before handing
 * on to the base class.
 */
using System.Linq;
using SB_32_24.Driver;
using PRIRORA.IODevice.Control;
using PRIRORA.IONet;
using PRIRORA.WelveZo.Device;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.TalbeVik.IO;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace PRIRORA.SB_32_24.Driver
{
    /// <summary>
    /// A driver for a SB 32.24 "device" IO.
    /// </summary>
    public class DanteModule : DanteDeviceIO
    {
        #region instance

        static readonly SeverityTraceSource trace = new SeverityTraceSource("SB_32_24.Driver.DanteModule");

        /// <summary>
        /// Null until BuildParameters runs, so GetPriroraConMonDeviceParametersBuilder returns null
        /// before then.
        /// </summary>
        IBuildsPriroraConMonDeviceParameters parametersBuilder;

        /// <summary>
        /// Describes the domains with the slot, the module number, a count of one, the Source IO
        /// style and the audio signal type.
        /// </summary>
        public DanteModule(Slot slot, int number)
            : base(new DeviceIODomainsBuilder(slot, number, 1, IoStyle.Source, Signals.Audio))
        {
        }

        public override SeverityTraceSource Trace { get { return trace; } }

        protected override string ParameterNamePrefix { get { return "SB_32_24.DanteModule."; } }

        #endregion instance

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() { return parametersBuilder; }

        /// <summary>Builds the module's parameters (<see cref="DanteModuleParameterId"/>): whether it is fitted.</summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var parameters = ParameterRangeBuilder.Instance.BuildParameters<DanteModuleParameterId>(this);
            parametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DanteModuleParameterId>(parameters, Number);
            var attached = parameters.Values.ToList();
            attached.ConfigureStatePropagationPolicy();
            // The propagation policy is set on the list before the array is attached.
            // base.BuildParameters runs last, once this module's own parameters are in place.
            AttachParameters(attached.ToArray());
            base.BuildParameters(localOwnershipParameter);
        }
    }
}
