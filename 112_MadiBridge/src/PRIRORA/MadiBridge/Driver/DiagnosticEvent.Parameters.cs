// The construction of a diagnostic event's parameter, which the first commit's ConMon builder
// field stands for but nothing assigned.
using System.Linq;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.WelveZo;

namespace PRIRORA.MadiBridge.Driver {
    public sealed partial class DiagnosticEvent {
        /// <summary>
        /// Builds the event's count, "MadiBridge.DiagnosticEvent.Count", which the device reports
        /// each time the event occurs and nothing here writes.
        /// </summary>
        public override void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter) {
            var count = new EventCountDeviceParameter(this.BuildDeviceParameterContext("Count"));
            count.UpdateReadOnly(this, state: true);
            _priroraConMonDeviceParametersBuilder = new PriroraConMonDeviceParametersProvider(new[] {
                this.BuildPriroraConMonParameter(ParameterId.EventCount, count, new VersionedActionHistory(Enumerable.Empty<ISpecifiesVersionedAction>()))
            });
            var parameters = new DeviceParameter[] { count };
            parameters.ConfigureStatePropagationPolicy();
            AttachParameters(parameters);
            base.BuildParameters(localOwnershipParameter);
        }
    }
}
