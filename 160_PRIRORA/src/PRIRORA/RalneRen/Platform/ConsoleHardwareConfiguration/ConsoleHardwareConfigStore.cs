/*
 * Holds the console's tile and screen layout (a ConsoleHardwareConfig) in one static field and
 * answers layout queries against it, such as which tile sits in a bay, which screen is above a
 * tile and which tile is the follow-detail tile. Initialise fills that field from an XML file in
 * SystemFilePaths.ConfigFileDir. If no file loads, it uses the built-in per-model defaults
 * instead. The file helpers write, delete, load and export those files, each under one named mutex
 * so that several processes can share the directory. Initialise or LoadHardwareConfigFile must run
 * before any query, because every query reads the field directly. Changes of the follow-detail
 * tile, from a load, the fallback or an LED change on the watched control, are announced through
 * FollowDetailTileIdChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ConsoleProcessUtil = PRIRORA.TempestUtils.ProcessUtil;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration
{
    /// <summary>
    /// Static, so the layout and the file mutex are shared by every caller in the process; the
    /// static constructor runs before the first member is used.
    /// </summary>
    public static class ConsoleHardwareConfigStore
    {
        /// <summary>
        /// Assigned in the static constructor body, which C# runs after all static field
        /// initializers, so no initializer below may use it.
        /// </summary>
        private static readonly Severity.SeverityTraceSource m_TraceSource;

        public const int BroadcastTileStartingColumn = 4;
        /// <summary>
        /// Row index that marks a tile as remote. IsTileRemote compares against it,
        /// OrderTileConfigs sorts such tiles as row 0, and FindTileBayAndScreenRowColumn maps it to
        /// screen row 1 instead of row + 1.
        /// </summary>
        public const int RemoteTileRow = 3;
        public const PhysicalModel DefaultBroadcastTileConfigPhysicalModel = PhysicalModel.S500_Full;

        #region Hard-coded defaults

        /// <summary>
        /// Built-in layouts, one array per physical model, consumed by
        /// m_DefaultTileAndScreenConfigPairs. Each fader tile uses Channel regularity with its own
        /// n in ToRegular(Channel, n), which is the value the bay lookups match against. The master
        /// and control tiles all share Total regular 0.
        /// </summary>
        private static readonly TileConfig[] DefaultV100TileConfigs = new TileConfig[]  { new TileConfig(TileType.Fader, "0100", 0, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel,0), "Fader Tile 1" ),
                                                                                     new TileConfig(TileType.Fader, "0101", 0, 3, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 1), "Fader Tile 2" ),
                                                                                     new TileConfig(TileType.Fader, "0102", 0, 4, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 2), "Fader Tile 3"),
                                                                                     new TileConfig(TileType.ControlDeprecated, "0F04", 1, 2, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total,0), "Control Tile" ),
                                                                                     new TileConfig(TileType.MasterCentre, "0A04", 1, 4, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total, 0), "Master Tile"),
                                                                                     new TileConfig(TileType.Fader, "0104", 3, 1, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 4), "Remote Fader Tile 1"),
                                                                                     new TileConfig(TileType.Fader, "0105", 3, 5, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 5), "Remote Fader Tile 2")
                                                                                    };

        private static readonly TileConfig[] DefaultR100TileConfigs = new TileConfig[]  { new TileConfig(TileType.Fader, "0100", 0, 3, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel,0), "Fader Tile 1" ),
                                                                                      new TileConfig(TileType.Fader, "0101", 0, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 1), "Fader Tile 2" ),
                                                                                      new TileConfig(TileType.Fader, "0102", 1, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 2), "Fader Tile 3"),
                                                                                      new TileConfig(TileType.Master, "0204", 0, 4, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total,0), "Master Tile" ),
                                                                                      new TileConfig(TileType.ControlDeprecated, "0F04", 1, 4, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total, 0), "Control Tile"),
                                                                                      new TileConfig(TileType.Fader, "0104", 3, 1, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 4), "Remote Fader Tile 1"),
                                                                                      new TileConfig(TileType.Fader, "0105", 3, 5, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 5), "Remote Fader Tile 2")
                                                                                     };

        private static readonly TileConfig[] DefaultLiveL100TileConfigs = new TileConfig[]  { new TileConfig(TileType.Fader, "0100", 0, 3, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel,0), "Fader Tile 1" ),
                                                                                      new TileConfig(TileType.Fader, "0101", 0, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 1), "Fader Tile 2" ),
                                                                                      new TileConfig(TileType.Fader, "0102", 1, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 2), "Fader Tile 3"),
                                                                                      new TileConfig(TileType.Master, "0204", 0, 4, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total,0), "Master Tile" ),
                                                                                      new TileConfig(TileType.Control, "0304", 1, 4, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total, 0), "Control Tile"),
                                                                                      new TileConfig(TileType.Fader, "0104", 3, 1, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 4), "Remote Fader Tile 1"),
                                                                                      new TileConfig(TileType.Fader, "0105", 3, 5, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 5), "Remote Fader Tile 2")
                                                                                     };

        private static readonly TileConfig[] DefaultV200TileConfigs = new TileConfig[] { new TileConfig(TileType.Fader, "0100", 0, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel,0), "Fader Tile 1" ),
                                                                                     new TileConfig(TileType.Fader, "0101", 0, 3, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 1), "Fader Tile 2" ),
                                                                                     new TileConfig(TileType.Fader, "0102", 0, 4, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 2), "Fader Tile 3"),
                                                                                     new TileConfig(TileType.MiscFunctionCardDeprecated, "0804", 1, 2, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total,0), "Misc Functions Tile" ),
                                                                                     new TileConfig(TileType.MasterDeprecated, "0A04", 1, 4, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total, 0), "Master Tile"),
                                                                                     new TileConfig(TileType.Fader, "0104", 3, 1, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 4), "Remote Fader Tile 1"),
                                                                                     new TileConfig(TileType.Fader, "0105", 3, 5, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 5), "Remote Fader Tile 2")
                                                                                    };

        private static readonly TileConfig[] DefaultL100TileConfigs = new TileConfig[] { new TileConfig(TileType.Fader, "0100", 0, 3, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel,0), "Fader Tile 1" ),
                                                                                     new TileConfig(TileType.Fader, "0101", 0, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 1), "Fader Tile 2" ),
                                                                                     new TileConfig(TileType.Fader, "0102", 2, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 2), "Fader Tile 3"),
                                                                                     new TileConfig(TileType.MasterMix, "0404", 1, 4, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total,0), "Master Tile" ),
                                                                                     new TileConfig(TileType.ControlDeprecated, "0F04", 1, 3, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total, 0), "Control Tile"),
                                                                                     new TileConfig(TileType.Fader, "0104", 3, 1, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 4), "Remote Fader Tile 1"),
                                                                                     new TileConfig(TileType.Fader, "0105", 3, 5, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 5), "Remote Fader Tile 2")
                                                                                    };

        private static readonly TileConfig[] DefaultL200TileConfigs = new TileConfig[] { new TileConfig(TileType.Fader, "0100", 0, 3, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel,0), "Fader Tile 1" ),
                                                                                     new TileConfig(TileType.Fader, "0101", 0, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 1), "Fader Tile 2" ),
                                                                                     new TileConfig(TileType.Fader, "0102", 2, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 2), "Fader Tile 3"),
                                                                                     new TileConfig(TileType.MasterMix, "0404", 1, 4, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total,0), "Master Tile" ),
                                                                                     new TileConfig(TileType.Control, "0304", 1, 3, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total, 0), "Control Tile"),
                                                                                     new TileConfig(TileType.Fader, "0104", 3, 1, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 4), "Remote Fader Tile 1"),
                                                                                     new TileConfig(TileType.Fader, "0105", 3, 5, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 5), "Remote Fader Tile 2")
                                                                                    };

        private static readonly TileConfig[] DefaultT100TileConfigs = new TileConfig[] { new TileConfig(TileType.Fader, "0100", 0, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel,0), "Fader Tile 1" ),
                                                                                     new TileConfig(TileType.Fader, "0101", 0, 3, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 1), "Fader Tile 2" ),
                                                                                     new TileConfig(TileType.Fader, "0102", 0, 4, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 2), "Fader Tile 3"),
                                                                                     new TileConfig(TileType.AuxBusMasterMix, "0604", 1, 3, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total,0), "Master Tile" ),
                                                                                     new TileConfig(TileType.Fader, "0104", 3, 1, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 4), "Remote Fader Tile 1"),
                                                                                     new TileConfig(TileType.Fader, "0105", 3, 5, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 5), "Remote Fader Tile 2")
                                                                                    };

        private static readonly TileConfig[] DefaultT200TileConfigs = new TileConfig[] { new TileConfig(TileType.Fader, "0100", 0, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel,0), "Fader Tile 1" ),
                                                                                     new TileConfig(TileType.Fader, "0101", 2, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 1), "Fader Tile 2" ),
                                                                                     new TileConfig(TileType.Fader, "0102", 2, 3, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 2), "Fader Tile 3"),
                                                                                     new TileConfig(TileType.CompositeMasterSlave, "0704", 0, 3, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total,0), "Master Tile" ),
                                                                                     new TileConfig(TileType.Fader, "0104", 3, 1, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 4), "Remote Fader Tile 1"),
                                                                                     new TileConfig(TileType.Fader, "0105", 3, 5, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 5), "Remote Fader Tile 2")
                                                                                    };

        /// <summary>
        /// Five entries with only three channel tiles, so bay lookups for the regulars made from n
        /// = 4 and 5 find nothing with this layout.
        /// </summary>
        private static readonly TileConfig[] DefaultR200TileConfigs = new TileConfig[] { new TileConfig(TileType.Fader, "0100", 0, 2, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel,0), "Fader Tile 1" ),
                                                                                     new TileConfig(TileType.Fader, "0101", 0, 3, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 1), "Fader Tile 2" ),
                                                                                     new TileConfig(TileType.Fader, "0102", 1, 3, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 2), "Fader Tile 3"),
                                                                                     new TileConfig(TileType.ModernStudioFullMasterMix, "0504", 0, 4, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total,0), "Master Tile" ),
                                                                                     new TileConfig(TileType.Control, "0304", 1, 4, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total, 0), "Control Tile")
                                                                                    };

        /// <summary>
        /// Eight entries, six of them Fader500 channel tiles with n running from 0 to 5, so every
        /// bay from ToRegular(Channel, 0) to ToRegular(Channel, 5) resolves to a tile.
        /// </summary>
        private static readonly TileConfig[] DefaultS500TileConfigs = new TileConfig[] { new TileConfig(TileType.Fader500, "2014", 1, 4, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 0), "Fader Tile 1"),
                                                                                     new TileConfig(TileType.Fader500, "2004", 0, 4, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 1), "Fader Tile 2"),
                                                                                     new TileConfig(TileType.Fader500, "2006", 0, 6, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 2), "Fader Tile 3"),
                                                                                     new TileConfig(TileType.Control500, "8018", 1, 8, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total,0), "Control Tile"),
                                                                                     new TileConfig(TileType.Master500, "6008", 0, 8, AssignerRegularity.Total, AssignerRegularityHelper.ToRegular(AssignerRegularity.Total,0), "Master Tile"),
                                                                                     new TileConfig(TileType.Fader500, "2009", 0, 9, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 3), "Fader Tile 4"),
                                                                                     new TileConfig(TileType.Fader500, "201b", 1, 11, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 4), "Fader Tile 5"),
                                                                                     new TileConfig(TileType.Fader500, "200b", 0, 11, AssignerRegularity.Channel, AssignerRegularityHelper.ToRegular(AssignerRegularity.Channel, 5), "Fader Tile 6")
                                                                                    };

        /// <summary>
        /// Screen layouts per model. Every table except the S500 one holds a single Main screen, so
        /// Overview lookups in UpdateFollowDetailTile and FindTileUnderScreenBayRegular find no
        /// screen for those models.
        /// </summary>
        private static readonly ScreenConfig[] DefaultV100ScreenConfigs = new ScreenConfig[]  { new ScreenConfig(ScreenType.Main, 1, 3)
                                                                                             };

        private static readonly ScreenConfig[] DefaultR100ScreenConfigs = new ScreenConfig[]  { new ScreenConfig(ScreenType.Main, 1, 3)
                                                                                             };

        private static readonly ScreenConfig[] DefaultLiveL100ScreenConfigs = new ScreenConfig[]  { new ScreenConfig(ScreenType.Main, 1, 3)
                                                                                             };

        private static readonly ScreenConfig[] DefaultV200ScreenConfigs = new ScreenConfig[]  { new ScreenConfig(ScreenType.Main, 1, 3)
                                                                                             };

        private static readonly ScreenConfig[] DefaultL100ScreenConfigs = new ScreenConfig[]  { new ScreenConfig(ScreenType.Main, 1, 2)
                                                                                             };

        private static readonly ScreenConfig[] DefaultL200ScreenConfigs = new ScreenConfig[]  { new ScreenConfig(ScreenType.Main, 1, 2)
                                                                                             };

        private static readonly ScreenConfig[] DefaultT100ScreenConfigs = new ScreenConfig[] { new ScreenConfig(ScreenType.Main, 1, 3)
                                                                                         };

        private static readonly ScreenConfig[] DefaultT200ScreenConfigs = new ScreenConfig[] { new ScreenConfig(ScreenType.Main, 1, 2)
                                                                                         };

        private static readonly ScreenConfig[] DefaultR200ScreenConfigs = new ScreenConfig[] { new ScreenConfig(ScreenType.Main, 1, 2)
                                                                                         };

        /// <summary>
        /// Two screens. TileIsInLeftScreenGroup assigns each channel tile to the screen above it or
        /// to the nearest one, and GetScreenBayRowNumberForRecall1Screen treats the screen with the
        /// smaller Column as the left group.
        /// </summary>
        private static readonly ScreenConfig[] DefaultS500ScreenConfigs = new ScreenConfig[] { new ScreenConfig(ScreenType.Main, 1, 6),
                                                                                          new ScreenConfig(ScreenType.Overview, 1, 9)
                                                                                         };


        /// <summary>
        /// Follow-detail tile ids stored in the default configs when the process runs on a console.
        /// InspectHardwareConfig compares them against tile Id to mark the follow-detail tile with
        /// an asterisk.
        /// </summary>
        private const int DefaultV100TileConfigsFollowDetailTileId = 257;
        private const int DefaultR100TileConfigsFollowDetailTileId = 256;
        private const int DefaultLiveL100TileConfigsFollowDetailTileId = 256;
        private const int DefaultV200TileConfigsFollowDetailTileId = 257;
        private const int DefaultL100TileConfigsFollowDetailTileId = 257;
        private const int DefaultL200TileConfigsFollowDetailTileId = 257;
        private const int DefaultT100TileConfigsFollowDetailTileId = 257;
        private const int DefaultT200TileConfigsFollowDetailTileId = 256;
        private const int DefaultR200TileConfigsFollowDetailTileId = 257;
        /// <summary>
        /// Replaces the per-model id for eight of the ten defaults when
        /// ConsoleProcessUtil.IsOnAConsole is false. The Radio_R200 and S500_Full entries use their
        /// own constant either way.
        /// </summary>
        private const int OffConsoleFollowDetailTileId = 260;
        /// <summary>
        /// Public, and used as the S500_Full default whether or not the process runs on a console.
        /// </summary>
        public const int BroadcastSeriesFollowDetailTileId = 0x2004;

#endregion

        /// <summary>
        /// Defaults keyed by physical model. Because this is a static field initializer,
        /// ConsoleProcessUtil.IsOnAConsole is read once, at type initialization, and later changes
        /// to it do not alter these entries. EnsureDefaultHardwareConfigFileExists serializes these
        /// values, and Initialise's fallback picks from them.
        /// </summary>
        private static readonly Dictionary<PhysicalModel, ConsoleHardwareConfig> m_DefaultTileAndScreenConfigPairs = new Dictionary<PhysicalModel, ConsoleHardwareConfig>()
        {
            { PhysicalModel.TV_T200,      new ConsoleHardwareConfig(DefaultT200TileConfigs, DefaultT200ScreenConfigs, ConsoleProcessUtil.IsOnAConsole? DefaultT200TileConfigsFollowDetailTileId: OffConsoleFollowDetailTileId) },
            { PhysicalModel.TV_T100,      new ConsoleHardwareConfig(DefaultT100TileConfigs, DefaultT100ScreenConfigs, ConsoleProcessUtil.IsOnAConsole? DefaultT100TileConfigsFollowDetailTileId: OffConsoleFollowDetailTileId) },
            { PhysicalModel.London_L200, new ConsoleHardwareConfig(DefaultL200TileConfigs, DefaultL200ScreenConfigs, ConsoleProcessUtil.IsOnAConsole? DefaultL200TileConfigsFollowDetailTileId: OffConsoleFollowDetailTileId) },
            { PhysicalModel.London_L100, new ConsoleHardwareConfig(DefaultL100TileConfigs, DefaultL100ScreenConfigs, ConsoleProcessUtil.IsOnAConsole? DefaultL100TileConfigsFollowDetailTileId: OffConsoleFollowDetailTileId) },
            { PhysicalModel.Vienna_V200, new ConsoleHardwareConfig(DefaultV200TileConfigs, DefaultV200ScreenConfigs, ConsoleProcessUtil.IsOnAConsole? DefaultV200TileConfigsFollowDetailTileId: OffConsoleFollowDetailTileId) },
            { PhysicalModel.Live_L100,   new ConsoleHardwareConfig(DefaultLiveL100TileConfigs, DefaultLiveL100ScreenConfigs, ConsoleProcessUtil.IsOnAConsole? DefaultLiveL100TileConfigsFollowDetailTileId: OffConsoleFollowDetailTileId) },
            { PhysicalModel.Radio_J100,   new ConsoleHardwareConfig(DefaultR100TileConfigs, DefaultR100ScreenConfigs, ConsoleProcessUtil.IsOnAConsole? DefaultR100TileConfigsFollowDetailTileId: OffConsoleFollowDetailTileId) },
            { PhysicalModel.Vienna_V100, new ConsoleHardwareConfig(DefaultV100TileConfigs, DefaultV100ScreenConfigs, ConsoleProcessUtil.IsOnAConsole? DefaultV100TileConfigsFollowDetailTileId: OffConsoleFollowDetailTileId) },
            { PhysicalModel.Radio_R200, new ConsoleHardwareConfig(DefaultR200TileConfigs, DefaultR200ScreenConfigs, DefaultR200TileConfigsFollowDetailTileId) },
            { PhysicalModel.S500_Full, new ConsoleHardwareConfig(DefaultS500TileConfigs, DefaultS500ScreenConfigs, BroadcastSeriesFollowDetailTileId)},
        };

        /// <summary>
        /// Named, so other processes opening the same name share this lock; every file helper waits
        /// on it. A thread that already owns a Mutex can wait on it again without blocking, which
        /// lets Initialise call LoadHardwareConfigFile and the writers call
        /// DeleteHardwareConfigFiles while holding it. Each successful wait must be matched by
        /// exactly one ReleaseMutex.
        /// </summary>
        private static readonly Mutex m_FileMutex = new Mutex(false, "ConsoleHardwareConfigStore.FileMutex");

        /// <summary>
        /// The active layout. It is null until Initialise or LoadHardwareConfigFile sets it, and
        /// every query dereferences it, so one of those must run first.
        /// </summary>
        private static ConsoleHardwareConfig m_HardwareConfig;

        #region constructors
        /// <summary>
        /// Runs once before first use. It registers the HardwareConfig debug commands, makes sure
        /// the config directory exists and subscribes to the control whose LED chooses the
        /// follow-detail screen.
        /// </summary>
        static ConsoleHardwareConfigStore()
        {
            m_TraceSource = new Severity.SeverityTraceSource("ConsoleHardwareConfigStore", System.Diagnostics.SourceLevels.Information);

            // The List command prints the compact summary, Show draws the grid from
            // InspectHardwareConfig, and Delete removes the files so the next Initialise falls
            // back or waits for a new file.
            CmdLevel hardwareConfigCmdLevel = Interp.Instance.FindOrAddLevel("HardwareConfig", "Hardware config commands.");
            hardwareConfigCmdLevel.AddCmd(new Cmd("List", "List all screens and tiles in the hardware config", ViewHardwareConfiguration));
            hardwareConfigCmdLevel.AddCmd(new Cmd("Show", "Show the hardware config", InspectHardwareConfig));
            hardwareConfigCmdLevel.AddCmd(new Cmd("Delete", "Delete the hardware config file so it is rebuilt on the next run", DeleteHardwareConfig));

            // Create the folder for config file storage, if it doesn't already exist
            try
            {
                // CreateDirectory does nothing when the directory already exists. A failure is
                // only traced, and later calls into the missing directory throw inside their own
                // try blocks.
                Directory.CreateDirectory(SystemFilePaths.ConfigFileDir);
            }
            catch (Exception e)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, "Unable to create config file directory with {0}", e);
            }

            // Update the config if recall is changed.
            new AutoEventAssignerControl("ConsoleHardwareConfigStoreFollowDetailScreenCtrl", AssignerRegularity.Total, 0, 0).DisplayChanged += OnFollowDetailScreenChanged;
        }
        #endregion

        /// <summary>
        /// Maps the watched LED to a screen: On selects the Main screen and any other status
        /// selects the Overview screen. It then moves the follow-detail tile under that screen.
        /// Arguments that are not LedValueEventArgs are traced and ignored, leaving the tile
        /// unchanged.
        /// </summary>
        private static void OnFollowDetailScreenChanged(object sender, ValueEventArgs e)
        {
            LedValueEventArgs OuterCallback = e as LedValueEventArgs;
            if (OuterCallback == null)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Invalid args. ConsoleHardwareConfigStore IsChannelViewOnInternal1Screen expected LedValueEventArgs, got {0}", e);
                return;
            }

            UpdateFollowDetailTile(OuterCallback.LedStatus == LedStatus.On ? ScreenType.Main : ScreenType.Overview);
        }

        /// <summary>
        /// Only LoadHardwareConfigFile sets this, to true, after a file deserializes. Initialise
        /// reads it to decide whether to fall back to the defaults.
        /// </summary>
        public static bool LoadedConfigurationFile { get; private set; }
        /// <summary>
        /// Loads the layout at startup, polling once a second until a config file appears or a
        /// deadline passes. The master stops after its first check even with no file. If nothing
        /// loaded, a built-in layout is chosen by product family and the follow-detail event is
        /// raised.
        /// </summary>
        internal static void Initialise(bool isMaster)
        {

            bool acquiredMutex = false;

            bool timedOut = false;
            try
            {
                // The master waits up to 500 ms per attempt for the mutex. Other processes only
                // test it (0 ms) and rely on the one-second sleep between attempts.
                int initialTimeout = isMaster ? 500 : 0;
                // Development mode gets the short deadline even for a process that is not the
                // master.
                bool isQuickTimeout = ProcessUtil.IsInDevelopmentMode || isMaster;
                int startTime = Environment.TickCount;
                // Deadline in Environment.TickCount milliseconds. For example, a non-master
                // outside development mode that starts at tick 10000 stops once TickCount passes
                // 50000, after about forty one-second attempts. The master, or any process in
                // development mode, stops after 5 s.
                int resetDelay = isQuickTimeout ? startTime + (5 * 1000) // 5 seconds
                    : startTime + (40 * 1000); // 40 seconds
                while (true)
                {
                    acquiredMutex = m_FileMutex.WaitOne(initialTimeout);
                    if (acquiredMutex)
                    {
                        // Got mutex, attempt to load config file
                        bool carryOn;
                        // The file list is taken under the mutex so another process cannot be
                        // halfway through replacing the files. If several match, whichever the
                        // directory listing returns first is loaded.
                        List<string> ports = FindHardwareConfigFiles().ToList();
                        if (ports.Count > 0)
                        {
                            // LoadHardwareConfigFile re-enters the mutex this thread owns and
                            // catches its own errors. So carryOn is true even if the file fails to
                            // parse; LoadedConfigurationFile then stays false and the fallback
                            // below applies.
                            LoadHardwareConfigFile(ports.First());
                            carryOn = true;
                        }
                        else
                        {
                            // With no file, a non-master keeps waiting for another process to
                            // write one, while the master stops here.
                            carryOn = isMaster;
                        }

                        // Released before sleeping so another process can create the file during
                        // the wait. The flag is cleared so the finally block does not release a
                        // second time.
                        m_FileMutex.ReleaseMutex();
                        acquiredMutex = false;

                        // Break once a config file has been loaded, or straight away if master
                        if (carryOn)
                        {
                            break;
                        }
                    }

                    // Checked whether or not the mutex was obtained, so a mutex held elsewhere for
                    // the whole period still ends the loop at the deadline.
                    timedOut = Environment.TickCount > resetDelay;
                    if (timedOut)
                    {
                        break;
                    }
                    // The pause happens without holding the mutex.
                    Thread.Sleep(1000);
                }
            }
            catch (Exception e)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Critical, 0, "Initialise: Failed with {0}", e);
            }
            finally
            {
                // Only true here if an exception left the loop between a successful wait and the
                // release above.
                if (acquiredMutex)
                {
                    m_FileMutex.ReleaseMutex();
                }
            }

            // Fallback path. If neither family option is set, m_HardwareConfig keeps whatever
            // value it already had.
            if (!LoadedConfigurationFile)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Initialise: Failed to load hardware config file, using default hardware config. is master={0}, timed out={1}", isMaster, timedOut);
                try
                {
                    // The Live family is tested first, so a process reporting both families gets
                    // the Live_L100 layout.
                    if (Options.Options.IsLiveFamily)
                    {
                        m_HardwareConfig = m_DefaultTileAndScreenConfigPairs[PhysicalModel.Live_L100];
                    }
                    else if (Options.Options.IsBroadcastFamily)
                    {
                        m_HardwareConfig = m_DefaultTileAndScreenConfigPairs[PhysicalModel.S500_Full];
                    }
                }
                catch (Exception e)
                {
                    m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Initialise: Exception generating fallback hardware config: {0}", e);
                    // Any exception from the option lookups falls back to whichever dictionary
                    // entry enumerates first.
                    m_HardwareConfig = m_DefaultTileAndScreenConfigPairs.First().Value;
                }

                // Announces the follow-detail tile of the fallback layout; the load path raises
                // the same event from LoadHardwareConfigFile.
                SetFollowDetailTileIdAndScreenType();
            }
        }

        #region HardwareConfig file helpers

        /// <summary>
        /// Ensures that a default hardware config file exists for the given model, creating a file with default values if overwriteExistingFile is true or no file for this device exists yet.
        /// Uses the model to get the physical model, and thus doesn't need to be the model of the console we're running on.
        /// No point supporting virtual models here too - just use physical models.
        /// </summary>
        public static void EnsureDefaultHardwareConfigFileExists(Model model, bool overwriteExistingFile)
        {
            // Invalid means no mapping was found. A model that misses every case and matches none
            // of IsS500, IsS300 or IsTcr stays Invalid and ends in the trace and assert below.
            PhysicalModel physicalModel = PhysicalModel.Invalid;
            switch (model)
            {
                case Model.T2v1:
                case Model.T2v3:
                    physicalModel = PhysicalModel.TV_T200;
                    break;
                case Model.T2:
                case Model.T2v2:
                    physicalModel = PhysicalModel.TV_T100;
                    break;
                case Model.L2v1:
                    physicalModel = PhysicalModel.London_L200;
                    break;
                case Model.L2:
                case Model.L2v4:
                    physicalModel = PhysicalModel.London_L100;
                    break;
                case Model.V2v1:
                    physicalModel = PhysicalModel.Vienna_V200;
                    break;
                case Model.L100:
                case Model.L100Plus:
                    physicalModel = PhysicalModel.Live_L100;
                    break;
                case Model.L2v2:
                case Model.L2v3:
                    physicalModel = PhysicalModel.Radio_J100;
                    break;
                case Model.V2:
                    physicalModel = PhysicalModel.Vienna_V100;
                    break;
                default:
                    // The family checks are tried in this order, so a model matching more than one
                    // gets the first match.
                    if (model.IsS500())
                    {
                        physicalModel = PhysicalModel.S500_Full;
                    }
                    else if (model.IsS300())
                    {
                        physicalModel = PhysicalModel.S300;
                    }
                    else if (model.IsTcr())
                    {
                        physicalModel = PhysicalModel.Tcr;
                    }
                    break;
            }

            // The PhysicalModel overload does the file work under the mutex.
            if (physicalModel != PhysicalModel.Invalid)
            {
                EnsureDefaultHardwareConfigFileExists(physicalModel, overwriteExistingFile);
                return;
            }

            m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EnsureDefaultHardwareConfigFileExists failed to find PhysicalModel for Model {0}.", model);
            // The assert carries the model name; no file is written for such a model.
            PriroraAssert.Assert(false, "Missing support for Model " + model.ToString());
        }

        /// <summary>
        /// Ensures that a default hardware config file exists for the given physical model, creating a file with default values if overwriteExistingFile is true or no file for this device exists yet.
        /// </summary>
        public static void EnsureDefaultHardwareConfigFileExists(PhysicalModel physicalModel, bool overwriteExistingFile)
        {
            bool acquiredMutex = false;
            try
            {
                // The enum name becomes part of the file name, so PhysicalModel.S500_Full gives
                // "HardwareConfiguration_S500_Full.xml". That name matches the pattern in
                // FindHardwareConfigFiles.
                string configFileName = "HardwareConfiguration_" + physicalModel + ".xml";
                string path = Path.Combine(SystemFilePaths.ConfigFileDir, configFileName);
                // Without overwrite, only a file for this exact model counts as existing. A file
                // written for a different model therefore gets replaced.
                if (overwriteExistingFile || !File.Exists(path))
                {
                    // The existence test above runs before the mutex is taken; the mutex is only
                    // awaited when a file has to be written.
                    acquiredMutex = m_FileMutex.WaitOne(5000);
                    if (acquiredMutex)
                    {
                        // Got mutex, create default hardware config file
                        DeleteHardwareConfigFiles();  // Delete any existing config files

                        // The preceding DeleteHardwareConfigFiles call re-enters the mutex and
                        // removes every matching file, so this write leaves a single config file
                        // in the directory.
                        m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "EnsureDefaultHardwareConfigFileExists: Creating hardware config file for physical model {0}", physicalModel);
                        // The defaults are looked up by physical model. A model with no entry
                        // makes the indexer throw KeyNotFoundException, which the catch below
                        // logs.
                        FileSerializableObject<ConsoleHardwareConfig>.SerializeViaXmlSerializer(m_DefaultTileAndScreenConfigPairs[physicalModel], path);
                    }
                    else
                    {
                        // Thrown only to reach the shared catch, so a timeout is logged like any
                        // other failure and the caller sees no exception.
                        throw new TimeoutException("Timed out waiting for file mutex");
                    }
                }
            }
            catch (Exception e)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "EnsureDefaultHardwareConfigFileExists: Failed for physical model {0} with {1}", physicalModel, e);
            }
            finally
            {
                // ReleaseMutex throws when the calling thread does not own the mutex, hence the
                // flag.
                if (acquiredMutex)
                {
                    m_FileMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Writes a caller-supplied layout as the only config file, named after physicalModel, then
        /// logs its text summary. followDetailTileId may be null. Errors, including a 5 s mutex
        /// timeout, are logged rather than thrown.
        /// </summary>
        public static void GenerateHardwareConfigurationFile(PhysicalModel physicalModel, IEnumerable<TileConfig> tileConfigs, IEnumerable<ScreenConfig> screenConfigs, int? followDetailTileId)
        {
            bool acquiredMutex = false;
            try
            {
                acquiredMutex = m_FileMutex.WaitOne(5000);
                if (acquiredMutex)
                {
                    // Removes files for every model first, so the new file is the only one
                    // Initialise or LoadHardwareConfigFile can pick.
                    DeleteHardwareConfigFiles();  // Delete any existing config files

                    m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "GenerateHardwareConfigurationFile: Creating hardware config file for physical model {0}", physicalModel);
                    // ToArray copies the sequences into new arrays, so later changes to the
                    // caller's collections do not alter what is written here.
                    ConsoleHardwareConfig hardwareConfig = new ConsoleHardwareConfig(tileConfigs.ToArray(), screenConfigs.ToArray(), followDetailTileId);
                    string configFileName = "HardwareConfiguration_" + physicalModel + ".xml";
                    string path = Path.Combine(SystemFilePaths.ConfigFileDir, configFileName);
                    FileSerializableObject<ConsoleHardwareConfig>.SerializeViaXmlSerializer(hardwareConfig, path);

                    // Logged after writing, so the trace shows the layout exactly as saved.
                    string report = hardwareConfig.GetStringOfScreensAndTiles();
                    m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "GenerateHardwareConfigurationFile: {0}", report);
                }
                else
                {
                    throw new TimeoutException("Timed out waiting for file mutex");
                }
            }
            catch (Exception e)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "GenerateHardwareConfigurationFile: Failed for physical model {0} with {1}", physicalModel, e);
            }
            finally
            {
                if (acquiredMutex)
                {
                    m_FileMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Tries to read the hardware config serializable class from storage.
        /// Will pick a config file if fileName is not specified.
        /// </summary>
        public static void LoadHardwareConfigFile(string fileName = null)
        {
            // Loads fileName, or the first listed config file when it is null, into
            // m_HardwareConfig and raises FollowDetailTileIdChanged. If no file is found,
            // deserialization fails or the 5 s mutex wait times out, the previous layout stays and
            // only a trace records it.
            bool acquiredMutex = false;
            try
            {
                acquiredMutex = m_FileMutex.WaitOne(5000);
                if (acquiredMutex)
                {
                    if (fileName == null)
                    {
                        // The choice of file is made inside the mutex, so the listing matches what
                        // gets loaded.
                        fileName = FindHardwareConfigFiles().FirstOrDefault();
                    }

                    if (fileName != null)
                    {
                        m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "LoadHardwareConfigFile: Loading hardware config from file \"{0}\"", fileName);
                        // m_HardwareConfig is only replaced once deserialization returns, so a
                        // failing file leaves the old layout in place.
                        m_HardwareConfig = FileSerializableObject<ConsoleHardwareConfig>.DeserializeViaXmlSerializer(fileName);
                        LoadedConfigurationFile = true;
                        // Subscribers run while this thread still holds the file mutex.
                        SetFollowDetailTileIdAndScreenType();
                    }
                    else
                    {
                        m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "LoadHardwareConfigFile: Cannot find a hardware configuration file");
                    }
                }
                else
                {
                    throw new TimeoutException("Timed out waiting for file mutex");
                }
            }
            catch (Exception e)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "LoadHardwareConfigFile: Failed with {0}", e);
            }
            finally
            {
                if (acquiredMutex)
                {
                    m_FileMutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Deletes every file FindHardwareConfigFiles matches. It returns true when all deletes
        /// complete, including when there were none. A mutex timeout or a delete error returns
        /// false after logging, possibly with some files already gone.
        /// </summary>
        public static bool DeleteHardwareConfigFiles()
        {
            bool deleted = false;
            bool acquiredMutex = false;
            try
            {
                acquiredMutex = m_FileMutex.WaitOne(5000);
                if (acquiredMutex)
                {
                    // ToList takes the complete listing before the first delete starts.
                    FindHardwareConfigFiles().ToList().ForEach(File.Delete);
                    deleted = true;
                }
                else
                {
                    throw new TimeoutException("Timed out waiting for file mutex");
                }
            }
            catch (Exception e)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DeleteHardwareConfigFiles: Failed with {0}", e);
            }
            finally
            {
                if (acquiredMutex)
                {
                    m_FileMutex.ReleaseMutex();
                }
            }
            return deleted;
        }

        /// <summary>
        /// Adapter for the Delete debug command, which needs a method with no return value.
        /// </summary>
        private static void DeleteHardwareConfig()
        {
            DeleteHardwareConfigFiles();
        }

        /// <summary>
        /// Export the hardware config files into a folder on any removable media detected, as a place where customers could create their own hardware config.
        /// </summary>
        public static bool ExportHardwareConfigFiles()
        {
            // Copies the current config files to the first removable drive, under
            // ProductExportRootDirName and a HardwareConfigurations folder. It returns false when
            // there is nothing to copy, no removable drive or any error. This method does not take
            // the file mutex.
            List<string> oldConfigFiles = FindHardwareConfigFiles().ToList();
            if (oldConfigFiles.Count == 0)
            {
                // Nothing to export!
                return false;
            }

            // Only the first removable drive that GetDrives reports is used, even when several are
            // connected.
            DriveInfo drive = DriveInfo.GetDrives().FirstOrDefault(d => d.DriveType == DriveType.Removable);
            if (drive == null)
            {
                // No connected removable storage medium
                return false;
            }

            bool copiedFiles = false;
            try
            {
                string exportConfigDir = System.IO.Path.Combine(drive.Name, SystemFilePaths.ProductExportRootDirName, "HardwareConfigurations");
                if (!Directory.Exists(exportConfigDir))
                {
                    // CreateDirectory also creates the missing ProductExportRootDirName parent.
                    Directory.CreateDirectory(exportConfigDir);
                }
                foreach(string configFileName in oldConfigFiles)
                {
                    // GetFileName keeps only the name part; the empty check skips a path that ends
                    // in a directory separator.
                    string fileNameOnly = Path.GetFileName(configFileName);
                    if (!String.IsNullOrEmpty(fileNameOnly))
                    {
                        string newFile = Path.Combine(exportConfigDir, fileNameOnly);
                        // File.Copy without the overwrite flag throws if the target exists, so an
                        // earlier export is deleted first.
                        if (File.Exists(newFile))
                        {
                            File.Delete(newFile);
                        }
                        File.Copy(configFileName, newFile);
                    }
                }
                // Set only after every file copied. An exception part-way leaves the earlier
                // copies on the drive and returns false.
                copiedFiles = true;
            }
            catch (Exception e)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Could not export hardware config files with {0}", e);
            }

            return copiedFiles;
        }

        /// <summary>
        /// Detects the locations of the hardware config files
        /// </summary>
        private static IEnumerable<string> FindHardwareConfigFiles()
        {
            // Searches only the top level of the config directory for HardwareConfiguration_*.xml
            // files. It throws if the directory is missing, and each caller catches that.
            return Directory.GetFiles(SystemFilePaths.ConfigFileDir, "HardwareConfiguration_*.xml", SearchOption.TopDirectoryOnly);
        }
        #endregion

        #region HardwareConfig queries
        /// <summary>
        /// Returns the bay/regular of a channel tile with the given tile id.
        /// </summary>
        public static int? GetBayRegularFromTileId(int tileId)
        {
            // Scans every tile without stopping, so if several channel tiles share the id the last
            // one's Regular wins. Only channel tiles count, so a master tile with this id yields
            // null.
            int? bayRegular = null;
            foreach (TileConfig tile in GetTileConfigs())
            {
                if (tile.TileType.IsChannelTileType() && tile.Id == tileId)
                {
                    bayRegular = tile.Regular;
                }
            }
            // Null here means no channel tile had the id. A regular that fails validation is
            // traced separately and also turned into null.
            if (bayRegular == null)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to find bay regular for tile 0x{0:x4}", tileId);
            }
            else if (!AssignerRegularityHelper.IsRegularValid(AssignerRegularity.Channel, bayRegular.Value))
            {
                // The regular is validated against Channel regularity, and the tile id is printed
                // in hex in the trace.
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Bay regular {1} for tile 0x{0:x4} is invalid.", tileId, bayRegular);
                bayRegular = null;
            }

            if (bayRegular == null)
            {
                // On any failure the whole layout is drawn to the console to help diagnose the
                // mismatch.
                InspectHardwareConfig();
            }
            return bayRegular;
        }

        /// <summary>
        /// Returns the tile id of the first channel tile configured in the supplied bay.
        /// </summary>
        public static int? GetTileIdFromBayRegular(int bayRegular)
        {
            // Returns the Id of the first channel tile whose Regular equals bayRegular, in array
            // order, or null with no trace. With the S500 defaults, the bay ToRegular(Channel, 1)
            // returns the Id of the entry named "Fader Tile 2".
            foreach (TileConfig tile in GetTileConfigs())
            {
                if (tile.TileType.IsChannelTileType() && tile.Regular == bayRegular)
                {
                    return tile.Id;
                }
            }
            return null;
        }

        /// <summary>
        /// Retrieves an object of the enum type TileType from the HW config based on the tile's ID.
        /// </summary>
        public static TileType GetTileTypeFromTileId(int tileId)
        {
            // Matches tiles of any type, unlike the bay lookups. TileType.Invalid is returned
            // after a trace when no tile has the id.
            foreach (TileConfig tile in GetTileConfigs())
            {
                if (tile.Id == tileId)
                {
                    return tile.TileType;
                }
            }
            
            m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to find tileType for tile 0x{0:x4}", tileId);
            return TileType.Invalid;
        }

        /// <summary>
        /// Retrieves the name of the tile with the supplied id, from the hw config.
        /// </summary>
        public static string GetTileNameFromTileId(int tileId)
        {
            // Same search as GetTileTypeFromTileId; an unknown id yields an empty string rather
            // than null.
            foreach (TileConfig tile in GetTileConfigs())
            {
                if (tile.Id == tileId)
                {
                    return tile.Name;
                }
            }
            m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to find name for tile 0x{0:x4}", tileId);
            return string.Empty;
        }

        /// <summary>
        /// Whether or not the tile has been configured to be local to the machine (generally means it is at the bottom of the screen in the console).
        /// </summary>
        public static bool TileIdIsLocal(int tileId)
        {
            // An unknown id is traced and counts as not local. A known tile is local unless it
            // sits in RemoteTileRow.
            bool isLocal = false;
            TileConfig tileConfig = GetTileConfigFromTileId(tileId);
            if (tileConfig == null)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "TileIdIsLocal given invalid tileId {0}.", tileId);
            }
            else
            {
                isLocal = !IsTileRemote(tileConfig);
            }
            return isLocal;
        }

        /// <summary>
        /// Determines whether or not the given tile is remote in its row.
        /// </summary>
        private static bool IsTileRemote(TileConfig tileConfig)
        {
            // Remoteness depends only on the row, whatever the tile type.
            return tileConfig.Row == RemoteTileRow;
        }

        public static TileConfig GetTileConfigFromTileId(int tileId)
        {
            // Returns the first match in array order, or null when no tile has the id;
            // TileIdIsLocal relies on that null.
            return GetTileConfigs().FirstOrDefault(it => it.Id == tileId);
        }

        public static TileConfig[] GetTileConfigs()
        {
            // Returns the Tiles array of the current layout for callers to iterate.
            return m_HardwareConfig.Tiles;
        }

        /// <summary>
        /// Sort key for OrderTileConfigs: the tile's own row and column, except that remote tiles
        /// are moved to row 0.
        /// </summary>
        private static void OrderMenu(TileConfig tile, out int row, out int column)
        {
            row = tile.Row;
            column = tile.Column;
            if (IsTileRemote(tile))
            {
                // The column is kept, so remote tiles interleave with row-0 tiles by column.
                row = 0;
            }
        }

        /// <summary>
        /// Returns a new array sorted by row and then column, or null for null input. The order of
        /// the input sequence itself is untouched.
        /// </summary>
        public static TileConfig[] OrderTileConfigs(IEnumerable<TileConfig> tiles)
        {
            if (tiles == null)
            {
                return null;
            }

            TileConfig[] orderedTiles = tiles.ToArray();
            // For example, a remote tile at row 3, column 1 gets key (0, 1). It sorts after a tile
            // at row 0, column 0 and before one at row 0, column 2. Array.Sort is not stable, so
            // tiles with equal keys may come out in either order.
            Array.Sort(orderedTiles, (tile, test) =>
            {
                int tileRow, tileColumn, testRow, testColumn;
                OrderMenu(tile, out tileRow, out tileColumn);
                OrderMenu(test, out testRow, out testColumn);
                if (tileRow > testRow)
                {
                    return 1;
                }
                else if (tileRow < testRow)
                {
                    return -1;
                }
                else
                {
                    if (tileColumn < testColumn)
                    {
                        return -1;
                    }
                    else if (tileColumn > testColumn)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }

            });

            return orderedTiles;
        }

        public static ScreenConfig[] GetScreenConfigs()
        {
            // Returns the Screens array of the current layout.
            // GetScreenBayRowNumberForRecall1Screen treats a null result as having no screens.
            return m_HardwareConfig.Screens;
        }

        /// <summary>
        /// Event payload for FollowDetailTileIdChanged; a null id means no follow-detail tile.
        /// </summary>
        public class FollowDetailTileIdEventArgs
        {
            public int? FollowDetailTileId { get; set; }
        }

        /// <summary>
        /// Raised with a null sender after a load, after the Initialise fallback and after each
        /// LED-driven update. It fires even when the id did not change.
        /// </summary>
        public static event EventHandler<FollowDetailTileIdEventArgs> FollowDetailTileIdChanged;

        /// <summary>
        /// Gets the id of the tile to base recall 1 operations from.
        /// Also known as the Follow/Detail tile.
        /// </summary>
        public static int? GetFollowDetailTileId()
        {
            // Reads the id from the current layout. It is null when the layout has none or the
            // last LED update found no tile.
            return m_HardwareConfig.FollowDetailTileId;
        }

        /// <summary>
        /// Updates the stored tile to a channel tile under the first screen of the given type.
        /// </summary>
        private static void UpdateFollowDetailTile(ScreenType screenType)
        {
            // Picks the first screen of the requested type, then the first channel tile whose
            // Column equals that screen's Column, in any row. A model with only a Main screen
            // therefore gets a null id for Overview. A missing screen or tile both store null, and
            // the event is still raised.
            ScreenConfig screen = m_HardwareConfig.Screens.FirstOrDefault(s => s.ScreenType == screenType);
            if (screen == null)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "UpdateFollowDetailTile: Unable to find any screens of type {0}", screenType);
                SetFollowDetailTileId(null);
                return;
            }
            else
            {
                // Found a screen of the appropriate type, find a tile under it
                TileConfig tileConfig = m_HardwareConfig.Tiles.FirstOrDefault(t => t.TileType.IsChannelTileType() && t.Column == screen.Column);
                // A screen with no channel tile in its column falls through to the warning below.
                if (tileConfig != null)
                {
                    SetFollowDetailTileId(tileConfig.Id);
                    return;
                }
            }
            m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "UpdateFollowDetailTile: Unable to find a channel tile underneath screen {0}", screenType);
            SetFollowDetailTileId(null);
        }

        /// <summary>
        /// Stores the id in the in-memory layout and raises FollowDetailTileIdChanged; the config
        /// file on disk is not rewritten.
        /// </summary>
        private static void SetFollowDetailTileId(int? followDetailTileId)
        {
            m_HardwareConfig.FollowDetailTileId = followDetailTileId;
            SetFollowDetailTileIdAndScreenType();
        }

        /// <summary>
        /// Uses the same screen-then-column search as UpdateFollowDetailTile, but returns the
        /// tile's Regular and stores nothing. It returns null when there is no screen of that type
        /// or no channel tile in its column.
        /// </summary>
        public static int? FindTileUnderScreenBayRegular(ScreenType screenType)
        {
            ScreenConfig screen = m_HardwareConfig.Screens.FirstOrDefault(s => s.ScreenType == screenType);
            if (screen == null)
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "FindTileUnderScreenBayRegular: Unable to find any screens of type {0}", screenType);
                return null;
            }
            else
            {
                // Found a screen of the appropriate type, find a tile under it
                TileConfig tileConfig = m_HardwareConfig.Tiles.FirstOrDefault(t => t.TileType.IsChannelTileType() && t.Column == screen.Column);
                // The null-conditional turns "no tile found" into a null result.
                return tileConfig?.Regular;
            }
        }

        /// <summary>
        /// Converts a tile position to the screen position above it: same column and row + 1,
        /// except that remote tiles look at screen row 1. For example, a tile at row 0, column 5
        /// maps to column 5, row 1; a remote tile at row 3, column 1 maps to column 1, row 1.
        /// </summary>
        private static void FindTileBayAndScreenRowColumn(int tileColumn, int tileRow, out int screenColumn, out int screenRow)
        {
            screenColumn = tileColumn;
            screenRow = (tileRow == RemoteTileRow ? 1 : tileRow + 1);
        }

        public static bool GetScreenTypeForTileId(int tileId, out ScreenType screenType)
        {
            // Only channel tiles qualify. False covers an unknown id, a non-channel tile and a
            // tile with no screen exactly above it.
            TileConfig tileConfig = m_HardwareConfig.Tiles.FirstOrDefault(it => it.Id == tileId && it.TileType.IsChannelTileType());
            if (tileConfig != null)
            {
                int screenColumn, screenRow;
                FindTileBayAndScreenRowColumn(tileConfig.Column, tileConfig.Row, out screenColumn, out screenRow);
                ScreenConfig screenConfig = FindTileUnderScreen(screenColumn, screenRow);
                if (screenConfig != null)
                {
                    screenType = screenConfig.ScreenType;
                    return true;
                }
            }
            // The out parameter must be assigned on every path; Main here carries no meaning when
            // false is returned.
            screenType = ScreenType.Main;
            return false;
        }

        /// <summary>
        /// bay is a channel regular. True only when a screen sits exactly at the mapped position;
        /// unlike TileIsInLeftScreenGroup, no neighbouring columns are searched.
        /// </summary>
        public static bool IsTileBelowScreen(int bay)
        {
            int bayRow, bayColumn;
            if (!FindTileBayRowAndColumn(bay, out bayRow, out bayColumn))
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "IsTileBelowScreen: Unable to determine position of channel tile in bay {0}", bay);
                return false;
            }
            int screenColumn, screenRow;
            FindTileBayAndScreenRowColumn(bayColumn, bayRow, out screenColumn, out screenRow);
            return (FindTileUnderScreen(screenColumn, screenRow) != null);
        }

        /// <summary>
        /// Determines whether the console is a single tile console.
        /// Only true if there is exactly one channel tile.
        /// </summary>
        /// <returns>True if the console has exactly one channel tile. Otherwise, false.</returns>
        public static bool IsSingleChannelTileConsole()
        {
            // Counts channel tiles in every row, remote ones included.
            return GetTileConfigs().Count(t => t.TileType.IsChannelTileType()) == 1;
        }

        public static bool HasMasterTile()
        {
            // True if any tile has a master type; an empty layout gives false.
            return GetTileConfigs().Any(t => t.TileType.IsMasterTileType());
        }

        #region Screens and tiles associations
        /// <summary>
        /// Main for tiles grouped with the leftmost screen, as decided by TileIsInLeftScreenGroup,
        /// and Overview otherwise.
        /// </summary>
        public static ScreenType GetScreenGroupFromTileBay(int tileBay)
        {
            return TileIsInLeftScreenGroup(tileBay) ? ScreenType.Main : ScreenType.Overview;
        }

        public static int GetScreenGroupFromTileBayAsInt(int tileBay)
        {
            // Adds one to the enum's integer value, giving a one-based group number.
            return 1 + (int)GetScreenGroupFromTileBay(tileBay);
        }

        /// <summary>
        /// Decides whether the channel tile in a bay belongs with the leftmost screen. It takes the
        /// screen above the tile or, failing that, the nearest screen in row 1, then compares that
        /// screen's position with the leftmost screen's. Any failed lookup keeps the default true
        /// after a trace.
        /// </summary>
        public static bool TileIsInLeftScreenGroup(int bay)
        {
            bool isInLeftScreenGroup = true;  // Defaults to left
            int tileRow, tileColumn;
            if (FindTileBayRowAndColumn(bay, out tileRow, out tileColumn))
            {
                ScreenConfig screen = null;
                int screenColumn, screenRow;
                FindTileBayAndScreenRowColumn(tileColumn, tileRow, out screenColumn, out screenRow);
                screen = FindTileUnderScreen(screenColumn, screenRow);
                // The search widens by one column per step, trying left before right, within
                // columns 0 to 15 and only in row 1. For a tile in column 3 the order is columns
                // 2, 4, 1, 5, 0, 6, then 7 up to 15. A screen on the left therefore wins a tie in
                // distance.
                if (screen == null)
                {
                    // Search outwards from the tile's column for the nearest screen
                    for (int leftColumn = (tileColumn - 1), rightColumn = (tileColumn + 1); leftColumn >= 0 || rightColumn <= 15; --leftColumn, ++rightColumn)
                    {
                        // Try to the left
                        if (leftColumn >= 0)
                        {
                            screen = FindTileUnderScreen(leftColumn, 1);
                            if (screen != null)
                            {
                                break;
                            }
                        }

                        // Try to the right
                        if (rightColumn <= 15)
                        {
                            screen = FindTileUnderScreen(rightColumn, 1);
                            if (screen != null)
                            {
                                break;
                            }
                        }
                    }
                }

                // With no screen in columns 0 to 15, the default true stays after a warning.
                if (screen != null)
                {
                    int recall1ScreenRow, recall1ScreenColumn;
                    if (GetScreenBayRowNumberForRecall1Screen(out recall1ScreenRow, out recall1ScreenColumn))
                    {
                        // Only the leftmost screen puts the tile in the left group; every other
                        // screen puts it in the right group.
                        isInLeftScreenGroup = (screen.Row == recall1ScreenRow && screen.Column == recall1ScreenColumn);
                    }
                    else
                    {
                        m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "TileIsInLeftScreenGroup: Failed to find the left-hand screen.");
                    }
                }
                else
                {
                    m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "TileIsInLeftScreenGroup: Failed to find a screen nearest channel tile in bay {0}", bay);
                }
            }
            else
            {
                m_TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "TileIsInLeftScreenGroup: Failed to find position for channel tile in bay {0}", bay);
            }
            return isInLeftScreenGroup;
        }

        /// <summary>
        /// Finds the tiles at the specified column and row.
        /// </summary>
        /// <param name="column">Column of the tiles</param>
        /// <param name="row">Row of the tiles</param>
        /// <returns>List of tiles at the specified column and row if any are found. Otherwise, null.</returns>
        private static List<TileConfig> FindTilesToRightOfScreen(int column, int row)
        {
            // Returns every tile at exactly this column and row. It returns null when the layout
            // has no tile array or nothing matches. InspectHardwareConfig consumes these lists and
            // empties them.
            if (m_HardwareConfig.Tiles == null)
            {
                return null;
            }

            var tiles = m_HardwareConfig.Tiles.Where(t => t.Column == column && t.Row == row).ToList();
            if (tiles.Count <= 0)
            {
                return null;
            }

            return tiles;
        }

        /// <summary>
        /// Finds the screen at the specified column and row.
        /// </summary>
        /// <param name="column">Column of the screen</param>
        /// <param name="row">Row of the screen</param>
        /// <returns>List of screen(s) at the specified column and row if any are found. Otherwise, null.</returns>
        private static List<ScreenConfig> FindScreens(int column, int row)
        {
            // Same as the tile lookup but for screens; it returns null rather than an empty list.
            if (m_HardwareConfig.Screens == null)
            {
                return null;
            }
            var screens = m_HardwareConfig.Screens.Where(s => s.Column == column && s.Row == row).ToList();
            if (screens.Count <= 0)
            {
                return null;
            }

            return screens;
        }

        /// <summary>
        /// Finds the first channel tile whose Regular equals tileBay and reports its row and
        /// column. Both outputs are 0 when false is returned.
        /// </summary>
        private static bool FindTileBayRowAndColumn(int tileBay, out int row, out int column)
        {
            row = 0;
            column = 0;
            foreach (TileConfig tile in GetTileConfigs())
            {
                if (tile.TileType.IsChannelTileType() && tile.Regular == tileBay)
                {
                    row = tile.Row;
                    column = tile.Column;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Exact position match. Returns the first screen there, or null, including when the layout
        /// has no screen array.
        /// </summary>
        private static ScreenConfig FindTileUnderScreen(int column, int row)
        {
            if (m_HardwareConfig.Screens == null)
            {
                return null;
            }
            return m_HardwareConfig.Screens.FirstOrDefault(s => s.Column == column && s.Row == row);
        }

        /// <summary>
        /// The recall-1 screen is the one with the smallest Column. OrderBy is stable, so among
        /// equal columns the earliest in the array wins. False when the layout has no screens.
        /// </summary>
        private static bool GetScreenBayRowNumberForRecall1Screen(out int row, out int column)
        {
            row = 0;
            column = 0;
            ScreenConfig[] screens = GetScreenConfigs();
            if (screens == null)
            {
                return false;
            }
            ScreenConfig targetScreen = screens.OrderBy(s => s.Column).FirstOrDefault();
            if (targetScreen == null)
            {
                return false;
            }
            row = targetScreen.Row;
            column = targetScreen.Column;
            return true;
        }
        #endregion
        #endregion

        #region Debug commands
        /// <summary>
        /// Prints the layout's own text summary for the List command.
        /// </summary>
        private static void ViewHardwareConfiguration()
        {
            Console.WriteLine(m_HardwareConfig.GetStringOfScreensAndTiles());
        }

        /// <summary>
        /// Draws the layout as a text grid, for the Show command and after failed bay lookups. Each
        /// column gets one 18-character cell, and rows print from the highest down. A cell shows a
        /// screen or tile type on one line and the screen type string or hex id on the next.
        /// </summary>
        private static void InspectHardwareConfig()
        {
            // Screens or Tiles may be null or empty; both cases are handled so that a partial
            // layout can still be drawn.
            bool hasScreen = m_HardwareConfig.Screens != null && m_HardwareConfig.Screens.Any();
            bool hasTile = m_HardwareConfig.Tiles != null && m_HardwareConfig.Tiles.Any();
            int screenMaxColumn = hasScreen ? m_HardwareConfig.Screens.Select(s => s.Column).Max() : 0;
            int tileMaxColumn = hasTile ? m_HardwareConfig.Tiles.Select(t => t.Column).Max() : 0;
            // The grid must cover the larger of the screen and tile extents. An empty layout
            // leaves both at 0 and draws a one-by-one grid.
            int maxColumn = (screenMaxColumn > tileMaxColumn) ? screenMaxColumn : tileMaxColumn;
            int screenMaxRow = hasScreen ? m_HardwareConfig.Screens.Select(s => s.Row).Max() : 0;
            int tileMaxRow = hasTile ? m_HardwareConfig.Tiles.Select(t => t.Row).Max() : 0;
            int maxRow = (screenMaxRow > tileMaxRow) ? screenMaxRow : tileMaxRow;
            Console.WriteLine("Console Hardware Config; {0} columns & {1} rows:", maxColumn + 1, maxRow + 1);
            // Jagged arrays indexed [column][row]. A null cell means nothing is there, since the
            // finders return null instead of an empty list.
            List<TileConfig>[][] tiles = new List<TileConfig>[maxColumn + 1][];
            for (int column = 0; column <= maxColumn; ++column)
            {
                tiles[column] = new List<TileConfig>[maxRow + 1];
            }
            List<ScreenConfig>[][] screens = new List<ScreenConfig>[maxColumn + 1][];
            for (int column = 0; column <= maxColumn; ++column)
            {
                screens[column] = new List<ScreenConfig>[maxRow + 1];
            }
            for (int column = 0; column <= maxColumn; ++column)
            {
                for (int row = 0; row <= maxRow; ++row)
                {
                    tiles[column][row] = FindTilesToRightOfScreen(column, row);
                    screens[column][row] = FindScreens(column, row);
                }
            }
            for (int row = maxRow; row >= 0; --row)
            {
                // Each column takes 19 characters, a "|" plus 18, and the closing dash adds one
                // more. For example, maxColumn 11 prints 12 × 19 = 228 dashes and then a final
                // one.
                for (int rack = 0; rack < (maxColumn + 1) * 19; ++rack)
                {
                    Console.Write("-");
                }
                Console.WriteLine("-");

                bool found;
                // Each pass prints one entry per cell, taking a screen before any tile in the same
                // cell and removing it from its list. So entries stacked in one cell appear on
                // successive lines.
                do
                {
                    found = false;
                    object[] data = new object[maxColumn + 1];
                    for (int column = 0; column <= maxColumn; ++column)
                    {
                        if (screens[column][row] != null)
                        {
                            data[column] = screens[column][row].First();
                            screens[column][row].RemoveAt(0);
                            if (screens[column][row].Count == 0)
                            {
                                screens[column][row] = null;
                            }
                            else
                            {
                                // found is set only when the list just taken from still has
                                // entries, which triggers another pass.
                                found = true;
                            }
                        }
                        else if (tiles[column][row] != null)
                        {
                            data[column] = tiles[column][row].First();
                            tiles[column][row].RemoveAt(0);
                            if (tiles[column][row].Count == 0)
                            {
                                tiles[column][row] = null;
                            }
                            else
                            {
                                found = true;
                            }
                        }
                    }
                    for (int column = 0; column <= maxColumn; ++column)
                    {
                        Console.Write("|");
                        if (data[column] is ScreenConfig)
                        {
                            Console.Write("Screen".PadRight(18));
                        }
                        else
                        {
                            TileConfig tile = data[column] as TileConfig;
                            if (tile != null)
                            {
                                string tileTypeString = tile.TileType.ToString();
                                // Marks the follow-detail tile with " *" after its type name.
                                if (tile.Id == m_HardwareConfig.FollowDetailTileId)
                                {
                                    tileTypeString += " *";
                                }
                                tileTypeString = tileTypeString.PadRight(18);
                                Console.Write(tileTypeString);
                            }
                            else
                            {
                                // An empty cell is still padded to 18 characters so the columns
                                // stay aligned.
                                Console.Write(string.Empty.PadRight(18));
                            }
                        }
                    }
                    Console.WriteLine("|");
                    for (int column = 0; column <= maxColumn; ++column)
                    {
                        Console.Write("|");
                        ScreenConfig screen = data[column] as ScreenConfig;
                        if (screen != null)
                        {
                            Console.Write(screen.ScreenTypeString.PadRight(18));
                        }
                        else
                        {
                            TileConfig tile = data[column] as TileConfig;
                            if (tile != null)
                            {
                                Console.Write(tile.HexId.PadRight(18));
                            }
                            else
                            {
                                Console.Write(string.Empty.PadRight(18));
                            }
                        }
                    }
                    Console.WriteLine("|");
                } while (found);
            }
            // Closing border, the same width as the separator printed above each row.
            for (int rack = 0; rack < (maxColumn + 1) * 19; ++rack)
            {
                Console.Write("-");
            }
            Console.WriteLine("-");
        }
        #endregion

        /// <summary>
        /// Raises FollowDetailTileIdChanged with the current id. Only the tile id is sent, not a
        /// screen type. The handler is copied to a local first, so a subscriber leaving between the
        /// null check and the call cannot cause a NullReferenceException.
        /// </summary>
        private static void SetFollowDetailTileIdAndScreenType()
        {
            EventHandler<FollowDetailTileIdEventArgs> handler = FollowDetailTileIdChanged;
            if (handler != null)
            {
                // The sender is null because the class is static and has no instance to pass.
                handler(null, new FollowDetailTileIdEventArgs { FollowDetailTileId = GetFollowDetailTileId()});
            }
        }
    }
}
