/*
 * Turns a list of entered route numbers into a sorted list of routed feeds by looking each one up
 * in a path-number map. The map comes from the shared map viewer for this bus regularity. The
 * result is rebuilt whenever either the map or the entered list changes, and the rebuild replaces
 * RoutedFeeds wholesale so bindings are notified. LoadInScope binds the two child controls to
 * assigner names prefixed by the regularity.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    public class PathBusFeedListViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private PathNumMapViewerControl _mapViewer;
        /// <summary>
        /// Indexed by entered route number; each entry holds the mapped feed number, and -1 marks a
        /// number with no feed.
        /// </summary>
        private IReadOnlyList<int> _routeMapping;

        public AssignerRegularity BusRegularity { get; private set; }
        public IntListViewModel ServerInRegulars { get; private set; }
        public LedAssignerControlViewModel RoutesSubtractively { get; private set; }

        public List<RoutedBusRegular> RoutedFeeds
        {
            get { return _routedFeeds; }
            private set
            {
                _routedFeeds = value;
                OnPropertyChanged("RoutedFeeds");
            }
        }

        private List<RoutedBusRegular> _routedFeeds;

        public PathBusFeedListViewModel(AssignerRegularity regularity)
        {
            BusRegularity = regularity;
            AddChildren(ServerInRegulars = new IntListViewModel(),
                        RoutesSubtractively = new LedAssignerControlViewModel());

            SetupEventHandlers();
        }

        private void SetupEventHandlers()
        {
            // Must run after the children exist, because it subscribes to ServerInRegulars.
            _mapViewer = PathNumMapViewer.TheViewer.GetMapViewerControl(BusRegularity);
            _mapViewer.ValueChanged += OnPathMapValueChanged;
            ServerInRegulars.IntListDisplayListChanged += OnIntListValueChanged;
            // Seeds _routeMapping and RoutedFeeds right away, so UpdateRoutes never sees a null
            // mapping when the list event fires later.
            OnPathMapValueChanged(null, null);
        }

        private void OnPathMapValueChanged(object sender, System.EventArgs e)
        {
            _routeMapping = _mapViewer.DisplayNumbers;
            UpdateRoutes();
        }

        private void OnIntListValueChanged(object sender, System.EventArgs e)
        {
            UpdateRoutes();
        }

        private void UpdateRoutes()
        {
            // The sorted dictionary orders feeds by mapped number, whatever order the entries were
            // typed in. A second entry that maps to the same number makes Add throw
            // ArgumentException.
            var sortedFeeds = new SortedDictionary<int, RoutedBusRegular>();
            if (ServerInRegulars.Any)
            {
                // Add to routing if this feed actually exists
                foreach (int routeId in ServerInRegulars.IntListDisplayList)
                {
                    // Entries that are out of range or map to -1 are skipped. For example, with
                    // mapping [5, -1, 3] and entries {2, 0, 1, 9}, the result is feeds 3 and 5.
                    if (routeId >= 0 && routeId < _routeMapping.Count && _routeMapping[routeId] != -1)
                    {
                        // The LED state is copied at rebuild time; only map or list changes
                        // trigger a rebuild here.
                        sortedFeeds.Add(_routeMapping[routeId],
                            new RoutedBusRegular(_routeMapping[routeId], RoutesSubtractively.BoolLedState));
                    }
                }
            }

            // Assigning a new list goes through the setter, which raises "RoutedFeeds".
            RoutedFeeds = sortedFeeds.Values.ToList();
        }

        #region ILoadsInAssignerScope Members

        public void LoadInScope(AssignerScope assignerScope)
        {
            Dictionary<IBuildsAssignerControl, string> assignerMap;

            if (BusRegularity == AssignerRegularity.StudioMonitorOutputs)
            {
                assignerMap = new Dictionary<IBuildsAssignerControl, string>
                {
                    {ServerInRegulars, "InRegulars"},
                    {RoutesSubtractively, "RoutesSubtractively"}
                };
            }
            else
            {
                assignerMap = new Dictionary<IBuildsAssignerControl, string>
                {
                    {ServerInRegulars, "InRegulars"},
                    {RoutesSubtractively, "RoutesSubtractively"}
                };
            }

            // Control names get the regularity name and a dot as a prefix, e.g.
            // "StudioMonitorOutputs.InRegulars". The extended scope is disposed once the controls
            // are built.
            using (var busScope = assignerScope.Extend(BusRegularity.ToString() + "."))
            {
                busScope.BuildAssignerControls(assignerMap);
            }
        }

        #endregion
    }
}
