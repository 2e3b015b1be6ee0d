using System;
using PRIRORA.ConfigImportExport;
using PRIRORA.UIFramework.Assigner;
using static PRIRORA.ConfigImportExport.FormatUtilities;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class PathCollectionStatisticsManager : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// This constructor is used for constructing the backing statistics. 
        ///  It is built using only the PATHS_USED assigner.
        /// </summary>
        public PathCollectionStatisticsManager()
        {
            CollectionFormatsManagerViewModel = null;
            AddChildren(CollectionStatistics = new PathCollectionStatistics());
        }

        /// <summary>
        /// This constructor is used for constructing any non-backing counter
        ///  statistics managers. This will use the pathType to determine how to 
        ///  build and where to pull the over all statistics data from. When the 
        ///  pathType has a format, the format managers will be used to collect the 
        ///  over all statistics data, otherwise the backing manager is used.
        /// </summary>
        /// <param name="pathCollection"> Path collection this statistics manager is </param>
        /// <param name="backingStatisticsManager"> Backing statistics manager, used if no format exists</param>
        public PathCollectionStatisticsManager(PathCollectionViewModel pathCollection, 
            PathCollectionStatisticsManager backingStatisticsManager)
        {
            // if the path type has a format, we will use the formats manager, otherwise use
            // the regular counter.
            if (pathCollection.PathsType.HasFormat)
            {
                CollectionStatistics = null;
                CollectionFormatsManagerViewModel = new FormatsManagerViewModel(pathCollection.PathsType);
                CollectionFormatsManagerViewModel.FormatCounterChanged += OnStatisticsCounterChanged;
            }
            else
            {
                CollectionFormatsManagerViewModel = null;
                // Added as a child so LoadInScope reaches it; the formats manager is not a child
                // and is never loaded in scope.
                AddChildren(CollectionStatistics = 
                    new PathCollectionStatistics(backingStatisticsManager.CollectionStatistics));
                CollectionStatistics.CounterChanged += OnStatisticsCounterChanged;
            }
        }

        public FormatsManagerViewModel CollectionFormatsManagerViewModel { get; set; }
        public PathCollectionStatistics CollectionStatistics { get; set; }

        void OnStatisticsCounterChanged(object sender, EventArgs e)
        {
            // Called when the counter(s) are updated
            OnCounterChanged(sender, e);
        }

        public void LoadInScope(AssignerScope scope)
        {
            LoadAllScopedChildren(scope);
        }

        /// <summary>
        /// Raises a change for the formats manager property so bindings re-read the derived path
        /// totals.
        /// </summary>
        public void UpdateTotalPathsInUseCounters()
        {
            OnPropertyChanged(nameof(CollectionFormatsManagerViewModel));
        }

        public event EventHandler CounterChanged;
        protected virtual void OnCounterChanged(object sender, EventArgs e)
        {
            EventHandler handler = CounterChanged;
            handler?.Invoke(sender, e);
        }
    }
}
