using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;

using PRIRORA.IONet;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.Routing.ViewModels.XyRouting;

namespace PRIRORA.Routing.ViewModels.XyRouting
{
    /// <summary>
    /// Contains static helpers related to label display.
    /// </summary>
    public static class LabelHelpers
    {
        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("LabelHelpers", SourceLevels.Warning);

        /// <summary>
        /// Attaches components to display labels.
        /// 
        /// The output is a combination of the routing query results and the labels given. 
        /// </summary>
        /// <param name="ioLabels">The value, as obtained from the router.</param>
        /// <param name="queryResults">The precise routing.</param>
        /// <returns>A modified collection display labels.</returns>
        public static ObservableCollection<string> AttachComponentsToDisplayLabels(
            IEnumerable<string> ioLabels, IEnumerable<RoutingQueryResultViewModel> queryResults)
        {
            var useSlot = false;
            PriroraAssert.Assert(ioLabels != null);
            PriroraAssert.Assert(queryResults != null);
            var ioLabelsEnumerable = ioLabels.ToArray();
            var queryResultsEnumerable = queryResults.ToArray();
            if (ioLabelsEnumerable.Length == queryResultsEnumerable.Length)
            {
                return new ObservableCollection<string>(ioLabelsEnumerable);
            }

            PriroraAssert.Assert(queryResultsEnumerable.All(q => q != null));
            useSlot = GetUseSlot(queryResultsEnumerable.Select(q => q.LeastNestedWrappedQueryResult.Address));
            var slotsAndActivities =
                queryResultsEnumerable
                .GroupBy(q => useSlot ? q.LeastNestedWrappedQueryResult.Address.IOIndex : q.LeastNestedWrappedQueryResult.Address.Slot)
                .Select(q => new Tuple<ushort, IEnumerable<string>>(q.Key, q.Select(x => x.Label)))
                .ToArray();

            return PublishQueue(ioLabelsEnumerable, slotsAndActivities);
        }

        /// <summary>
        /// Attaches components to display labels.
        /// </summary>
        /// <param name="sourceAddresses">The source addresses.
        /// 
        /// These addresses are used to fetch the relevant query results. 
        /// </param>
        /// <param name="labels">The labels.</param>
        /// <param name="routingQueryResults">The query result.</param>
        public static ObservableCollection<string> AttachComponentsToDisplayLabels(
            IEnumerable<Address> sourceAddresses, IEnumerable<string> labels,
            IEnumerable<RoutingQueryResultViewModel> routingQueryResults)
        {
            var useSlot = false;
            PriroraAssert.Assert(sourceAddresses != null);
            PriroraAssert.Assert(labels != null);
            PriroraAssert.Assert(routingQueryResults != null);
            var queryResultsEnumerable = routingQueryResults.ToArray();
            var addressesEnumerable = sourceAddresses.ToArray();
            var labelsEnumerable = labels.ToArray();

            if (addressesEnumerable.Length == labelsEnumerable.Length)
            {
                return new ObservableCollection<string>(labelsEnumerable);
            }

            useSlot = GetUseSlot(addressesEnumerable);

            var slotsAndActivities =
                addressesEnumerable
                .GroupBy(m => useSlot ? m.IOIndex : m.Slot)
                .Select(
                    m => new Tuple<ushort, IEnumerable<string>>(
                        m.Key, 
                        labels = m.Select(n => ResolveTreeNode(n, queryResultsEnumerable))))
                .ToArray();

            return PublishQueue(labelsEnumerable, slotsAndActivities);
        }

        private static bool GetUseSlot(IEnumerable<Address> addresses)
        {
            var useSlot = addresses.Select(n => n.Slot).Distinct().Count() == 1;
            return useSlot;
        }

        /// <summary>
        /// Resolves the tree node.
        /// </summary>
        /// <param name="sourceAddress">The source address.</param>
        /// <param name="routingQueryResultViewModels">The routing query results.</param>
        private static string ResolveTreeNode(
            Address sourceAddress,
            IEnumerable<RoutingQueryResultViewModel> routingQueryResultViewModels)
        {
            return routingQueryResultViewModels.Select(m => m.WrappedQueryResults.First()).FirstOrDefault(m => m.Address.Equals(sourceAddress))
                ?.DisplayName;
        }

        /// <summary>
        /// Publishes the queue.
        /// </summary>
        /// <param name="labelsAsArray">The labels as array.</param>
        /// <param name="slotsAndActivitiesAsArray">The slots and activities as array.</param>
        /// <returns>A joined labeled string, <paramref name="labelsAsArray"/> with <paramref name="slotsAndActivitiesAsArray"/>.</returns>
        private static ObservableCollection<string> PublishQueue
            (string[] labelsAsArray, Tuple<ushort, IEnumerable<string>>[] slotsAndActivitiesAsArray)
        {
            if (labelsAsArray.Length != slotsAndActivitiesAsArray.Length)
            {
                TraceSource.TraceEvent(TraceEventType.Warning,0, "Label parameters do not match.");
                return new ObservableCollection<string>(labelsAsArray);
            }

            var displayLabels = new List<string>();

            var labelIndex = 0;
            foreach (var slotAndActivity in slotsAndActivitiesAsArray)
            {
                foreach (var activity in slotAndActivity.Item2)
                {
                    if (activity == null)
                    {
                        displayLabels.Add(labelsAsArray[labelIndex]);
                    }
                    else
                    {
                        var displayLabel = labelsAsArray[labelIndex];

                        var needsLable = !displayLabel.Equals(activity);

                        displayLabels.Add(needsLable ? new StringBuilder(displayLabel).Append(" ").Append(activity).ToString() : displayLabel);
                    }
                }

                ++labelIndex;
            }

            return new ObservableCollection<string>(displayLabels.Select(m => m.Replace('/', '|')));
        }
    }
}
