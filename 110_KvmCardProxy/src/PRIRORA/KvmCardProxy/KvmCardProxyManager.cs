#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.GpiIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;

using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

#endregion

namespace PRIRORA.KvmCardProxy
{
    /// <summary>
    /// Owns the table of card proxies keyed by host surface ID; every access to that table is meant
    /// to happen under the classObject lock.
    /// </summary>
    public class KvmCardProxyManager : Singleton<KvmCardProxyManager>
    {
        #region Construction / Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="KvmCardProxyManager"/> class.
        /// </summary>
        public KvmCardProxyManager()
        {
        }

        #region Instance things
        private global::KvmCardProxy.KvmCardProxyInformationFunction proxyInformationFunction;
        private readonly object classObject = new object();
        /// <summary>
        /// One proxy per host surface ID; the Add helpers throw rather than replace an entry.
        /// </summary>
        private readonly Dictionary<SurfaceId, KvmCardProxy> cardTable = new Dictionary<SurfaceId, KvmCardProxy>();
        #endregion Instance things

        public event EventHandler<KvmCardProxyEventArgs> KvmCardProxyCreatedOrChanged;
        #endregion Construction / Destruction

        #region Class things
        /// <summary>
        ///   A 'logger' for this module.
        /// </summary>
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("KvmCardProxyManager");

        /// <summary>
        /// Gets a value indicating whether we need to make a console window (for debugging).
        /// </summary>
        private static bool ShouldOpenConsole
        {
            get { return ProcessUtil.IsOnAConsole || ProcessUtil.PretendOnAConsole; }
        }
        #endregion class things

        #region Properties

        /// <summary>
        ///   Gets the list of known KVM card proxies.
        /// </summary>
        /// <value>Collection with the cards known by KVM Card Manager.</value>
        public IEnumerable<KvmCardProxy> KvmCardProxies
        {
            get
            {
                lock (classObject)
                {
                    // A copy is returned so callers can enumerate without holding the lock while
                    // the table changes.
                    return new List<KvmCardProxy>(cardTable.Values);
                }
            }
        }
        #endregion properties

        /// <summary>
        ///   Initialise the KvmCardProxyManager class.
        /// </summary>
        public void Initialise()
        {
            RegisterCommands();

            // Created only for its side effects in the base class; its Input feeds KvmCardAdded.
            new global::KvmCardProxy.KvmCardInformationFunction();
            proxyInformationFunction = new global::KvmCardProxy.KvmCardProxyInformationFunction();

            // Without a console a virtual card on connection index 1 is always present, so output
            // can be exercised with no physical card.
            if (!ShouldOpenConsole)
            {
                lock (classObject)
                {
                    // Must run after the information functions are created, and before any other
                    // card can occupy connection index 1, or the Add helper throws.
                    AddVirtualKvmCardProxy(1);
                }
            }
        }

        public void ClearAllGpos(object sender, EventArgs args)
        {
            lock (classObject)
            {
                foreach (var kvmCardProxy in cardTable.Values)
                {
                    kvmCardProxy.ClearAllGpos();
                }
            }
        }

        /// <summary>
        /// Called from the information function; event args of any other type are ignored.
        /// </summary>
        internal void KvmCardAdded(ValueEventArgs valueEventArgs)
        {
            // See if we got given the correct type of event args.
            if (!(valueEventArgs is KvmCardListValueEventArgs))
            {
                // No: Nothing more needs to be done.
                return;
            }

            // Yes: Provide response feedback to traces and console window.
            logger.TraceInformation("KvmCardAdded: Received input from client KVM information control.");

            // Convert the received event argument to the correct type.
            var kvmCardListArgs = (KvmCardListValueEventArgs)valueEventArgs;

            // Prepare for the possibility of discovering some new KVM cards.
            List<KvmCardProxy> newOrChangedcards = new List<KvmCardProxy>(kvmCardListArgs.KvmCardList.Count);

            lock (classObject)
            {
                // Go through the received cards and identify any that we don't already have an entry for.
                foreach (var cardInfo in kvmCardListArgs.KvmCardList)
                {
                    // Attempt to convert the received information into our internal format.
                    SurfaceId hostSurfaceId;
                    // A card whose surface ID cannot be converted is logged and skipped; the rest
                    // of the list is still processed.
                    try
                    {
                        hostSurfaceId = (SurfaceId) cardInfo.HostSurfaceId;
                    }
                    catch (ArgumentException err)
                    {
                        logger.TraceEvent(TraceEventType.Error, 0,
                                          "KvmCardAdded: Cannot add card {0} since {1}", cardInfo.Serial, err.Message);
                        continue;
                    }

                    // Have sufficient information, continue.
                    if (!cardTable.ContainsKey(hostSurfaceId))
                    {
                        // We don't have an entry for this card (main surface connection index), add an entry for it.
                        // Normally, we will be adding a 'physical' KVM card.
                        KvmCardProxy newCard = AddPhysicalKvmCardProxy(hostSurfaceId, cardInfo.Serial);
                        newOrChangedcards.Add(newCard);
                    }
                    else
                    {
                        KvmCardProxy card;
                        // An existing card keeps its proxy, whether physical or virtual; only a
                        // changed serial is taken over and re-announced. An identical serial
                        // causes no announcement.
                        if (cardTable.TryGetValue(hostSurfaceId, out card) && card.Serial != cardInfo.Serial)
                        {
                            card.Serial = cardInfo.Serial;
                            newOrChangedcards.Add(card);
                        }
                    }
                }
            }

            // Were we sucessful in obtaining anything to send and create.
            if (!newOrChangedcards.Any())
            {
                // Nothing new or changed, so displays and handlers are not notified.
                return;
            }

            // Yes: Finish off the required actions (this involves creating the required hardware interfaces and sending
            // updated information to the client).
            AnnounceNewOrChangedKvmCards(newOrChangedcards, nameof(KvmCardAdded));
        }

