/*
 * Holds the controls for one bus send: a per-bus-levels LED, seven selectable real-valued
 * parameters and a path-number label, plus a feed-point list passed in by the caller. The
 * constructor creates the controls and registers them as children. LoadInScope later binds each
 * control to a name under a "BusSend." prefix added to the caller's scope. The feed-point list is
 * only stored and exposed; it is neither added as a child nor named here.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using System.Collections.Generic;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class BusSettingsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Supplied by the caller and kept as given; FeedPoints returns this same instance.
        /// </summary>
        private readonly RouteFeedListViewModel feedPoints;

        public BusSettingsViewModel(RouteFeedListViewModel feedPointsViewModel)
        {
            feedPoints = feedPointsViewModel;
            // Only these nine controls become children, and the feed-point list is left out.
            AddChildren(new UIFramework.ViewModel[]
            {
                HasPerBusLevels = new LedAssignerControlViewModel(),

                Level = new SelectableRealAssignerControlData(),
                Pan = new SelectableRealAssignerControlData(),
                Width = new SelectableRealAssignerControlData(),
                Divergence = new SelectableRealAssignerControlData(),
                PanFrontRear = new SelectableRealAssignerControlData(),
                Depth = new SelectableRealAssignerControlData(),
                SubGain = new SelectableRealAssignerControlData(),
                
                PathNumber = new LabelDisplayViewModel(),
            });
        }
        
        public LedAssignerControlViewModel HasPerBusLevels { get; private set; }

        public SelectableRealAssignerControlData Level { get; private set; }
        public SelectableRealAssignerControlData Pan { get; private set; }
        public SelectableRealAssignerControlData Width { get; private set; }
        public SelectableRealAssignerControlData Divergence { get; private set; }
        public SelectableRealAssignerControlData PanFrontRear { get; private set; }
        public SelectableRealAssignerControlData Depth { get; private set; }
        public SelectableRealAssignerControlData SubGain { get; private set; }

        public LabelDisplayViewModel PathNumber { get; private set; }
        
        public RouteFeedListViewModel FeedPoints { get { return feedPoints; } }

        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var parentAssignerScope = assignerScope.Extend("BusSend."))
            {
                // PanFrontRear is registered as "PanFR", while every other name matches its
                // property. No Index is set here, so the caller's index is kept, and
                // LoadAllScopedChildren is not called before the controls are built.
                Extensions.BuildAssignerControls(parentAssignerScope, new Dictionary<IBuildsAssignerControl, string>()
                {
                    { HasPerBusLevels, "HasPerBusLevels" },
                    { Level, "Level" },
                    { Pan, "Pan" },
                    { Width, "Width" },
                    { Divergence, "Divergence" },
                    { PanFrontRear, "PanFR" },
                    { Depth, "Depth" },
                    { SubGain, "SubGain" },
                    
                    { PathNumber, "PathNumber" }
                });
            }
        }
    }
}
