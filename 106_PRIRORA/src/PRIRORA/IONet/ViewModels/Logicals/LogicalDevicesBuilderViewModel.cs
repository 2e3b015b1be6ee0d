/*
 * Collects input or output domains into signal groups, turns them into logical devices of the
 * chosen format, and asks a remote factory service to create them. AddDomains and RemoveDomains
 * route each domain to the input or output collection by its address IO style, while the shared
 * LogicalDevicesEditingStatusManager singleton records which signal kind is being edited so the
 * two kinds cannot be mixed. RequestCreateLogicalDevicesAsync snapshots the devices, clears every
 * group and then creates each device through ILogicalsFactoryService, raising CreatedLogicalDevice
 * for each one that gets an address. ClearDomainGroups and Dispose reset the shared editing
 * status.
 */
using IONet.ViewModels;
using PRIRORA.IONet.Logicals;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.IONet.Remote;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RemotingFramework;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;


namespace PRIRORA.IONet.ViewModels.Logicals
{
    public class LogicalDevicesBuilderViewModel : ViewModel
    {
        #region AcceptedFormatDisplayWrappers

        /// <summary>
        /// Formats the user may pick, each paired with a display label; the first entry is the
        /// default format and only the first two carry a short label.
        /// </summary>
        private static readonly FormatDisplayWrapper[] _acceptedFormatDisplayWrappers =
        {
            new FormatDisplayWrapper(new FormatId("Mono", 1), "M"), 
            new FormatDisplayWrapper(new FormatId("Stereo", 2), "St"), 
            new FormatDisplayWrapper(new FormatId("LCR", 3), null),
            new FormatDisplayWrapper(new FormatId("4.0", 4), null), 
            new FormatDisplayWrapper(new FormatId("5.1", 6), null), 
            new FormatDisplayWrapper(new FormatId("7.1", 8), null),
            new FormatDisplayWrapper(new FormatId("5.1.2", 8), null), 
            new FormatDisplayWrapper(new FormatId("5.1.4", 10), null), 
            new FormatDisplayWrapper(new FormatId("7.1.2", 10), null), 
            new FormatDisplayWrapper(new FormatId("7.1.4", 12), null),
            new FormatDisplayWrapper(new FormatId("4.0.4", 8), null),
        };

        #endregion

        /// <summary>
        /// Always one of the accepted format ids, because the Format setter drops anything else.
        /// </summary>
        private FormatId _format;
        private readonly ObservableCollection<SignalGroupedDomainsViewModel> _inputGroups;
        private readonly ObservableCollection<SignalGroupedDomainsViewModel> _outputGroups;
        private EventHandler<CreatedLogicalDeviceEventArgs> _createdLogicalDevice;
        private readonly ReadOnlyObservableCollection<SignalGroupedDomainsViewModel> _inputGroupsRO;
        private readonly ReadOnlyObservableCollection<SignalGroupedDomainsViewModel> _outputGroupsRO;
        private EventHandler _clearedDomainGroups;
        private ICommand _requestCreateLogicalDevicesCommand;

        public LogicalDevicesBuilderViewModel()
        {
            var defaultFormat = _acceptedFormatDisplayWrappers.First();
            _format = defaultFormat.FormatId;
            // Each backing collection is created inline and wrapped, so the read-only views
            // exposed to the UI follow every change made to the private collections.
            _inputGroupsRO = new ReadOnlyObservableCollection<SignalGroupedDomainsViewModel>(_inputGroups = new ObservableCollection<SignalGroupedDomainsViewModel>());
            _outputGroupsRO = new ReadOnlyObservableCollection<SignalGroupedDomainsViewModel>(_outputGroups = new ObservableCollection<SignalGroupedDomainsViewModel>());

            InitializeCommands();
        }

        public event EventHandler<CreatedLogicalDeviceEventArgs> CreatedLogicalDevice
        {
            add { _createdLogicalDevice += value; }
            remove { _createdLogicalDevice -= value; }
        }

        /// <summary>
        /// Raised from inside the service callback of RequestCreateLogicalDevicesAsync, once per
        /// device that received a usable address.
        /// </summary>
        private void OnCreatedLogicalDevice(LogicalDevice logicalDevice, Address address)
        {
            if (_createdLogicalDevice != null)
                _createdLogicalDevice(this, new CreatedLogicalDeviceEventArgs(logicalDevice, address));
        }