        /// <summary>The announce changed card.</summary>
        /// <param name="cards">The cards.</param>
        /// <param name="method">The name of the calling method, for tracing.</param>
        private void AnnounceNewOrChangedKvmCards(List<KvmCardProxy> cards, string method)
        {
            // Cards are announced one event per card; the list sent to displays carries them all
            // at once.
            logger.TraceEvent(TraceEventType.Information, 0,
                "AnnounceNewOrChangedKvmCards announcing for \"{0}\":", method);

            // Print KVM Card information.
            if (logger.Switch.ShouldTrace(TraceEventType.Verbose))
            {
                foreach (KvmCardProxy kvmCardProxy in cards)
                {
                    kvmCardProxy.Show("  ");
                    Console.WriteLine();
                }
            }

            EventHandler<KvmCardProxyEventArgs> handlers;
            if ((handlers = KvmCardProxyCreatedOrChanged) != null)
            {
                foreach (var kvmCardProxy in cards)
                {
                    try
                    {
                        // Each handler call is guarded, so one failing card does not stop the
                        // announcement of the others or the send to the displays.
                        handlers(Singleton<KvmCardProxyManager>.Instance, new KvmCardProxyEventArgs(kvmCardProxy));
                    }
                    catch (Exception err)
                    {
                        // NOTE: Fire and forget locally.
                        logger.TraceEvent(TraceEventType.Error, 0, "AnnounceNewOrChangedKvmCards: Error announcing card locally: {0}", err);
                    }
                }
            }

            // Prepare serialization class for announcing a changed card to the client.
            var kvmCardListValueEventArgs = new KvmCardProxyListValueEventArgs {KvmCardList = new List<KvmCardProxyValueEventArgs>()};
            foreach (var kvmCardProxy in cards)
            {
                // A card with no host surface ID is reported with 0.
                short hostSurfaceId = 0;
                if (kvmCardProxy.HostSurfaceId != null)
                {
                    hostSurfaceId = (short)(kvmCardProxy.HostSurfaceId.Value);
                }
                kvmCardListValueEventArgs.KvmCardList.Add(new KvmCardProxyValueEventArgs(kvmCardProxy.Serial, hostSurfaceId));
            }

            logger.TraceEvent(TraceEventType.Information, 0,
                              "AnnounceNewOrChangedKvmCards: Sending proxy KVM card info");

            // Requires Initialise to have run; before that proxyInformationFunction is null.
            proxyInformationFunction.SendToDisplays(kvmCardListValueEventArgs);
        }

