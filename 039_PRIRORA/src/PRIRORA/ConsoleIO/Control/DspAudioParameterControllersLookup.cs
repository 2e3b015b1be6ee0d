/*
 * Finds the parameter-control provider behind a DSP dest address, and the monitors and controllers
 * that provider exposes. The DSP IO registry resolves an address to a dest and its index. The dest
 * is then looked up in a static registry of providers shared by all instances, and the index
 * selects what that provider returns.
 */
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.ConsoleIO.Control
{
    public sealed class DspAudioParameterControllersLookup
    {
        public DspAudioParameterControllersLookup()
        {
            registry = DspIO.DspIoRegistry.Instance;
        }

        private static readonly Severity.SeverityTraceSource Trace = new Severity.SeverityTraceSource ("ConsoleIO.Control.DspAudioParameterControllersLookup");

        /// <summary>
        /// Static, so providers registered here are seen by every lookup instance.
        /// </summary>
        private static readonly IONet.Parameters.ParameterControlRegistry<DspIO.IDspDest> dspDestParameterControlRegistry = new IONet.Parameters.ParameterControlRegistry<DspIO.IDspDest>();

        private readonly DspIO.DspIoRegistry registry;

        public static IONet.Parameters.ParameterControlRegistry<DspIO.IDspDest> DspDestParameterControlRegistry
        {
            get
            {
                return dspDestParameterControlRegistry;
            }
        }

        /// <summary>
        /// Returns null, with the index left at 0, for a source address, an address with no dest,
        /// or a dest with no registered provider. The index is set only on success.
        /// </summary>
        public IONet.Parameters.IProvidesParameterControl GetParameterControlProvider (IONet.Address address, out int parameterControlIndex)
        {
            parameterControlIndex = 0;

            if (address.IsSource)
            {
                Trace.TraceEvent (TraceEventType.Information, 0, "Parameter control at sources is not supported ({0}).", address);

                return null;
            }

            int
                index;

            var dest = registry.Dests.GetByAddress (address, out index);

            if (dest == null)
            {
                Trace.TraceEvent (TraceEventType.Information, 0, "{0} does not map to a valid DSP dest.", address);
                return null;
            }

            var provider = DspDestParameterControlRegistry.GetProvider (dest);

            if (provider == null)
            {
                Trace.TraceEvent (TraceEventType.Verbose, 0, "No parameter control is provided for {0}.", dest);
                return null;
            }

            parameterControlIndex = index;

            return provider;
        }

        /// <summary>
        /// Returns false only when no provider is found. It returns true with a null array when the
        /// provider yields no sequence, so callers must check both.
        /// </summary>
        public bool GetMonitorsAndControllers (IONet.Address address, out IONet.Parameters.IMapsToParameter[] monitorsAndControllers)
        {
            monitorsAndControllers = null;

            int
                index;

            var
                provider = GetParameterControlProvider (address, out index);

            if (provider == null)
                return false;

            var controllersAndMonitors = provider.GetControllersAndMonitors (index);

            if (controllersAndMonitors != null)
                monitorsAndControllers = controllersAndMonitors.ToArray();

            return true;
        }
    }
}
