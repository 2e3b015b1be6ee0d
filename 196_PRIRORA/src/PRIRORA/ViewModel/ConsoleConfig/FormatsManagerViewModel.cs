/*
 * Keeps one PathCollectionStatistics per name in FormatUtilities.FormatNamesList, re-raises each
 * one's CounterChanged as FormatCounterChanged, and sums their counters on demand. Master totals
 * count each format instance once, while slave totals weight each format by its
 * FormatId.NumComponents. The slave-path limit is read from PathTypeDetailsViewModel at
 * construction and refreshed through its MaximumPathSlavesAllowedChanged event, which also raises
 * a property change for the limit flag. None of the count properties is cached; each read walks
 * every format again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ConfigImportExport;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    using static ConsoleConfigurationUtils;

    // This class is responsible for managing and aggregating all the Format counters
    public class FormatsManagerViewModel : PRIRORA.UIFramework.ViewModel
    {
        /// <summary>
        /// Statistics are added in FormatNamesList order, so if two names map to the same FormatId,
        /// GetStatisticsByFormatId only ever finds the first one added.
        /// </summary>
        public FormatsManagerViewModel(PathTypeDetailsViewModel pathTypeDetails)
        {
            pathTypeDetailsViewModel = pathTypeDetails;
            maximumSlavePaths = pathTypeDetails.MaximumPathSlavesAllowed;
            pathTypeDetails.MaximumPathSlavesAllowedChanged += CheckMaximumPathSlaves;
            foreach (var name in FormatUtilities.FormatNamesList)
            {
                // create statistics and attached the handler to it:
                var statistics = new PathCollectionStatistics(name);
                statistics.CounterChanged += OnSingleFormatCounterChanged;
                FormatsStatistics.Add(statistics);
            }
        }

        /// <summary>
        /// Returns the backing list itself, not a copy, so callers that add or remove items change
        /// what every total and lookup sees.
        /// </summary>
        public List<PathCollectionStatistics> FormatsStatistics => formatCounters;

        public int TotalMasterPathCount
            => GetTotalPathsByCounterType(CounterType.Total, false);
        public int PreMasterPathCount
            => GetTotalPathsByCounterType(CounterType.Pre, false);
        public int PostMasterPathCount
            => GetTotalPathsByCounterType(CounterType.Post, false);

        /// <summary>
        /// A format with NumComponents 2 and TotalInstancesCounter 3 adds 6 here but only 3 to
        /// TotalMasterPathCount.
        /// </summary>
        public int TotalSlavePathCount
            => GetTotalPathsByCounterType(CounterType.Total, true);

        public int PreSlavePathCount
            => GetTotalPathsByCounterType(CounterType.Pre, true);

        public int PostSlavePathCount
            => GetTotalPathsByCounterType(CounterType.Post, true);

        /// <summary>
        /// The limit is read at construction and refreshed on each MaximumPathSlavesAllowedChanged
        /// event.
        /// </summary>
        public bool TotalSlavePathCountMatchesOrExceedsLimit
            => TotalSlavePathCount >= maximumSlavePaths;

        /// <summary>
        /// Used here only to log a negative sum before it is clamped in GetTotalPathsByCounterType.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource(
            typeof(FormatsManagerViewModel).Name);

        // Handler for the event raised when the maximum allowed slave path count is changed
        void CheckMaximumPathSlaves(object sender, EventArgs e)
        {
            // The new limit is read back from the view model rather than taken from the event
            // arguments.
            maximumSlavePaths = pathTypeDetailsViewModel.MaximumPathSlavesAllowed;
            OnPropertyChanged("TotalSlavePathCountMatchesOrExceedsLimit");
        }

        /// <summary>
        /// The sender passed on is the individual PathCollectionStatistics that changed, not this
        /// manager, so subscribers can tell which format moved.
        /// </summary>
        void OnSingleFormatCounterChanged(object sender, EventArgs e)
        {
            OnFormatCounterChanged(sender, e);
        }

        public PathCollectionStatistics GetStatisticsByFormatId(FormatId id)
        {
            // Returns null when no statistics carry that id; GetStatisticsByFormatName turns that
            // null into an exception.
            return FormatsStatistics.FirstOrDefault(c => c.FormatId.Equals(id));
        }

        public PathCollectionStatistics GetStatisticsByFormatName(FormatName name)
        {
            var formatId = FormatUtilities.GetFormatId(name);

            var stats = GetStatisticsByFormatId(formatId);
            // A name whose id has no statistics throws a plain Exception instead of returning
            // null.
            if (stats == null)
                throw new Exception(nameof(FormatsManagerViewModel) + ": Unknown FormatName \"" + name + "\"");

            return stats;
        }

        public int GetTotalPathsByCounterType( CounterType counterType, bool countSlavePaths)
        {
            int paths = 0;
            foreach (var counters in FormatsStatistics)
            {
                // Slave paths scale with the format's component count; master paths count each
                // instance once.
                int multiplier = countSlavePaths ? counters.FormatId.NumComponents : 1;
                // A counter type outside these three cases adds nothing, so the method returns 0
                // for it.
                switch (counterType)
                {
                    case CounterType.Total:
                        paths += (counters.TotalInstancesCounter * multiplier);
                        break;
                    case CounterType.Pre:
                        paths += (counters.PreInstancesCounter * multiplier);
                        break;
                    case CounterType.Post:
                        paths += (counters.PostInstancesCounter * multiplier);
                        break;
                }
            }

            // A negative sum is logged and reported as 0; for example, counters of -2 and 1 sum to
            // -1 and the method returns 0.
            if (paths < 0)
            {
                Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, 
                    $"GetTotalPathsByCounterType tried to return negative stats total {paths} for {counterType}");
                paths = 0;
            }
            return paths;
        }

        public void ClearStatistics()
        {
            // Each ClearCounters call raises property changes for all three counters of that
            // format.
            foreach (var format in FormatsStatistics)
            {
                format.ClearCounters();
            }
        }

        public event EventHandler FormatCounterChanged;
        protected virtual void OnFormatCounterChanged(object sender, EventArgs e)
        {
            EventHandler handler = FormatCounterChanged;
            // Sender and arguments are forwarded unchanged, so the original
            // PathCollectionStatistics and its IntListValueEventArgs reach subscribers.
            handler?.Invoke(sender, e);
        }

        private int maximumSlavePaths;
        PathTypeDetailsViewModel pathTypeDetailsViewModel;

        private readonly List<PathCollectionStatistics> formatCounters = new List<PathCollectionStatistics>();
    }
}
