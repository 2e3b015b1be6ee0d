/*
 * Selects, for one path collection, the per-format statistics that match a given list of formats
 * and publishes them as CurrentPathTypeCounters for binding. The formats manager is captured once
 * at construction; when the path type has no format it is null, and every call publishes an empty
 * list.
 */
using System.Collections.Generic;
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    public class PathTypeFormatsCounterStatsViewModel : PRIRORA.UIFramework.ViewModel
    {
        private List<PathCollectionStatistics> currentCounters;

        public PathTypeFormatsCounterStatsViewModel(PathCollectionViewModel pathCollectionViewModel)
        {
            this.pathCollectionViewModel = pathCollectionViewModel;
            this.formatsManagerViewModel = pathCollectionViewModel.StatisticsManager.CollectionFormatsManagerViewModel;
            currentCounters = new List<PathCollectionStatistics>();
        }
        

        public List<PathCollectionStatistics> CurrentPathTypeCounters
        {
            get => currentCounters;
            set
            {
                currentCounters = value;
                OnPropertyChanged("CurrentPathTypeCounters");
            }
        }

        public void SetCountersFromFormatDataList(IEnumerable<FormatNameAndIdData> formatDataList)
        {
            // A new list is built and assigned on each call, so CurrentPathTypeCounters raises a
            // property change even when the selected statistics are the same.
            List<PathCollectionStatistics> counters = new List<PathCollectionStatistics>();
            foreach (var format in formatDataList)
            {
                if (PathTypeHasFormat)
                {
                    // The format id comes from the supplied data and is matched against the
                    // manager's statistics by FormatId.
                    PathCollectionStatistics stats =
                        pathCollectionViewModel.StatisticsManager.CollectionFormatsManagerViewModel.GetStatisticsByFormatId(
                            format.IdFromFormatName);
                    // Formats with no matching statistics are skipped; a format that appears twice
                    // in the input adds the same statistics object twice.
                    if (stats != null)
                        counters.Add(stats);
                }
            }
            CurrentPathTypeCounters = counters;
        }
    
        /// <summary>
        /// True only when a formats manager existed at construction; later changes to the
        /// statistics manager are not seen.
        /// </summary>
        private bool PathTypeHasFormat => formatsManagerViewModel != null;

        private readonly PathCollectionViewModel pathCollectionViewModel;
        private readonly FormatsManagerViewModel formatsManagerViewModel;
    }
}
