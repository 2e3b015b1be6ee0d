namespace PRIRORA.BulkIO
{
    using System.Diagnostics.CodeAnalysis;

    using PRIRORA.DspIO;
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Memory;
    using PRIRORA.Severity;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;

    using PRIRORA.UtilsLib;

    /// <summary>
    /// Base class for SigNet driver for SigNet MADI Port Driver modules.
    /// </summary>
    /// <remarks>
    /// <b>MadiConnector</b> - An instance of the MADI (Multichannel Audio Digital Interface) connector SigNet driver.
    /// Device level connection information and connection to the relevant HAL object occur in the derived classes.
    /// </remarks>
    public class MadiConnector
    {
        /// <summary>
        /// The maximum number of IO slots, in total, supported per connector.
        /// </summary>
        public const int MaxIOSlotsPerConnector = 64;

        /// <summary>
        /// TDM connection selection scheme for each multichannel port.
        /// </summary>
        private TdmScheme tdmScheme;

        /// <summary>
        /// Trace source for this class.
        /// </summary>
        private static readonly TraceSource Tracer = new SeverityTraceSource("BulkIO.MadiConnector");

        /// <summary>
        /// Dictionary of all MADI connectors.
        /// </summary>
        private static readonly Dictionary<int, MadiConnector> CachedInstances = new Dictionary<int, MadiConnector>();
        
        /// <summary>
        /// TDM Slot connections array
        /// </summary>
        private readonly IndexedIORange indexedIORange;

        /// <summary>MADI Port Sample Rate Status object, shared with sigNet.</summary>
        private readonly SampleRateStatus sampleRateStatus;
        /// <summary>
        /// Besides being stored, the memory controller supplies Index, so it must not be null.
        /// </summary>
        private readonly MemoryController memoryController;

        /// <summary>
        /// The lock status indices.
        /// </summary>
        private readonly int lockIndex;

        /// <summary>
        /// The redundancy status indices.
        /// </summary>
        private readonly int redundancyIndex;
        
        /// <summary>
        /// Guards ConnectedIOCount together with the connect and disconnect pass, so the
        /// connected-input and connected-output getters never see a count that is halfway through
        /// an update.
        /// </summary>
        private readonly object syncRoot = new object();
        private ushort connectedIOCount;
        private EventHandler connectedIOChanged;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MadiConnector"/> class.
        /// </summary>
        /// <param name="indexedIOHost">
        /// The DSP card providing IO slot objects.
        /// </param>
        /// <param name="sampleRateStatus">
        /// The sample Rate Status.
        /// </param>
        /// <param name="memoryController">
        /// The memory Controller.
        /// </param>
        /// <param name="tdmScheme">
        /// The TDM Connection Scheme.
        /// </param>
        /// <param name="lockIndex">
        /// The lock Index.
        /// </param>
        /// <param name="redundancyIndex">
        /// The redundancy status Index.
        /// </param>
        private MadiConnector(IHasIndexedIO indexedIOHost, SampleRateStatus sampleRateStatus, MemoryController memoryController, TdmScheme tdmScheme, int lockIndex, int redundancyIndex)
        {
            PriroraAssert.Assert(memoryController != null, "memoryController != null");
            PriroraAssert.Assert(indexedIOHost != null, "indexedIOHost != null");
            PriroraAssert.Assert(sampleRateStatus != null, "sampleRateStatus != null");

            this.sampleRateStatus = sampleRateStatus;
            this.memoryController = memoryController;
            this.tdmScheme = tdmScheme;
            this.lockIndex = lockIndex;
            this.redundancyIndex = redundancyIndex;

            // Each connector owns a fixed block of 64 IO slots; for example, connector index 2
            // uses slots 128 to 191.
            int indexToUse = this.Index * MaxIOSlotsPerConnector;

            this.indexedIORange = new IndexedIORange(indexedIOHost, indexToUse, MadiConnector.MaxIOSlotsPerConnector);
            // Allocation must happen before UpdateReference below, which connects these inputs and
            // outputs.
            RoutableDspCardInput.Allocate(this.indexedIORange.Inputs);
            RoutableDspCardOutput.Allocate(this.indexedIORange.Outputs);

            // The handler is attached to a status object that may be shared, and it is never
            // detached, so the status keeps this connector alive.
            SampleRateStatus.SampleRateChanged += this.SampleRateStatus_SampleRateChanged;
            // Called before the instance is cached, so under the interleaved scheme a sample rate
            // must already be known at construction time.
            UpdateReference();

            // Dictionary.Add throws on a duplicate index, so two connectors sharing a memory
            // controller index cannot both be built.
            CachedInstances.Add(Index, this);
        }

        /// <summary>
        /// Gets the Sample Rate Status object.
        /// </summary>
        public SampleRateStatus SampleRateStatus
        {
            get
            {
                return this.sampleRateStatus;
            }
        }

        /// <summary>
        /// Gets the memory controller, if this SigNet supports this operation, otherwise null.
        /// </summary>
        public MemoryController MemoryController
        {
            get
            {
                return this.memoryController;
            }
        }

        /// <summary>
        /// Gets the index of this interleaved port.
        /// </summary>
        public int Index
        {
            get
            {
                return this.MemoryController.Index;
            }
        }

        /// <summary>
        /// Gets the lock status index.
        /// </summary>
        public int LockStatusIndex
        {
            get
            {
                return this.lockIndex;
            }
        }

        /// <summary>
        /// Gets the redundancy status index.
        /// </summary>
        public int RedundancyStatusIndex
        {
            get
            {
                return this.redundancyIndex;
            }
        }

        /// <summary>
        /// Gets the Tx index value.
        /// </summary>
        public int TxIndex
        {
            get
            {
                // Tx and Rx indices interleave per connector: index 3 gives Tx 6 and Rx 7.
                return this.Index * 2;
            }
        }

        /// <summary>
        /// Gets the Rx index value.
        /// </summary>
        public int RxIndex
        {
            get
            {
                return (this.Index * 2) + 1;
            }
        }

        /// <summary>
        /// Gets all TDM routable inputs.
        /// </summary>
        public RoutableDspCardInput[] AllRoutableInputs
        {
            get
            {
                return this.indexedIORange.Inputs.Select(RoutableDspCardInput.Get).ToArray();
            }
        }

        /// <summary>
        /// Gets all TDM routable outputs.
        /// </summary>
        public RoutableDspCardOutput[] AllRoutableOutputs
        {
            get
            {
                return this.indexedIORange.Outputs.Select(RoutableDspCardOutput.Get).ToArray();
            }
        }

        /// <summary>
        /// Gets the number of currently connected inputs and outputs.
        /// </summary>
        public ushort ConnectedIOCount
        {
            get
            {
                return this.connectedIOCount;
            }

            private set
            {
                this.connectedIOCount = value;
            }
        }

        /// <summary>
        /// The connected IO changed event.
        /// </summary>
        public event EventHandler ConnectedIOChanged
        {
            add
            {
                // Lock-free subscription: the combined delegate is written only if the field still
                // holds the value it was built from; otherwise the loop retries with the newer
                // value.
                EventHandler handler = this.connectedIOChanged;
                EventHandler comparisonHandler;

                do
                {
                    comparisonHandler = handler;
                    var newHandler = (EventHandler)Delegate.Combine(comparisonHandler, value);

                    handler = Interlocked.CompareExchange(ref this.connectedIOChanged, newHandler, comparisonHandler);
                }
                while (!ReferenceEquals(handler, comparisonHandler));
            }

            remove
            {
                // The same compare-and-retry loop as add, so a concurrent add and remove never
                // lose each other's change.
                EventHandler handler = this.connectedIOChanged;
                EventHandler comparisonHandler;

                do
                {
                    comparisonHandler = handler;
                    var newHandler = (EventHandler)Delegate.Remove(comparisonHandler, value);

                    handler = Interlocked.CompareExchange(ref this.connectedIOChanged, newHandler, comparisonHandler);
                }
                while (!ReferenceEquals(handler, comparisonHandler));
            }
        }

        /// <summary>
        /// Applies a schedule of connections of TDM slot numbers to a slot index.
        /// </summary>
        /// <param name="connectedIoCount">
        /// Number of IOs to connect.
        /// </param>
        /// <param name="startingIndexForTdmSlotsSelection">
        /// The starting index for the selected TDM slots.
        /// </param>
        /// <remarks>
        /// TDM numbers will be given the values from startingIndexForTdmSlotsSelection
        /// and all remaining IO slots will be disconnected.
        /// </remarks>
        public void ConfigureConnectionsToTdmSlots(ushort connectedIoCount, int startingIndexForTdmSlotsSelection)
        {
            // The count may not exceed the 64 slots in the range; the asserted count also bounds
            // how many IOs get connected.
            PriroraAssert.Assert(connectedIoCount <= MadiConnector.MaxIOSlotsPerConnector, "connectedIoCount <= MaxIOSlotsPerConnector");

            lock (this.syncRoot)
            {
                this.ConnectedIOCount = connectedIoCount;

                MadiConnector.Tracer.TraceEvent(
                    TraceEventType.Information, 
                    0, 
                    "ConfigureConnectionsToTdmSlots at TDM slot {0} for index {1} ({2} connected).", 
                    startingIndexForTdmSlotsSelection, 
                    this.Index, 
                    this.ConnectedIOCount);

                TestConnections(this.indexedIORange.Inputs, startingIndexForTdmSlotsSelection);
                TestConnections(this.indexedIORange.Outputs, startingIndexForTdmSlotsSelection);
            }

            // Raised outside the lock, so handlers can read the connected inputs and outputs
            // without deadlocking.
            this.OnConnectedIOChanged();
        }

        /// <summary>
        /// Calculate and configure the connections at this index. More useful than simply specifying the index and number
        /// of used channels.
        /// </summary>
        public void ConfigureConnectionsToTdmSlots()
        {
            var thisRate = this.SampleRateStatus.SampleRate;
            PriroraAssert.Assert(thisRate.HasValue);
            // Channel count depends on the sample rate, and each connector's slots start at Index
            // times that count; for example, 32 channels at index 2 start at slot 64.
            var channelCount = thisRate.Value.MadiConnectionChannelCount();
            var startingIndex = this.Index * channelCount;

            this.ConfigureConnectionsToTdmSlots(channelCount, startingIndex);
        }

        /// <summary>
        /// Connects the first ConnectedIOCount IOs to consecutive TDM slots and disconnects every
        /// IO after them.
        /// </summary>
        private void TestConnections(IEnumerable<CoreIO> io, int startingIndexForTdmSlotsSelection)
        {
            PriroraAssert.Assert(io != null, "io != null");

            using (IEnumerator<CoreIO> currentIo = io.GetEnumerator())
            {
                int tdmSlot = startingIndexForTdmSlotsSelection;

                // Take runs on the same enumerator, so the disconnect loop below resumes right
                // after the connected IOs; a count of zero disconnects everything.
                foreach (CoreIO connection in currentIo.Take(this.ConnectedIOCount))
                {
                    connection.Connect(tdmSlot++);
                }

                while (currentIo.MoveNext())
                {
                    currentIo.Current.Disconnect();
                }
            }
        }

        /// <summary>
        /// Set the configuration to apply when the sample rate is redetermined between sample slot per connector port, or interleaved port.
        /// </summary>
        /// <param name="tdmScheme">
        /// The TDM Connection Scheme. 
        /// </param>
        public void SetTdmScheme(TdmScheme tdmScheme)
        {
            this.tdmScheme = tdmScheme;
        }

        /// <summary>
        /// Clear the connections.
        /// </summary>
        public void DisconnectFromTdmSlots()
        {
            // A count of zero clears every slot and resets ConnectedIOCount, so the connected-input
            // and connected-output getters report nothing as connected.
            this.ConfigureConnectionsToTdmSlots(0, 0);
        }

        /// <summary>
        /// Gets the connected routable inputs.
        /// </summary>
        public RoutableDspCardInput[] ConnectedRoutableInputs
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.indexedIORange.Inputs.Take(this.ConnectedIOCount).Select(RoutableDspCardInput.Get).ToArray();
                }
            }
        }

        /// <summary>
        /// Gets the connected routable outputs.
        /// </summary>
        public RoutableDspCardOutput[] ConnectedRoutableOutputs
        {
            get
            {
                lock (this.syncRoot)
                {
                    return this.indexedIORange.Outputs.Take(this.ConnectedIOCount).Select(RoutableDspCardOutput.Get).ToArray();
                }
            }
        }

        /// <summary>
        /// Update the reference with a sample rate.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1123:DoNotPlaceRegionsWithinElements", Justification = "Reviewed. Suppression is OK here.")]
        private void UpdateReference()
        {
            // Only the interleaved scheme rewires on a sample rate change; under any other scheme,
            // connections are left to explicit calls.
            if (this.tdmScheme != TdmScheme.InterleavedPorts)
            {
                return;
            }

            var thisRate = this.SampleRateStatus.SampleRate;

            PriroraAssert.Assert(thisRate.HasValue);

            var channelCount = thisRate.Value.MadiConnectionChannelCount();
            var startingIndex = this.Index * channelCount;

            this.ConfigureConnectionsToTdmSlots(channelCount, startingIndex);
        }

        /// <summary>
        /// Invoke the ConnectedIOChanged event.
        /// </summary>
        private void OnConnectedIOChanged()
        {
            // The delegate is copied first so a concurrent unsubscribe cannot make it null between
            // the check and the call.
            var handler = this.connectedIOChanged;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handle the sample rate being changed by updating the connections.
        /// </summary>
        /// <param name="sender">
        /// The sender of the event.
        /// </param>
        /// <param name="value">
        /// The sample rate that was changed.
        /// </param>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1123:DoNotPlaceRegionsWithinElements", Justification = "Reviewed. Suppression is OK here.")]
        private void SampleRateStatus_SampleRateChanged(object sender, SampleRateEventArgs value)
        {
            this.UpdateReference();
        }

        /// <summary>
        /// Creates an array of MADI connector driver objects and returns a reference to them.
        /// </summary>
        /// <param name="madiConnectorIndices">
        /// Enumerator of indices for each madi connector.
        /// </param>
        /// <param name="lockStatusIndices">
        /// The lock status indices.
        /// </param>
        /// <param name="redundancyStatusIndices">
        /// The redundancy status indices.
        /// </param>
        /// <param name="sampleRateStatus">
        /// Driver object which controls MADI connector port's sample rates.
        /// </param>
        /// <param name="memoryControllers">
        /// An object with available memory controller instances.
        /// </param>
        /// <param name="indexedIO">
        /// The indexed io host.
        /// </param>
        /// <param name="tdmScheme">
        /// The TDM connection scheme.
        /// </param>
        /// <returns>
        /// An array of MADI connector driver objects.
        /// </returns>
        public static MadiConnector[] CreateRange(
            IEnumerable<int> madiConnectorIndices,
            IEnumerable<int> lockStatusIndices,
            IEnumerable<int> redundancyStatusIndices,
            SampleRateStatus sampleRateStatus,
            IHasMemoryControllers memoryControllers,
            IHasIndexedIO indexedIO,
            TdmScheme tdmScheme = TdmScheme.InterleavedPorts)
        {
            PriroraAssert.Assert(madiConnectorIndices != null, "madiConnectorIndices != null");
            PriroraAssert.Assert(lockStatusIndices != null, "lockStatusIndices != null");
            PriroraAssert.Assert(redundancyStatusIndices != null, "redundancyStatusIndices != null");
            PriroraAssert.Assert(memoryControllers != null, "memoryControllers != null");
            PriroraAssert.Assert(indexedIO != null, "indexedIO != null");
            PriroraAssert.Assert(sampleRateStatus != null, "sampleRateStatus != null");

            return madiConnectorIndices.Select(
                (connectorIndex, position) =>
                    {
                        // Status indices are matched to connectors by position, so each sequence
                        // must have at least as many items as madiConnectorIndices; ElementAt
                        // re-walks lazy sequences on every connector.
                        var lockIndex = lockStatusIndices.ElementAt(position);
                        var redundancyIndex = redundancyStatusIndices.ElementAt(position);
                        var memoryController = memoryControllers.GetIOMemoryController(connectorIndex);
                        return new MadiConnector(indexedIO, sampleRateStatus, memoryController, tdmScheme, lockIndex, redundancyIndex);
                    }).ToArray();
        }

        /// <summary>
        /// Gets the madi connector driver with the given index.
        /// </summary>
        /// <param name="index">
        /// The Index.
        /// </param>
        /// <returns>
        /// The <see cref="MadiConnector"/>.
        /// </returns>
        public static MadiConnector Get(int index)
        {
            // Returns null for an index that has not been created.
            if (!CachedInstances.ContainsKey(index))
            {
                return null;
            }

            return CachedInstances[index];
        }
    }
}
