/*
 * Queues the building of offline device drivers from domain host schemas, but only once a ConMon
 * client is present. ViewMemory sets IsReady from whether the client is non-null, and the setter
 * raises IsReadyChanged only when the value actually changes. BuildDeviceDriverFromDomainSchema
 * refuses while not ready. Otherwise it enqueues work on DriverOperationQueue that passes the
 * host's settings to the injected OfflineDeviceDriversBuilder.
 */
namespace PRIRORA.DraneNo.IODevice.Construction
{
    using System.ComponentModel.Composition;
    using System.Linq;

    using IODevice;

    using PRIRORA.IONet;
    using PRIRORA.IONet.Domains;
    using PRIRORA.Severity;
    using PRIRORA.DraneNo.IODevice.Snapshotting;

    [Export(typeof(global::DraneNo.IODevice.IConsumesConMonClient))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public sealed class DomainSchemaDeviceDriversBuilder : global::DraneNo.IODevice.IConsumesConMonClient
    {
        // Fields
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource(
            "DraneNo.IODevice.Construction.DomainSchemaDeviceDriversBuilder",
            System.Diagnostics.SourceLevels.Information);
        private readonly OfflineDeviceDriversBuilder driversBuilder;
        private bool _isReady;
        private System.EventHandler isReadyChanged;

        // Constructors
        [ImportingConstructor]
        private DomainSchemaDeviceDriversBuilder(OfflineDeviceDriversBuilder driversBuilder)
        {
            this.driversBuilder = driversBuilder;
        }

        // Properties
        public bool IsReady
        {
            get
            {
                return this._isReady;
            }

            private set
            {
                // Assigning the same value is ignored, so subscribers see one event for each real
                // change.
                if (this._isReady == value)
                {
                    return;
                }

                this._isReady = value;
                this.OnIsReadyChanged();
            }
        }

        // Events
        public event System.EventHandler IsReadyChanged
        {
            add
            {
                // Lock-free add: the handler is combined with the current list and swapped in with
                // CompareExchange. If another thread changed the field in the meantime, the
                // returned value differs and the loop retries with it.
                System.EventHandler handler = this.isReadyChanged;
                System.EventHandler obj;
                do
                {
                    obj = handler;
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine(obj, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.isReadyChanged, value2, obj);
                }
                while ((object)handler != obj);
            }

            remove
            {
                System.EventHandler handler = this.isReadyChanged;
                System.EventHandler obj;
                do
                {
                    obj = handler;
                    // Removal mirrors the add loop, and removing a handler that is not in the list
                    // leaves the list unchanged.
                    System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove(obj, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.isReadyChanged,
                        value2, obj);
                }
                while ((object)handler != obj);
            }
        }

        private void OnIsReadyChanged()
        {
            // The field is read once, and nothing is invoked when there are no subscribers.
            isReadyChanged?.Invoke(this, System.EventArgs.Empty);
        }

        void global::DraneNo.IODevice.IConsumesConMonClient.ViewMemory(DanteDotNet.ConMon.Client conMonClient)
        {
            // A null client makes the builder not ready, so later build requests return false.
            this.IsReady = conMonClient != null;
        }

        public bool BuildDeviceDriverFromDomainSchema(Host hostDomain)
        {
            // The returned bool reports only whether the work was queued, not whether a driver was
            // built; the build result is known only inside the queued action, where a failure is
            // traced.
            if (!this.IsReady)
            {
                return false;
            }

            DriverOperationQueue.Instance.EnqueueAction(() =>
            {
                // Inside the queued action, hosts that a hosted driver already serves are skipped,
                // using == for the comparison.
                if (DanteDevicesHost.Instance.HostedDevices.FirstOrDefault((dd) => dd.NetHost == hostDomain) != null)
                {
                    return;
                }

                Tracer.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                    "Building IO device driver for host {0}.", hostDomain);
                var settings = hostDomain.GetSettings();
                // A host with no settings is dropped without tracing.
                if (settings == null)
                {
                    return;
                }

                var deviceDriverBase = this.driversBuilder.BuildDeviceDriverFromSettings(settings);
                if (deviceDriverBase == null)
                {
                    Tracer.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "Failed to build an IO device driver for host {0}.", hostDomain);
                }
            });

            return true;
        }
    }
}
