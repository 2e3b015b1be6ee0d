/*
 * Device driver for the MADI Bridge, declared through attributes that give its device
 * specification, a PsuCount of 2 and ConMon protocol support. The factory creates it with a host
 * and an index on that host. The base driver calls back for the builders of the GPI channels and
 * the diagnostic events. Once the built I/O is registered, the driver links the ownership context
 * of every Gpo-domain channel to each ownership macro parameter that is set. Device parameters
 * held in its own list are attached to the network host after the base has attached its own.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IODevice.Control;
using PRIRORA.IONet.Domains;
using PRIRORA.MadiBridge;
using PRIRORA.MadiBridge.Annotations;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Ownership.Control;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace
namespace MadiBridge.Driver {
    [DeviceSpecification(64, 64, 4, 4, 0, 0, PsuCount = 2, ImplementsPriroraConMonProtocol = true)]
    [PRIRORA.NetworkTypes.IODevice.DeviceClassification("MADI Bridge"
    , false
    )]
    [MadiBridgeDeviceContracts]
    internal sealed partial class MadiBridgeDeviceDriver : PriroraDanteDeviceDriver, IOwnable {
        private LocalOwnershipEnforcer _ownershipEnforcer;

        private List<DeviceParameter> _deviceParameters;
        private IBuildsPriroraConMonDeviceParameters _priroraConMonDeviceParametersBuilder;
        private EnumeratedParametersCollection<DeviceParameterId> _parametersCollection;
        private OwnershipMacroDeviceParameter _firstOwnershipMacro;
        private OwnershipMacroDeviceParameter _secondOwnershipMacro;
        private OwnershipMacroDeviceParameter _thirdOwnershipMacro;
        private LocalOwnershipStateDeviceParameter _localOwnershipState;

        public MadiBridgeDeviceDriver(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost) {
            FinishInit();
        }

        private static readonly SeverityTraceSource _trace = new SeverityTraceSource(typeof(MadiBridgeDeviceDriver).FullName);

        private static readonly SeverityTraceSource _infoTrace = new SeverityTraceSource(typeof(MadiBridgeDeviceDriver).FullName + "(info)", SourceLevels.Information);

        /// <summary>
        /// Requires _ownershipEnforcer to be set before this is read, because it is dereferenced
        /// directly.
        /// </summary>
        IOwnershipContext IOwnable.OwnershipContext { get { return _ownershipEnforcer.OwnershipContext; } }

        public override string ParameterNamePrefix {
            get {
                return "MadiBridge.Device.";
            }
        }

        public override SeverityTraceSource Trace {
            get {
                return _trace;
            }
        }

        public override SeverityTraceSource InfoTrace {
            get {
                return _infoTrace;
            }
        }

        private void RegisterOwnershipContexts() {
            // Keeps only those of the three macros that are non-null; when none is set, the loop
            // below does nothing.
            OwnershipMacroDeviceParameter[] ownershipMacroDeviceParameters = PRIRORA.UtilsLib.EnumerableExtensions.WhereNotNull(new[] { _firstOwnershipMacro, _secondOwnershipMacro, _thirdOwnershipMacro }).ToArray();

            // Selects device I/O whose ownership domain is Gpo and that implements IOwnable, which
            // here means GpiOutput. For example, four GPI outputs give four contexts, and every
            // macro receives all four.
            IOwnershipContext[] ownershipContexts = DanteDeviceIO
                .Where(io => (io.OwnershipDomainId.HasValue && io.OwnershipDomainId.Value == PRIRORA.WelveZo.Ownership.DomainId.Gpo))
                .OfType<IOwnable>().Select(ownable => ownable.OwnershipContext).ToArray();

            // Each macro receives the same array, so all of them govern the same set of outputs.
            foreach (OwnershipMacroDeviceParameter ownershipMacroDeviceParameter in ownershipMacroDeviceParameters) {
                ownershipMacroDeviceParameter.RegisterOwnershipContexts(ownershipContexts);
            }
        }

        protected override DeviceIOBuilder GetGpiChannelsBuilder() {
            return new GpiChannelsBuilder();
        }

        protected override DeviceIOBuilder GetDiagnosticEventsBuilder() {
            return new MadiBridgeDiagnosticEventsBuilder();
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() {
            return _priroraConMonDeviceParametersBuilder;
        }

        protected override void HandleBuiltAndRegisteredIO() {
            // Ownership contexts are registered before the base handling continues, at a point
            // where the I/O has already been built and registered.
            RegisterOwnershipContexts();
            base.HandleBuiltAndRegisteredIO();
        }

        protected override void AttachDeviceParameters(Host netHost) {
            base.AttachDeviceParameters(netHost);
            // Null entries in the list are skipped, but the list itself must be non-null by the
            // time this runs.
            foreach (var parameter in _deviceParameters.WhereNotNull()) {
                AttachParameter(parameter);
            }
        }
    }
}
