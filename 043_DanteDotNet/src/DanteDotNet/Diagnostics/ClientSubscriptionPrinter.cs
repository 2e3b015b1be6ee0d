/*
 * Prints a table of client subscriptions to the console, with one row per subscription, or a
 * single line when there are none. A static Tabulator defines seven columns, each taking one value
 * from a ClientSubscription. The last two columns expand the subscription's Addresses endpoints.
 * Print puts each device's subscriptions together, sorted by channel, before handing them to that
 * shared table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp.OutputFormatting;
using DanteFacade.ConMon;
using JetBrains.Annotations;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ClientSubscriptionPrinter
    {

        #region Private

        /// <summary>
        /// Shared by every Print call, and the columns print in the order listed here. The
        /// availability and local addresses columns take one entry per MultiNetworkEndpoint in
        /// Addresses.
        /// </summary>
        private static readonly Tabulator<ClientSubscription> Table =
            new Tabulator<ClientSubscription>(new[]
            {
                new ColumnDefinition<ClientSubscription>("device",
                    new ColumnDefinition<ClientSubscription>.SelectValue(
                        subscription => subscription.DeviceName)),
                new ColumnDefinition<ClientSubscription>("channel",
                    new ColumnDefinition<ClientSubscription>.SelectValue(
                        subscription => subscription.Channel)),
                new ColumnDefinition<ClientSubscription>("status",
                    new ColumnDefinition<ClientSubscription>.SelectValue(
                        subscription => subscription.RxStatus)),
                new ColumnDefinition<ClientSubscription>("valid",
                    new ColumnDefinition<ClientSubscription>.SelectValue(
                        subscription => subscription.IsValid.ToCheckMarkString())),
                new ColumnDefinition<ClientSubscription>("inst. id",
                    new ColumnDefinition<ClientSubscription>.SelectValue(
                        subscription => subscription.InstanceId)),
                ColumnDefinition<ClientSubscription>.Build<MultiNetworkEndpoint>(
                    "availability",
                    subscription => subscription.Addresses,
                    endpoint => GetNetworks(endpoint).AsString(),
                    null),
                ColumnDefinition<ClientSubscription>.Build<MultiNetworkEndpoint>(
                    "local addresses",
                    subscription => subscription.Addresses,
                    endpoint => endpoint.Addresses.AsString(false, true),
                    null)
            });

        /// <summary>
        /// Maps the endpoint's Mask bits to network ids: bit 0 gives Primary and bit 1 gives
        /// Secondary. So mask 3 yields both, mask 2 yields only Secondary, mask 0 yields nothing,
        /// and higher bits are ignored.
        /// </summary>
        private static IEnumerable<NetworkId> GetNetworks([NotNull] MultiNetworkEndpoint endpoint) {
            var mask = endpoint.Mask;
            if ((mask & 1) != 0) {
                yield return NetworkId.Primary;
            }
            if ((mask & 2) != 0) {
                yield return NetworkId.Secondary;
            }
        }

        public static void Print([NotNull] [ItemNotNull] ClientSubscription[] subscriptions) {
            var count = subscriptions.Length;
            // An empty array prints only this notice and no table header.
            if (count == 0) {
                Console.WriteLine("No client subscriptions.");
                return;
            }
            Console.WriteLine("Client subscriptions (count: {0}):", count);

            // Groups keep the order in which each device name first appears, and each group is
            // sorted by channel. So input (B, 2), (A, 1), (B, 1) prints as B 1, B 2, A 1.
            Console.WriteLine(
                Table.Tabulate(
                    subscriptions.GroupBy(subscription => subscription.DeviceName)
                        .SelectMany(group => group.OrderBy(subscription => subscription.Channel)),
                    false));
        }

        #endregion // Private
    }
}