        /// <summary>
        /// The force main surface kvm card proxies.
        /// </summary>
        /// <param name="connectionIds">
        /// The connection ids.
        /// </param>
        /// <returns>
        /// The <see cref="HashSet{T}"/>.
        /// </returns>
        public HashSet<KvmCardProxy> ForceMainSurfaceKvmCardProxies(HashSet<short> connectionIds)
        {
            // Ensures a proxy exists for every given connection in the network connectivity mode; IDs
            // already in the table are left untouched.
            logger.TraceEvent(TraceEventType.Information, 0, "Forcing main surface KVM card proxies for connection IDs: {0}.", connectionIds.AsString(false, false, ",", null, null));
            Func<SurfaceId, string, KvmCardProxy> addCardAction;
            // With a console, real proxies are made with a placeholder serial, e.g. connection 3
            // gets serial "Pending3"; without one, virtual proxies named like "Fake3" are made
            // instead.
            if (ShouldOpenConsole)
            {
                addCardAction = (surfaceId, serial) => AddPhysicalKvmCardProxy(surfaceId, serial);
            }
            else
            {
                addCardAction = (surfaceId, serial) => AddVirtualKvmCardProxy(surfaceId.ConnectionIndex);
            }

            List<KvmCardProxy> newOrChangedcards;
            lock (classObject)
            {
                Func<short, SurfaceId> resolve = (short i) => new SurfaceId(ConnectivityMode.Network, i);

                // Snapshot of the keys taken before adding, so the query does not test against a
                // table it is modifying.
                var existing = new HashSet<SurfaceId>(cardTable.Keys);
                Func<SurfaceId, bool> notExist = (s) => !existing.Contains(s);
                // ToList forces the lazy query to run here, inside the lock; deferring it would
                // add cards outside the lock.
                newOrChangedcards =
                    connectionIds.Select(resolve)
                                 .Where(notExist)
                                 .Select(s => addCardAction(s, "Pending" + s.ConnectionIndex))
                                 .ToList();
            }

            if (newOrChangedcards.Count > 0)
            {
                AnnounceNewOrChangedKvmCards(newOrChangedcards, nameof(ForceMainSurfaceKvmCardProxies));
            }

            // Only the newly created proxies are returned, not those that already existed; an
            // empty set means nothing was added.
            return new HashSet<KvmCardProxy>(newOrChangedcards);
        }

        /// <summary>Creates a Physical KvmCardProxy and registers it with the card table.</summary>
        /// <param name="hostSurfaceId">The surface Id of the card being registered.</param>
        /// <param name="serialNumber">The serial number of the card.</param>
        /// <param name="method">The name of the calling method, for tracing.</param>
        /// <returns>The physical KVM card that has been added.</returns>
        private global::KvmCardProxy.PhysicalKvmCardProxy AddPhysicalKvmCardProxy(SurfaceId hostSurfaceId, string serialNumber, [CallerMemberName] string method = null)
        {
            // Check that a card for this index does not already exist.
            if (cardTable.ContainsKey(hostSurfaceId))
            {
                throw new ArgumentException("A KVM is already registered against the provided surface ID.", nameof(hostSurfaceId));
            }

            // Create and register the physical KVM card proxy.
            var newCard = new global::KvmCardProxy.PhysicalKvmCardProxy(serialNumber, hostSurfaceId);

            // Register the KVM card proxy with the manager so that it can be easily found again.
            cardTable.Add(hostSurfaceId, newCard);

            logger.TraceInformation("AddPhysicalKvmCardProxy ({0}): Created physical KVM proxy for SurfaceId {1} Card {2}.", method, newCard.HostSurfaceId, newCard.Serial);
            return newCard;
        }

        /// <summary>Creates a virtual KVM proxy for a physically absent card.</summary>
        /// <param name="connectionIndex">The connection IDnumber of the card being registered.</param>
        /// <param name="method">The name of the calling method, for tracing.</param>
        /// <returns>Virtual KVM card that has been added.</returns>
        private global::KvmCardProxy.VirtualKvmCardProxy AddVirtualKvmCardProxy(short connectionIndex, [CallerMemberName]string method = null)
        {
            // Check that a card for this index does not already exist.
            var hostSurfaceId = new SurfaceId(ConnectivityMode.Network, connectionIndex);
            if (cardTable.ContainsKey(hostSurfaceId))
            {
                throw new ArgumentException("A KVM is already registered against the provided conection index for the main surface.", nameof(connectionIndex));
            }

            // Create and register the virtual KVM card proxy.
            var newCard = new global::KvmCardProxy.VirtualKvmCardProxy("Fake" + connectionIndex, hostSurfaceId);

            // Register the KVM card proxy with the manager so that it can be easily found again.
            cardTable.Add(hostSurfaceId, newCard);

            logger.TraceInformation("AddVirtualKvmCardProxy ({0}): Created virtual KVM proxy for SurfaceId {1} Card {2}.", method, hostSurfaceId, newCard.Serial);
            return newCard;
        }

        /// <summary>
        ///   Registers the console commands.
        /// </summary>
        private void RegisterCommands()
        {
            var cmdLevel = new CmdLevel("KVMCardProxy", "KVM Card Proxy Commands");

            cmdLevel.AddCmd(new Cmd("Show", "Show all connected KVM cards.", ShowKvmCardProxies));

            Singleton<Interp>.Instance.AddCmd(cmdLevel);
        }

