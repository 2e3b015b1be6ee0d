/*
 * Provides a shared tile select switch manager through Instance, built with follow-select on, and
 * adds banks by a tile's position rather than its bay regular. AddBank finds that position among
 * the channel tiles in the hardware configuration's tile order and passes it to the base class.
 */
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.UtilsLib;
using System.Linq;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib.SelectSwitchManager
{
    public sealed class TileSelectSwitchManager : BankSelectSwitchManager
    {

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("TileSelectSwitchManager");

        // single global static Singleton instance
        public static TileSelectSwitchManager Instance { get { return Nested.instance; } }

        public TileSelectSwitchManager() : base(true)
        { }

        public void AddBank(int bayRegular, IEnumerable<FunctionId> selectFunctionIds, BankGroupAssigner bankGroupAssigner)
        {
            // Gets -1 when no channel tile has this bay regular, and passes it on unchanged.
            var bayIndex = GetOrderedTileIndex(bayRegular);

            base.AddBank(bayIndex, selectFunctionIds, bankGroupAssigner);
        }

        private static int GetOrderedTileIndex(int bayRegularToFind)
        {
            var tileIndex = -1;
            var configs = ConsoleHardwareConfigStore.GetTileConfigs().Where(config => config.TileType.IsChannelTileType()).ToArray();
            var orderedTileConfigs = ConsoleHardwareConfigStore.OrderTileConfigs(configs);
            for (int i = 0; i < orderedTileConfigs.Length; i++)
            {
                // A tile with no bay regular is logged and can never match, so the search moves
                // on.
                var bayRegular = ConsoleHardwareConfigStore.GetBayRegularFromTileId(orderedTileConfigs[i].Id);
                if (bayRegular == null)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "GetOrderedTileIndex: Unable to determine bay regular for tile with ID 0x{0:x4}.", orderedTileConfigs[i].Id);
                }

                if (bayRegular == bayRegularToFind)
                {
                    tileIndex = i;
                    break;
                }
            }
            return tileIndex;
        }

        // Nested class to manage singleton
        private class Nested
        {
            /// <summary>
            /// The empty static constructor stops the type being marked beforefieldinit, so the
            /// instance is created when Instance is first read.
            /// </summary>
            static Nested()
            { }

            internal static readonly TileSelectSwitchManager instance = new TileSelectSwitchManager();
        }

    }
}
