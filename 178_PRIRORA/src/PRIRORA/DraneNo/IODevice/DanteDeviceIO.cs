/*
 * Adds a device-parameter host to DeviceIO for Dante devices. Subclasses supply the parameter name
 * prefix and a trace source, and may supply a suffix, a ConMon parameter builder and an ownership
 * domain. BuildParameters is the hook where parameters are made; the base version only sets
 * DeviceParametersReady, whose setter raises DeviceParametersReadyChanged when the value changes.
 * Through the explicit interface members, callers can run an action on each non-null device
 * parameter that meets a criterion.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.IODevice;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Control;
using DanteFacade.Routing;
using PRIRORA.UtilsLib;
using PRIRORA.IODevice.Parameter;
using PRIRORA.Severity;

namespace PRIRORA.DraneNo.IODevice
{
    /// <summary>
    /// Extends the DeviceIO class by adding device parameters.
    /// </summary>
    public abstract class DanteDeviceIO : DeviceIO, IHostsAccessibleDeviceParameters
    {
        [NotNull]
        protected abstract string ParameterNamePrefix { get; }

        public abstract SeverityTraceSource Trace { get; }

        protected DanteDeviceIO ([NotNull] IProvidesChannelDomains domainsProvider) : base(domainsProvider.Io, domainsProvider.Components)
        {
            PriroraAssert.Assert(domainsProvider != null);
        }

        protected virtual string ParameterNameSuffix
        {
            get { return string.Empty; }
        }

        public virtual IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
        {
            return null;
        }

        public virtual void BuildParameters(LocalOwnershipStateDeviceParameter localOwnershipParameter)
        {
            // An override that skips this base call must set DeviceParametersReady itself, or the
            // flag stays false.
            DeviceParametersReady = true;
        }

        public virtual DomainId? OwnershipDomainId { get { return null; } }

        public Channel RoutingChannel { get; set; }

        bool IHostsDeviceParameters.CanBeWrittenTo { get { return true; } }

        Families IHostsDeviceParameters.Family { get { return Families.Device; } }

        string IHostsDeviceParameters.ParameterNamePrefix { get { return ParameterNamePrefix; } }

        string IHostsDeviceParameters.ParameterNameSuffix { get { return ParameterNameSuffix; } }

        private bool _areParametersReady;

        public bool DeviceParametersReady
        {
            get { return _areParametersReady; }
            set
            {
                // Setting the current value again raises no event, so handlers see only real
                // changes; going from false to true fires exactly once.
                if (value != _areParametersReady)
                {
                    _areParametersReady = value;
                    DeviceParametersReadyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler DeviceParametersReadyChanged;

        void IHostsAccessibleDeviceParameters.PerformActionOnDeviceParameters(Action<DeviceParameter> activity, Func<DeviceParameter, bool> criterion)
        {
            // Null entries are dropped before the criterion runs, so the criterion never receives
            // null.
            foreach (DeviceParameter parameter in DeviceParameters.WhereNotNull().Where(criterion))
            {
                activity(parameter);
            }
        }
    }
}
