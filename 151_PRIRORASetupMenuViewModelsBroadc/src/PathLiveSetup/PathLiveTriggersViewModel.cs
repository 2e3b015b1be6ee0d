/*
 * Holds the trigger path assignments: one RegularityRegularAssignmentsViewModel with four slots
 * for the given regularity, loaded under a "TriggerPath." scope prefix, after which
 * PathLabelsMonitor is asked to monitor the Mfx and Main path-live regularities.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.UIFramework.Assigner;
using PathLabelsMonitor = PRIRORA.DisplayUtils.PathLabelsMonitor;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.PathLiveSetup
{
    public class PathLiveTriggersViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public PathLiveTriggersViewModel(AssignerRegularity regularity)
        {
            AddChildren(
                TriggerPaths =
                    new RegularityRegularAssignmentsViewModel(regularity, NumberOfSlots, true));
        }

        /// <summary>
        /// A static array shared by all instances and passed to PathLabelsMonitor on every
        /// LoadInScope.
        /// </summary>
        private static readonly AssignerRegularity[] ListRegularities = new[]
        {
            AssignerRegularity.PathLiveMfx,
            AssignerRegularity.PathLiveMain,
        };

        public int NumberOfSlots
        {
            get { return 4; }
        }

        private RegularityRegularAssignmentsViewModel triggerPaths;

        public RegularityRegularAssignmentsViewModel TriggerPaths
        {
            get { return triggerPaths; }
            private set { triggerPaths = value; }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            var scopeDescriptor = assignerScope.Extend("TriggerPath.");
            LoadAllScopedChildren(scopeDescriptor);
            // This runs after the children are loaded, on every call, so repeated loads ask again
            // for the same two regularities.
            PathLabelsMonitor.MonitorRegularities(ListRegularities);
        }
    }
}