        public FormatDisplayWrapper[] AcceptedFormatDisplayWrappers =>
            _acceptedFormatDisplayWrappers;

        /// <summary>
        /// Builds a new array on each read; the Format setter reads it on every assignment.
        /// </summary>
        public FormatId[] AcceptedFormatIds => 
            _acceptedFormatDisplayWrappers.Select(wrapper => wrapper.FormatId).ToArray();

        public FormatId Format
        {
            get 
            { 
                return _format; 
            }
            set
            {
                PriroraAssert.Assert(value != null);

                // Contains compares with Equals, so a different FormatId instance with equal
                // content is accepted.
                if (!AcceptedFormatIds.Contains(value))
                {
                    // Format is ignored if not in the accepted format list.
                    return;
                }
                if (_format.Equals(value))
                {
                    return;
                }
                
                _format = value;
                OnPropertyChanged("Format");
            }
        }


        public ReadOnlyObservableCollection<SignalGroupedDomainsViewModel> InputGroups =>
            _inputGroupsRO;


        public ReadOnlyObservableCollection<SignalGroupedDomainsViewModel> OutputGroups =>
            _outputGroupsRO;
        

        /// <summary>
        /// Flattens the devices built from the input groups and the output groups, in that order,
        /// using the current Format; the asserts require a non-null sequence with no null devices.
        /// </summary>
        private System.Collections.Generic.IEnumerable<LogicalDevice> GetLogicalDevices()
        {
            // UncheckDockingPane is called with the current Format and "Logical"; its result is
            // taken as the logical devices for that collection.
            var logicalDevices = Enumerables.Flatten(new[] { _inputGroups.UncheckDockingPane(Format, "Logical"), _outputGroups.UncheckDockingPane(Format, "Logical") });
            PriroraAssert.Assert(logicalDevices != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(logicalDevices, device => device != null));
            return logicalDevices;
        }


        public ICommand RequestCreateLogicalDevicesCommand
        {
            get { return _requestCreateLogicalDevicesCommand; }
            private set { _requestCreateLogicalDevicesCommand = value; }
        }

        public void SetFormat(FormatId formatId)
        {
            PriroraAssert.Assert(formatId != null);
            Format = formatId;
        }

        /// <summary>
        /// Returns only the domains that were actually added, in input order; a domain refused by
        /// AddDomain is left out.
        /// </summary>
        public DomainViewModel[] AddDomains(System.Collections.Generic.IEnumerable<DomainViewModel> domains)
        {
            PriroraAssert.Assert(domains != null);

            return domains.Where(AddDomain).ToArray();
        }

        /// <summary>
        /// Returns only the domains that were actually removed, in input order.
        /// </summary>
        public DomainViewModel[] RemoveDomains(System.Collections.Generic.IEnumerable<DomainViewModel> domains)
        {
            PriroraAssert.Assert(domains != null);

            return domains.Where(RemoveDomain).ToArray();
        }

        /// <summary>
        /// Adds one domain to its signal group and returns whether it was added; the group is
        /// created when none exists yet for the domain.
        /// </summary>
        private bool AddDomain(DomainViewModel domain)
        {
            PriroraAssert.Assert(domain != null);
            // A domain is refused when a signal kind is already being edited and this domain's
            // Signals differ from it.
            if ((LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignals != Signals.None) &&
                (LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignals != domain.Signals))
            {
                // The view model is currently only editing input or output devices.
                // This new domain is for the opposite signal type.  Do not add it.
                return false;
            }

            var signalGrouping = GetSignalGrouping(domain);

            var signalGroup = signalGrouping.GetSignalGroupForDomain(domain);
            if (signalGroup == null)
            {
                // The new group is appended to the input or output collection chosen by IO style
                // and is kept there even if the AddDomain call below fails.
                signalGrouping.Add(signalGroup = new SignalGroupedDomainsViewModel(domain.Signals));
            }
            var returnBool = signalGroup.AddDomain(domain);
            // Only the first successful add sets the editing status, so later domains must match
            // the signal kind of that first one.
            if (returnBool && (LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignals == Signals.None))
            {
                LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignals = domain.Signals;
            }

            return returnBool;
        }

