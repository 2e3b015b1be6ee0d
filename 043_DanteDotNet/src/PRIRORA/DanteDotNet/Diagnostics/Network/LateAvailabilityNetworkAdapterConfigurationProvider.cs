/*
 * Supplies a fixed set of network adapter names and reports itself unready until a delay has
 * passed. Reading SpecificationIsReady starts a System.Timers.Timer. When it elapses, the handler
 * stops the timer, marks the specification ready and raises SpecificationBecameReady. The adapter
 * names are returned exactly as given at construction, and only the Primary configuration mode is
 * offered.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.Severity;

namespace PRIRORA.DanteDotNet.Diagnostics.Network
{
    /// <summary>
    /// <see cref="IProvidesNetworkAdapterConfiguration"/> implementation that reports an initial network configuration
    /// and waits a while before reporting availability.
    /// </summary>
    public sealed class LateAvailabilityNetworkAdapterConfigurationProvider : IProvidesNetworkAdapterConfiguration, IDisposable
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("LateAvailabilityNetworkAdapterConfigurationProvider", System.Diagnostics.SourceLevels.Information);

        private readonly PerNetworkResources<string> _networkAdapterNames;
        private bool _isReady;
        private readonly Timer _networkAdapterNamesAvailabilityTimer = new Timer();

        public LateAvailabilityNetworkAdapterConfigurationProvider(PerNetworkResources<string> networkAdapterNames,
                                                                      int availabilityDelayMs)
        {
            _networkAdapterNames = networkAdapterNames;
            // This assignment goes through the setter, so the timer is not started during
            // construction.
            SpecificationIsReady = false;
            _networkAdapterNamesAvailabilityTimer.Elapsed += OnAvailabilityTimerElapsed;
            // The delay is counted from a read of SpecificationIsReady, not from construction.
            _networkAdapterNamesAvailabilityTimer.Interval = availabilityDelayMs;
        }

        private PerNetworkResources<string> SpecifiedNetworkAdapterNames => _networkAdapterNames;

        private void OnAvailabilityTimerElapsed(object originator, ElapsedEventArgs args)
        {
            Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, "Network adapters are becoming available.");
            // Stopping first keeps the auto-resetting timer from firing again. The event is raised
            // from the Elapsed callback, which System.Timers.Timer runs on a thread-pool thread
            // when no synchronizing object is set.
            _networkAdapterNamesAvailabilityTimer.Stop();
            SpecificationIsReady = true;
            SpecificationBecameReady?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerable<ConfigurationMode> GetConfigurationModes()
        {
            yield return ConfigurationMode.Primary;
        }

        public event EventHandler SpecificationBecameReady;

        public bool SpecificationIsReady
        {
            get
            {
                // Reading the property has the side effect of starting the availability timer, so
                // callers polling it are what begin the countdown.
                _networkAdapterNamesAvailabilityTimer.Start();

                return _isReady;
            }
            set { _isReady = value; }
        }

        public PerNetworkResources<string> GetSpecifiedNetworkAdapterNames()
        {
            return SpecifiedNetworkAdapterNames;
        }

        public void Dispose()
        {
            _networkAdapterNamesAvailabilityTimer?.Dispose();
        }
    }
}
