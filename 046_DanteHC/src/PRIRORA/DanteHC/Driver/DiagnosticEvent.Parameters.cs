// The construction of a diagnostic event's parameter, which the first commit's ConMon builder
// field stands for but nothing assigned.
using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.DanteHC.Driver
{
    public sealed partial class DiagnosticEvent
    {
        /// <summary>
        /// Builds the event's count (<see cref="DiagnosticEventParameterId"/>),
        /// "DanteHC.DiagnosticEvent.Count", which the device reports and nothing here writes.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            var count = new EventCountDeviceParameter(this.BuildDeviceParameterContext(nameof(DiagnosticEventParameterId.Count)));
            count.UpdateReadOnly(ReadOnlyAttribute.Yes, true);
            var parameters = new Dictionary<DiagnosticEventParameterId, DeviceParameter> { { DiagnosticEventParameterId.Count, count } };
            deviceParametersBuilder = new PriroraConMonDeviceChannelParametersBuilder<DiagnosticEventParameterId>(new EnumeratedParametersCollection<DiagnosticEventParameterId>(parameters), Number);
            var all = new DeviceParameter[] { count };
            all.ConfigureStatePropagationPolicy();
            AttachParameters(all);
            base.BuildParameters(localOwnershipParameter);
        }
    }
}
