/*
 * Tracks which channel tiles have their graphics exchanged and drives the tile switches that
 * request it. The constructor creates one swap switch function per bay-sensitive tile and hides
 * those below the screen, or all of them on a single-channel-tile console. It also records each
 * screen side's below-screen tile and maps every tile to itself. A switch press reaches
 * SwapFromTile, which either pairs the pressed tile with its side's below-screen tile or undoes
 * all pairs on that side, then updates the switch LEDs, notifies LayerManager and raises
 * OnSwapEvent. Separately, a swap mode control re-points every bay's function group between the
 * tile and bank swap groups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib.Swap
{
    public class SwapManager : Singleton<SwapManager>
    {
        private const String ChannelTileBayGroupName = "ChanTileBayFunctions";
        private const String BankSwapGroupName = "SwapSwitchGroup.Bank";
        private const String TileSwapGroupName = "SwapSwitchGroup.Tile";
        private const String SwapPointName = "SwapSwitchSwapPoint";

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("SwapManager", SourceLevels.Warning);

        /// <summary>
        /// Below-screen tile of the left and right screen group, found in the constructor. Each
        /// press on a side is paired with that side's tile.
        /// </summary>
        private readonly int m_leftTileId;
        private readonly int m_rightTileId;

        public delegate void OnSwap();

        /// <summary>
        /// Subscriber chain for OnSwapEvent, changed only by compare-and-swap in the event
        /// accessors.
        /// </summary>
        private OnSwap m_onSwap;

        //Holds our AssignerFunction instances
        private readonly Dictionary<int, DisableableAssignerFunction> m_swapFunctions = new Dictionary<int, DisableableAssignerFunction>();

        //Holds which Tiles are swapped and not swapped
        //If (leftTile, rightTile) are swapped then ( dictionary[leftTile] = rightTile && dictionary[rightTile] = leftTile )
        private readonly Dictionary<int, int> m_swappedTiles = new Dictionary<int, int>();

        /// <summary>
        /// If a side has several below-screen tiles, the last one met in AllRegulars order is kept.
        /// </summary>
        public SwapManager()
        {
            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BaySensitive))
            {
                // Bays without a tile are skipped and get neither a switch function nor a swap
                // entry.
                int? tileId = ConsoleHardwareConfigStore.GetTileIdFromBayRegular(regular);
                if (!tileId.HasValue)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "Unable to determine tileId for bay {0}", regular);
                    continue;
                }
                m_swapFunctions[tileId.Value] = new SwapTileFunction("SwapPressTile", AssignerRegularity.BaySensitive, regular, 0);

                // For onesiders generate enable to FALSE as they never swap
                var tileIsInSingleChannelTileConsole = ConsoleHardwareConfigStore.IsSingleChannelTileConsole();
                if (IsTileBelowScreen(tileId.Value) || tileIsInSingleChannelTileConsole)
                {
                    // In this class only ActivateSwap enables a hidden switch again.
                    m_swapFunctions[tileId.Value].SetEnable(FunctionEnableState.DisableHidden);
                }

                if (IsTileBelowScreen(tileId.Value))
                {
                    if (IsTileIdInLeftScreenGroup(tileId.Value))
                    {
                        m_leftTileId = tileId.Value; //top left
                    }
                    else
                    {
                        m_rightTileId = tileId.Value; //bottom right
                    }
                }

                //Initialise for unswapped
                m_swappedTiles[tileId.Value] = tileId.Value;
            }
            s_trace.TraceEvent(TraceEventType.Information, 0, "Swap manager constructed, LeftTile is {0} right tile is {1}", m_leftTileId, m_rightTileId);
        }

        /// <summary>
        /// Assigns a game-level control to a global control surface function and routes the
        /// control's display changes to OnSwapModeChanged.
        /// </summary>
        public void CreateSwapModeFunctions()
        {
            var swapModeInputFunction = new SwapModeFunction("SwapModeFunction", AssignerRegularity.GlobalControlSurface, 0, 0);
            var swapModeControl = new AutoEventAssignerControl("SwapModeControl", AssignerRegularity.Game, 0, 0);
            swapModeControl.DisplayChanged += OnSwapModeChanged;

            var assigner = AssignerLib.Assigner.TheAssigner;
            assigner.Assign(swapModeControl, swapModeInputFunction.GenericAssignerFunction);
        }

        /// <summary>
        /// Any argument other than EnumValueEventArgs&lt;SwapMode&gt; is logged and ignored. For
        /// each bay, the swap point of the bay's channel tile function group is pointed at the Tile
        /// or Bank swap group of the same bay. An unknown mode throws on the first bay, before any
        /// group is changed.
        /// </summary>
        private void OnSwapModeChanged(object sender, ValueEventArgs args)
        {
            var e = args as EnumValueEventArgs<SwapMode>;

            if (e == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SwapMode args were null");
                return;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "SwapMode set to {0}", e.EnumValue);

            foreach (int regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.BaySensitive))
            {
                var fcGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(new FunctionGroupId(ChannelTileBayGroupName, AssignerRegularity.BaySensitive, regular));
                String swapGroupName;

                switch (e.EnumValue)
                {
                    case SwapMode.Tile:
                        swapGroupName = TileSwapGroupName;
                        break;

                    case SwapMode.Bank:
                        swapGroupName = BankSwapGroupName;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }

                var groupID = new FunctionGroupId(swapGroupName, AssignerRegularity.BaySensitive, regular);
                fcGroup.Swap(SwapPointName, groupID);
            }
        }

        /// <summary>
        /// Lock-free add and remove: each retries until no other thread has replaced m_onSwap
        /// between the read and the exchange, so concurrent subscribers are not lost.
        /// </summary>
        public event OnSwap OnSwapEvent
        {
            add
            {
                OnSwap prevHandler;
                OnSwap newHandler;

                do
                {
                    prevHandler = m_onSwap;
                    newHandler = (OnSwap)Delegate.Combine(prevHandler, value);
                }
                // update if the current value is the same as Comparand
                while (System.Threading.Interlocked.CompareExchange(ref m_onSwap, newHandler, prevHandler) != prevHandler);
            }
            remove
            {
                OnSwap prevHandler;
                OnSwap newHandler;

                do
                {
                    prevHandler = m_onSwap;
                    newHandler = (OnSwap)Delegate.Remove(prevHandler, value);
                }
                // update if the current value is the same as Comparand
                while (System.Threading.Interlocked.CompareExchange(ref m_onSwap, newHandler, prevHandler) != prevHandler);
            }
        }

        /// <summary>
        /// The swap map and LayerManager are updated before subscribers run, so handlers see the
        /// new pairing.
        /// </summary>
        public void SwapFromTile(Boolean swapActive, int originatingTileId)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "SwapFromTile active: {0} from: {1}", swapActive, originatingTileId);
            if (swapActive)
            {
                ActivateSwap(originatingTileId);
            }
            else
            {
                DeactivateSwap(originatingTileId);
            }

            // Copying to a local keeps a concurrent unsubscribe from changing the delegate between
            // the null check and the call.
            OnSwap handler = m_onSwap;
            if (handler != null)
            {
                handler();
            }
        }

        /// <summary>
        /// Every tile added by the constructor maps to itself until swapped, so an unswapped tile
        /// returns its own id.
        /// </summary>
        public int GetSwappedTileId(int tileId)
        {
            return m_swappedTiles.TryGetValueOrDefault(tileId, tileId);
        }

        /// <summary>
        /// Iterates a snapshot so map entries can be rewritten inside the loop. Entries on the
        /// other side keep their pairs.
        /// </summary>
        private void ResetSwaps(Boolean leftGroup)
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "Reset swap dictionary for {0}", leftGroup);
            //Reverse all swaps for this side of the fader
            var swaps = m_swappedTiles.ToList();
            foreach (var tilePair in swaps)
            {
                if (IsTileIdInLeftScreenGroup(tilePair.Key) == leftGroup)
                {
                    m_swappedTiles[tilePair.Key] = tilePair.Key;
                }
            }
        }

        /// <summary>
        /// A tile whose bay cannot be found counts as left.
        /// </summary>
        private static Boolean IsTileIdInLeftScreenGroup(int tileId)
        {
            var bayRegular = ConsoleHardwareConfigStore.GetBayRegularFromTileId(tileId);
            if (!bayRegular.HasValue)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "IsTileIdInLeftScreenGroup: Unable to determine bay regular for tile with ID 0x{0:x4}. Defaulting to left group", tileId);
                return true;
            }

            return ConsoleHardwareConfigStore.TileIsInLeftScreenGroup(bayRegular.Value);
        }

        /// <summary>
        /// A tile whose bay cannot be found counts as not below the screen.
        /// </summary>
        private static Boolean IsTileBelowScreen(int tileId)
        {
            var bayRegular = ConsoleHardwareConfigStore.GetBayRegularFromTileId(tileId);

            if (!bayRegular.HasValue)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "IsTileBelowScreen: Unable to determine bay regular for tile with ID 0x{0:x4}. Defaulting to false", tileId);
                return false;
            }

            return ConsoleHardwareConfigStore.IsTileBelowScreen(bayRegular.Value);
        }

        /// <summary>
        /// Example: pressing left tile 5 when m_leftTileId is 2 enables every left switch, lights
        /// tiles 2 and 5 and darkens the rest. It then clears earlier left pairs and sets map[5] =
        /// 2 and map[2] = 5. Pressing the below-screen tile itself writes map[2] = 2 twice, so that
        /// tile stays unswapped.
        /// </summary>
        private void ActivateSwap(int tileId)
        {
            Boolean pressedTileIsLeft = IsTileIdInLeftScreenGroup(tileId); //tile being pressed
            int pressbarTileId = pressedTileIsLeft ? m_leftTileId : m_rightTileId; //obv the other pressbar for display test

            foreach (KeyValuePair<int, DisableableAssignerFunction> kvPair in m_swapFunctions)
            {
                if (IsTileIdInLeftScreenGroup(kvPair.Key) == pressedTileIsLeft)
                {
                    kvPair.Value.SetEnable(FunctionEnableState.Enable);
                    var ledValue = kvPair.Key == pressbarTileId ? LedValueEventArgs.On :
                            kvPair.Key == tileId ? LedValueEventArgs.On : LedValueEventArgs.Off;
                    kvPair.Value.SendToDisplays(ledValue);
                }
            }

            // The reset comes after the LED loop and before the new pair is written, so each side
            // holds at most one pair.
            ResetSwaps(pressedTileIsLeft);

            m_swappedTiles[tileId] = pressbarTileId;
            m_swappedTiles[pressbarTileId] = tileId;

            Singleton<LayerManager>.Instance.OnSwapEvent();
        }

        /// <summary>
        /// Turns off every switch LED on the pressed tile's side and hides that side's below-screen
        /// switches again, while the other switches stay enabled. It then returns the side to the
        /// identity map.
        /// </summary>
        private void DeactivateSwap(int tileId)
        {
            Boolean isLeft = IsTileIdInLeftScreenGroup(tileId);
            foreach (KeyValuePair<int, DisableableAssignerFunction> kvPair in m_swapFunctions)
            {
                if (IsTileIdInLeftScreenGroup(kvPair.Key) == isLeft)
                {
                    kvPair.Value.SendToDisplays(LedValueEventArgs.Off);
                    if (IsTileBelowScreen(kvPair.Key))
                    {
                        m_swapFunctions[kvPair.Key].SetEnable(FunctionEnableState.DisableHidden);
                    }
                }
            }
            ResetSwaps(isLeft);
            Singleton<LayerManager>.Instance.OnSwapEvent();
        }

        /// <summary>
        /// Translates bay to tile, applies the swap, and translates back. Returns null, with a
        /// warning, if either translation fails.
        /// </summary>
        public int? GetSwappedBayRegular(int bayRegular)
        {
            var tileId = ConsoleHardwareConfigStore.GetTileIdFromBayRegular(bayRegular);
            if (!tileId.HasValue)
            {
                Trace.TraceWarning(String.Format("Unable to determine tileID for bayRegular {0}", bayRegular));
                return null;
            }
            var swappedTileId = GetSwappedTileId(tileId.Value);
            var swappedBayRegular = ConsoleHardwareConfigStore.GetBayRegularFromTileId(swappedTileId);
            if (!swappedBayRegular.HasValue)
            {
                Trace.TraceWarning(String.Format("Unable to determine bayRegular for tileId {0}", swappedTileId));
                return null;
            }
            return swappedBayRegular.Value;
        }
    }
}
