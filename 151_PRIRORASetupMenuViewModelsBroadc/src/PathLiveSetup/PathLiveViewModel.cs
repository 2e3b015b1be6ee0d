/*
 * Base for path-live settings under a given assigner regularity. The constructor creates seven
 * single controls and four lists of three per-transmission-mode controls, all registered as
 * children, while subclasses supply the source tags, source paths and destination buses. Loading
 * runs in order: it first loads scoped children, then builds each single control under its
 * property name, then builds the per-mode controls on a cloned scope whose Index is stepped once
 * per mode.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup
{
    public abstract class PathLiveViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// One entry per transmission mode; each Inhibit list below is sized by it.
        /// </summary>
        protected const int TransmissionModes = 3;

        protected PathLiveViewModel(AssignerRegularity regularity,
            TaggingContextViewModel taggingContextViewModel)
        {
            // Set before any children are added, so subclass constructors, which run after this
            // one, can already read the regularity and context.
            AssignerRegularity = regularity;
            TaggingContextViewModel = taggingContextViewModel;
            AddChildren(
                SourceInputRouteInhibit = new LedSwitchAssignerControlViewModel(),
                PathLive = new LedAssignerControlViewModel(),
                PathLiveTest = new LedSwitchAssignerControlViewModel(),
                TransmissionModeOff = new LedSwitchAssignerControlViewModel(),
                TransmissionModeRehearse = new LedSwitchAssignerControlViewModel(),
                TransmissionModeOnAir = new LedSwitchAssignerControlViewModel(),
                InihibitRoutingChanges = new BoolAssignerControlViewModel());
            // The lambda creates a new instance on each call, so the three mode entries are
            // distinct controls.
            AddChildren(InhibitToneToPathInput = Enumerable
                .Range(1, TransmissionModes).Select(_ => new LedSwitchAssignerControlViewModel()).BuildReadOnlyObservableCollection());
            AddChildren(InhibitBusTone = Enumerable.Range(1, TransmissionModes).Select(_ => new LedSwitchAssignerControlViewModel())
                .BuildReadOnlyObservableCollection());
            AddChildren(InhibitBusIdent = Enumerable.Range(1, TransmissionModes).Select(_ => new LedSwitchAssignerControlViewModel())
                .BuildReadOnlyObservableCollection());
            AddChildren(InhibitBusTalkback = Enumerable.Range(1, TransmissionModes).Select(_ => new LedSwitchAssignerControlViewModel()).BuildReadOnlyObservableCollection());
        }

        protected TaggingContextViewModel TaggingContextViewModel { get; set; }

        protected AssignerRegularity AssignerRegularity { get; set; }

        public LedSwitchAssignerControlViewModel SourceInputRouteInhibit { get; private set; }

        public LedAssignerControlViewModel PathLive { get; private set; }

        public LedSwitchAssignerControlViewModel PathLiveTest { get; private set; }

        public LedSwitchAssignerControlViewModel TransmissionModeOff { get; private set; }

        public LedSwitchAssignerControlViewModel TransmissionModeRehearse { get; private set; }

        public LedSwitchAssignerControlViewModel TransmissionModeOnAir { get; private set; }

        public ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> InhibitToneToPathInput { get; private set; }

        public ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> InhibitBusTone { get; private set; }

        public ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> InhibitBusIdent { get; private set; }

        public ReadOnlyObservableCollection<LedSwitchAssignerControlViewModel> InhibitBusTalkback { get; private set; }

        public BoolAssignerControlViewModel InihibitRoutingChanges { get; private set; }

        /// <summary>
        /// Subclasses create these three; this constructor does not, so they stay null until the
        /// subclass constructor assigns them.
        /// </summary>
        public abstract PathLiveTriggersViewModel SourcePaths { get; protected set; }

        public abstract PathLiveBussesViewModel DestPaths { get; protected set; }

        public abstract PathLiveTriggerTagsViewModel SourceTags { get; protected set; }

        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
            // Maps each control instance to its property name; nameof keeps the names in step with
            // renamed properties.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { SourceInputRouteInhibit, nameof(SourceInputRouteInhibit) },
                { PathLive, nameof(PathLive) },
                { PathLiveTest, nameof(PathLiveTest) },
                { TransmissionModeOff, nameof(TransmissionModeOff) },
                { TransmissionModeRehearse, nameof(TransmissionModeRehearse) },
                { TransmissionModeOnAir, nameof(TransmissionModeOnAir) },
                { InihibitRoutingChanges, nameof(InihibitRoutingChanges) }
            });
            // Index is stepped on a clone rather than on the incoming scope.
            var extendedScope = (AssignerScope)assignerScope.Clone();
            // The bound equals TransmissionModes, and every list holds exactly that many entries,
            // so i runs 0 to 2 without going out of range.
            for (var i = 0; i < 3; i++)
            {
                // Incremented before building, so a clone starting at Index 0 builds the modes at
                // Index 1, 2 and 3, pairing entry i with Index i + 1.
                extendedScope.Index++;
                // Each list uses one name for all three modes; only the Index tells the builds
                // apart.
                extendedScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { InhibitToneToPathInput[i], nameof(PathLiveViewModel.InhibitToneToPathInput) },
                    { InhibitBusTone[i], nameof(PathLiveViewModel.InhibitBusTone) },
                    { InhibitBusIdent[i], nameof(PathLiveViewModel.InhibitBusIdent) },
                    { InhibitBusTalkback[i], nameof(PathLiveViewModel.InhibitBusTalkback) }
                });
            }
        }
    }
}