        /// <summary>
        /// Console show command.
        /// </summary>
        private void ShowKvmCardProxies()
        {
            // Reads the table without the lock, so the listing may be inconsistent if cards are
            // added meanwhile.
            Console.WriteLine("There are {0} Proxy KVM Cards:", cardTable.Count);
            foreach (var card in cardTable)
            {
                // Prints the dictionary key, which is the host surface ID.
                Console.WriteLine("  Kvm card serial {0}:", card.Key);
                card.Value.Show("   ");
            }
        }
    }

    /// <summary>
    ///   KVM card created or changed event arguments object.
    /// </summary>
    public class KvmCardProxyEventArgs : EventArgs
    {
        public KvmCardProxyEventArgs(KvmCardProxy kvmCardProxy)
        {
            KvmCardProxy = kvmCardProxy;
        }

        public KvmCardProxy KvmCardProxy { get; }
    }
}

namespace KvmCardProxy
{
    internal class KvmCardInformationFunction : AssignerFunction
    {
        public KvmCardInformationFunction()
            : base("Kvm Card Information",
                AssignerRegularity.Periodic10Hz, AssignerRegularityHelper.Min(AssignerRegularity.Periodic10Hz), 0,
                DisplayAs.DecimalDisplay, null, InputValidity.Valid, OutputValidity.Undefined,
                DisplayUnits.Square, LedColourType.Undefined, true)
        {
            // EMPTY CONSTRUCTOR
        }

