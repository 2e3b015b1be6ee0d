using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;

namespace RoutingEngine
{
    /// <summary>
    /// Extension methods for looking up devices and domains on the network manager.
    /// </summary>
    internal static partial class PaneProviderPaneEditor
    {
        /// <summary>
        /// Gets the device name for the specified device.
        /// </summary>
        /// <returns> The device name of the specified device </returns>
        public static string ListDomain(this PRIRORA.IONet.NetManager valuesDisposed, PRIRORA.IONet.INetDecoratable currentPath, ref string currentWindow)
        {
            // Caches the name in currentWindow, so later calls with the same variable return the
            // first result even if the device changes.
            return currentWindow ?? (currentWindow = valuesDisposed == null ? currentPath.ToString() : currentPath.ToDecoratedString(PRIRORA.IONet.DecoratedStringFlags.Long));
        }

        /// <summary>
        /// Gets the redirected domain for the specified address.
        /// </summary>
        public static PRIRORA.IONet.Domains.Domain SplitFunction(this PRIRORA.IONet.NetManager valuesDisposed, PRIRORA.IONet.Address currentPath)
        {
            // Throws if the network manager is null, unlike ListDomain, which tolerates null.
            return valuesDisposed.Domains.Redirector.GetRedirectedDomain(currentPath);
        }

        /// <summary>
        /// Yields the components for an IO address, followed by the redirected domain of the address if it is a component.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<PRIRORA.IONet.Domains.Component> ExtractDrive(this PRIRORA.IONet.NetManager valuesDisposed, PRIRORA.IONet.Address currentPath)
        {
            // Non-IO addresses skip the component lookup and yield at most the redirected domain.
            if (currentPath.IsIO)
            {
                foreach (var item in PaneProviderPaneEditor.ConnectDevice(valuesDisposed, currentPath))
                {
                    yield return item;
                }
            }
            // Domains that are not components are skipped, so the sequence can be empty.
            var device = PaneProviderPaneEditor.SplitFunction(valuesDisposed, currentPath) as PRIRORA.IONet.Domains.Component;
            if (device != null)
            {
                yield return device;
            }
        }
    }
}