        /// <summary>
        /// Removes one domain and returns whether it was removed; a domain that has no group
        /// returns false without touching the collections.
        /// </summary>
        private bool RemoveDomain(DomainViewModel domain)
        {
            PriroraAssert.Assert(domain != null);

            var signalGrouping = GetSignalGrouping(domain);

            var signalGroup = signalGrouping.GetSignalGroupForDomain(domain);
            if (signalGroup == null)
            {
                return false;
            }

            var returnBool = signalGroup.RemoveDomain(domain);
            // Short-circuit order matters: an emptied group is dropped from its collection, and
            // the editing status is reset only when that drop leaves both collections empty.
            if ((signalGroup.Domains.Count == 0) &&
                signalGrouping.Remove(signalGroup) &&
                ((_inputGroups.Count + _outputGroups.Count) == 0))
            {
                LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignals = Signals.None;
            }
            return returnBool;
        }

        /// <summary>
        /// Input addresses map to the input groups and output addresses to the output groups; any
        /// other IO style throws ArgumentException.
        /// </summary>
        private ObservableCollection<SignalGroupedDomainsViewModel> GetSignalGrouping(DomainViewModel domain)
        {
            PriroraAssert.Assert(domain != null);
            ObservableCollection<SignalGroupedDomainsViewModel> signalGrouping;
            switch (domain.Domain.Address.IOStyle)
            {
                case RoutingAssignerArgs.IoStyle.Input:
                    signalGrouping = _inputGroups;
                    break;
                case RoutingAssignerArgs.IoStyle.Output:
                    signalGrouping = _outputGroups;
                    break;
                default:
                    throw new ArgumentException();
            }
            PriroraAssert.Assert(signalGrouping != null);

            return signalGrouping;
        }


        /// <summary>
        /// Returns null, not a Task, when there is nothing to create.
        /// </summary>
        public Task RequestCreateLogicalDevicesAsync()
        {
            // The array is taken before ClearDomainGroups, so the devices survive clearing the
            // groups they were built from.
            var logicalDevices = GetLogicalDevices().ToArray();
            if (logicalDevices.Length == 0)
            {
                return null;
            }
            ClearDomainGroups();
            return Imports.Instance.AccessServiceAsync<ILogicalsFactoryService>(
                service =>
                {
                    try
                    {
                        // The finally block clears this debug name even when CreateLogical throws
                        // partway through the loop.
                        ThreadManager.AddAndSetDebugName("LogicalDevicesBuilderViewModel.RequestCreateLogicalDevicesAsync");
                        foreach (var logicalDevice in logicalDevices)
                        {
                            var newAddress = service.CreateLogical(logicalDevice);
                            // A fully masked address is skipped, so no CreatedLogicalDevice is
                            // raised for that device.
                            if (newAddress.IsFullyMasked)
                            {
                                continue;
                            }
                            OnCreatedLogicalDevice(logicalDevice, newAddress);
                        }
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
        }

        /// <summary>
        /// Empties both collections, resets the shared editing status and then raises
        /// ClearedDomainGroups.
        /// </summary>
        public void ClearDomainGroups()
        {
            _inputGroups.Clear();
            _outputGroups.Clear();
            if ((_inputGroups.Count + _outputGroups.Count) == 0)
            {
                LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignals = Signals.None;
            }
            OnClearedDomainGroups();
        }

        public event EventHandler ClearedDomainGroups
        {
            add { _clearedDomainGroups += value; }
            remove { _clearedDomainGroups -= value; }
        }

        private void OnClearedDomainGroups()
        {
            if (_clearedDomainGroups != null)
                _clearedDomainGroups(this, System.EventArgs.Empty);
        }

        private void InitializeCommands()
        {
            RequestCreateLogicalDevicesCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = ExecuteRequestCreateLogicalDevices
            };
        }

        /// <summary>
        /// Managed cleanup runs only when disposing; base.Dispose runs in the finally block either
        /// way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!disposing)
                {
                    return;
                }
                _clearedDomainGroups = null;
                RequestCreateLogicalDevicesCommand = null;
                // The shared status is reset only when this instance still held domains, before
                // the collections are emptied.
                if ((_inputGroups.Count + _outputGroups.Count) > 0)
                {
                    LogicalDevicesEditingStatusManager.Instance.CurrentlyEditingSignals = Signals.None;
                }
                _inputGroups.Clear();
                _outputGroups.Clear();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private void ExecuteRequestCreateLogicalDevices(object parameter)
        {
            RequestCreateLogicalDevicesAsync();
        }

    }
}
