/*
 * Hosts bulk I/O devices on a single main MADI port driver, registering its MadiConnector as a
 * service and using the connector's index as the host Id. Incoming I/O control memory goes first
 * to a hosted device, then to a conflicting device, and otherwise to the port driver's
 * unaccounted-activity hook. Network status follows the port lock, or the redundant port pair's
 * status once a pair is assigned, and is recomputed on each lock or status event. Whether daisy
 * chaining is allowed depends on the port's sample rate; sample-rate and hosted-device changes
 * update chaining flags and re-announce the supported classifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Memory;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;



namespace PRIRORA.BulkIO
{
    public sealed class BulkIODevicesHost : DevicesHost
    {
        private readonly MainDspCorePrimaryMadiPortDriver mainMadiPortDriver_;
        private RedundantMadiPortPairDriver _redundantMadiPortPairDriver;

        internal BulkIODevicesHost(MainDspCorePrimaryMadiPortDriver mainMadiPortDriver)
        {
            PriroraAssert.Assert(mainMadiPortDriver != null, "madiPortDriver != null");

            mainMadiPortDriver_ = mainMadiPortDriver;

            // The lock and sample-rate subscriptions come before the initial ResolveConnection, so
            // later port events keep the status current.
            mainMadiPortDriver_.LockStatusChanged += HandleLockStatusChanged;

            mainMadiPortDriver_.SampleRateChanged += HandleSampleRateChanged;

            // MadiConnector and Id read this service back, so it has to be registered before
            // either is used.
            Services.Register(mainMadiPortDriver_.MadiConnector);

            InstanceAutoDisposer();

            // Sets the initial network status. The hosted-devices handler is attached last, after
            // the host is fully set up.
            ResolveConnection();

            HostedDevices.CollectionChanged += HandleHostedDevicesChanged;
        }

        public override int Id
        {
            // Depends on the MadiConnector service registered in the constructor.
            get { return MadiConnector.Index; }
        }

        public MadiConnector MadiConnector
        {
            get { return Services.Get<MadiConnector>(); }
        }

        public Domain[] InputDomains
            => mainMadiPortDriver_.MadiPortNetDomains.InputDomains;

        public Domain[] OutputDomains
            => mainMadiPortDriver_.MadiPortNetDomains.OutputDomains;

        internal RedundantMadiPortPairDriver RedundantMadiPortPairDriver
        {
            get { return _redundantMadiPortPairDriver; }
            // Can be assigned only once and never to null, as both asserts require. Subscribing to
            // the pair's status and resolving at once let the pair's status take precedence over
            // the plain lock status.
            set
            {
                PriroraAssert.Assert(value != null, "value != null");
                PriroraAssert.Assert(_redundantMadiPortPairDriver == null, "m_redundantMadiPortPairDriver == null");

                _redundantMadiPortPairDriver = value;

                _redundantMadiPortPairDriver.StatusChanged += HandleStatusChanged;

                ResolveConnection();
            }
        }

        private bool AllowsDaisyChaining
        {
            // Whether daisy chaining is allowed is decided by the main port's current sample rate.
            get { return mainMadiPortDriver_.SampleRate.AllowsDaisyChaining(); }
        }

        /// <summary>
        /// Devices with a potential to deal with interconnectivity, should take on the work.
        /// </summary>
        private void InstanceAutoDisposer()
        {
            new DevicesAutoDisposer(ConflictingDevices);
        }

        public override void RefreshAttachedDevices()
        {
            Trace.TraceEvent(
                System.Diagnostics.TraceEventType.Start,
                0,
                "RefreshAttachedDevices()");

            try
            {
                // When attachments are accepted, the connector's memory controller refreshes its
                // listener; otherwise every device is force-purged.
                if (AcceptsAttachments)
                {
                    ReProcessIOControlMemory();
                }
                else
                {
                    InfoTrace.TraceEvent(
                        System.Diagnostics.TraceEventType.Verbose,
                        0,
                        "{0} force-purging all devices",
                        this);

                    PurgeDevices(DeviceCollection.RemovalPolicy.Force);
                }
            }
            finally
            {
                Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Stop,
                    0,
                    "RefreshAttachedDevices()");
            }
        }

        /// <summary>
        /// Handles memory changes.
        /// </summary>
        /// <param name="index">Positive values indicate daisy-chain index +1</param>
        internal void ProcessIOControlMemory(int index, UInt32[] memory, Int32 offset, Int32 length)
        {
            // Handler order: first the hosted device at (index, offset); if that does not handle
            // it, a conflicting device; the library hook only when no conflicting device is found.
            // Index 0 is the primary device, so any positive index is dropped with a warning while
            // the sample rate forbids chaining.
            PriroraAssert.Assert(memory != null, "memory != null");

            if (!AcceptsAttachments)
            {
                return;
            }

            if (index > 0 && !AllowsDaisyChaining)
            {
                Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Warning,
                    0,
                    "{0} ProcessIOControlMemory: index is {1} but daisy-chaining is inhibited",
                    this,
                    index);

                return;
            }

            var t_primaryTargetDevice = HostedDevices.GetControllableDevice(index, offset);

            if (t_primaryTargetDevice != null)
            {
                var t_memoryWindow = new MemoryWindow(memory, (UInt32)offset, (UInt32)length);

                // A hosted device that exists but returns false falls through to the conflicting
                // devices.
                if (t_primaryTargetDevice.HandleMemoryChanged(t_memoryWindow))
                {
                    Trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Information,
                        0,
                        "{0} ProcessIOControlMemory: hosted device {1} handled I/O control memory",
                        this,
                        t_primaryTargetDevice);

                    return;
                }
            }

            var t_secondaryTargetDevice = ConflictingDevices.GetControllableDevice(index, offset);

            if (t_secondaryTargetDevice != null)
            {
                var t_controlMemory = new MemoryWindow(memory, (UInt32)offset, (UInt32)length);

                if (t_secondaryTargetDevice.HandleMemoryChanged(t_controlMemory))
                {
                    Trace.TraceEvent(
                        System.Diagnostics.TraceEventType.Verbose,
                        0,
                        "{0} ProcessIOControlMemory: conflicting device {1} handled I/O control memory",
                        this,
                        t_secondaryTargetDevice);

                    return;
                }

                // Once a conflicting device is found, the method returns whether or not it handled
                // the memory, so the library hook is not reached.
                Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Information,
                    0,
                    "{0} ProcessIOControlMemory: conflicting device {1} did not handle I/O control memory",
                    this,
                    t_secondaryTargetDevice);

                return;
            }

            var t_libraryHook =
                mainMadiPortDriver_.HandleUnaccountedActivityInMemory;

            if (t_libraryHook != null)
            {
                Trace.TraceEvent(
                    System.Diagnostics.TraceEventType.Information,
                    0,
                    "{0} ProcessIOControlMemory: handling unaccounted activity in I/O control memory",
                    this);

                // The hook receives the port driver, index, memory and offset, but not the length.
                t_libraryHook(mainMadiPortDriver_, index, memory, (UInt32)offset);
            }
        }

        internal void ReProcessIOControlMemory()
        {
            Trace.TraceEvent(
                System.Diagnostics.TraceEventType.Verbose,
                0,
                "ReProcessIOControlMemory()");

            MadiConnector.MemoryController.RefreshListener();
        }

        /// <summary>
        /// The name is the port driver's host ShortClassification and a space, followed by the
        /// first that applies: the grouped name, the host name with the one-based IndexOnHost, or
        /// the one-based IndexInRange. A daisy-chained device gets a one-based suffix, so
        /// IndexInChain 0 adds ".1". Without a host the name is "UNINTEGRATED".
        /// </summary>
        public override string BuildDeviceName(DeviceDriverBase deviceDriver)
        {
            var t_madiPortDriver = mainMadiPortDriver_.Host;

            if (t_madiPortDriver == null)
            {
                return "UNINTEGRATED";
            }

            var t_name = new StringBuilder();

            t_name.Append(t_madiPortDriver.ShortClassification).Append(" ");

            if (mainMadiPortDriver_.AssociateWithGroup)
            {
                t_name.Append(BuildGroupedDeviceName());
            }
            else if (mainMadiPortDriver_.AssociateWithHost)
            {
                t_name.Append(t_madiPortDriver.Name)
                       .Append(" ")
                       .Append(mainMadiPortDriver_.IndexOnHost + 1);
            }
            else
            {
                t_name.Append(mainMadiPortDriver_.IndexInRange + 1);
            }

            var t_daisyChainable = deviceDriver as IDaisyChainable;

            if (t_daisyChainable != null && t_daisyChainable.IsDaisyChained)
            {
                t_name.Append(string.Format(".{0}", t_daisyChainable.IndexInChain + 1));
            }

            return t_name.ToString();
        }

        public string BuildGroupedDeviceName()
        {
            var t_madiPortIndex
                = AssignerRegularityHelper.ToRegular(
                    AssignerRegularity.BulkIO,
                    mainMadiPortDriver_.Host.Index);

            PriroraAssert.Assert(AssignerRegularityHelper.IsRegularValid(AssignerRegularity.BulkIO, t_madiPortIndex));

            var t_name = new StringBuilder();

            // Regular port index 1 or 2 gives the prefix "A ", 3 or 4 gives "B ", and any other
            // value gives no prefix.
            if (t_madiPortIndex == 1
                || t_madiPortIndex == 2)
            {
                t_name.Append("A ");
            }
            else if (t_madiPortIndex == 3
                     || t_madiPortIndex == 4)
            {
                t_name.Append("B ");
            }

            Int32 t_deviceNumber = mainMadiPortDriver_.IndexOnHost + 1;

            // Even ports shift the device number up by 4. Port 2 with IndexOnHost 0 gives "A 5";
            // port 3 with IndexOnHost 1 gives "B 2".
            if (t_madiPortIndex % 2 == 0) // 2 , 4
            {
                t_name.Append(t_deviceNumber + 4);
            }
            else // 1 , 3
            {
                t_name.Append(t_deviceNumber);
            }

            return t_name.ToString();
        }

        public override IEnumerable<Classification> SupportedClassifications
        {
            get
            {
                IEnumerable<Classification> t_classifications = base.SupportedClassifications;

                // The base classifications may be narrowed to daisy-chainable ones, depending on
                // sample rate and hosted devices.
                t_classifications = RestrictToDaisyChainable(t_classifications);

                return t_classifications;
            }
        }

        protected override bool DeviceMayBeAttached(DeviceDriverBase device)
        {
            // Null is refused. While the sample rate forbids chaining, only a device with
            // IndexOnHost 0 may attach; the base class decides everything else.
            if (device == null)
            {
                return false;
            }

            if (!AllowsDaisyChaining && device.IndexOnHost > 0)
            {
                return false;
            }

            return base.DeviceMayBeAttached(device);
        }

        private bool HostsDaisyChainableDevices
        {
            get
            {
                return HostedDevices.Any(x => x is IDaisyChainable);
            }
        }

        /// <summary>
        /// Narrows to daisy-chainable classifications only when chaining is allowed and a
        /// daisy-chainable device is already hosted; otherwise the input passes through unchanged.
        /// </summary>
        private IEnumerable<Classification> RestrictToDaisyChainable(IEnumerable<Classification> classifications)
        {
            PriroraAssert.Assert(classifications != null, "classifications != null");

            if (!AllowsDaisyChaining)
            {
                return classifications;
            }

            if (!HostsDaisyChainableDevices)
            {
                return classifications;
            }

            return classifications.Where(x => x.IsDaisyChainable);
        }

        private void UpdateDaisyChaining()
        {
            // Chaining is on when more than one device is hosted. Every IDaisyChainable device is
            // set to match, so going back down to one device clears the flag.
            Boolean t_daisyChaining
                = HostedDevices.ToArray().Length > 1;

            foreach (var t_daisyChainable in HostedDevices.OfType<IDaisyChainable>())
            {
                t_daisyChainable.IsDaisyChained = t_daisyChaining;
            }
        }

        /// <summary>
        /// Offline setup always wins. Next, an assigned redundant pair decides: Degraded gives
        /// OkDegraded, Faulty gives Offline, and Ok falls through to the port lock. Only Locked
        /// yields Online, and an unknown pair status throws ArgumentOutOfRangeException.
        /// </summary>
        private void ResolveConnection()
        {
            if (InOfflineSetup)
            {
                NetworkStatus = IONet.NetworkStatus.Offline;

                return;
            }

            if (RedundantMadiPortPairDriver != null)
            {
                switch (RedundantMadiPortPairDriver.Status)
                {
                    case RedundantResourcesStatus.Ok:
                        break;

                    case RedundantResourcesStatus.Degraded:
                        NetworkStatus = IONet.NetworkStatus.OkDegraded;

                        return;

                    case RedundantResourcesStatus.Faulty:
                        NetworkStatus = IONet.NetworkStatus.Offline;

                        return;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            NetworkStatus = mainMadiPortDriver_.LockStatus == PortLock.Locked
                                ? IONet.NetworkStatus.Online
                                : IONet.NetworkStatus.Offline;
        }

        public override string ToString()
        {
            return mainMadiPortDriver_.ToString();
        }

        private void HandleLockStatusChanged(object source, SignalLockEventArgs args)
        {
            ResolveConnection();
        }

        private void HandleSampleRateChanged(object source, SampleRateEventArgs args)
        {
            // AllowsDaisyChaining depends on the sample rate, so the supported classifications can
            // change with it.
            OnSupportedClassificationsChanged();
        }

        private void HandleStatusChanged(object source, EventArgs args)
        {
            ResolveConnection();
        }

        private void HandleHostedDevicesChanged(object source, EventArgs args)
        {
            // Chaining flags are updated first. Classifications are re-announced because
            // RestrictToDaisyChainable depends on which devices are hosted.
            UpdateDaisyChaining();

            OnSupportedClassificationsChanged();
        }
    }
}