        /// <summary>
        /// Every input is passed to the manager, which ignores args that are not a card list.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            Singleton<PRIRORA.KvmCardProxy.KvmCardProxyManager>.Instance.KvmCardAdded(e);
        }
    }

    internal class KvmCardProxyInformationFunction : AssignerFunction
    {
        public KvmCardProxyInformationFunction()
            : base("Kvm Card Proxy Information",
                   AssignerRegularity.Periodic10Hz, AssignerRegularityHelper.Min(AssignerRegularity.Periodic10Hz), 0,
                   DisplayAs.HexadecimalDisplay, null, InputValidity.Invalid, OutputValidity.Undefined,
                   DisplayUnits.Square, LedColourType.Undefined, true)
        {
            // EMPTY CONSTRUCTOR
        }

        /// <summary>
        /// Inputs are ignored; this function is used to send proxy information to the displays.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
        }
    }

    internal sealed class VirtualInputDriver : InputDriverBase
    {
        private readonly SeverityTraceSource logger;
       
        public VirtualInputDriver(SeverityTraceSource logger) : base(0xc)
        {
            this.logger = logger;
        }

        #region Overrides of InputDriverBase

        public override int Index
        {
            get { return 1; }
        }

        #endregion
    }

    internal sealed class VirtualOutputDriver : OutputDriverBase
    {
        private readonly SeverityTraceSource logger;
        
        public VirtualOutputDriver(SeverityTraceSource logger) : base(0xc)
        {
            this.logger = logger;
        }

        #region Overrides of OutputDriverBase

        public override int Index
        {
            get { return 1; }
        }

        protected override void UpdateHardware()
        {
        }
        #endregion
    }

    internal class PhysicalKvmCardProxy : PRIRORA.KvmCardProxy.KvmCardProxy
    {
        public PhysicalKvmCardProxy(string serial, SurfaceId hostSurfaceId)
            : base(serial, hostSurfaceId)
        {
            // Store host surface ID.
            surfaceId = hostSurfaceId;

            // Create local status object.
            var inputDriver = new PhysicalInputDriver(hostSurfaceId);

            // Create local control object.
            var outputDriver = new PhysicalOutputDriver(hostSurfaceId);

            // Create local GPI IO hardware.
            gpiIo = new GpiDriverPair(inputDriver, outputDriver);
        }

        public override void Show(string preamble)
        {
            base.Show(preamble);
            Console.WriteLine("{0}GPIO:", preamble);
            gpiIo.FormatPciture(preamble + "  ");
        }

        /// <summary>Builds a GPI IO hardware.</summary>
        /// <param name="environment">Build environment.</param>
        /// <param name="gpiSubHostDomain">Device domain I/O subhost.</param>
        /// <param name="ioNumber">I/O number for hardware addressing.</param>
        protected override void BuildAndRegisterGpiIO(IEnvironment environment, SubHost gpiSubHostDomain, ushort ioNumber)
        {
            // Register GPI IO hardware.
            if (surfaceId.ConnectivityMode == ConnectivityMode.Network)
            {
                gpiIo.PublishQueue(environment, gpiSubHostDomain, ioNumber);
            }
            else
            {
                logger.TraceEvent(TraceEventType.Error, 0, "BuildAndRegisterGpiIO: Can't register card with surface ID {0}", surfaceId);
            }
        }

        public override void ClearAllGpos()
        {
            // Turn off all LEDs on this card.
            gpiIo.ResolveTreeNode.ResetAll();
        }

        /// <summary>
        ///   Card's GPI/O logical device driver.
        /// </summary>
        private readonly GpiDriverPair gpiIo;
        /// <summary>
        ///   Our SurfaceId.
        /// </summary>
        private readonly SurfaceId surfaceId;

        /// <summary>
        ///   The logger.
        /// </summary>
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("PhysicalKvmCardProxy", SourceLevels.Information);
    }

    /// <summary>Virtual Kvm card proxy</summary>
    internal class VirtualKvmCardProxy : PRIRORA.KvmCardProxy.KvmCardProxy
    {
        public VirtualKvmCardProxy(string serial, SurfaceId hostSurfaceId) : base (serial, hostSurfaceId)
        {
            // Make local gpi hardware
            var inputDriver = new VirtualInputDriver(logger);
            var outputDriver = new VirtualOutputDriver(logger);
            this.gpiIo = new GpiDriverPair(inputDriver, outputDriver);
        }

        protected override void BuildAndRegisterGpiIO(IEnvironment environment, SubHost gpiSubHostDomain, ushort ioNumber)
        {
            this.gpiIo.PublishQueue(environment, gpiSubHostDomain, ioNumber);
        }

        public override void ClearAllGpos()
        {
            // Turn off all LEDs on this card.
            this.gpiIo.ResolveTreeNode.ResetAll();
        }

        /// <summary>
        /// The gpi io.
        /// </summary>
        private readonly GpiDriverPair gpiIo;

        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly SeverityTraceSource logger = new SeverityTraceSource("VirtualKvmCardProxy");
    }

    internal class KvmCardGpioIOBuilder : DeviceIOBuilder
    {
        #region Contruction / destruction

        public KvmCardGpioIOBuilder(IEnvironment environment, ushort ioKey)
        {
            PriroraAssert.Assert(environment != null);

            this.netManager = environment.Services.Get<NetManager>();
            PriroraAssert.Assert(this.netManager != null);

            this.ioKey = ioKey;
        }

        #endregion Contruction / destruction

        #region Public methods

        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile ioFamilyProfile)
        {
            // The I/O node is nested under the slot address using the I/O key.
            Io io = UnregisterControl(ioFamilyProfile.Slot.Address.CreateNested(this.ioKey, ioFamilyProfile.IoStyle), () => CreateIo(ioFamilyProfile));

            // One component per channel, numbered from 1, e.g. 12 channels give ports 1 to 12.
            Component[] components = Enumerable.Range(1, GetChannelCount(ioFamilyProfile))
                .Select(i => (ushort)i)
                .Select(i => UnregisterControl(io.Address.CreateNested(i, IoStyle.None), () => CreateComponent(io, i)))
                .ToArray();

            return new[] { new DeviceIO(io, components) };           
        }

        #endregion Public methods

        #region Characterization stuff

        private Io CreateIo(IoFamilyProfile ioFamilyProfile)
        {
            PriroraAssert.Assert(ioFamilyProfile != null);

            return new Io(ioFamilyProfile.Slot, this.ioKey, ioFamilyProfile.IoStyle, this.ioKey.ToString(CultureInfo.InvariantCulture), Signals.Gpi, IO_FIRMWARE_VERSION);
        }

        private Component CreateComponent(Io controlHost, ushort portNo)
        {
            PriroraAssert.Assert(controlHost != null);

            return new Component(controlHost, portNo, portNo.ToString(CultureInfo.InvariantCulture), Signals.Gpi, IO_FIRMWARE_VERSION);
        }

        public const int IO_FIRMWARE_VERSION = int.MaxValue;
        
        #endregion

        #region Private things

        protected override void Dispose(bool canDisposeManagedResources)
        {
            try
            {
                if (canDisposeManagedResources)
                {
                    this.netManager = null;
                }
            }
            finally
            {
                base.Dispose(canDisposeManagedResources);
            }
        }
        
        
        private NetManager netManager;
        private readonly ushort ioKey;

        private static int GetChannelCount(IoFamilyProfile ioFamilyProfile)
        {
            switch (ioFamilyProfile.IoStyle)
            {
                // Only these two styles have a channel count; any other style throws, so a profile
                // of another style cannot be built.
                case IoStyle.Input: return 12;
                case IoStyle.Output: return 12;
            }

            throw new InvalidOperationException("Invalid I/O style");
        }

        #endregion Private things
    }
}
