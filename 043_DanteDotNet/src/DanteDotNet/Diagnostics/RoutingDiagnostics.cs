/*
 * Prints routing diagnostic counters for a set of devices to the console as tables, and can clear
 * those counters afterwards. For each device, PrintStatistics reads the per-component counters
 * into ComponentStatistics rows and records any per-index activity. It prints those rows and can
 * also print per-channel tables. It then sums the Rx and Tx channel counters into ChannelSummary
 * rows. Each device's figures are also added to running totals, which are printed only when more
 * than one device was given. Any reset happens after a device's tables are printed, so the printed
 * figures are the counts from before the reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DanteFacade.Routing;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Routing;
using DeviceComponentId = DanteFacade.Routing.DeviceComponentId;
using RxChannel = DanteFacade.Routing.RxChannel;
using TxChannel = DanteFacade.Routing.TxChannel;

namespace DanteDotNet.Diagnostics
{
    internal static class RoutingDiagnostics
    {
        /// <summary>
        /// One row of the component table. The counters have setters so the same type can serve as
        /// a per-device row, filled in its initializer, and as a running total that is added to
        /// with +=.
        /// </summary>
        private class ComponentStatistics
        {
            private readonly string _componentName;

            private uint _updateCount;

            private uint _stillStaleCount;

            private uint _markedStaleCount;

            private uint _updatedCount;

            /// <summary>
            /// Only per-device rows get entries here; the total rows built by PrintStatistics never
            /// have any index statistics added.
            /// </summary>
            private readonly List<IndexStatistic> _indexStatistics;

            public ComponentStatistics(string componentName)
            {
                _componentName = componentName;
                _indexStatistics = new List<IndexStatistic>();
            }

            public string ComponentName => _componentName;

            public uint UpdateCount
            {
                get { return _updateCount; }
                set { _updateCount = value; }
            }

            public uint StillStaleCount
            {
                get { return _stillStaleCount; }
                set { _stillStaleCount = value; }
            }

            public uint MarkedStaleCount
            {
                get { return _markedStaleCount; }
                set { _markedStaleCount = value; }
            }

            public uint UpdatedCount
            {
                get { return _updatedCount; }
                set { _updatedCount = value; }
            }

            public List<IndexStatistic> IndexStatistics => _indexStatistics;
        }

        /// <summary>
        /// One row of the summary table, holding the sums of the counters of every Rx or Tx channel
        /// it covers.
        /// </summary>
        private class ChannelSummary
        {
            private readonly string _labelName;

            private uint _markedTotal;

            private uint _refreshTotal;

            private uint _foundStaleTotal;

            public ChannelSummary(string labelName)
            {
                _labelName = labelName;
            }

            public string LabelName => _labelName;

            public uint MarkedTotal
            {
                get { return _markedTotal; }
                set { _markedTotal = value; }
            }

            public uint RefreshTotal
            {
                get { return _refreshTotal; }
                set { _refreshTotal = value; }
            }

            public uint FoundStaleTotal
            {
                get { return _foundStaleTotal; }
                set { _foundStaleTotal = value; }
            }
        }

        /// <summary>
        /// The table layouts are static and built once, then reused by every call; the column order
        /// here sets the printed column order.
        /// </summary>
        private static readonly Tabulator<ComponentStatistics> ComponentTable = new Tabulator<ComponentStatistics>(
            new ColumnDefinition<ComponentStatistics>("component", row => row.ComponentName),
            new ColumnDefinition<ComponentStatistics>("update", row => row.UpdateCount),
            new ColumnDefinition<ComponentStatistics>("still stale", row => row.StillStaleCount),
            new ColumnDefinition<ComponentStatistics>("marked stale", row => row.MarkedStaleCount),
            new ColumnDefinition<ComponentStatistics>("updated", row => row.UpdatedCount)
        );

        /// <summary>
        /// Immutable row for a single component index that had updates or stale marks on one
        /// device.
        /// </summary>
        private class IndexStatistic
        {
            private readonly uint _index;

            private readonly uint _updateCount;

            private readonly uint _staleCount;

            public IndexStatistic(uint index, uint updateCount, uint staleCount)
            {
                _index = index;
                _updateCount = updateCount;
                _staleCount = staleCount;
            }

            public uint Index => _index;

            public uint UpdateCount => _updateCount;

            public uint StaleCount => _staleCount;
        }

        /// <summary>
        /// The "marked stale" column shows StaleCount, which PrintStatistics fills from
        /// MarkedComponentIndexStaleCount.
        /// </summary>
        private static readonly Tabulator<IndexStatistic> IndexTable = new Tabulator<IndexStatistic>(
            new ColumnDefinition<IndexStatistic>("index", row => row.Index),
            new ColumnDefinition<IndexStatistic>("update", row => row.UpdateCount),
            new ColumnDefinition<IndexStatistic>("marked stale", row => row.StaleCount)
        );

        /// <summary>
        /// The channel tables read their counters straight from the channel objects, so they show
        /// live values at the time of printing.
        /// </summary>
        private static readonly Tabulator<RxChannel> RxChannelTable = new Tabulator<RxChannel>(
            new ColumnDefinition<RxChannel>("channel", channel => channel.DebugName),
            new ColumnDefinition<RxChannel>("marked stale", channel => channel.MarkedStaleCount),
            new ColumnDefinition<RxChannel>("refreshed", channel => channel.RefreshPropertiesCount),
            new ColumnDefinition<RxChannel>("found stale", channel => channel.FoundStaleCount)
        );

        private static readonly Tabulator<TxChannel> TxChannelTable = new Tabulator<TxChannel>(
            new ColumnDefinition<TxChannel>("channel", channel => channel.DebugName),
            new ColumnDefinition<TxChannel>("marked stale", channel => channel.MarkedStaleCount),
            new ColumnDefinition<TxChannel>("refreshed", channel => channel.RefreshPropertiesCount),
            new ColumnDefinition<TxChannel>("found stale", channel => channel.FoundStaleCount)
        );

        private static readonly Tabulator<ChannelSummary> SummaryTable = new Tabulator<ChannelSummary>(
            new ColumnDefinition<ChannelSummary>("summary", row => row.LabelName),
            new ColumnDefinition<ChannelSummary>("marked stale", row => row.MarkedTotal),
            new ColumnDefinition<ChannelSummary>("refresh", row => row.RefreshTotal),
            new ColumnDefinition<ChannelSummary>("found stale", row => row.FoundStaleTotal)
        );

        /// <summary>
        /// The devices are enumerated once. showChannels adds the Rx and Tx per-channel tables for
        /// each device. resetCounts clears the device and channel counters after that device has
        /// been printed.
        /// </summary>
        public static void PrintStatistics(
            IEnumerable<RoutingDevice> devices,
            bool showChannels,
            bool resetCounts
        )
        {
            var rxTotals = new ChannelSummary("Device Rx");
            var txTotals = new ChannelSummary("Device Tx");
            // The array has one slot per enum name and is indexed by each value cast to int, so
            // the enum values must run from 0 to count-1 for every slot to be filled without going
            // out of range.
            var componentTotals = new ComponentStatistics[Enum.GetNames(typeof(DeviceComponentId)).Length];

            // initialize the totals
            foreach (object componentIdAsObject in Enum.GetValues(typeof(DeviceComponentId)))
            {
                // The total rows start with all counters at zero, because uint fields default to
                // 0.
                componentTotals[(int) componentIdAsObject] = new ComponentStatistics(componentIdAsObject.ToString());
            }

            // present totals for each device
            var routingDevices = devices as IList<RoutingDevice> ?? devices.ToList();
            // The sequence is copied to a list only when it is not one already. The list is walked
            // here and its Count is checked afterwards, so a lazy source is not enumerated twice.
            foreach (var routingDevice in routingDevices)
            {
                Console.WriteLine("Statistics for device : " + routingDevice.DebugName);
                // A fresh array is built for each device, so index statistics from one device
                // never appear under another.
                var currentLog = new ComponentStatistics[Enum.GetNames(typeof(DeviceComponentId)).Length];
                foreach (object componentIdAsObject in Enum.GetValues(typeof(DeviceComponentId)))
                {
                    int componentId = (int) componentIdAsObject;
                    // The value is cast twice: to int to pick the array slot, and to the enum type
                    // for the device queries.
                    var component = (DeviceComponentId) componentIdAsObject;

                    currentLog[componentId] = new ComponentStatistics(componentIdAsObject.ToString())
                        {
                            UpdateCount = routingDevice.UpdateComponentCount(component),
                            StillStaleCount = routingDevice.ComponentStillStaleCount(component),
                            MarkedStaleCount = routingDevice.MarkedComponentStaleCount(component),
                            UpdatedCount = routingDevice.ComponentUpdatedCount(component)
                        };
                    // Indices are scanned from 0 to MaxComponentIndex-1. For example, with
                    // MaxComponentIndex 4, an index 2 that has 3 updates and 0 stale marks gets a
                    // row, while indices with both counts at 0 are skipped.
                    for (uint ix = 0; ix < routingDevice.MaxComponentIndex; ix++)
                    {
                        uint updateCount = routingDevice.UpdateComponentIndexCount(component, ix);
                        uint staleCount = routingDevice.MarkedComponentIndexStaleCount(component, ix);
                        // A row is added when either count is nonzero, which keeps the index table
                        // to the indices that actually changed.
                        if (updateCount > 0 || staleCount > 0)
                        {
                            currentLog[componentId].IndexStatistics.Add(
                                new IndexStatistic(ix, updateCount, staleCount)
                            );
                        }
                    }

                    // hold on to the totals
                    componentTotals[componentId].UpdateCount += currentLog[componentId].UpdateCount;
                    // These running sums feed the combined component table printed after the loop.
                    componentTotals[componentId].StillStaleCount += currentLog[componentId].StillStaleCount;
                    componentTotals[componentId].MarkedStaleCount += currentLog[componentId].MarkedStaleCount;
                    componentTotals[componentId].UpdatedCount += currentLog[componentId].UpdatedCount;
                }
                // Every component is printed, including ones whose counters are all zero.
                Console.WriteLine(ComponentTable.Tabulate(currentLog));
                if (showChannels)
                {
                    // AllChannels is read again at several points below, so the channel table and
                    // the summary sums come from the same channel set.
                    Console.WriteLine(RxChannelTable.Tabulate(routingDevice.DeviceRxChannels.AllChannels));
                    Console.WriteLine(TxChannelTable.Tabulate(routingDevice.DeviceTxChannels.AllChannels));
                }
                foreach (object componentIdAsObject in Enum.GetValues(typeof(DeviceComponentId)))
                {
                    // A heading and table are printed only for components that have at least one
                    // index row.
                    if (currentLog[(int) componentIdAsObject].IndexStatistics.Count > 0)
                    {
                        Console.WriteLine($"index change counts for {componentIdAsObject}");
                        Console.WriteLine(IndexTable.Tabulate(currentLog[(int) componentIdAsObject].IndexStatistics));
                    }
                }

                // Per-device channel sums start at zero, are printed for this device, and are then
                // folded into the totals for all devices.
                var deviceRx = new ChannelSummary("Device Rx");
                foreach (var currentChannel in routingDevice.DeviceRxChannels.AllChannels)
                {
                    deviceRx.MarkedTotal += currentChannel.MarkedStaleCount;
                    deviceRx.RefreshTotal += currentChannel.RefreshPropertiesCount;
                    deviceRx.FoundStaleTotal += currentChannel.FoundStaleCount;
                }
                // For example, if one device's Rx channels sum to 5 marked stale and a second
                // device's sum to 3, rxTotals ends with MarkedTotal 8.
                rxTotals.MarkedTotal += deviceRx.MarkedTotal;
                rxTotals.RefreshTotal += deviceRx.RefreshTotal;
                rxTotals.FoundStaleTotal += deviceRx.FoundStaleTotal;

                var deviceTx = new ChannelSummary("Device Tx");
                foreach (var currentChannel in routingDevice.DeviceTxChannels.AllChannels)
                {
                    deviceTx.MarkedTotal += currentChannel.MarkedStaleCount;
                    deviceTx.RefreshTotal += currentChannel.RefreshPropertiesCount;
                    deviceTx.FoundStaleTotal += currentChannel.FoundStaleCount;
                }
                txTotals.MarkedTotal += deviceTx.MarkedTotal;
                txTotals.RefreshTotal += deviceTx.RefreshTotal;
                txTotals.FoundStaleTotal += deviceTx.FoundStaleTotal;

                // Each device's summary follows its detail tables.
                Console.WriteLine("Summary for device : " + routingDevice.DebugName);

                var summaryByDevice = new List<ChannelSummary> {deviceRx, deviceTx};
                Console.WriteLine(SummaryTable.Tabulate(summaryByDevice));

                // The reset comes after all of this device's tables and sums are made, so the
                // totals still include the counts from before the reset.
                if (resetCounts)
                {
                    // The device-level counters and each channel's counters are cleared
                    // separately, because the channel counters are held on the channel objects.
                    routingDevice.ResetDiagnosticCounts();
                    foreach (var currentChannel in routingDevice.DeviceRxChannels.AllChannels)
                    {
                        currentChannel.ResetDiagnosticCounts();
                    }
                    foreach (var currentChannel in routingDevice.DeviceTxChannels.AllChannels)
                    {
                        currentChannel.ResetDiagnosticCounts();
                    }
                }
            }

            // present totals for multiple devices
            if (routingDevices.Count > 1)
            {
                // With a single device the combined tables would repeat its own figures, so they
                // are skipped. An empty device list prints nothing at all.
                Console.WriteLine("Summary for specified devices");
                Console.WriteLine(ComponentTable.Tabulate(componentTotals));
                var summaryAggregate = new List<ChannelSummary> { rxTotals, txTotals };
                Console.WriteLine(SummaryTable.Tabulate(summaryAggregate));
            }
        }

    }
}
