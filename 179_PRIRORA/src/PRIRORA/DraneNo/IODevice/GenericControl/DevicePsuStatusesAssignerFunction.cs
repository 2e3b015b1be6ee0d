/*
 * Publishes the on/off state of every PSU status parameter on the current Dante device driver as
 * one list of booleans. When the driver changes, ValueUpdated handlers move from the old driver's
 * status parameters to the new one's, and then the base class refreshes validity and displays. Any
 * single status update triggers a full Refresh, which rereads every status parameter and sends the
 * whole list, not just the entry that changed. Output counts as available only while the base
 * allows it and at least one status parameter exists.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DraneNo.IODevice.GenericControl
{
    public class DevicePsuStatusesAssignerFunction : DeviceStatusAssignerFunction
    {
        public DevicePsuStatusesAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.None, DefaultValue)
        {
        }

        private static readonly BoolListValueEventArgs DefaultValue = new BoolListValueEventArgs();

        protected override bool CanGenerateOutput
        {
            // GetStatusValues rebuilds the list from the driver on each call. A null result means
            // there is no PSU collection, and an empty list (PSU inputs but no status parameters)
            // also blocks output.
            get { return base.CanGenerateOutput && GetStatusValues() != null && GetStatusValues().Count > 0; }
        }

        private List<SwitchDeviceParameter> GetStatusParameters(DanteDeviceDriver deviceDriver)
        {
            var statusCollection = deviceDriver?.GetDeviceIOCollection(SubHostId.Psu);
            if (statusCollection == null) return null;

            // For each PSU input this takes the first parameter whose name contains "Status".
            // Inputs with no such parameter give null, which passes through Cast and is then
            // dropped by WhereNotNull. An empty Inputs collection gives an empty list, not null.
            return statusCollection.Inputs.Select(deviceIO => deviceIO.DeviceParameters.FirstOrDefault(parameter => parameter.Name.Contains("Status"))).Cast<SwitchDeviceParameter>().WhereNotNull().ToList();
        }

        protected override void HandleDeviceChanged(DanteDeviceDriver oldDeviceDriver)
        {
            // Handlers are removed from the old driver's parameters first, so updates from a
            // device that is no longer assigned stop triggering Refresh.
            if (oldDeviceDriver != null)
            {
                var oldParameters = GetStatusParameters(oldDeviceDriver);
                if (oldParameters != null)
                {
                    foreach (var parameter in oldParameters)
                        parameter.ValueUpdated -= OnStatusValueUpdated;
                }
            }

            var newDeviceDriver = DanteDeviceDriver;
            if (newDeviceDriver != null)
            {
                var newParameters = GetStatusParameters(newDeviceDriver);
                if (newParameters != null)
                {
                    foreach (var parameter in newParameters)
                        parameter.ValueUpdated += OnStatusValueUpdated;
                }
            }

            // The base call runs after resubscribing, and its Refresh reads the statuses of the
            // newly assigned driver.
            base.HandleDeviceChanged(oldDeviceDriver);
        }

        protected override void RefreshDisplays()
        {
            var statusValues = GetStatusValues();
            if (statusValues != null && statusValues.Count > 0)
            {
                // For example, two PSUs reporting on and off are sent as [true, false]. When there
                // are no values, nothing is sent and the displays keep their last list.
                SendToDisplays(new BoolListValueEventArgs(statusValues));
            }
        }

        private List<bool> GetStatusValues()
        {
            var statusParameters = GetStatusParameters(DanteDeviceDriver);
            // Each parameter's FormattedValue is used directly as the boolean for its PSU, in
            // input order.
            return statusParameters?.Select(parameter => parameter.FormattedValue).ToList();
        }

        private void OnStatusValueUpdated(object sender, System.EventArgs e)
        {
            // Refresh recomputes output validity and resends the full list only if output can
            // currently be generated.
            Refresh();
        }
    }
}
