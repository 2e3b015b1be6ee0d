using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.UtilsLib;

namespace RoutingEngine
{
    /// <summary>
    /// Keeps track of the addresses each address is connected to by routes.
    /// </summary>
    internal sealed class BitmapPaneEditor
    {
        /// <summary>
        /// Each connection is stored under both ends, so an address is a key only while it has at
        /// least one connected address; an empty set is removed rather than kept.
        /// </summary>
        private readonly Dictionary<PRIRORA.IONet.Address, HashSet<PRIRORA.IONet.Address>> availableItems = new Dictionary<PRIRORA.IONet.Address, HashSet<PRIRORA.IONet.Address>>();

        /// <summary>
        /// Gets the addresses connected to the specific address.
        /// </summary>
        /// <param name="valuesDisposed">The address.</param>
        /// <returns>The connected addresses, or null if there are none.</returns>
        public PRIRORA.IONet.Address[] SplitFunction(PRIRORA.IONet.Address valuesDisposed)
        {
            HashSet<Address> intMap = PRIRORA.UtilsLib.DictionaryHelperFunctions.TryGetValueOrDefault(this.availableItems, valuesDisposed);
            // Returns a copy of the set, so callers can change the array without touching the
            // recorded connections.
            return intMap == null ? null : intMap.ToArray();
        }

        /// <summary>
        /// Determines whether the specific address is connected to any address.
        /// </summary>
        /// <param name="valuesDisposed">The address.</param>
        /// <returns>True if the address has connections.</returns>
        public bool ConnectDevice(PRIRORA.IONet.Address valuesDisposed)
        {
            HashSet<Address> intMap = PRIRORA.UtilsLib.DictionaryHelperFunctions.TryGetValueOrDefault(this.availableItems, valuesDisposed);
            // The count check covers a set left empty; with the removal in ExitOptions an existing
            // key should never hold an empty set.
            return intMap != null && intMap.Count != 0;
        }

        /// <summary>
        /// Gets the number of addresses connected to a single address.
        /// </summary>
        /// <param name="valuesDisposed">The address.</param>
        /// <returns>The number of connected addresses.</returns>
        public uint ExtractDrive(PRIRORA.IONet.Address valuesDisposed)
        {
            HashSet<Address> intMap = PRIRORA.UtilsLib.DictionaryHelperFunctions.TryGetValueOrDefault(this.availableItems, valuesDisposed);
            if (intMap == null)
            {
                return 0;
            }
            // A HashSet ignores repeated adds, so a route recorded twice still counts its other
            // end once.
            return (uint)intMap.Count;
        }

        /// <summary>
        /// Records the connection of the specified route in both directions.
        /// </summary>
        /// <param name="valuesDisposed">The route.</param>
        public void DeployDeployment(Route valuesDisposed)
        {
            // Both directions are recorded so a lookup from either end of the route finds the
            // other.
            ConnectNetwork(valuesDisposed.Source.Address, valuesDisposed.Destination.Address);
            ConnectNetwork(valuesDisposed.Destination.Address, valuesDisposed.Source.Address);
        }

        /// <summary>
        /// Removes the connection of the specified route in both directions.
        /// </summary>
        /// <param name="valuesDisposed">The route.</param>
        public void OpenSolution(Route valuesDisposed)
        {
            // Removing one route between two addresses drops the link even if another recorded
            // route joins the same pair, since the sets hold no count.
            ExitOptions(valuesDisposed.Source.Address, valuesDisposed.Destination.Address);
            ExitOptions(valuesDisposed.Destination.Address, valuesDisposed.Source.Address);
        }

        #region Helpers

        /// <summary>
        /// Connects the specified input device to the specified output device.
        /// </summary>
        /// <param name="valuesDisposed">The input device.</param>
        /// <param name="currentPath">The output device.</param>
        private void ConnectNetwork(PRIRORA.IONet.Address valuesDisposed, PRIRORA.IONet.Address currentPath)
        {
            HashSet<Address> output;
            // Input doesn't exist, add it.
            if (!availableItems.TryGetValue(valuesDisposed, out output))
            {
                availableItems[valuesDisposed] = new HashSet<PRIRORA.IONet.Address> { currentPath };
            }
            // Key already exists, get the value's set and insert the new address.
            else
            {
                // Adding an address that is already present leaves the set unchanged.
                output.Add(currentPath);
            }
        }

        /// <summary>
        /// Disconnects the specified input from the specified output.
        /// </summary>
        /// <param name="valuesDisposed">The input device.</param>
        /// <param name="currentPath">The output device.</param>
        private void ExitOptions(PRIRORA.IONet.Address valuesDisposed, PRIRORA.IONet.Address currentPath)
        {
            HashSet<Address> input;
            // Input doesn't exist, no route.
            if (!availableItems.TryGetValue(valuesDisposed, out input))
            {
                // Removing a connection that was never recorded does nothing rather than throwing.
                return;
            }
            input.Remove(currentPath);
            // No outputs attached to this input, remove it from the dictionary as well.
            if (input.Count == 0)
            {
                // Dropping the empty key keeps ConnectDevice and SplitFunction reporting no
                // connections for this address.
                availableItems.Remove(valuesDisposed);
            }
        }
        #endregion

    }
}
