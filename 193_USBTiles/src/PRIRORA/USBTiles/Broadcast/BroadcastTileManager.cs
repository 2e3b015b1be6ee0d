/*
 * Manages the tiles of a broadcast surface: it decodes packed tile IDs into type, row and column,
 * builds a hardware configuration from the IDs found, creates tile objects from that configuration
 * and registers terminal commands that act on single tiles. The constructor subscribes to two KVM
 * screen-position reports and a fader-feel setting. The stored screen positions later drive
 * GenerateHardwareConfigFile, which places the primary and secondary screens and picks the
 * follow-detail tile, inferring positions from the tile layout when none was reported. Fader-feel
 * changes become a resistance value sent to every BroadcastTile. Each terminal command resolves
 * its tile through GetBroadcastTileFromArgs and parses and range-limits its arguments before
 * calling the tile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using USBTiles.Broadcast;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.DeviceManagement;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Hibernation;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.PowerStatus;
using PRIRORA.TempestUtils;
using PRIRORA.USBTiles;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using ScreenConfig = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.ScreenConfig;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.USBTiles.Broadcast
{
    /// <summary>
    /// Broadcast-specific TileManager. The screen positions it stores between events only take
    /// effect the next time GenerateHardwareConfigFile runs, so a position reported after
    /// generation changes nothing until the configuration is regenerated.
    /// </summary>
    public class BroadcastTileManager : TileManager
    {
        #region Fields

        /// <summary>
        /// One trace source shared by all instances, logging at Information level and above; the
        /// Verbose resistance message in OnFaderFeelModeChanged is emitted only if the level is
        /// raised.
        /// </summary>
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("BroadcastTileManager",
            SourceLevels.Information);

        #endregion

        //Added for FadersFeel
        private readonly Dictionary<FaderFeelMode, ushort> resistanceForFaderFeelMode = new Dictionary<FaderFeelMode, ushort>
        {
            {FaderFeelMode.Light, 25},
            {FaderFeelMode.Medium, 95},
            {FaderFeelMode.Heavy, 175}
        };

        /// <summary>
        /// Re-evaluated on every enumeration, so tiles added or removed through Devices() are
        /// reflected the next time a fader-feel change is applied.
        /// </summary>
        internal IEnumerable<BroadcastTile> FaderGroupTiles => Devices().OfType<BroadcastTile>();

        #region Private Fields

        private const int ActivityIndicatorTime = 120;

        /// <summary>
        /// Null until the first primary report arrives; GenerateHardwareConfigFile then infers a
        /// position from the tile layout instead.
        /// </summary>
        private ScreenPosition primaryScreenPosition;
        /// <summary>
        /// Null when nothing was reported or when the last report was (0, 0); see
        /// OnSecondaryScreenPositionChanged.
        /// </summary>
        private ScreenPosition secondaryScreenPosition;
        /// <summary>
        /// Backing delegate for TilePowerEvent. It is swapped atomically by the accessors and read
        /// once per raise in RemoveMethod.
        /// </summary>
        private EventHandler<TilePowerEventArgs> tilePowerEventHandler;
        /// <summary>
        /// Multiplier applied by ScaleIntensity.
        /// </summary>
        protected const double SurfaceIntensityScalingFactor = 1.2;

        #endregion

        /// <summary>
        /// Scales an intensity by 1.2 and rounds to a whole number, for example 45 gives 54 and 50
        /// gives 60. Math.Round defaults to rounding halves to the nearest even value, so 12.5
        /// would give 12 rather than 13.
        /// </summary>
        private static double ScaleIntensity(double intensity)
        {
            return Math.Round(intensity * SurfaceIntensityScalingFactor);
        }


        /// <summary>
        /// The tile type ID sits in bits 8 to 23 of the tile ID. For example 0x2015 shifted right
        /// by 8 is 0x20, and the mask keeps 16 bits so larger IDs such as 0x886800 yield 0x8868.
        /// </summary>
        public static int TileIdToTileTypeId(int tileId)
        {
            return ((tileId >> 8) & 0xFFFF);
        }

        /// <summary>
        /// Maps a type ID to its TileType. Any ID not listed, including one from a malformed tile
        /// ID, gives TileType.Unknown instead of throwing.
        /// </summary>
        public static TileType TileTypeIdToTileType(int tileTypeId)
        {
            switch (tileTypeId)
            {
                case 0x20:
                    return TileType.ChannelStrip;
                case 0x80:
                    return TileType.Ts300Boom;
                case 0x60:
                    return TileType.Ts300Centre;
                case 0x70:
                    return TileType.Ts300Joystick;
                case 0x28:
                    return TileType.Tcr300Centre;
                case 0x68:
                    return TileType.Tcr300StudioMonitor;
                case 0x8868:
                    return TileType.Ts300Fader;
            }

            return TileType.Unknown;
        }

        /// <summary>
        /// Combines both decoding steps, so 0x2004 gives type ID 0x20 and then
        /// TileType.ChannelStrip.
        /// </summary>
        public static TileType TileIdToTileType(int tileId)
        {
            return TileTypeIdToTileType(TileIdToTileTypeId(tileId));
        }

        /// <summary>
        /// The column is the low four bits, so columns run 0 to 15; 0x2015 gives column 5.
        /// </summary>
        public static int ColumnFromTileId(int tileId)
        {
            return tileId & 0xF;
        }

        /// <summary>
        /// The row is bits 4 and 5, so rows run 0 to 3; 0x2015 gives (0x15 &gt;&gt; 4) &amp; 3 = 1.
        /// </summary>
        public static int RowFromTileId(int tileId)
        {
            return ((tileId >> 4) & 3);
        }

        /// <summary>
        /// An ID is invalid only when its low six bits are all ones, which is row 3 together with
        /// column 15. For example 0x203F is rejected while 0x202F (row 2, column 15) is accepted.
        /// </summary>
        public static bool TileIdIsValid(int tileId)
        {
            return (tileId & 0x3F) != 0x3F;
        }

        /// <summary>
        /// Custom accessors make subscribing and unsubscribing lock-free. Each loop builds a new
        /// combined delegate and publishes it with CompareExchange only if the field still holds
        /// the delegate it started from, and otherwise retries with the newer value, so concurrent
        /// add or remove calls never lose a handler.
        /// </summary>
        public event EventHandler<TilePowerEventArgs> TilePowerEvent
        {
            add
            {
                EventHandler<TilePowerEventArgs> value2;
                var value3 = tilePowerEventHandler;
                do
                {
                    value2 = value3;
                    EventHandler<TilePowerEventArgs> value4 =
                        (EventHandler<TilePowerEventArgs>) Delegate.Combine(value2, value);
                    value3 = Interlocked.CompareExchange(ref tilePowerEventHandler, value4, value2);
                } while (!ReferenceEquals(value3, value2));
            }
            remove
            {
                EventHandler<TilePowerEventArgs> value2;
                var value3 = tilePowerEventHandler;
                do
                {
                    value2 = value3;
                    EventHandler<TilePowerEventArgs> value4 =
                        (EventHandler<TilePowerEventArgs>) Delegate.Remove(value2, value);
                    value3 = Interlocked.CompareExchange(ref tilePowerEventHandler, value4, value2);
                } while (!ReferenceEquals(value3, value2));
            }
        }

        /// <summary>
        /// Passes 30 and the restart flag to the base TileManager and registers this instance as
        /// PriroraDeviceManager.Instance before anything else.
        /// </summary>
        public BroadcastTileManager(bool applicationWasRestarted) : base(30d, applicationWasRestarted)
        {
            PriroraDeviceManager.Instance = this;
            // Sets the starting surface intensity to 17 percent.
            SurfaceIntensityPercentage = 17;
            EventAssignerControl eventAssignerControl = new EventAssignerControl("PrimaryScreenPositionListener",
                AssignerRegularity.Low, AssignerRegularityHelper.Min(AssignerRegularity.Low), 0);
            eventAssignerControl.DisplayChanged += OnPrimaryScreenPositionChanged;
            // Both listeners are bound to the same "KVM Screen Position" function. The regular
            // passed here is built with index 0 for the primary listener and index 1 for the
            // secondary one, which is how the two reports are told apart.
            AssignerLib.Assigner.TheAssigner.AssignByName(eventAssignerControl, "KVM Screen Position",
                AssignerRegularity.VeryHigh,
                AssignerRegularityHelper.ToRegular(AssignerRegularity.VeryHigh, 0), 0,
                AssignerFunctionLocation.Tempest);
            eventAssignerControl = new EventAssignerControl("SecondaryScreenPositionListener", AssignerRegularity.Low,
                AssignerRegularityHelper.Min(AssignerRegularity.Low), 0);
            eventAssignerControl.DisplayChanged += OnSecondaryScreenPositionChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(eventAssignerControl, "KVM Screen Position",
                AssignerRegularity.VeryHigh,
                AssignerRegularityHelper.ToRegular(AssignerRegularity.VeryHigh, 1), 0,
                AssignerFunctionLocation.Tempest);

            //Added for FadersFeel
            var faderFeelModeControl = new AutoEventAssignerControl("FaderFeelModeCtrl", AssignerRegularity.Low, 0, 0);
            faderFeelModeControl.DisplayChanged += OnFaderFeelModeChanged;
            // Binds the fader-feel control to a surface-side function. Each value it reports
            // arrives in OnFaderFeelModeChanged.
            AssignerLib.Assigner.TheAssigner.AssignByName(faderFeelModeControl, "FaderFeelGenericFunction", AssignerRegularity.Min,
                0, 0, AssignerFunctionLocation.Surface);
        }

        /// <summary>
        /// Prints both screen positions through ScreenPosition.ToString before the base details,
        /// indenting the base output by two more spaces. A null position prints as an empty value
        /// because string.Format renders null arguments as empty.
        /// </summary>
        public override void Show(string preamble)
        {
            Console.WriteLine(preamble + "Broadcast Tile Manager Info:");
            Console.WriteLine(string.Format("{0}  Primary screen position: {1}", preamble, primaryScreenPosition));
            Console.WriteLine(string.Format("{0}  Secondary screen position: {1}", preamble, secondaryScreenPosition));
            base.Show(preamble + "  ");
        }

        //Added for FadersFeel
        private void OnFaderFeelModeChanged(object sender, ValueEventArgs e)
        {
            // Only the enum-typed event args carry a mode; any other payload is logged as an error
            // and ignored.
            var faderFeelMode = e as EnumValueEventArgs<FaderFeelMode>;

            if (faderFeelMode == null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "Invalid Faderfeel setting. {0}", e);
                return;
            }

            ushort resistanceSetting;

            // Modes missing from resistanceForFaderFeelMode are logged and dropped. For a mapped
            // mode, for example Medium, the value 95 is sent to every tile below; each mapped
            // value lies inside the 0 to 2047 range that SetFaderResistanceLevel also enforces.
            if (!resistanceForFaderFeelMode.TryGetValue(faderFeelMode.EnumValue, out resistanceSetting))
            {
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "Unable to get resistance value for {0}", faderFeelMode.EnumValue);
                return;
            }

            Trace.TraceEvent(TraceEventType.Verbose, 0,
                "Got resistance {0} for value {1}", resistanceSetting, faderFeelMode.EnumValue);

            // Only tiles that are BroadcastTile get the setting. Other tile types
            // are skipped.
            foreach (var faderGroup in FaderGroupTiles)
                faderGroup.SetUnmixingInHardware(resistanceSetting);
        }

        /// <summary>
        /// Looks up the tile's configuration by ID and raises TilePowerEvent with it and the given
        /// index, value and power-supply status. If the ID is not in the hardware configuration, or
        /// nobody has subscribed, nothing is raised.
        /// </summary>
        internal void RemoveMethod(int tileId, int index, int value,
            PsuStatus status)
        {
            TileConfig tileConfigFromTileId = ConsoleHardwareConfigStore.GetTileConfigFromTileId(tileId);

            if (tileConfigFromTileId == null) return;

            tilePowerEventHandler?.Invoke(this,
                new TilePowerEventArgs(tileConfigFromTileId, index, value, status));
        }

        /// <summary>
        /// Registers the per-tile terminal commands after the base ones. The argument names given
        /// here are the exact keys that each handler looks up in UserArgumentValues, so renaming
        /// one on either side makes that lookup fail and the command reports a missing argument.
        /// </summary>
        protected override void AddTerminalCommands(CmdLevel level)
        {
            base.AddTerminalCommands(level);

            // One Tile ID argument object is shared by every command and resolved in
            // GetBroadcastTileFromArgs through GetTileFromArgs.
            Argument tileIdArg = new MandatoryArgument("Tile ID", "Hex ID of the tile in the form 0x1234.");
            var hexValueArg = new MandatoryArgument("Register Value",
                "The value to set the register to in the form 0x1234.");

            var gammaValueArg = new MandatoryArgument("Gamma Value",
                "The gamma value (0 to 255). 200 is gamma factor 1.");

            level.AddCmd(new Cmd("SetTileRegister", "Sets a register on a tile to a value.",
                SetTileRegister, tileIdArg,
                new MandatoryArgument("Register Offset",
                    "The offset of the register to set in the form 0x12345678."), hexValueArg));

            level.AddCmd(new Cmd("GetTileRegister", "Gets a register value from a tile.",
                GetTileRegister, tileIdArg,
                new MandatoryArgument("Register Offset",
                    "The offset of the register to set in the form 0x12345678.")));

            level.AddCmd(new Cmd("SetTileFramRegister", "Sets an FRAM register on a tile to a value.",
                SetTileFramRegister, tileIdArg,
                new MandatoryArgument("Register Offset",
                    "The offset of the register to set in the form 0x1234."),
                new MandatoryArgument("Register Value",
                    "The value to set the register to in the form 0x12.")));

            level.AddCmd(new Cmd("GetTileFramRegister", "Gets an FRAM register value from a tile.",
                GetTileFramRegister, tileIdArg,
                new MandatoryArgument("Register Offset",
                    "The offset of the register to set in the form 0x1234.")));

            level.AddCmd(new Cmd("SetTileHibernation", "Sets the hibernation value for the a tile.",
                SetTileHibernation, tileIdArg,
                new MandatoryArgument("Hibernation State",
                    "The hibernation state (None, Partial, Full).")));

            level.AddCmd(new Cmd("SetTileGammaRGB", "Sets the gamma value for a type of RGB LED on a tile.",
                SetTileGammaRgb, tileIdArg,
                new MandatoryArgument("RGB Type", "The type of RGB LED to set the gamma for."),
                new MandatoryArgument("Gamma R Value", "The gamma value (0 to 255). 200 is gamma factor 1."),
                new MandatoryArgument("Gamma G Value", "The gamma value (0 to 255). 200 is gamma factor 1."),
                new MandatoryArgument("Gamma B Value", "The gamma value (0 to 255). 200 is gamma factor 1.")));

            level.AddCmd(new Cmd("SetTileGammaOLED", "Sets the gamma value for an OLED on a tile.",
                SetTileGammaOled, tileIdArg,
                new MandatoryArgument("OLED Index", "The index of the OLED to set the gamma for."),
                gammaValueArg));

            level.AddCmd(new Cmd("GetTileStoredGammaOLED",
                "Gets the gamma value for an OLED (DOESN'T READ THE VALUE FROM THE TILE).",
                GetTileStoredGammaOled, tileIdArg,
                new MandatoryArgument("OLED Index", "The index of the OLED to get the gamma for.")));

            level.AddCmd(new Cmd("SetFaderResistanceEnabled", "<true|false> Enables/Disables fader feel for the tile.",
                SetFaderResistanceEnabled, tileIdArg,
                new MandatoryArgument("Fader Index", "the value of resistance for the fader (0-2047)"),
                new MandatoryArgument("enabled", "true/false")));

            level.AddCmd(new Cmd("SetFaderResistanceLevel", "Sets the fader feel level for the tile.",
                SetFaderResistanceLevel, tileIdArg,
                new MandatoryArgument("Resistance", "the value of resistance for the fader (0-2047)")));

            level.AddCmd(new Cmd("SetLcdPower", "Sets the lcd screen to power on/off.",
                SetLcdPower, tileIdArg,
                new MandatoryArgument("IsLcdPowered", "true/false")));

            level.AddCmd(new Cmd("SetFanToMax", "Sets the fans to maximum power.",
                SetFanToMax, tileIdArg,
                new MandatoryArgument("FanMaxEnable", "true/false")));

            level.AddCmd(new Cmd("RequestVersion", "Request the software version be sent to us",
                RequestVersion, tileIdArg));
        }

        /// <summary>
        /// Builds the hardware configuration from the detected tile IDs. It decodes each ID,
        /// ensures at least one channel tile, sorts tiles by column and then row, numbers and names
        /// the channel, master and control tiles, picks the physical model, places the screens and
        /// chooses the follow-detail tile, then writes the result through
        /// ConsoleHardwareConfigStore.
        /// </summary>
        protected override void GenerateHardwareConfigFile(IEnumerable<int> tileIds)
        {
            var list = new List<TileConfig>();

            // IDs whose type decodes to the enum's zero value produce no config and are dropped
            // here.
            foreach (int tileId in tileIds.ToList())
            {
                var tileConfigFromTileId = CreateTileConfig(tileId);

                if (tileConfigFromTileId != null)
                {
                    list.Add(tileConfigFromTileId);
                }
            }

            // Off a console, finding no tiles at all writes a default configuration and stops. On
            // a console the method carries on, so the empty list gets the default fader tile added
            // below.
            if (!ProcessUtil.IsOnAConsole && list.Count == 0)
            {
                Trace.TraceEvent(TraceEventType.Information, 0,
                    "No tiles detected. Generating default hardware configuration.");
                ConsoleHardwareConfigStore.EnsureDefaultHardwareConfigFileExists(PhysicalModel.TcrSpecific, true);
                return;
            }

            var list2 = list.Where(it => it.TileType.IsChannelTileType()).ToList();
            if (!list2.Any())
            {
                Trace.TraceEvent(TraceEventType.Information, 0,
                    "No fader tiles detected. Adding default follow detail fader tile.");
                // 0x2004 decodes to type ID 0x20 (a channel strip), row (0x04 >> 4) & 3 = 0 and
                // column 4, so the default fader tile sits in the top row at column 4.
                TileConfig tileConfig = CreateTileConfig(0x2004);
                if (tileConfig != null)
                {
                    list.Add(tileConfig);
                }
            }

            // Sorting by column and then by row fixes the order used for numbering and screen
            // inference. For example tiles at (row 1, column 2), (row 0, column 5) and (row 0,
            // column 2) end up as (0,2), (1,2), (0,5).
            list.Sort((TileConfig a, TileConfig b) =>
            {
                int columnDifference = a.Column - b.Column;
                return columnDifference != 0 ? columnDifference : a.Row - b.Row;
            });
            // Taken after the sort, so channel tiles are numbered left to right and top to bottom.
            var list3 = (from b in list
                where b.TileType.IsChannelTileType()
                select b).ToList();
            if (list3.Any())
            {
                int num = 0;
                foreach (TileConfig item in list3)
                {
                    // Channel tiles get consecutive regulars starting at the minimum of the Medium
                    // range, so three fader tiles become Min(Medium), Min(Medium)+1 and
                    // Min(Medium)+2, named Fader Tile 1 to 3.
                    item.Regular = AssignerRegularityHelper.Min(AssignerRegularity.Medium) + num;
                    item.Name = "Fader Tile " + (1 + num);
                    num++;
                }
            }

            int num2 = 0;
            foreach (TileConfig item2 in from b in list
                where b.TileType.IsMasterTileType()
                select b)
            {
                // Master and control tiles are each numbered from 0 in their own sequence,
                // independent of the channel numbering.
                item2.Regular = num2;
                item2.Name = "Master Tile " + (1 + num2);
                num2++;
            }

            int num3 = 0;
            foreach (TileConfig item3 in from b in list
                where b.TileType.IsControlTileType()
                select b)
            {
                item3.Regular = num3;
                item3.Name = "Control Tile " + (1 + num3);
                num3++;
            }

            // TcrSpecific is the default model. Any TCR-specific tile switches it to Tcr, and that
            // check takes precedence over a TS300 centre tile, which gives Ts.
            PhysicalModel pm = PhysicalModel.TcrSpecific;
            if (list.Any((TileConfig it) => it.TileType.IsTcrSpecificTileType()))
            {
                pm = PhysicalModel.Tcr;
            }
            else if (list.Any((TileConfig it) => it.TileType.IsTs300CentreTileType()))
            {
                pm = PhysicalModel.Ts;
            }

            var list4 = new List<ScreenConfig>();
            int? cmdShared = null;


            // A reported primary position is used as is. Inference runs only when none has
            // arrived, and it receives the screen list so that later placements avoid cells
            // already taken.
            ScreenPosition screenPosition = primaryScreenPosition;

            if (screenPosition == null)
            {
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "No primary screen position reported. Trying to infer screen position from tile layout.");
                screenPosition = InferScreenPosition(list, list4);
            }

            if (screenPosition != null)
            {
                list4.Add(new ScreenConfig
                {
                    ScreenType = ScreenType.Primary,
                    Row = screenPosition.Row,
                    Column = screenPosition.Column
                });
                // The follow-detail tile is the topmost channel tile in the primary screen's
                // column, or null if that column has none.
                cmdShared = FindFollowDetailTileId(list3, screenPosition.Column);
            }

            // Reached even when the primary screen could not be placed; in that case the
            // configuration is still generated without a primary screen entry.
            PriroraAssert.Assert(screenPosition != null,
                "Could not find a valid location for the primary screen.");

            var model = secondaryScreenPosition;
            if (model == null)
            {
                Trace.TraceEvent(TraceEventType.Information, 0,
                    "No secondary screen position reported.");
                if (ShouldInferSecondaryScreen(pm))
                {
                    Trace.TraceEvent(TraceEventType.Information, 0,
                        "Trying to infer secondary screen position from tile layout.");
                    // The secondary screen is inferred only for a Ts model with a Mini screen
                    // present. Because list4 already holds the primary screen, inference cannot
                    // return the primary's cell.
                    model = InferScreenPosition(list, list4);
                }
            }

            if (model != null)
            {
                list4.Add(new ScreenConfig
                {
                    ScreenType = ScreenType.Secondary,
                    Row = model.Row,
                    Column = model.Column
                });
                Trace.TraceEvent(TraceEventType.Information, 0,
                    $"Secondary screen added at row {model.Row}, column {model.Column}.");
            }

            if (!cmdShared.HasValue)
            {
                if (list3.Any())
                {
                    // Fallback follow-detail tile: the first channel tile in sorted order, i.e.
                    // the lowest column and then the lowest row.
                    cmdShared = list3.First().Id;
                }
                else
                {
                    Trace.TraceEvent(TraceEventType.Error, 0,
                        "Could not find any channel tiles to set the follow detail tile ID.");
                }
            }

            ConsoleHardwareConfigStore.GenerateHardwareConfigurationFile(pm, list, list4, cmdShared);
        }

        /// <summary>
        /// True only for the Ts model when the screen configuration reports a Mini screen.
        /// </summary>
        private bool ShouldInferSecondaryScreen(PhysicalModel physicalModel)
        {
            return physicalModel == PhysicalModel.Ts && ScreenConfiguration.Instance.HasScreenType(ScreenID.Mini);
        }

        /// <summary>
        /// Returns the ID of the channel tile with the smallest row in the given column. For
        /// example, channel tiles at (1,4) and (0,4) with column 4 give the tile at row 0. Returns
        /// null and logs an error when the column has no channel tile.
        /// </summary>
        private int? FindFollowDetailTileId(List<TileConfig> tilesInConfig, int column)
        {
            int searchColumn = column;
            var list = (from t in tilesInConfig
                where t.Column == searchColumn && t.TileType.IsChannelTileType()
                select t).ToList();
            if (list.Any())
            {
                list.Sort((TileConfig a, TileConfig b) => (a.Row - b.Row));
                return list.First().Id;
            }

            Trace.TraceEvent(TraceEventType.Error, 0,
                "Could not find any channel tiles in the same column ({0}) as the screen.", searchColumn);
            return null;
        }

        /// <summary>
        /// Places a screen directly below a top-row channel tile. Tiles in column 4 or higher are
        /// tried first, then any top-row channel tile, each time the first in list order whose cell
        /// below is free. For example, with channel tiles at (0,2) and (0,5) and (1,5) free, the
        /// screen goes to row 1, column 5. Returns null only when the fallback scan also finds no
        /// free cell.
        /// </summary>
        private ScreenPosition InferScreenPosition(List<TileConfig> tilesInConfig, List<ScreenConfig> screens)
        {
            var list = (from t in tilesInConfig
                where t.TileType.IsChannelTileType() && t.Row == 0
                select t).ToList();
            if (list.Any())
            {
                var list2 = (from t in list
                    where t.Column >= 4
                    select t).ToList();
                TileConfig tileConfig = FindTileWithFreeSpaceBelow(list2, tilesInConfig, screens);
                if (tileConfig == null)
                {
                    tileConfig = FindTileWithFreeSpaceBelow(list, tilesInConfig, screens);
                }

                if (tileConfig != null)
                {
                    return new ScreenPosition
                    {
                        Row = tileConfig.Row + 1,
                        Column = tileConfig.Column
                    };
                }
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Warning, 0,
                    "Could not find any channel tiles in row 0 to infer screen position from.");
            }

            Trace.TraceEvent(TraceEventType.Information, 0,
                "Trying to find any valid screen position.");
            // Fallback: cell (1, 4) is taken if no tile or screen sits there. Otherwise rows 1 to 2 and
            // columns 0 to 14 are scanned in row-major order, and the first cell with no tile or
            // screen is used.
            int num = 1;
            int num2 = 4;
            // The scan runs only when (1,4) is occupied, and stops at the first free cell because
            // the loop conditions test the flag.
            bool flag = IsPositionFree(num, num2, tilesInConfig, screens);
            if (!flag)
            {
                for (int i = 1; i < 3 && !flag; i++)
                {
                    for (int j = 0; j < 15 && !flag; j++)
                    {
                        flag = IsPositionFree(i, j, tilesInConfig, screens);
                        if (flag)
                        {
                            num = i;
                            num2 = j;
                        }
                    }
                }
            }

            if (flag)
            {
                Trace.TraceEvent(TraceEventType.Information, 0,
                    "Locating screen in empty space at ({0}, {1}).", num, num2);
                return new ScreenPosition
                {
                    Row = num,
                    Column = num2
                };
            }

            return null;
        }

        /// <summary>
        /// A cell is free when no tile and no screen occupies that exact row and column; there is
        /// no bounds check, so a cell past the edge of the grid also counts as free.
        /// </summary>
        private bool IsPositionFree(int row, int column, IEnumerable<TileConfig> tilesInConfig,
            IEnumerable<ScreenConfig> screens)
        {
            if (tilesInConfig.Any((TileConfig tile) => tile.Row == row && tile.Column == column) ||
                screens.Any((ScreenConfig s) => s.Row == row && s.Column == column))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the first candidate, in list order, whose cell one row down is free. Returns
        /// null for an empty candidate list or when every such cell is taken.
        /// </summary>
        private TileConfig FindTileWithFreeSpaceBelow(List<TileConfig> candidates, List<TileConfig> tilesInConfig,
            List<ScreenConfig> screens)
        {
            foreach (var item in candidates)
            {
                if (IsPositionFree(item.Row + 1, item.Column, tilesInConfig, screens))
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Decodes type, row and column from the ID; for example 0x2015 gives a ChannelStrip at row
        /// 1, column 5. Channel tiles get Medium regularity and all others Low. Returns null when
        /// the decoded type is the enum's zero value.
        /// </summary>
        private static TileConfig CreateTileConfig(int tileId)
        {
            TileType tileType = TileIdToTileType(tileId);
            if (tileType != 0)
            {
                return new TileConfig
                {
                    TileType = tileType,
                    Id = tileId,
                    Row = RowFromTileId(tileId),
                    Column = ColumnFromTileId(tileId),
                    Regularity = (tileType.IsChannelTileType() ? AssignerRegularity.Medium : AssignerRegularity.Low)
                };
            }

            return null;
        }

        /// <summary>
        /// Builds the tile object for an ID. The type comes from the stored hardware configuration
        /// rather than from decoding the ID, so an ID missing from that file is refused. Channel
        /// tiles also need a bay regular from the configuration. The concrete class is chosen by
        /// the type ID decoded from the tile ID, and an unlisted type ID returns null.
        /// </summary>
        protected override Tile CreateTileFromTileId(int tileId)
        {
            int channelRegular = 0;
            TileType tileTypeFromTileId = ConsoleHardwareConfigStore.GetTileTypeFromTileId(tileId);
            if (tileTypeFromTileId == TileType.Unknown)
            {
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "NOT CREATING tile with ID 0x{0:x4} as it is not in the hardware configuration. Check your hardware config file.",
                    tileId);
                return null;
            }

            int tileTypeId = TileIdToTileTypeId(tileId);
            if (tileTypeFromTileId.IsChannelTileType())
            {
                int? bayRegularFromTileId = ConsoleHardwareConfigStore.GetBayRegularFromTileId(tileId);
                if (!bayRegularFromTileId.HasValue)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0,
                        "NOT CREATING tile with type ID 0x{0:x2} and tile ID 0x{1:x4} as cannot find bay regular. Check your hardware config file.",
                        tileTypeId, tileId);
                    return null;
                }

                channelRegular = bayRegularFromTileId.Value;
            }

            Tile result = null;
            // Type IDs 104 (0x68) and 34920 (0x8868) both create a Tcr300StudioMonitorTile, and
            // 112 (0x70) creates a PowerTile.
            switch (tileTypeId)
            {
                case 32:
                    result = new BroadcastChannelTile(tileId, this, channelRegular);
                    break;
                case 96:
                    result = new Ts300MasterTile(tileId, this);
                    break;
                case 128:
                    result = new Ts300ControlTile(tileId, this);
                    break;
                case 112:
                    result = new PowerTile(tileId, this);
                    break;
                case 104:
                    result = new Tcr300StudioMonitorTile(tileId, this);
                    break;
                case 40:
                    result = new Ts300ChannelTile(tileId, this, channelRegular);
                    break;
                case 34920:
                    result = new Tcr300StudioMonitorTile(tileId, this);
                    break;
            }

            return result;
        }

        protected override void SetInitialTileParameters(Tile tile)
        {
            // The base parameters are applied first. The broadcast-specific step then runs only
            // for BroadcastTile tiles.
            base.SetInitialTileParameters(tile);
            (tile as BroadcastTile)?.UpdateFaderNotchParameters();
        }

        /// <summary>
        /// Returns null both when the ID matches no tile and when the tile is not a BroadcastTile;
        /// only the second case prints a message here. Every command handler stops silently on
        /// null.
        /// </summary>
        private BroadcastTile GetBroadcastTileFromArgs(UserArgumentValues userArgs)
        {
            PriroraDevice tileFromArgs = GetTileFromArgs(userArgs);
            if (tileFromArgs == null)
            {
                return null;
            }

            var broadcastTile = tileFromArgs as BroadcastTile;
            if (!(tileFromArgs is BroadcastTile))
            {
                Console.WriteLine("Could not cast the Tile to a BroadcastTile.");
            }

            return broadcastTile;
        }

        private void SetTileRegister(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            if (!userArgs.GetValueForArgument("Register Offset", out var value))
            {
                Console.WriteLine("Please specify a register offset.");
                return;
            }

            // Replace removes every "0x" in the text, not just a leading one, and the hex parse
            // then checks the type's range: the offset must fit a uint (up to eight hex digits),
            // and the value must fit a ushort, so 0x12345 is rejected.
            value = value.Replace("0x", string.Empty);
            if (!uint.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var result))
            {
                Console.WriteLine("Please specify a valid register offset of the form 0x12345678.");
                return;
            }

            if (!userArgs.GetValueForArgument("Register Value", out value))
            {
                Console.WriteLine("Please specify a register value.");
                return;
            }

            value = value.Replace("0x", string.Empty);
            if (!ushort.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var result2))
            {
                Console.WriteLine("Please specify a valid register value of the form 0x1234.");
                return;
            }

            // The parsed offset and value are passed to ResetModuleGpi, and the confirmation is
            // printed afterwards whatever that call does.
            bc.ResetModuleGpi(result, result2);
            Console.WriteLine("Set tile 0x{0:x4}, register offset 0x{1:x8} to value 0x{2:x4} ({3} dec)", bc.TileId,
                result, result2, result2);
        }

        private void GetTileRegister(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            if (!userArgs.GetValueForArgument("Register Offset", out var value))
            {
                Console.WriteLine("Please specify a register offset.");
                return;
            }

            value = value.Replace("0x", string.Empty);
            if (!uint.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var result))
            {
                Console.WriteLine("Please specify a valid register offset of the form 0x12345678.");
                return;
            }

            Console.WriteLine("Getting tile 0x{0:x4}, register offset 0x{1:x8}", bc.TileId, result);
            // Only the request line is printed here; the register value itself is not printed by
            // this method.
            bc.GetModuleGpi(result);
        }

        private void SetTileFramRegister(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            if (!userArgs.GetValueForArgument("Register Offset", out var value))
            {
                Console.WriteLine("Please specify a register offset.");
                return;
            }

            value = value.Replace("0x", string.Empty);
            // FRAM offsets are limited to 16 bits and FRAM values to one byte, so a value such as
            // 0x123 fails the parse and is reported.
            if (!ushort.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var result))
            {
                Console.WriteLine("Please specify a valid register offset of the form 0x1234.");
                return;
            }

            if (!userArgs.GetValueForArgument("Register Value", out value))
            {
                Console.WriteLine("Please specify a register value.");
                return;
            }

            value = value.Replace("0x", string.Empty);
            if (!byte.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var result2))
            {
                Console.WriteLine("Please specify a valid register value of the form 0x12.");
                return;
            }

            // The parsed offset and byte value are passed to MuteOnCurrentCrash, and the
            // confirmation is printed afterwards.
            bc.MuteOnCurrentCrash(result, result2);
            Console.WriteLine("Set tile 0x{0:x4}, register offset 0x{1:x4} to value 0x{2:x2} ({3} dec)", bc.TileId,
                result, result2, result2);
        }

        private void GetTileFramRegister(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            if (!userArgs.GetValueForArgument("Register Offset", out var value))
            {
                Console.WriteLine("Please specify a register offset.");
                return;
            }

            value = value.Replace("0x", string.Empty);
            if (!ushort.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var result))
            {
                Console.WriteLine("Please specify a valid register offset of the form 0x1234.");
                return;
            }

            Console.WriteLine("Getting tile 0x{0:x4}, FRAM register offset 0x{1:x4}", bc.TileId, result);
            // The FRAM offset is passed to MuteOffCurrentCrash after the request line is printed.
            bc.MuteOffCurrentCrash(result);
        }

        private void SetTileHibernation(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            // The state must parse as a HibernationState value such as None, Partial or Full.
            if (!userArgs.GetEnumValueForArgument("Hibernation State", out HibernationState value))
            {
                Console.WriteLine("Please specify a hibernation state.");
                return;
            }

            (bc as IHibernates)?.SetHibernation(value);
        }

        private void SetTileGammaRgb(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            if (!userArgs.GetInt32ValueForArgument("RGB Type", out var value))
            {
                Console.WriteLine("Please specify an RGB Type.");
                return;
            }

            if (!userArgs.GetInt32ValueForArgument("Gamma R Value", out var value2))
            {
                Console.WriteLine("Please specify a gamma R value.");
                return;
            }

            // Each gamma value is clamped to 0 to 255 before the byte cast, so 300 is sent as 255
            // and -5 as 0 instead of wrapping.
            value2 = Math.Max(value2, 0);
            value2 = Math.Min(value2, 255);
            if (!userArgs.GetInt32ValueForArgument("Gamma G Value", out var value3))
            {
                Console.WriteLine("Please specify a gamma G value.");
                return;
            }

            value3 = Math.Max(value3, 0);
            value3 = Math.Min(value3, 255);
            if (!userArgs.GetInt32ValueForArgument("Gamma B Value", out var value4))
            {
                Console.WriteLine("Please specify a gamma B value.");
                return;
            }

            value4 = Math.Max(value4, 0);
            value4 = Math.Min(value4, 255);
            // The RGB type and the three clamped gammas are passed as bytes to
            // ConfigureHardModuleRgb.
            bc.ConfigureHardModuleRgb((byte) value, (byte) value2, (byte) value3, (byte) value4);
        }

        private void SetTileGammaOled(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            if (!userArgs.GetInt32ValueForArgument("OLED Index", out var value))
            {
                Console.WriteLine("Please specify an OLED Index.");
                return;
            }

            if (!userArgs.GetInt32ValueForArgument("Gamma Value", out var value2))
            {
                Console.WriteLine("Please specify a gamma value.");
                return;
            }

            value2 = Math.Max(value2, 0);
            value2 = Math.Min(value2, 255);
            // The OLED index and the clamped gamma are passed as bytes to CheckCrosspointStatus.
            bc.CheckCrosspointStatus((byte) value, (byte) value2);
        }

        private void GetTileStoredGammaOled(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            if (!userArgs.GetInt32ValueForArgument("OLED Index", out var value))
            {
                Console.WriteLine("Please specify an OLED Index.");
                return;
            }

            // RequestSoftwareVersion is called with the OLED index; a negative result is reported
            // as unavailable and any other result is printed as the gamma.
            int num = bc.RequestSoftwareVersion(value);
            if (num < 0)
            {
                Console.WriteLine("Unable to get gamma for oled {0}", value);
            }
            else
            {
                Console.WriteLine("Gamma for oled {0} is {1}", value, num);
            }
        }

        private void SetFaderResistanceEnabled(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            userArgs.GetBoolValueForArgument("enabled", out var value);
            if (!userArgs.GetInt32ValueForArgument("Fader Index", out var value2))
            {
                Console.WriteLine("Please specify an Fader Index.");
            }
            else
            {
                // The fader index is cast to a byte and passed with the enabled flag to
                // SetLineInHardware.
                bc.SetLineInHardware((byte) value2, value);
            }
        }

        private void SetFaderResistanceLevel(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            if (!userArgs.GetInt32ValueForArgument("Resistance", out var value))
            {
                Console.WriteLine("Please specify a resistance.");
            }
            else
            {
                // Clamped to 0 to 2047, so 3000 becomes 2047 and -1 becomes 0. It then goes
                // through the same SetUnmixingInHardware call that fader-feel changes use.
                value = RangeLimitHelper.RangeLimit(value, 0, 2047);
                bc.SetUnmixingInHardware((ushort) value);
            }
        }

        private void SetLcdPower(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            if (!userArgs.GetBoolValueForArgument("IsLcdPowered", out var value))
            {
                Console.WriteLine("missing power state argument.");
            }
            else
            {
                // The parsed power flag is passed to AddPowerSamplingDevice.
                bc.AddPowerSamplingDevice(value);
            }
        }

        private void SetFanToMax(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc == null)
            {
                return;
            }

            if (!userArgs.GetBoolValueForArgument("FanMaxEnable", out var value))
            {
                Console.WriteLine("missing fan max enable argument.");
            }
            else
            {
                // The parsed flag is passed to EnableSmartCardFans.
                bc.EnableSmartCardFans(value);
            }
        }

        private void RequestVersion(UserArgumentValues userArgs)
        {
            var bc = GetBroadcastTileFromArgs(userArgs);
            if (bc != null)
            {
                // Prints the boolean result of EnableDac as the success of the request.
                var flag = bc.EnableDac();
                Console.WriteLine($"Requested software version: success: {flag}");
            }
        }

        /// <summary>
        /// Expects a list whose first element is the row and second the column. Any other payload
        /// is ignored without logging, and (0, 0) is stored like any other position.
        /// </summary>
        private void OnPrimaryScreenPositionChanged(object sender, ValueEventArgs e)
        {
            if (e is IntListValueEventArgs intListValueEventArgs)
            {
                primaryScreenPosition = new ScreenPosition
                {
                    Row = intListValueEventArgs.IntListValue[0],
                    Column = intListValueEventArgs.IntListValue[1]
                };
                Trace.TraceEvent(TraceEventType.Information, 0, "Primary screen position reported at ({0}, {1}).",
                    primaryScreenPosition.Row, primaryScreenPosition.Column);
            }
        }

        private void OnSecondaryScreenPositionChanged(object sender, ValueEventArgs e)
        {
            if (!(e is IntListValueEventArgs intListValueEventArgs))
            {
                Trace.TraceEvent(TraceEventType.Error, 0,
                    "Secondary screen position report expect IntListValue, got {0}", e);
                return;
            }

            int num = intListValueEventArgs.IntListValue[0];
            int num2 = intListValueEventArgs.IntListValue[1];
            Trace.TraceEvent(TraceEventType.Information, 0,
                "Secondary screen position reported at ({0}, {1}).", num, num2);
            // A secondary report of (0, 0) clears the stored position instead of recording it, so
            // the next configuration generation either infers a secondary screen or leaves it out.
            if (num == 0 && num2 == 0)
            {
                Trace.TraceEvent(TraceEventType.Information, 0,
                    "Invalid secondary screen position detected.");
                secondaryScreenPosition = null;
            }
            else
            {
                secondaryScreenPosition = new ScreenPosition
                {
                    Row = num,
                    Column = num2
                };
            }
        }

        /// <summary>
        /// Mutable row and column pair used for reported or inferred screen cells; its ToString is
        /// what Show prints.
        /// </summary>
        private class ScreenPosition
        {
            private int row;
            private int column;

            public int Row
            {
                get { return row; }
                set { row = value; }
            }

            public int Column
            {
                get { return column; }
                set { column = value; }
            }

            public override string ToString()
            {
                return string.Format("Row: {0} Column: {1}", Row, Column);
            }
        }
    }
}
