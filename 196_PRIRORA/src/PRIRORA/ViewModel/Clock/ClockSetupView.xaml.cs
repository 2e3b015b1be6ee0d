/*
 * Derives the clock page's status flags from three child view models: the main requested source,
 * the fallback requested source and the achieved source. The constructor creates the children,
 * subscribes to their change events and computes the flags once. Each later event recomputes
 * ReclockEnabled, SyncedToFallback and Unsynced from the selections the children return from
 * GetCurrentSyncSource. A change to the main request also stops the fallback from offering that
 * same source, and decides whether a fallback may be chosen at all. LoadInScope binds the two LED
 * controls to hardware functions and then passes the scope on to the scoped children.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Clock

{
    public class ClockSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private bool reclockEnabled;

        private bool syncedToFallback;
        private bool unsynced;
        private bool fallbackSelectionEnabled;
        private LedAssignerControlViewModel dspConnected;
        private readonly RequestedSyncSourceViewModel requestedSyncSourceViewModel;

        private readonly RequestedSyncSourceViewModel requestedFallbackSyncSourceViewModel;
        private readonly AchievedSyncSourceViewModel achievedSyncSourceViewModel;

        private readonly LedSwitchAssignerControlViewModel reclockLed;

        /// <summary>
        /// Port count taken from the DanteChannel regular count. RequestedSyncSourceViewModel uses
        /// the same count to size its per-port MADI-over-Blacklight controls.
        /// </summary>
        private readonly int numberOfBlacklightPorts;

        public ClockSetupViewModel()
        {
            numberOfBlacklightPorts = AssignerRegularityHelper.NumRegulars(AssignerRegularity.DanteChannel);
            // The "Fallback" prefix makes the second requested-source child build and assign its
            // controls under ids that differ from the main child's, so the two never share a
            // control.
            AddChildren(new UIFramework.ViewModel[]
            {
                requestedSyncSourceViewModel = new RequestedSyncSourceViewModel(),
                requestedFallbackSyncSourceViewModel = new RequestedSyncSourceViewModel("Fallback"),
                achievedSyncSourceViewModel = new AchievedSyncSourceViewModel(),
                DspConnected = new LedAssignerControlViewModel(),
                reclockLed = new LedSwitchAssignerControlViewModel(),
            });

            // Subscribes through the properties rather than the fields; the children are already
            // assigned by the array initializer above, so none is null here.
            AchievedSyncSourceViewModel.AchievedSettingsChanged += ClockSetupViewModel_AchievedSettingsChanged;
            RequestedSyncSourceViewModel.RequestedSettingsChanged += ClockSetupViewModel_RequestedSettingsChanged;
            // A fallback change goes to the handler that only recomputes the flags. The
            // unavailable-source list and FallbackSelectionEnabled depend only on the main
            // request, so they are not touched here.
            RequestedFallbackSyncSourceViewModel.RequestedSettingsChanged += ClockSetupViewModel_AchievedSettingsChanged;

            // Sets the flags for the starting state, because no change event has fired yet.
            UpdateReclock();
        }

        public RequestedSyncSourceViewModel RequestedSyncSourceViewModel
        {
            get { return requestedSyncSourceViewModel; }
        }

        public RequestedSyncSourceViewModel RequestedFallbackSyncSourceViewModel
        {
            get
            {
                return requestedFallbackSyncSourceViewModel;
            }
        }

        public AchievedSyncSourceViewModel AchievedSyncSourceViewModel
        {
            get { return achievedSyncSourceViewModel; }
        }

        public LedSwitchAssignerControlViewModel Reclock
        {
            get { return reclockLed; }
        }

        public bool ReclockEnabled
        {
            get { return reclockEnabled; }
            set
            {
                reclockEnabled = value;
                OnPropertyChanged("ReclockEnabled");
            }
        }

        public bool SyncedToFallback
        {
            get { return syncedToFallback; }
            set
            {
                syncedToFallback = value;
                OnPropertyChanged("SyncedToFallback");
            }
        }

        public bool Unsynced
        {
            get { return unsynced; }
            set
            {
                unsynced = value;
                OnPropertyChanged("Unsynced");
            }
        }

        public bool FallbackSelectionEnabled
        {
            get { return fallbackSelectionEnabled; }
            set
            {
                fallbackSelectionEnabled = value;
                OnPropertyChanged("FallbackSelectionEnabled");
            }
        }

        public LedAssignerControlViewModel DspConnected
        {
            get { return dspConnected; }
            set
            {
                dspConnected = value;
            }
        }

        public int NumberOfBlacklightPorts
        {
            get
            {
                return numberOfBlacklightPorts;
            }
        }

        private void ClockSetupViewModel_AchievedSettingsChanged(object sender, EventArgs e)
        {
            UpdateReclock();
        }

        private void ClockSetupViewModel_RequestedSettingsChanged(object sender, EventArgs e)
        {
            UpdateReclock();
            // The fallback may not offer the source the main request already holds. The array
            // always has exactly one element, and that element is null when the main request is
            // MadiOverBlacklight with a port outside 1..count.
            RequestedFallbackSyncSourceViewModel.UnavailabeSyncSources = new SyncSourceSelection[]
            {
                RequestedSyncSourceViewModel.GetCurrentSyncSource()
            };
            // A fallback can only be selected when the main source is neither Internal nor
            // Fallback. For example, a main request of Internal leaves FallbackSelectionEnabled
            // false.
            FallbackSelectionEnabled = (RequestedSyncSourceViewModel.SyncSource.Value != SyncSource.Internal && RequestedSyncSourceViewModel.SyncSource.Value != SyncSource.Fallback);
        }

        private void UpdateReclock()
        {
            SyncSourceSelection requestedSyncSource = RequestedSyncSourceViewModel.GetCurrentSyncSource();
            SyncSourceSelection requestedFallbackSyncSource = RequestedFallbackSyncSourceViewModel.GetCurrentSyncSource();
            SyncSourceSelection achievedSyncSource = AchievedSyncSourceViewModel.GetCurrentSyncSource();

            // Reclock is offered when the request and the achieved source are both known and
            // differ, for example MADI 3 requested while MADI 2 is achieved. A null on either side
            // leaves it false.
            ReclockEnabled = requestedSyncSource != null && achievedSyncSource != null && !requestedSyncSource.Equals(achievedSyncSource);
            // True when the achieved source equals the fallback request, meaning the device has
            // ended up on its fallback.
            SyncedToFallback = requestedFallbackSyncSource != null && achievedSyncSource != null && requestedFallbackSyncSource.Equals(achievedSyncSource);
            // Unsynced needs both requests to be known and the achieved source to match neither of
            // them.
            Unsynced = requestedSyncSource != null && requestedFallbackSyncSource != null && !requestedSyncSource.Equals(achievedSyncSource) && !requestedFallbackSyncSource.Equals(achievedSyncSource);
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each control is built in the scope under its id before it is assigned to its
            // hardware function. The children are loaded last, after both LEDs are bound.
            DspConnected.BuildAssignerControl(assignerScope, "DspConnected");
            Reclock.BuildAssignerControl(assignerScope, "Reclock");

            DspConnected.AssignControlToFunction(new NetworkFunctionId(new FunctionId("MainDspConnected", AssignerRegularity.None, 0, 0), AssignerFunctionLocation.Hardware));
            Reclock.AssignControlToFunction(new NetworkFunctionId(new FunctionId("Reclock", AssignerRegularity.None, 0, 0), AssignerFunctionLocation.Hardware));

            LoadAllScopedChildren(assignerScope);
        }
    }
}
