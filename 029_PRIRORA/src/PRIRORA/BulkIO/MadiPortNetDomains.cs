/*
 * Ties one MADI connector's audio channels into the I/O net. It creates a net slot domain for the
 * port, one numbered I/O domain per routable input and output, and bulk component domains built
 * from those, then registers them with the domain manager and the DSP source and destination
 * registries. RegisterIntoEnvironment must run after MadiRedundancyProvider is set, because it
 * reads the redundancy scheme. After that, connector I/O changes and fitting changes refresh the
 * connected state and renumber the I/O domains. AdjustRegistrationOfNetDomains adds or drops the
 * bulk domains as the redundancy role changes, tracked by a shared registered flag.
 */
namespace PRIRORA.BulkIO
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IODevice;
    using IONet;
    using IONet.Domains;
    using NetworkTypes.IODevice;
    using RoutingEngine.IO;
    using UtilsLib;

    public class MadiPortNetDomains : HardwareObject
    {
        private readonly MadiConnector _madiConnector;

        /// <summary>
        /// MappedIdOffset multiplies this by the connector's connected I/O count to shift this
        /// port's I/O domain names; zero leaves them starting at 1.
        /// </summary>
        private readonly int _portIndexInRange;
        /// <summary>
        /// When set, this replaces the connector index as the base of the net slot index.
        /// </summary>
        private readonly ushort? _fixedNetSlotIndex;

        private IHasRedundancy _madiRedundancyProvider;

        private Slot _netSlot;

        private Domain[] _inputDomains;
        private Domain[] _outputDomains;
        private Dictionary<DspIO.RoutableDspCardInput, Io> _mappedInputIOs;
        private Dictionary<DspIO.RoutableDspCardOutput, Io> _mappedOutputIOs;
        /// <summary>
        /// True while the bulk input and output component domains are registered with the domain
        /// manager, so RegisterBulkIODomains and UnregisterBackupIODomains can skip repeat calls.
        /// </summary>
        private bool _bulkIODomainsAreRegistered;

        private DomainsManager _domainsManager;

        /// <summary>
        /// The connector subscription is made at construction, so refreshes can fire before
        /// RegisterIntoEnvironment; RefreshIODomainLayers returns early while no net slot exists.
        /// </summary>
        public MadiPortNetDomains(MadiConnector madiConnector, int indexInRange = 0)
        {
            PriroraAssert.Assert(madiConnector != null);

            _madiConnector = madiConnector;
            _madiConnector.ConnectedIOChanged += HandleMadiConnectorConnectedIOChanged;

            _portIndexInRange = indexInRange;
        }

        /// <summary>
        /// Chains with an in-range index of 0, so ports built this way get no name offset.
        /// </summary>
        public MadiPortNetDomains(MadiConnector madiConnector, ushort fixedSlotIndex)
            : this(madiConnector, 0)
        {
            _fixedNetSlotIndex = fixedSlotIndex;
        }

        public MadiConnector MadiConnector
            => _madiConnector;

        internal IHasRedundancy MadiRedundancyProvider
        {
            get => _madiRedundancyProvider;
            set => _madiRedundancyProvider = value;
        }

        public Slot NetSlot
        {
            get => _netSlot;
            private set => _netSlot = value;
        }

        /// <summary>
        /// Null until RegisterIntoEnvironment has built the mapped I/O; after that, each call
        /// returns a new array of the per-channel Io domains.
        /// </summary>
        public Domain[] NumberedInputDomains
            => _mappedInputIOs?.Values.Cast<Domain>().ToArray();

        public Domain[] NumberedOutputDomains
            => _mappedOutputIOs?.Values.Cast<Domain>().ToArray();

        public Domain[] InputDomains
        {
            get => _inputDomains;
            private set => _inputDomains = value;
        }

        public Domain[] OutputDomains
        {
            get => _outputDomains;
            private set => _outputDomains = value;
        }

        private bool BulkIODomainsAreRegistered
        {
            get => _bulkIODomainsAreRegistered;
            set => _bulkIODomainsAreRegistered = value;
        }

        /// <summary>
        /// Example: with a port index in range of 2 and 64 connected I/O, the offset is 128, so the
        /// first mapped domain is named 129. The offset changes whenever the connected count does.
        /// </summary>
        private int MappedIdOffset
            => _portIndexInRange * MadiConnector.ConnectedIOCount;

        public DomainsManager DomainsManager
        {
            get => _domainsManager;
            set => _domainsManager = value;
        }

        /// <summary>
        /// Order matters here. The domain manager is fetched first because RegisterNetSlot and the
        /// later registrations throw without it, and the slot is created before the I/O built on
        /// it. MadiRedundancyProvider must already be set, since its redundancy is read without a
        /// null check. The net slot is registered outside the try, so a failure there leaves
        /// nothing to roll back.
        /// </summary>
        public void RegisterIntoEnvironment(IEnvironment environment, SubHost subHost, string initialName)
        {
            PriroraAssert.Assert(environment != null);
            PriroraAssert.Assert(subHost != null);
            PriroraAssert.Assert(initialName != null);

            DomainsManager = environment.Services.Get<NetManager>().Domains;

            RegisterNetSlot(subHost, initialName);

            try
            {
                var dspRegistry = environment.Services.Get<DspIO.DspIoRegistry>();
                // Bulk component domains are registered now only when this port is not an odd/even
                // backup. Otherwise they are built but stay unregistered until
                // AdjustRegistrationOfNetDomains registers them.
                var registerBenDomains = !_madiRedundancyProvider.Redundancy.IsOddEvenBackup();
                RegisterToSources(NetSlot, dspRegistry.Sources, registerBenDomains);
                RegisterToDests(NetSlot, dspRegistry.Dests, registerBenDomains);

                RefreshIODomainLayers();
                RefreshMappedIODomainIds();

                if (registerBenDomains)
                {
                    _bulkIODomainsAreRegistered = true;
                }
            }
            catch
            {
                // The finally clears the bulk domain arrays even when deregistering the net slot
                // throws; if deregistration succeeds, the original exception is rethrown.
                try
                {
                    UnregisterBackupIODomains(NetSlot);
                    _bulkIODomainsAreRegistered = false;
                }
                finally
                {
                    _inputDomains = null;
                    _outputDomains = null;
                }

                throw;
            }
        }

        private void RegisterNetSlot(SubHost subHost, string initialName)
        {
            PriroraAssert.Assert(subHost != null);

            if (_fixedNetSlotIndex != null)
            {
                // Slot indices are one-based: a fixed index of 0 and a connector index of 0 both
                // give slot 1.
                var slotIndex = (ushort)(_fixedNetSlotIndex + 1);
                _netSlot = new Slot(subHost, slotIndex, initialName, Arrangement.Physical);
            }
            else
            {
                var slotIndex = (ushort)(_madiConnector.Index + 1);
                _netSlot = new Slot(subHost, slotIndex, initialName, Arrangement.Physical);
            }

            RegisterIODomains(_netSlot);
        }

        /// <summary>
        /// Throws if no domain manager is set, or if the manager reports any domain it could not
        /// register.
        /// </summary>
        private void RegisterIODomains(params Domain[] domains)
        {
            PriroraAssert.Assert(domains != null && domains.ForAll(d => d != null));

            var domainsManager = DomainsManager;

            if (domainsManager == null)
            {
                throw new ApplicationException("No domain manager with which to register I/O Net domains");
            }

            var unregisteredItems = domainsManager.Register(domains);
            if (unregisteredItems.Any())
            {
                throw new Exception("Failed to register domains for port");
            }
        }

        private void RegisterToSources(Slot netSlot, RoutingEngine.IO.Registry<DspIO.IDspSource> sourceRegistry,
            bool registerBenDomains)
        {
            PriroraAssert.Assert(netSlot != null);
            PriroraAssert.Assert(sourceRegistry != null);

            _mappedInputIOs = _madiConnector
                .AllRoutableInputs
                .MakeAudioIO(netSlot, NetworkTypes.RoutingAssignerArgs.IoStyle.Input);
            RegisterIODomains(_mappedInputIOs.Values.ToArray<Domain>());

            // Each channel pair is registered as a DSP source; a refused registration only raises
            // an assertion, and the loop carries on.
            foreach (var association in _mappedInputIOs
                .Where(kvp => !sourceRegistry.Register(kvp.Key, kvp.Value)))
            {
                PriroraAssert.Assert(false, "Failed to register " + association.Key);
            }

            // The bulk input domains come from the per-channel Io domains via MakeAudioComponent.
            // They are kept even when not registered, so they can be registered later.
            _inputDomains = _mappedInputIOs.Values.MakeAudioComponent().Cast<Domain>().ToArray();

            if (registerBenDomains)
            {
                RegisterIODomains(_inputDomains);
            }
        }

        private void RegisterToDests(Slot netSlot, RoutingEngine.IO.Registry<DspIO.IDspDest> destRegistry,
            bool registerBenDomains)
        {
            PriroraAssert.Assert(netSlot != null, "netSlot != null");
            PriroraAssert.Assert(destRegistry != null, "destRegistry != null");

            _mappedOutputIOs = _madiConnector
                .AllRoutableOutputs
                .MakeAudioIO(netSlot, NetworkTypes.RoutingAssignerArgs.IoStyle.Output);
            RegisterIODomains(_mappedOutputIOs.Values.ToArray<Domain>());

            foreach (var association in _mappedOutputIOs
                .Where(kvp => !destRegistry.Register(kvp.Key, kvp.Value)))
            {
                PriroraAssert.Assert(false, "Failed to register " + association.Key);
            }

            _outputDomains = _mappedOutputIOs.Values.MakeAudioComponent().Cast<Domain>().ToArray();

            if (registerBenDomains)
            {
                RegisterIODomains(_outputDomains);
            }
        }

        /// <summary>
        /// Called directly and from the fitting and connector-change handlers; it does nothing
        /// until RegisterIntoEnvironment has created the slot.
        /// </summary>
        public void RefreshIODomainLayers()
        {
            if (_netSlot == null)
            {
                return;
            }

            // An unfitted port marks the slot and every mapped I/O domain as disconnected without
            // consulting the connector.
            if (!IsFitted)
            {
                _netSlot.IsConnected = false;
                DetachIODomains();
                return;
            }

            // The connected count and the connected input and output sets are all read within one
            // lock on the connector object.
            lock (_madiConnector)
            {
                // The slot counts as connected when at least one I/O is connected; 0 connected
                // gives false.
                _netSlot.IsConnected = _madiConnector.ConnectedIOCount > 0;

                if (_mappedInputIOs != null)
                {
                    _mappedInputIOs.ConfigureIODomainConnections(_madiConnector.ConnectedRoutableInputs);
                }

                if (_mappedOutputIOs != null)
                {
                    _mappedOutputIOs.ConfigureIODomainConnections(_madiConnector.ConnectedRoutableOutputs);
                }
            }
        }

        /// <summary>
        /// Renaming is needed after connector changes because MappedIdOffset depends on the
        /// connected I/O count.
        /// </summary>
        private void RefreshMappedIODomainIds()
        {
            if (_mappedInputIOs != null)
            {
                _mappedInputIOs.Values.ForEach(RenumberIODomain);
            }

            if (_mappedOutputIOs != null)
            {
                _mappedOutputIOs.Values.ForEach(RenumberIODomain);
            }
        }

        /// <summary>
        /// The index is the ForEach position, so names run upward from offset + 1 in the order the
        /// dictionary values enumerate.
        /// </summary>
        private void RenumberIODomain(Domain ioDomain, int index)
        {
            ioDomain.Name = (index + 1 + MappedIdOffset).ToString();
        }

        public void ApplyNameToNetSlot(string name)
        {
            if (_netSlot != null)
            {
                _netSlot.Name = name;
            }
        }

        /// <summary>
        /// A null map is replaced by an empty sequence, so this works before either map is built.
        /// </summary>
        private void DetachIODomains()
        {
            var allIODomains = new[]
            {
                _mappedInputIOs?.Values ?? Enumerable.Empty<Io>(),
                _mappedOutputIOs?.Values ?? Enumerable.Empty<Io>()
            };

            foreach (var domain in allIODomains.Flatten())
            {
                domain.IsConnected = false;
            }
        }

        /// <summary>
        /// For odd/even backup roles, OddEven and StrictOddEven keep the current registration,
        /// Backup drops the bulk domains, and any other scheme throws ArgumentOutOfRangeException.
        /// Every other role registers the bulk domains. Both paths do nothing when the flag already
        /// matches.
        /// </summary>
        public void AdjustRegistrationOfNetDomains()
        {
            var redundancy = _madiRedundancyProvider.Redundancy;

            if (redundancy.IsOddEvenBackup())
            {
                switch (redundancy.Scheme)
                {
                    case RedundancyScheme.OddEven:
                    case RedundancyScheme.StrictOddEven:
                        break;

                    case RedundancyScheme.Backup:
                        UnregisterBackupIODomains();
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            else
            {
                RegisterBulkIODomains();
            }
        }

        private void RegisterBulkIODomains()
        {
            if (BulkIODomainsAreRegistered)
            {
                return;
            }

            RegisterIODomains(_inputDomains);
            RegisterIODomains(_outputDomains);
            BulkIODomainsAreRegistered = true;
        }

        private void UnregisterBackupIODomains()
        {
            if (!BulkIODomainsAreRegistered)
            {
                return;
            }

            UnregisterBackupIODomains(_inputDomains);
            UnregisterBackupIODomains(_outputDomains);

            BulkIODomainsAreRegistered = false;
        }

        /// <summary>
        /// Domains are removed from the manager by their Address.
        /// </summary>
        private void UnregisterBackupIODomains(params Domain[] domains)
        {
            PriroraAssert.Assert(domains != null && domains.ForAll(d => d != null));

            var domainsManager = DomainsManager;

            if (domainsManager == null)
            {
                throw new ApplicationException("No domain manager from which to unregister I/O Net domains");
            }

            domainsManager.Deregister(domains.Select(d => d.Address).ToArray());
        }

        /// <summary>
        /// The base handling runs first, then the refresh, so removing the port disconnects every
        /// domain and refitting reconnects them according to the connector.
        /// </summary>
        protected override void HandleIsFittedChanged()
        {
            base.HandleIsFittedChanged();

            RefreshIODomainLayers();
        }

        /// <summary>
        /// Both steps run on every change, even before registration: the layer refresh returns
        /// while no slot exists, and renumbering skips maps that are still null.
        /// </summary>
        private void HandleMadiConnectorConnectedIOChanged(object madiConnector, EventArgs eventArgs)
        {
            RefreshIODomainLayers();
            RefreshMappedIODomainIds();
        }
    }
}
