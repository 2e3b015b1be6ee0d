/*
 * Maintains the named assigner layers that console tiles and screens page through, and builds the
 * layer and bank metadata behind them. Each channel tile gets empty user layers, each factory tile
 * gets system layers packed from the overview layer's paths, and a path query adds temporary
 * per-tile query layers. Every metadata change is mirrored into the name-keyed layer map and
 * handed to the layer publisher, the metadata function and the configuration and selection blocks.
 * The layer list also tracks which tile each channel view shows and is saved to and loaded from
 * the project. Locks are taken in the order user-layer lock, layers lock, then the layer map, and
 * never the reverse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using PRIRORA.GraphicsAssignerLib.Query;
using PRIRORA.GraphicsAssignerLib.Layers;
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib.Swap;
using PRIRORA.ProjectLib;
using PRIRORA.RalneRen.Platform;
using PRIRORA.Severity;
using GraphicsAssigner;
using PRIRORA.NetworkTypes.Project.Commands;
namespace PRIRORA.GraphicsAssignerLib
{
    using Project = PRIRORA.ProjectLib.Project;
    /// <summary>
    /// Process-wide singleton that is also a project item; the layer list saved and loaded through
    /// the project holds user (Source) layers only.
    /// </summary>
    public class LayerManager : Singleton<LayerManager>, IProjectItem
    {
        /// <summary>
        /// Handler type for OnTileLayerReceived; it receives every key in the layer map, not only
        /// the new one.
        /// </summary>
        public delegate void TileLayerReceivedDelegate(List<string> layerNames);
        /// <summary>
        /// Every layer reachable by name, such as "Strips", "Formatted" plus a regularity name,
        /// "USER tile bank", "FACT tile bank" and "QUERY tile bank"; guarded by locking the
        /// dictionary itself.
        /// </summary>
        private readonly Dictionary<String, IAssignerLayer> m_layerMap = new Dictionary<string, IAssignerLayer>();
        public delegate void TileLayerUpdatedDelegate(string layerId);
        /// <summary>
        /// Invoked from TileLayers_OnDisplayChanged, under the layer map lock, each time a layer ID
        /// not yet in the map arrives.
        /// </summary>
        public static TileLayerReceivedDelegate OnTileLayerReceived;
        /// <summary>
        /// Invoked with one layer ID each time that layer is created or refreshed, from
        /// UpdateLayers (under the map lock) and from TileLayers_OnDisplayChanged.
        /// </summary>
        public static TileLayerUpdatedDelegate OnTileLayerUpdated;
        /// <summary>
        /// Raised by ReduceDialog; it has no arguments and does not say which tile or screen it is
        /// about.
        /// </summary>
        public static event Action ActualTileCalledToScreen;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("LayerManager", SourceLevels.Information);
        /// <summary>
        /// A path type and its complementary type, kept as the list of regularities a factory tile
        /// collects.
        /// </summary>
        private struct RegularityPair
        {
            private readonly AssignerRegularity[] m_regularities;
            public RegularityPair(AssignerRegularity regularity, AssignerRegularity complimentRegularity)
                : this()
            {
                // The complementary regularity is kept only when the console has dry paths;
                // otherwise the factory tile collects the main regularity alone.
                m_regularities = Options.Options.HasDryPaths ? new[] { regularity, complimentRegularity } : new[] { regularity };
            }
            /// <summary>
            /// One or two entries, depending on the dry-path option read when the pair was built.
            /// </summary>
            public AssignerRegularity[] All { get { return m_regularities; } }
        }
        /// <summary>
        /// Fixed description of a factory tile: a negative ID that cannot clash with hardware tile
        /// IDs, a display name used as the layer-name prefix, and the regularities whose overview
        /// paths fill its layers.
        /// </summary>
        private struct FactoryTile
        {
            private int m_id;
            public int ID { get { return m_id; } set { m_id = value; } }
            private string m_name;
            public string Name { get { return m_name; } set { m_name = value; } }
            private AssignerRegularity[] m_regularities;
            public AssignerRegularity[] Regularities { get { return m_regularities; } set { m_regularities = value; } }
        }
        /// <summary>
        /// Built once, when the type's static fields are initialised, so the dry-path option must
        /// already hold its final value by then.
        /// </summary>
        private static readonly FactoryTile[] s_baseFactoryTiles =
{
            new FactoryTile
            {
                ID = -1,
                Name = "Channels",
                Regularities = new RegularityPair(AssignerRegularity.VarichannelChannel, AssignerRegularity.FlexichannelChannel).All
            },
            new FactoryTile
            {
                ID = -2,
                Name = "Stems",
                Regularities = new RegularityPair(AssignerRegularity.Stem, AssignerRegularity.TrackCompliment).All
            },
            new FactoryTile
            {
                ID = -3,
                Name = "Auxiliaries",
                Regularities = new RegularityPair(AssignerRegularity.Aux, AssignerRegularity.AuxCompliment).All
            },
            new FactoryTile
            {
                ID = -4,
                Name = "Masters",
                Regularities = new RegularityPair(AssignerRegularity.Master, AssignerRegularity.MasterCompliment).All
            },
            new FactoryTile
            {
                ID = -5,
                Name = "VCAs",
                Regularities = new[] { AssignerRegularity.VcaGroup }
            },
            new FactoryTile
            {
                ID = -6,
                Name = "Mix Minuses",
                Regularities = new[] { AssignerRegularity.MixMinusCompliment }
            },
            new FactoryTile
            {
                ID = -7,
                Name = "Track Busses",
                Regularities = new[] { AssignerRegularity.OptionalTrackBus }
            }
        };
        /// <summary>
        /// The DAW tile (-8) is appended only if DAW control is enabled when the type is first
        /// used; later changes to that option do not alter this array.
        /// </summary>
        private static readonly FactoryTile[] s_factoryTiles = s_baseFactoryTiles.Concat(
            !Options.Options.HasDawControl ? new FactoryTile[] { } :
            new[]
                {
                    new FactoryTile
                    {
                        ID = -8,
                        Name = "DAW",
                        Regularities = new[] { AssignerRegularity.OptionalDawControl },
                    },
                }).ToArray();
        /// <summary>
        /// Unlike the DAW tile, this tile is appended on every call to GetFactoryTiles, so the OSC
        /// option is checked each time.
        /// </summary>
        private static readonly FactoryTile s_oscFactoryTile = new FactoryTile()
        {
            ID = -9,
            Name = "OSC",
            Regularities = new[] { AssignerRegularity.OscControl }
        };
        /// <summary>
        /// The current data version is 2.2; the IProjectItem version methods below also return 2
        /// and 2.
        /// </summary>
        public const int CurrentIProjectItemMajorVersion = 2;
        public const int CurrentIProjectItemMinorVersion = 2;
        /// <summary>
        /// Selects which layers and controls the constructor and SetupTileLayers create; it must be
        /// set before the singleton is first built, because the constructor reads it once.
        /// </summary>
        private static LayerManagerFlags s_flags;
        public static LayerManagerFlags Flags { get => s_flags; set => s_flags = value; }
        /// <summary>
        /// Stays null unless CreateLayerMetadataFunction is set and SetupTileLayers has run;
        /// AllocateConfig sends nothing while it is null.
        /// </summary>
        private LayerMetadataFunction m_metadataFunction = null;
        /// <summary>
        /// Set only when CreateOverviewLayer is set; OnOverviewLayerChanged reads it and is
        /// subscribed only in that case.
        /// </summary>
        private readonly OverviewLayer m_overviewLayer;
        /// <summary>
        /// The "Source." configuration block; NavigateMenu, CloneContext and InsertOutline use it
        /// and m_destBlock as a pair, so a change in one is applied to the other.
        /// </summary>
        private TileConfigurationBlock m_sourceBlock = null;
        private TileConfigurationBlock m_destBlock = null;
        /// <summary>
        /// Reported to the project as unsaved changes; volatile because control callbacks and
        /// project calls set and read it from different threads.
        /// </summary>
        private volatile bool m_unsavedData = false;
        /// <summary>
        /// Created in SetupTileLayers; every earlier UpdateLayers call skips publishing because it
        /// is still null.
        /// </summary>
        private GraphicsAssigner.LayerPushFunction m_layerPublisher;
        /// <summary>
        /// Listens on "LayerPush"; display changes carry tile layers that are stored in the layer
        /// map.
        /// </summary>
        private readonly AutoEventAssignerControl m_tileLayersCtrl;
        /// <summary>
        /// Raises ActualTileCalledToScreen for any subscribers, and does nothing if there are none.
        /// </summary>
        internal void ReduceDialog() { ActualTileCalledToScreen?.Invoke(); }
        /// <summary>
        /// Receives the tile list ("Tile Information") used to rebuild m_connectedTileIds.
        /// </summary>
        private AutoEventAssignerControl m_tileInfoCtrl = null;
        /// <summary>
        /// Builds the fixed layers picked by Flags; the channel-view table is filled before
        /// CreatePerScreenFunctions, because the per-view "TileIdCalledToScreen" functions take
        /// their first value from it.
        /// </summary>
        public LayerManager()
        {
            // A layer made of Strip paths only.
            m_layerMap.Add("Strips", new HomogeneousLayer(AssignerRegularity.Strip));
            // Sixteen Empty slots, so "Empty" fills one whole bank; it is what a channel view
            // shows when it is cleared.
            HeterogeneousLayer emptyLayer = new HeterogeneousLayer();
            for (int i = 0; i < 16; i++)
            {
                emptyLayer.Add(RegularAndRegularity.Empty);
            }
            m_layerMap.Add("Empty", emptyLayer);
            // The formatted layers are all inside this flag; the channel ones also need
            // CreateFormattedLayerForChannels, and the optional path types also need their console
            // option.
            if ((Flags & LayerManagerFlags.CreateFormattedLayers) != 0)
            {
                if ((Flags & LayerManagerFlags.CreateFormattedLayerForChannels) != 0)
                {
                    AddFormattedLayer(AssignerRegularity.VarichannelChannel);
                    AddFormattedLayer(AssignerRegularity.FlexichannelChannel);
                }
                AddFormattedLayer(AssignerRegularity.Aux);
                AddFormattedLayer(AssignerRegularity.Stem);
                AddFormattedLayer(AssignerRegularity.Master);
                if (Options.Options.HasDryPaths)
                {
                    AddFormattedLayer(AssignerRegularity.AuxCompliment);
                    AddFormattedLayer(AssignerRegularity.TrackCompliment);
                    AddFormattedLayer(AssignerRegularity.MasterCompliment);
                }
                if (Options.Options.HasTrackBusPaths)
                {
                    AddFormattedLayer(AssignerRegularity.OptionalTrackBus);
                }
                if (Options.Options.HasMixMinusPaths)
                {
                    AddFormattedLayer(AssignerRegularity.MixMinusCompliment);
                }
                if (Options.Options.SupportsOscControl)
                {
                    AddFormattedLayer(AssignerRegularity.OscControl);
                }
                AddFormattedLayer(AssignerRegularity.VcaGroup);
                // The mute-group layer does not follow the "Formatted" plus regularity naming, so
                // GetFormattedLayer(MuteGroup) does not find it.
                m_layerMap.Add("FormattedPerMuteGroup", new HomogeneousLayer(AssignerRegularity.MuteGroup));
            }
            if ((Flags & LayerManagerFlags.CreateTileLayersControl) != 0)
            {
                // Its prepare event answers with an empty text value, and its display event stores
                // the received tile layer (TileLayers_OnDisplayChanged).
                m_tileLayersCtrl = new AutoEventAssignerControl("TileLayersCtrl", AssignerRegularity.Opto, 0, 0);
                m_tileLayersCtrl.PrepareChanged += TileLayers_OnPrepareChanged;
                m_tileLayersCtrl.DisplayChanged += TileLayers_OnDisplayChanged;
                AssignerLib.Assigner.TheAssigner.AssignByName(m_tileLayersCtrl, "LayerPush",
                    AssignerRegularity.GraphicsAssigner, 0, 0, AssignerFunctionLocation.Screens);
            }
            // The overview layer exists only with this flag; without it the factory-tile system
            // layers are never built.
            if ((Flags & LayerManagerFlags.CreateOverviewLayer) != 0)
            {
                m_overviewLayer = new OverviewLayer(true);
                // Showfile tracking and factory layers need tile layers as well; with only the
                // overview flag, the overview layer is registered but nothing reacts to its
                // changes.
                if ((Flags & LayerManagerFlags.CreateTileLayers) != 0)
                {
                    AutoEventAssignerControl showfileListener = new AutoEventAssignerControl(
                        "LayerManagerShowfileCommandStatusListener", AssignerRegularity.Opto, 0, 0);
                    showfileListener.DisplayChanged += OnShowfileCommandStatusChanged;
                    AssignerLib.Assigner.TheAssigner.AssignByName(showfileListener, "ShowfileCommandDetails",
                        AssignerRegularity.Rst, 0, 0, AssignerFunctionLocation.Pafl);
                    // Two subscribers: one rebuilds the factory system layers, the other asks the
                    // registered query manager to refresh.
                    m_overviewLayer.OnLayerChanged += OnOverviewLayerChanged;
                    m_overviewLayer.OnLayerChanged += RefreshQueryLayer;
                    // If the overview layer already holds paths, the factory layers are built now
                    // instead of waiting for the first change; the publisher does not exist yet,
                    // so nothing is published at this point.
                    if (m_overviewLayer.IsPopulated)
                    {
                        OnOverviewLayerChanged(0, -1);
                    }
                }
                // m_overviewLayer remains null unless this branch runs.
                m_layerMap.Add("Overview", m_overviewLayer);
            }
            if ((Flags & LayerManagerFlags.CreateOverviewLayerNoPadding) != 0)
            {
                m_layerMap.Add("OverviewNoPadding", new OverviewLayer(false));
            }
            if ((Flags & LayerManagerFlags.CreateInputLayer) != 0)
            {
                m_layerMap.Add("Input", new InputLayer(false));
            }
            if ((Flags & LayerManagerFlags.CreateOutputLayers) != 0)
            {
                m_layerMap.Add("Output", new OutputLayer(false));
                m_layerMap.Add("OutputPerVca", new OutputLayerPerRegularity(AssignerRegularity.VcaGroup));
                m_layerMap.Add("OutputPerAux", new OutputLayerPerRegularity(AssignerRegularity.Aux));
                m_layerMap.Add("OutputPerMaster", new OutputLayerPerRegularity(AssignerRegularity.Master));
                m_layerMap.Add("OutputPerMixMinus", new OutputLayerPerRegularity(AssignerRegularity.MixMinusCompliment));
                m_layerMap.Add("OutputPerStem", new OutputLayerPerRegularity(AssignerRegularity.Stem));
                m_layerMap.Add("OutputPerTrackBus", new OutputLayerPerRegularity(AssignerRegularity.OptionalTrackBus));
            }
            if ((Flags & LayerManagerFlags.CreateMatrixLayers) != 0)
            {
                // One layer for each matrix regular from Min to Max inclusive, named "Matrix" plus
                // the number.
                for (int matrix = AssignerRegularityHelper.Min(AssignerRegularity.Matrix);
                    matrix <= AssignerRegularityHelper.Max(AssignerRegularity.Matrix); matrix++)
                {
                    m_layerMap.Add("Matrix" + matrix, new MatrixLayer(matrix));
                }
            }
            // Gets assigned to the queried path in CreateQueryLayers; the path's long name then
            // arrives through its display event and renames the query layers.
            m_queryPathLabelCtrl = new AutoEventAssignerControl("QueryPathLabel", AssignerRegularity.Bypass, 0, 0);
            m_queryPathLabelCtrl.DisplayChanged += QueryPathLabel_OnDisplayChanged;
            // Created here, but its handlers are attached only in SetupTileLayers.
            m_restrictToSingleChannelViewCtrl = new AutoEventAssignerControl(
                "LayerManagerRestrictToSingleChannelViewCtrl", AssignerRegularity.Bypass, 0, 0);
            // Starts with every tile sharing channel view 1, until the restrict control turns the
            // LED off.
            m_restrictToOneChannelView = true;
            // Channel views are numbered from 1 to s_maxChannelViews; -1 means no tile is on that
            // view.
            for (int i = 1; i <= s_maxChannelViews; i++)
            {
                s_tileIdOnChannelView[i] = -1;
            }
            // Static functions are created only for the first instance; a later instance logs a
            // warning and uses the existing ones.
            CreatePerScreenFunctions();
            AddDiagnosticCommands();
        }
        /// <summary>
        /// The tile that started the current query, or null; set by SetLayerAndBankQueryMode and
        /// cleared by Clear.
        /// </summary>
        public int? QueriedTileId { get => m_queriedTileId; private set => m_queriedTileId = value; }
        /// <summary>
        /// Returns a new list each call; it is empty until SetupTileLayers has built the configured
        /// channel-tile list.
        /// </summary>
        public List<Tuple<int, string>> GetConfiguredChanTileIdAndNames()
        {
            if (m_configuredChanTiles != null)
            {
                return m_configuredChanTiles.Select(tile =>
                    new Tuple<int, string>(tile.Item1, tile.Item2)).ToList();
            }
            return new List<Tuple<int, string>>();
        }
        /// <summary>
        /// Includes the OSC tile only while OSC control is supported.
        /// </summary>
        public List<Tuple<int, string>> GetFactoryTileIdAndNames()
        {
            return GetFactoryTiles().Select(tile =>
                new Tuple<int, string>(tile.ID, tile.Name)).ToList();
        }
        /// <summary>
        /// Returns the ID of the channel tile with the lowest Regular, or 0 if no channel tile is
        /// configured.
        /// </summary>
        internal int BatchBuildLine()
        {
            IEnumerable<PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.TileConfig> channelTiles = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore.GetTileConfigs().Where(tile => PRIRORA.NetworkTypes.TileTypeExtensions.IsChannelTileType(tile.TileType));
            int tileId = 0;
            // Starts one past the largest tile regular, so any configured tile with a regular up
            // to Max replaces it; e.g. tiles with regulars 3 and 1 give the ID of the tile with
            // regular 1.
            int lowestRegular = PRIRORA.NetworkTypes.AssignerRegularityHelper.Max(PRIRORA.NetworkTypes.AssignerRegularity.Tile) + 1;
            foreach (PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.TileConfig tileConfig in channelTiles)
            {
                // Strict less-than, so when two tiles share the lowest regular the first one in
                // configuration order wins.
                if (tileConfig.Regular < lowestRegular)
                {
                    lowestRegular = tileConfig.Regular;
                    tileId = tileConfig.Id;
                }
            }
            return tileId;
        }
        /// <summary>
        /// The ID of the first factory tile, which is -1 (Channels) with the current table.
        /// </summary>
        internal int ShowPane() => GetFactoryTiles()[0].ID;
        /// <summary>
        /// Only one query manager is kept; a later registration replaces the earlier one.
        /// </summary>
        public void RegisterQueryManager(PRIRORA.GraphicsAssignerLib.Query.IUsesQueryFunctions queryFunctions) => m_queryFunctions = queryFunctions;
        /// <summary>
        /// Called once from SetupTileLayers; it also builds the list of configured channel tiles
        /// and, when the flag allows, one selection block per channel tile.
        /// </summary>
        private void CreateTileInfoControl()
        {
            m_tileInfoCtrl = new AutoEventAssignerControl("TileInfo_HelperCtrl",
                AssignerRegularity.Opto, 0, 0);
            m_tileInfoCtrl.DisplayChanged += TileInfo_OnDisplayChanged;
            AssignerLib.Assigner.TheAssigner.AssignByName(
                m_tileInfoCtrl, "Tile Information",
                AssignerRegularity.Bypass, 0, 0, AssignerFunctionLocation.Tiles);
            // Replaced as a whole, so a second call throws away the earlier list, while the
            // selection blocks are added to, not replaced.
            m_configuredChanTiles = new List<Tuple<int, string>>();
            foreach (PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.TileConfig tileConfig in PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore.GetTileConfigs().Where(tile => PRIRORA.NetworkTypes.TileTypeExtensions.IsChannelTileType(tile.TileType)))
            {
                m_configuredChanTiles.Add(new Tuple<int, string>(
                    tileConfig.Id, tileConfig.Name));
                if ((Flags & LayerManagerFlags.CreateLayerSelectionBlocks) != 0)
                {
                    m_layerSelectionBlocks.Add(new LayerSelectionBlock(this, tileConfig.Id));
                }
            }
        }
        /// <summary>
        /// Returns the shared static array when OSC is off, and a new array with the OSC tile
        /// appended when it is on.
        /// </summary>
        private FactoryTile[] GetFactoryTiles()
        {
            FactoryTile[] tiles = s_factoryTiles;
            if (Options.Options.SupportsOscControl) { tiles = tiles.Append(s_oscFactoryTile).ToArray(); }
            return tiles;
        }
        private List<Tuple<int, string>> m_configuredChanTiles = null;
        /// <summary>
        /// Any value that is not a name display gives "Unknown", so the query layers are still
        /// renamed.
        /// </summary>
        private void QueryPathLabel_OnDisplayChanged(object sender, ValueEventArgs e)
        {
            NameDisplayValueEventArgs args = e as NameDisplayValueEventArgs;
            m_queryPathName = args == null ? "Unknown" : args.LongName;
            RenameQueryLayers(m_queryPathName);
        }
        /// <summary>
        /// Holds the query lock so that the mode and tile change together while each selection
        /// block's display inversion is updated.
        /// </summary>
        public void SetLayerAndBankQueryMode(int? queryingTileId, bool inQueryMode)
        {
            lock (m_queryLock)
            {
                m_inQueryMode = inQueryMode;
                QueriedTileId = queryingTileId;
                foreach (var layerControl in m_layerSelectionBlocks)
                {
                    UpdateQueryInversion(layerControl);
                }
            }
        }
        /// <summary>
        /// A non-null result builds query layers for every connected tile except the querying one;
        /// a null result removes any existing query layers. In both cases the selection blocks are
        /// redrawn and swapping is turned off while querying.
        /// </summary>
        public void CreateQueryLayers(AssignerRegularity regularity, int regular, int? tileId,
            QueryResult queryResult)
        {
            lock (m_queryLock)
            {
                bool queryMode = queryResult != null;
                if (queryMode)
                {
                    List<int> tileIds;
                    // A copy is taken under the tile-list lock so that TileInfo_OnDisplayChanged
                    // can replace the list while the layers are built.
                    lock (m_connectedTileIds)
                        tileIds = new List<int>(m_connectedTileIds);
                    // The querying tile keeps its own layers; if tileId is null, every connected
                    // tile gets query layers.
                    if (tileId != null) tileIds.Remove(tileId.Value);
                    // Points the label control at the queried path so its long name can be used in
                    // the query layer names.
                    AssignerLib.Assigner.TheAssigner.AssignByName(m_queryPathLabelCtrl,
                        "PathLabel",
                        regularity, regular, 0, AssignerFunctionLocation.Pafl);
                    // The new layers are added to the layer map before m_queryLayers is replaced;
                    // an earlier query's layers are overwritten by ID, and layers are not removed
                    // first.
                    List<LayerMetadata> queryLayers = CreateQueryLayerMetadata(queryResult, tileIds);
                    UpdateLayers(queryLayers);
                    m_queryLayers = queryLayers;
                }
                else if (m_queryLayers != null)
                {
                    RemoveLayers(m_queryLayers);
                    m_queryLayers = null;
                }
                // The swap button state is the opposite of query mode, so swapping is possible
                // only when no query is shown.
                foreach (LayerSelectionBlock layerSelectionBlock in m_layerSelectionBlocks)
                {
                    layerSelectionBlock.HideServer(true);
                    layerSelectionBlock.m_swapBlock.SetSwapButtonState(!queryMode);
                }
            }
        }
        /// <summary>
        /// True only while a query is active and the ID is one of its layers.
        /// </summary>
        internal bool EditBookmark(string layerId)
        {
            return m_queryLayers != null && m_queryLayers.Any(layer => layer.LayerId == layerId);
        }
        /// <summary>
        /// Rebuilds the connected channel-tile list in configured tile order, not in the order the
        /// tiles arrive in the event.
        /// </summary>
        private void TileInfo_OnDisplayChanged(object sender, ValueEventArgs e)
        {
            TileListValueEventArgs args = e as TileListValueEventArgs;
            if (args != null)
            {
                List<int> configuredOrderedTileIds = new List<int>();
                RalneRen.Platform.ConsoleHardwareConfiguration.TileConfig[] tileConfigs =
                    RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore
                    .OrderTileConfigs(RalneRen.Platform.ConsoleHardwareConfiguration
                        .ConsoleHardwareConfigStore.GetTileConfigs());
                // For each configured tile, in order, the connected entries are searched; e.g.
                // configured order 7, 3, 9 with 9 and 7 connected gives [7, 9]. Only channel-tile
                // values count.
                for (int i = 0; i < tileConfigs.Length; i++)
                {
                    foreach (TileValueEventArgs connectedTileValue in args.TileList.Where(tile => tile.IsConnected))
                    {
                        ChanTileValueEventArgs cta = connectedTileValue as ChanTileValueEventArgs;
                        if (cta != null && cta.TileId == tileConfigs[i].Id)
                        {
                            configuredOrderedTileIds.Add(tileConfigs[i].Id);
                            break;
                        }
                    }
                }
                // Cleared and refilled under the same lock that CreateQueryLayers copies under, so
                // a reader never sees a half-built list.
                lock (m_connectedTileIds)
                {
                    m_connectedTileIds.Clear();
                    m_connectedTileIds.AddRange(configuredOrderedTileIds);
                }
            }
        }

        /// <summary>
        /// Stores a tile layer pushed to the tile-layers control: the bay regular is recorded, then
        /// an existing layer takes the new regulars, or a new one is created.
        /// </summary>
        private void TileLayers_OnDisplayChanged(object sender, ValueEventArgs e)
        {
            TileLayerEventArgs args = e as TileLayerEventArgs;
            if (args == null)
            {
                return;
            }
            // Recorded before the layer is stored, so AttachPlugin already knows the layer's bay
            // when the notifications below run.
            SetBayRegular(args.BayRegular, args.LayerId);
            lock (m_layerMap)
            {
                if (m_layerMap.TryGetValue(args.LayerId, out IAssignerLayer layer))
                {
                    HeterogeneousLayer heterogeneousLayer = layer as HeterogeneousLayer;
                    heterogeneousLayer?.SetRegulars(args.Regulars);
                }
                else
                {
                    // New layer IDs always become HeterogeneousLayer; an existing layer of another
                    // kind keeps its contents, and only the update notice is sent.
                    m_layerMap[args.LayerId] = new HeterogeneousLayer(args.Regulars);
                    // Sent only when a layer is created, and with every key in the map at that
                    // moment.
                    if (OnTileLayerReceived != null)
                    {
                        List<string> layerIds = m_layerMap.Keys.ToList();
                        OnTileLayerReceived(layerIds);
                    }
                }
            }
            // Raised outside the map lock, for both new and existing layers.
            if (OnTileLayerUpdated != null)
            {
                OnTileLayerUpdated(args.LayerId);
            }
        }
        /// <summary>
        /// Answers every prepare request with an empty text value.
        /// </summary>
        private void TileLayers_OnPrepareChanged(object sender, PrepareEventArgs e) => m_tileLayersCtrl.Send(new TextValueEventArgs(string.Empty));
        /// <summary>
        /// Builds, for each channel view 1..s_maxChannelViews, a bank-to-screen function, a GUI
        /// bank-to-screen helper and a read-only "TileIdCalledToScreen" value taken from the
        /// channel-view table.
        /// </summary>
        private void CreatePerScreenFunctions()
        {
            // The flag is static, so the check spans all instances, not only this one.
            if (s_perScreenFunctionsCreated)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "CreatePerScreenFunctions called twice for this instance!");
                return;
            }
            s_perScreenFunctionsCreated = true;
            for (int i = 1; i <= s_maxChannelViews; ++i)
            {
                s_bankToScreenFunctions[i] = new AssignBankToScreenFunction(i);
                s_guiBankToScreen[i] = new AssignGuiBankToScreen(i, this);
                s_tileIdCalledToScreenFunctions[i] = new ReadonlyIntAssignerFunction(
                    "TileIdCalledToScreen",
                    AssignerRegularity.GraphicsAssigner, 0, i, s_tileIdOnChannelView[i]);
            }
        }
        /// <summary>
        /// Watches showfile commands: when a non-failing command follows a failure (or is the first
        /// one seen), user layers are cleaned of paths that are no longer displayed, and everything
        /// is refreshed.
        /// </summary>
        private void OnShowfileCommandStatusChanged(object sender, ValueEventArgs e)
        {
            CommandDetailsValueEventArgs args = e as CommandDetailsValueEventArgs;
            if (args != null)
            {
                // When a Showfile is starting or changing, update the tiles for each channel view
                // based on the new Showfile contents.
                bool cleanUserLayers = args.CmdType != CommandType.Fail;
                // Acts only on the change from not-cleaning to cleaning, so a run of successful
                // commands cleans once; e.g. Fail, Load, Load cleans on the first Load only.
                if (cleanUserLayers &&
                    (!m_cleanUserLayers))
                {
                    lock (m_userLayerLock)
                    {
                        // Unknown paths are logged at Error level here, unlike the Information
                        // default used after overview changes.
                        bool hasUnreferencedUserLayers = CleanUserLayers(TraceEventType.Error);
                        SelectPciture(true, hasUnreferencedUserLayers);
                    }
                }
                // Remembered so that later overview changes also clean user layers, until a
                // failing command clears it.
                m_cleanUserLayers = cleanUserLayers;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, 
                    "OnShowfileCommandStatusChanged:  CommandType={0}, cleanUserLayers={1}.",
                    args.CmdType, m_cleanUserLayers);
            }
        }
        public void EnsureCreation() { }
        /// <summary>
        /// Second stage of setup, run after construction and only if CreateTileLayers is set; it
        /// builds the tile controls and blocks, registers with the project and creates empty user
        /// layers.
        /// </summary>
        public void SetupTileLayers()
        {
            if ((Flags & LayerManagerFlags.CreateTileLayers) != 0)
            {
                CreateTileInfoControl();
                // Block order matters: m_sourceBlock and m_destBlock are compared by reference in
                // NavigateMenu, CloneContext and InsertOutline.
                m_tileConfigurationBlocks.Add(
                    m_sourceBlock = new TileConfigurationBlock("Source.", 1, LayerType.System, this, true));
                m_tileConfigurationBlocks.Add(
                    m_destBlock = new TileConfigurationBlock("Dest.", 1, LayerType.Source, this, true));
                // One pop-up source block for each channel view, each prefixed with its view
                // number.
                for (int i = 1; i <= s_maxChannelViews; ++i)
                {
                    m_tileConfigurationBlocks.Add(new TileConfigurationBlock(
                        "PopupSource" + i + ".", i, LayerType.System, this, false));
                }
                // Created before InitUserLayers, so the new user layers are published when
                // UpdateLayers runs.
                m_layerPublisher = new GraphicsAssigner.LayerPushFunction(this);
                // Without a project client the manager is not saved or loaded at all; the layer
                // memento type is registered for its serialisation.
                if (Singleton<Project>.Instance.Client != null)
                {
                    Singleton<Project>.Instance.Client.AddProjectItem(this);
                    Singleton<Project>.Instance.Client.AddDataContractLz4Serialization(this, new List<Type>()
                        { typeof(LayersMemento) });
                }
                // Checked with equality, so the flag must be fully set.
                if ((Flags & LayerManagerFlags.CreateLayerMetadataFunction) == LayerManagerFlags.CreateLayerMetadataFunction)
                {
                    m_metadataFunction = new LayerMetadataFunction(
                        "LayerManager.Metadata", AssignerRegularity.Rst, 0, 0);
                }
                // Attached only here, so the restrict LED is ignored until tile layers are set up.
                m_restrictToSingleChannelViewCtrl.PrepareChanged += RestrictToOneChannelView_OnPrepareChanged;
                m_restrictToSingleChannelViewCtrl.DisplayChanged += RestrictToOneChannelView_OnDisplayChanged;
                // Runs last, after the blocks and publisher exist, because it publishes the new
                // layers.
                InitUserLayers();
            }
        }
        /// <summary>
        /// Updates the table and the view's "TileIdCalledToScreen" value together, so that value
        /// matches the table.
        /// </summary>
        private void SetTileIdOnChannelView(int channelViewNum, int tileId)
        {
            s_tileIdOnChannelView[channelViewNum] = tileId;
            s_tileIdCalledToScreenFunctions[channelViewNum].SendValue(tileId);
        }
        /// <summary>
        /// An invalid control output clears the restriction, so the views separate again.
        /// </summary>
        private void RestrictToOneChannelView_OnPrepareChanged(object sender, PrepareEventArgs e)
        {
            m_restrictCtrlValid = e.OutputValid == OutputValidity.Yes;
            if (!m_restrictCtrlValid)
            {
                SetRestrictToOneChannelView(false);
            }
        }
        /// <summary>
        /// Ignored unless the last prepare said the output is valid; a lit LED means all screens
        /// share channel view 1.
        /// </summary>
        private void RestrictToOneChannelView_OnDisplayChanged(object sender, ValueEventArgs e)
        {
            if (m_restrictCtrlValid)
            {
                LedValueEventArgs args = e as LedValueEventArgs;
                if (args != null)
                {
                    bool restrict = args.LedStatus == LedStatus.Light;
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        "RestrictToOneChannelView_OnDisplayChanged called with " + restrict);
                    SetRestrictToOneChannelView(restrict);
                }
            }
        }
        /// <summary>
        /// Supports one or two channel views: more than two throws, exactly one is left unchanged,
        /// and a repeated value does nothing.
        /// </summary>
        private void SetRestrictToOneChannelView(bool restrict)
        {
            int channelViewCount = s_tileIdOnChannelView.Count;
            // The table holds one entry per view from 1 to s_maxChannelViews, so this count is
            // that maximum.
            if (channelViewCount > 2)
            {
                throw new InvalidOperationException("Invalid ChannelView count");
            }
            if (channelViewCount < 2)
            {
                return;
            }
            if (restrict != m_restrictToOneChannelView)
            {
                if (restrict)
                {
                    // Turning the restriction on clears view 2 to the "Empty" layer at position 1
                    // and marks it as having no tile.
                    int deselectedTileId = s_tileIdOnChannelView[2];
                    s_bankToScreenFunctions[2].SendToDisplays(
                        new LayerPositionValueEventArgs("Empty", 1));
                    SetTileIdOnChannelView(2, -1);
                    s_trace.TraceEvent(TraceEventType.Verbose, 0,
                        string.Format("RestrictToOneChannelView_OnDisplayChanged: deselecting tile {0}",
                            deselectedTileId));
                    // Tile IDs above zero are hardware tiles; that tile's selection block is
                    // reconnected once it leaves the screen.
                    if (deselectedTileId > 0)
                    {
                        m_layerSelectionBlocks.FirstOrDefault(block => block.TileId.Equals(deselectedTileId))?.ConnectSolution();
                    }
                }
                else
                {
                    // Turning the restriction off moves the view-1 tile to view 2 only if it is a
                    // configured tile on a pop-up screen; otherwise the views are left as they
                    // are.
                    int tileId = s_tileIdOnChannelView[1];
                    bool hasScreenType = RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore
                        .GetScreenTypeForTileId(tileId, out RalneRen.Platform.ConsoleHardwareConfiguration.ScreenType screenType);
                    if (RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore.GetTileConfigFromTileId(
                        tileId) != null)
                    {
                        // The move is done by swapping the IDs and then showing on view 2 the
                        // layer that view 1 last showed, while view 1 is cleared to "Empty".
                        if (hasScreenType &&
                            (screenType == RalneRen.Platform.ConsoleHardwareConfiguration.ScreenType.PopUp))
                        {
                            SetTileIdOnChannelView(1, -1);
                            SetTileIdOnChannelView(2, tileId);
                            LayerPositionValueEventArgs lastLayerDisplayed =
                                s_bankToScreenFunctions[1].LastDisplayedValue as LayerPositionValueEventArgs;
                            if (lastLayerDisplayed != null)
                            {
                                s_bankToScreenFunctions[1].SendToDisplays(
                                    new LayerPositionValueEventArgs("Empty", 1));
                                s_bankToScreenFunctions[2].SendToDisplays(lastLayerDisplayed);
                            }
                        }
                    }
                }
                // A real change always marks the project unsaved, including a restriction turned
                // off without moving any tile.
                m_unsavedData = true;
                m_restrictToOneChannelView = restrict;
            }
        }
        /// <summary>
        /// Sends the full layer list (user, system and query) through the metadata function under
        /// the layers lock, if that function exists.
        /// </summary>
        internal void AllocateConfig()
        {
            lock (m_layersLock)
            {
                if (m_metadataFunction == null)
                {
                    return;
                }
                m_metadataFunction.SendMetadata(m_layers);
            }
        }
        /// <summary>
        /// Resets user layers to empty: each channel tile, in configured order, gets one Source
        /// layer per bank regular, named e.g. "USER 5 2" / "User 2", with every bank holding 16
        /// Empty slots.
        /// </summary>
        private void InitUserLayers()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "InitUserLayers");
            List<LayerMetadata> newLayers = new List<LayerMetadata>();
            foreach (RalneRen.Platform.ConsoleHardwareConfiguration.TileConfig tileConfig in
                RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore.OrderTileConfigs(
                    RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore.GetTileConfigs().Where(tile => PRIRORA.NetworkTypes.TileTypeExtensions.IsChannelTileType(tile.TileType))))
            {
                // Layers are indexed by Bank regulars and banks by RegularInBank regulars, so a
                // tile has NumRegulars(Bank) layers.
                foreach (int bankRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Bank))
                {
                    LayerMetadata layerMetadata = new LayerMetadata
                    {
                        TileId = tileConfig.Id,
                        LayerRegular = bankRegular,
                        LayerType = LayerType.Source,
                        LayerColour = LedColourType.Green,
                        LayerId = LayerManager.s_userLayerMetadataName + " " + tileConfig.Id + " " + bankRegular,
                        LayerName = "User " + bankRegular,
                        Banks = new List<BankMetadata>()
                    };
                    // User layers take the tile's own Regular as their bay.
                    SetBayRegular(tileConfig.Regular, layerMetadata.LayerId);
                    foreach (int bankRegular2 in AssignerRegularityHelper.AllRegulars(AssignerRegularity.RegularInBank))
                    {
                        BankMetadata bankMetadata = new BankMetadata
                        {
                            BankColour = LedColourType.Green,
                            BankName = string.Empty,
                            BankRegular = bankRegular2,
                            Regulars = new List<RegularAndRegularity>()
                        };
                        for (int i = 0; i < 16; i++)
                        {
                            bankMetadata.Regulars.Add(RegularAndRegularity.Empty);
                        }
                        layerMetadata.Banks.Add(bankMetadata);
                    }
                    newLayers.Add(layerMetadata);
                }
            }
            // Every existing Source layer is replaced, so any loaded user content is lost; system
            // and query entries in the list stay.
            lock (m_layersLock)
            {
                m_layers.RemoveAll(layer => layer.LayerType == LayerType.Source);
                m_layers.AddRange(newLayers);
                // AllocateConfig takes the same lock again; this is allowed because C# monitors
                // are re-entrant on one thread.
                AllocateConfig();
            }
            // Runs outside the layers lock; it takes the map lock for each layer and publishes it.
            UpdateLayers(newLayers);
        }
        /// <summary>
        /// Returns null for unknown names; the lookup is done under the map lock.
        /// </summary>
        public IAssignerLayer GetLayer(string name)
        {
            lock (m_layerMap)
            {
                if (m_layerMap.TryGetValue(name, out IAssignerLayer layer))
                {
                    return layer;
                }
            }
            return null;
        }
        /// <summary>
        /// Adds or replaces the entry with that ID, without publishing or notifying.
        /// </summary>
        internal void PublishNode(string layerId, IAssignerLayer layer) { lock (m_layerMap) { m_layerMap[layerId] = layer; } }
        /// <summary>
        /// Finds only layers added through AddFormattedLayer, so the name depends on how the
        /// regularity enum prints.
        /// </summary>
        public IAssignerLayer GetFormattedLayer(AssignerRegularity regularity) => GetLayer("Formatted" + regularity);
        /// <summary>
        /// Uses Add, so a regularity added twice throws a duplicate-key exception.
        /// </summary>
        private void AddFormattedLayer(AssignerRegularity regularity)
        {
            m_layerMap.Add("Formatted" + regularity, new FormattedRegularityLayer(regularity));
        }
        /// <summary>
        /// Packs query paths in key order; 16 or fewer share one bank, and more are split so each
        /// change of regularity calls FillToNextBank(16) before the new run.
        /// </summary>
        private HeterogeneousLayer CreateQueryResultLayer(SortedList<int, RegularAndRegularity> paths)
        {
            HeterogeneousLayer heterogeneousLayer = new HeterogeneousLayer();

            // Empty case
            if (paths.Count == 0)
            {
                return heterogeneousLayer;
            }

            // Normal case, less than one bank covered
            if (paths.Count <= 16)
            {
                // E.g. 5 paths: they are added in order and FillToNextBank(16) is then called.
                heterogeneousLayer.Add(paths.Values);
                heterogeneousLayer.FillToNextBank(16);
                return heterogeneousLayer;
            }

            // None marks the first path; after that, each change of regularity pads first, e.g. 10
            // Aux then 12 Master: FillToNextBank(16) is called after the 10th Aux and again after
            // the last Master.
            AssignerRegularity previousRegularity = AssignerRegularity.None;
            foreach (RegularAndRegularity regularAndRegularity in paths.Values)
            {
                if (previousRegularity == AssignerRegularity.None)
                {
                    previousRegularity = regularAndRegularity.Regularity;
                }
                else if (previousRegularity != regularAndRegularity.Regularity)
                {
                    heterogeneousLayer.FillToNextBank(16);
                    previousRegularity = regularAndRegularity.Regularity;
                }
                heterogeneousLayer.Add(regularAndRegularity);
            }
            // Padding after the last run as well.
            heterogeneousLayer.FillToNextBank(16);
            return heterogeneousLayer;
        }
        /// <summary>
        /// E.g. layer regular 2 on path "Kick" gives "Q2 Kick".
        /// </summary>
        private string QueryLayerName(int layerRegular, string pathName) => $"Q{layerRegular} {pathName}";
        /// <summary>
        /// Runs when the label control reports the path's name; query layers keep their IDs and
        /// only their names change, so the selection blocks are redrawn.
        /// </summary>
        private void RenameQueryLayers(string pathName)
        {
            lock (m_queryLock)
            {
                if (m_queryLayers == null)
                {
                    return;
                }
                foreach (LayerMetadata layerMetadata in m_queryLayers)
                {
                    layerMetadata.LayerName = QueryLayerName(layerMetadata.LayerRegular, pathName);
                }
                foreach (LayerSelectionBlock layerSelectionBlock in m_layerSelectionBlocks)
                {
                    layerSelectionBlock.HideServer(true);
                }
            }
        }
        /// <summary>
        /// Spreads the input banks, then the output banks, over the given tiles in turn, so tile i
        /// takes global banks i+1, i+1+n, i+1+2n... across all its layers, where n is the tile
        /// count.
        /// </summary>
        private List<LayerMetadata> CreateQueryLayerMetadata(QueryResult queryResult, IReadOnlyList<int> tileIds)
        {
            List<LayerMetadata> queryLayers = new List<LayerMetadata>();
            // Input and output are packed separately, so an output bank never shares a bank with
            // inputs.
            HeterogeneousLayer inputLayer = CreateQueryResultLayer(queryResult.RoutedPathsIn);
            HeterogeneousLayer outputLayer = CreateQueryResultLayer(queryResult.RoutedPathsOut);
            int inputBankCount = inputLayer.NoOfBanks();
            // An empty tile list gives no query layers.
            for (int i = 0; i < tileIds.Count; i++)
            {
                int tileId = tileIds[i];
                // bankNum is set once per tile and keeps rising across that tile's layers, so its
                // second layer continues where the first stopped.
                int bankNum = i + 1;
                foreach (int bankRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Bank))
                {
                    LayerMetadata layerMetadata = new LayerMetadata
                    {
                        TileId = tileId,
                        LayerId = "QUERY " + tileId + " " + bankRegular,
                        LayerName = QueryLayerName(bankRegular, m_queryPathName),
                        LayerRegular = bankRegular,
                        LayerColour = LedColourType.Green,
                        LayerType = LayerType.Query,
                        Banks = new List<BankMetadata>()
                    };
                    foreach (int bankRegular2 in AssignerRegularityHelper.AllRegulars(AssignerRegularity.RegularInBank))
                    {
                        // E.g. 3 input banks and 2 tiles: tile 1 gets input banks 1 and 3, then
                        // output bank 2 (global 5); tile 2 gets input bank 2, then output banks 1
                        // and 3 (global 4, 6).
                        bool isInput = bankNum <= inputBankCount;
                        HeterogeneousLayer sourceLayer = isInput ? inputLayer : outputLayer;
                        int sourceBankNum = isInput ? bankNum : bankNum - inputBankCount;
                        // A non-empty default name gets " input" or " output" appended.
                        string bankName = sourceLayer.DefaultBankName(sourceBankNum);
                        if (!string.IsNullOrEmpty(bankName))
                        {
                            bankName = bankName + (isInput ? " input" : " output");
                        }
                        List<RegularAndRegularity> regulars = sourceLayer.BankContent(sourceBankNum);
                        // A bank past the end of the source layer becomes 16 Empty slots with no
                        // name.
                        if (regulars == null)
                        {
                            bankName = string.Empty;
                            regulars = new List<RegularAndRegularity>();
                            for (int j = 0; j < 16; j++)
                            {
                                regulars.Add(RegularAndRegularity.Empty);
                            }
                        }
                        // Only the first bank of the first layer of each tile is on the tile when
                        // the query starts.
                        BankMetadata bankMetadata = new BankMetadata
                        {
                            BankName = bankName,
                            BankRegular = bankRegular2,
                            BankColour = sourceLayer.DefaultBankColour(sourceBankNum),
                            BankOnTile = (bankRegular == AssignerRegularityHelper.Min(AssignerRegularity.Bank) && bankRegular2 == AssignerRegularityHelper.Min(AssignerRegularity.RegularInBank)),
                            Regulars = regulars
                        };
                        // The first bank of each layer is named "Empty" if it has no name, so the
                        // layer still has a visible bank label.
                        if (bankMetadata.BankRegular == AssignerRegularityHelper.Min(AssignerRegularity.RegularInBank) &&
                            string.IsNullOrEmpty(bankMetadata.BankName))
                            bankMetadata.BankName = "Empty";
                        bankNum += tileIds.Count;
                        layerMetadata.Banks.Add(bankMetadata);
                    }
                    queryLayers.Add(layerMetadata);
                }
            }
            return queryLayers;
        }
        /// <summary>
        /// Overview-change handler that passes on to the query manager, if one is registered.
        /// </summary>
        private void RefreshQueryLayer(int oldValue, int newValue) => m_queryFunctions?.RefreshQueryLayer();
        /// <summary>
        /// Rebuilds every factory tile's system layers from the overview layer, replaces the System
        /// entries, publishes them, then cleans user layers (if cleaning is on) and refreshes
        /// everything.
        /// </summary>
        private void OnOverviewLayerChanged(int oldValue, int newValue)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "OnOverviewLayerChanged");
            List<LayerMetadata> factoryLayers = new List<LayerMetadata>();
            foreach (FactoryTile factoryTile in GetFactoryTiles())
            {
                // The tile's regularities are collected in table order, so e.g. all Varichannel
                // paths come before Flexichannel paths.
                List<RegularAndRegularity> paths = new List<RegularAndRegularity>();
                foreach (AssignerRegularity regularity in factoryTile.Regularities)
                {
                    paths.AddRange(m_overviewLayer.GetPathsOfRegularity(regularity));
                }
                // A single position runs across all the tile's layers and banks, so paths fill
                // bank after bank and layer after layer, 16 at a time.
                int pathIndex = 0;
                List<LayerMetadata> tileLayers = new List<LayerMetadata>();
                foreach (int bankRegular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Bank))
                {
                    // System layer IDs are "FACT", the factory ID and the bank regular, e.g. "FACT
                    // -2 1".
                    LayerMetadata layerMetadata = new LayerMetadata
                    {
                        TileId = factoryTile.ID,
                        LayerRegular = bankRegular,
                        LayerType = LayerType.System,
                        LayerId = LayerManager.s_systemLayerMetadataName + " " +
                        factoryTile.ID + " " + bankRegular,
                        Banks = new List<BankMetadata>()
                    };
                    foreach (int bankRegular2 in AssignerRegularityHelper.AllRegulars(AssignerRegularity.RegularInBank))
                    {
                        List<RegularAndRegularity> bankRegulars;
                        // Once the paths are used up, the remaining banks are 16 Empty slots.
                        if (paths.Count == 0 || pathIndex >= paths.Count)
                        {
                            bankRegulars = Enumerable.Range(1, 16).Select(index => RegularAndRegularity.Empty).ToList();
                        }
                        else
                        {
                            bankRegulars = new List<RegularAndRegularity>();
                            for (int j = 0; j < 16; j++)
                            {
                                RegularAndRegularity item;
                                if (pathIndex < paths.Count)
                                {
                                    item = paths[pathIndex];
                                    pathIndex++;
                                }
                                else
                                {
                                    item = RegularAndRegularity.Empty;
                                }
                                bankRegulars.Add(new RegularAndRegularity(item.Regularity, item.Regular));
                            }
                        }
                        BankMetadata bankMetadata = new BankMetadata
                        {
                            BankRegular = bankRegular2,
                            Regulars = bankRegulars
                        };
                        layerMetadata.Banks.Add(bankMetadata);
                    }
                    // A temporary layer gives each bank's default name and colour, and the layer
                    // takes the colour of its first bank.
                    HeterogeneousLayer assignerLayer = new HeterogeneousLayer(layerMetadata);
                    layerMetadata.LayerColour = assignerLayer.DefaultBankColour(AssignerRegularityHelper.Min(AssignerRegularity.RegularInBank));
                    foreach (BankMetadata bankMetadata2 in layerMetadata.Banks)
                    {
                        bankMetadata2.BankName = assignerLayer.DefaultBankName(bankMetadata2.BankRegular);
                        bankMetadata2.BankColour = assignerLayer.DefaultBankColour(bankMetadata2.BankRegular);
                    }
                    tileLayers.Add(layerMetadata);
                }
                // Letters are added only when more than one layer has content, e.g. 40 stems
                // spread over three layers give "Stems A", "Stems B", "Stems C"; empty layers get
                // no name.
                bool severalLayers = tileLayers.Count(layer => !layer.IsEmpty) > 1;
                for (int k = 0; k < tileLayers.Count; k++)
                {
                    tileLayers[k].LayerName = tileLayers[k].IsEmpty ? "" : factoryTile.Name + (severalLayers ? $" {(char)('A' + k)}" : "");
                }
                factoryLayers.AddRange(tileLayers);
                // Paths left over after every layer is full are dropped, and only an error is
                // logged.
                if (pathIndex < paths.Count)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "Ran out of space in layers on factory tile ID={0} Name={1}",
                        factoryTile.ID, factoryTile.Name);
                }
            }
            // All System entries are replaced together, so removed factory paths cannot remain in
            // old layers.
            lock (m_layersLock)
            {
                m_layers.RemoveAll(layer => layer.LayerType == LayerType.System);
                m_layers.AddRange(factoryLayers);
                AllocateConfig();
            }
            UpdateLayers(factoryLayers);
            // SelectPciture is called with unsaved set to true here, so each overview change marks
            // the project unsaved.
            lock (m_userLayerLock)
            {
                if (m_cleanUserLayers)
                {
                    CleanUserLayers();
                }
                SelectPciture(true, true);
            }
        }
        /// <summary>
        /// Empties user-layer slots whose paths are no longer displayed, publishes all user layers,
        /// and returns true if anything changed.
        /// </summary>
        private bool CleanUserLayers(TraceEventType traceLevel = TraceEventType.Information)
        {
            List<LayerMetadata> layersToTest;
            lock (m_layersLock)
            {
                // The list is copied under the lock, but its items are the same metadata objects,
                // so the changes below reach m_layers.
                layersToTest = m_layers.Where(layer => layer.LayerType == LayerType.Source).ToList();
            }
            bool unreferencedUserLayers = false;
            foreach (LayerMetadata layer in layersToTest)
            {
                // Every layer is checked; the result is true if any single slot was emptied.
                unreferencedUserLayers |= CleanLayerMetadata(layer, traceLevel);
            }
            UpdateLayers(layersToTest);
            // The metadata is sent again only when a slot changed.
            if (unreferencedUserLayers)
            {
                AllocateConfig();
            }
            return unreferencedUserLayers;
        }
        /// <summary>
        /// Any slot whose path the path-number map viewer does not display is set to Empty and
        /// logged at the given level.
        /// </summary>
        private bool CleanLayerMetadata(LayerMetadata layerMetadata, TraceEventType traceLevel)
        {
            bool status = false;
            foreach (BankMetadata bankMetadata in layerMetadata.Banks)
            {
                for (int j = 0; j < bankMetadata.Regulars.Count; j++)
                {
                    if (!RalneRen.Platform.PathNumberMapViewer.PathNumMapViewer.TheViewer.PathDisplayed(bankMetadata.Regulars[j].Regularity,
                        bankMetadata.Regulars[j].Regular))
                    {
                        s_trace.TraceEvent(traceLevel, 0,
                            "CleanLayerMetadata: layer {0}, bank {1}, path {2}, {3} {4} -> NotSet", layerMetadata.LayerId, bankMetadata.BankName,
                            j, bankMetadata.Regulars[j].Regularity, bankMetadata.Regulars[j].Regular);
                        bankMetadata.Regulars[j] = RegularAndRegularity.Empty;
                        status = true;
                    }
                }
            }
            return status;
        }
        /// <summary>
        /// A null ID or a missing publisher does nothing; an empty ID publishes every "USER " and
        /// "FACT " heterogeneous layer; any other ID publishes that one layer if it is
        /// heterogeneous.
        /// </summary>
        internal void CheckStore(string layerId)
        {
            if (m_layerPublisher == null || layerId == null)
            {
                return;
            }
            lock (m_layerMap)
            {
                if (layerId == String.Empty)
                {
                    foreach (string mapLayerId in m_layerMap.Keys)
                    {
                        // The trailing space keeps only the "USER"/"FACT" prefixes with their IDs;
                        // query and fixed layers are not published here.
                        if (mapLayerId.StartsWith(s_userLayerMetadataName + " ") || mapLayerId.StartsWith(s_systemLayerMetadataName + " "))
                        {
                            HeterogeneousLayer heterogeneousLayer = m_layerMap[mapLayerId] as HeterogeneousLayer;
                            if (heterogeneousLayer != null)
                            {
                                m_layerPublisher.CheckStore(mapLayerId, heterogeneousLayer);
                            }
                        }
                    }
                    return;
                }
                if (m_layerMap.TryGetValue(layerId, out IAssignerLayer layer))
                {
                    HeterogeneousLayer heterogeneousLayer2 = layer as HeterogeneousLayer;
                    if (heterogeneousLayer2 != null)
                    {
                        m_layerPublisher.CheckStore(layerId, heterogeneousLayer2);
                    }
                }
            }
        }
        /// <summary>
        /// Snapshot of layers for one tile and type, copied under the layers lock.
        /// </summary>
        internal List<LayerMetadata> LoadDialog(int tileId, LayerType layerType)
        {
            List<LayerMetadata> queryLayers;
            lock (m_layersLock)
            {
                queryLayers = m_layers.Where(layer => layer.TileId == tileId && layer.LayerType == layerType).ToList();
            }
            return queryLayers;
        }
        /// <summary>
        /// Returns the tile's swap metadata, creating and storing an empty one if there is none.
        /// </summary>
        internal SwapMetaData LoadVector(int tileId)
        {
            if (!m_swapMetaData.TryGetValue(tileId, out SwapMetaData swapMetaData))
            {
                swapMetaData = new SwapMetaData();
                m_swapMetaData.Add(tileId, swapMetaData);
            }
            return swapMetaData;
        }
        /// <summary>
        /// What a tile's selection shows: query layers while a query is active and this is not the
        /// querying tile, and its user layers otherwise.
        /// </summary>
        internal List<LayerMetadata> HideContext(int tileId)
        {
            List<LayerMetadata> source;
            // QueriedTileId can be null, and an int compared with null is never equal, so every
            // tile sees query layers when no querying tile was given.
            if (m_queryLayers != null && tileId != QueriedTileId)
            {
                source = m_queryLayers;
            }
            else
            {
                lock (m_layersLock)
                {
                    source = m_layers.Where(layer => layer.LayerType == LayerType.Source).ToList();
                }
            }
            return source.Where(layer => layer.TileId == tileId).ToList();
        }
        /// <summary>
        /// The colour of one layer is sent to every configuration block, and then the tile's
        /// selection blocks, the metadata and the unsaved flag are updated; the three methods that
        /// follow use the same steps.
        /// </summary>
        internal void ChangeAspect(int tileId, LayerType layerType, int layerRegular, LedColourType colour)
        {
            foreach (TileConfigurationBlock tileConfigurationBlock in m_tileConfigurationBlocks)
            {
                tileConfigurationBlock.ResolveMenuItem(tileId, layerType, layerRegular, colour);
            }
            RefreshLayerSelectionBlocks(tileId);
            AllocateConfig();
            m_unsavedData = true;
        }
        /// <summary>
        /// Renames one layer in every configuration block.
        /// </summary>
        internal void ProcessPage(int tileId, LayerType layerType, int layerRegular, string name)
        {
            foreach (TileConfigurationBlock tileConfigurationBlock in m_tileConfigurationBlocks)
            {
                tileConfigurationBlock.SaveDomain(tileId, layerType, layerRegular, name);
            }
            RefreshLayerSelectionBlocks(tileId);
            AllocateConfig();
            m_unsavedData = true;
        }
        /// <summary>
        /// Redraws only the selection blocks of the given tile.
        /// </summary>
        private void RefreshLayerSelectionBlocks(int tileId)
        {
            foreach (LayerSelectionBlock layerSelectionBlock in m_layerSelectionBlocks.Where(block => block.TileId == tileId))
            {
                layerSelectionBlock.HideServer(true);
            }
        }
        /// <summary>
        /// Sets one bank's colour in every configuration block.
        /// </summary>
        internal void PrintDirectory(int tileId, LayerType layerType, int layerRegular, int bankRegular, LedColourType colour)
        {
            foreach (TileConfigurationBlock tileConfigurationBlock in m_tileConfigurationBlocks)
            {
                tileConfigurationBlock.HideServer(tileId, layerType, layerRegular, bankRegular, colour);
            }
            RefreshLayerSelectionBlocks(tileId);
            AllocateConfig();
            m_unsavedData = true;
        }
        /// <summary>
        /// Renames one bank in every configuration block.
        /// </summary>
        internal void UpdateDirectory(int tileId, LayerType layerType, int layerRegular, int bankRegular, string name)
        {
            foreach (TileConfigurationBlock tileConfigurationBlock in m_tileConfigurationBlocks)
            {
                tileConfigurationBlock.NavigateIcon(tileId, layerType, layerRegular, bankRegular, name);
            }
            RefreshLayerSelectionBlocks(tileId);
            AllocateConfig();
            m_unsavedData = true;
        }
        /// <summary>
        /// A change on the source or destination block is passed to the other one, which refreshes
        /// the first block if it reports a join; any other block changes nothing, but the call
        /// still returns true.
        /// </summary>
        internal bool NavigateMenu(TileConfigurationBlock block, int position, List<RegularAndRegularity> regulars)
        {
            if (block == m_sourceBlock)
            {
                m_destBlock.UnregisterSolution(position, regulars);
                if (m_destBlock.JoinFunction(block))
                {
                    block.Refresh(true);
                }
            }
            else if (block == m_destBlock)
            {
                m_sourceBlock.UnregisterSolution(position, regulars);
                if (m_sourceBlock.JoinFunction(block))
                {
                    block.Refresh(true);
                }
            }
            // The project is marked unsaved even when the block was neither of the pair.
            m_unsavedData = true;
            return true;
        }
        /// <summary>
        /// Publishes a copy of every layer, refreshes all configuration and selection blocks, and
        /// sets the unsaved flag to the given value, which can also clear it.
        /// </summary>
        internal void SelectPciture(bool refreshAll, bool unsavedData = true)
        {
            List<LayerMetadata> layers;
            lock (m_layersLock)
            {
                // A copy is published, so the layers lock is not held while UpdateLayers takes the
                // map lock.
                layers = new List<LayerMetadata>(m_layers);
            }
            UpdateLayers(layers);
            foreach (TileConfigurationBlock tileConfigurationBlock in m_tileConfigurationBlocks)
            {
                tileConfigurationBlock.Refresh(refreshAll);
            }
            foreach (LayerSelectionBlock layerSelectionBlock in m_layerSelectionBlocks)
            {
                layerSelectionBlock.HideServer(true);
            }
            m_unsavedData = unsavedData;
        }
        /// <summary>
        /// Stores one edited bank in its map layer and publishes it, clears swap data that pointed
        /// at this bank once it is empty, then refreshes the blocks that show it.
        /// </summary>
        internal void OpenComponent(int tileId, LayerMetadata layerMetadata, BankMetadata bankMetadata)
        {
            string layerId = layerMetadata.LayerId;
            lock (m_layerMap)
            {
                // A layer ID missing from the map is skipped without an error, and the other steps
                // still run.
                if (m_layerMap.TryGetValue(layerId, out IAssignerLayer layer))
                {
                    HeterogeneousLayer heterogeneousLayer = layer as HeterogeneousLayer;
                    heterogeneousLayer?.SetBank(bankMetadata);
                    GraphicsAssigner.LayerPushFunction layerPublisher = this.m_layerPublisher;
                    layerPublisher?.CheckStore(layerId, heterogeneousLayer);
                }
            }
            // LoadVector creates swap data for the tile if needed, so the check below always has
            // an entry.
            SwapMetaData swapMetaData = LoadVector(tileId);
            // Swap data is cleared only if the bank now empty was the swapped or the original bank
            // for this tile.
            if ((swapMetaData.SwappedLayerId == layerId && swapMetaData.SwappedBankRegular == bankMetadata.BankRegular && bankMetadata.IsEmpty) ||
                (swapMetaData.OriginalLayerId == layerId && swapMetaData.OriginalBankRegular == bankMetadata.BankRegular && bankMetadata.IsEmpty))
            {
                swapMetaData.ClearMetaData();
            }
            // Only blocks that report a join for this tile, layer and bank are refreshed.
            foreach (TileConfigurationBlock tileConfigurationBlock in m_tileConfigurationBlocks)
            {
                if (tileConfigurationBlock.JoinFunction(tileId, layerMetadata.LayerType, layerMetadata.LayerRegular, bankMetadata.BankRegular))
                {
                    tileConfigurationBlock.Refresh(true);
                }
            }
            RefreshLayerSelectionBlocks(tileId);
            AllocateConfig();
            m_unsavedData = true;
        }
        /// <summary>
        /// A layer copy from the source or destination block must be accepted by the other block;
        /// if it is rejected, false is returned and nothing is refreshed.
        /// </summary>
        internal bool CloneContext(TileConfigurationBlock block, List<LayerMetadata> layers, int position)
        {
            if (block == m_sourceBlock)
            {
                if (!m_destBlock.CheckDialog(layers, position))
                {
                    return false;
                }
            }
            else if (block == m_destBlock && !m_sourceBlock.CheckDialog(layers, position))
            {
                return false;
            }
            // A full refresh, unlike the partial one after InsertOutline.
            SelectPciture(true);
            return true;
        }
        /// <summary>
        /// Bank insert between the paired blocks, with the same rule as CloneContext but a partial
        /// refresh.
        /// </summary>
        internal bool InsertOutline(TileConfigurationBlock block, string layerId, List<BankMetadata> banks, int position)
        {
            if (block == m_sourceBlock)
            {
                if (!m_destBlock.CheckMethod(layerId, banks, position))
                {
                    return false;
                }
            }
            else if (block == m_destBlock && !m_sourceBlock.CheckMethod(layerId, banks, position))
            {
                return false;
            }
            SelectPciture(false);
            return true;
        }
        /// <summary>
        /// Maps a screen number to the channel view it uses: 1 when restricted, the screen number
        /// otherwise; out-of-range numbers fall back to view 1 and assert.
        /// </summary>
        private int ChannelViewNumToUseForScreenNumber(int screenNum)
        {
            int num = m_restrictToOneChannelView ? 1 : screenNum;
            // E.g. with two views, screen 3 gives view 1 and an assert.
            if (num < 1 || num > s_maxChannelViews)
            {
                num = 1;
                PriroraAssert.Assert(false, "LayerManager.ChannelViewNumToUseForScreenNumber no valid channel view for screenNum " +
                    screenNum);
            }
            return num;
        }
        /// <summary>
        /// Records that a tile was called to a screen, through the channel view that screen uses.
        /// </summary>
        public void TileCalledToScreen(int screenNum, int tileId)
        {
            var channelViewNum = ChannelViewNumToUseForScreenNumber(screenNum);
            TileCalledToChannelView( channelViewNum, tileId);           
        }
        /// <summary>
        /// Every other tile whose screen uses the same view has its selection block reconnected;
        /// then the view records the new tile and the project is marked unsaved.
        /// </summary>
        public void TileCalledToChannelView(int channelViewNum, int tileId)
        {
            foreach (LayerSelectionBlock layerSelectionBlock in m_layerSelectionBlocks)
            {
                // When restricted, every block maps to view 1, so calling any tile affects all
                // other tiles.
                if (layerSelectionBlock.TileId != tileId && channelViewNum == ChannelViewNumToUseForScreenNumber(layerSelectionBlock.ScreenNum))
                {
                    layerSelectionBlock.ConnectSolution();
                }
            }
            SetTileIdOnChannelView(channelViewNum, tileId);
            m_unsavedData = true;
        }
        /// <summary>
        /// Sends a layer position to every bank-to-screen function on the channel view of the bay's
        /// screen group.
        /// </summary>
        public void AssignBankToScreen(int bayRegular, LayerPositionValueEventArgs layerArgs)
        {
            int screenNum = RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore.GetScreenGroupFromTileBayAsInt(bayRegular);
            int channelViewNumber = this.ChannelViewNumToUseForScreenNumber(screenNum);
            foreach (AssignBankToScreenFunction bankToScreenFunction in s_bankToScreenFunctions.Values)
            {
                if (bankToScreenFunction.ChannelViewNumber == channelViewNumber)
                {
                    bankToScreenFunction.SendToDisplays(layerArgs);
                }
            }
        }
        /// <summary>
        /// Each metadata entry updates its map layer, or becomes a new HeterogeneousLayer under its
        /// ID; it is then published and OnTileLayerUpdated is raised, all while the map lock is
        /// held.
        /// </summary>
        private void UpdateLayers(IEnumerable<LayerMetadata> layers)
        {
            foreach (LayerMetadata layerMetadata in layers)
            {
                string layerId = layerMetadata.LayerId;
                lock (m_layerMap)
                {
                    HeterogeneousLayer heterogeneousLayer;
                    // An existing layer that is not heterogeneous is left unchanged, and the
                    // publisher gets null for it.
                    if (m_layerMap.TryGetValue(layerId, out IAssignerLayer layer))
                    {
                        heterogeneousLayer = layer as HeterogeneousLayer;
                        heterogeneousLayer?.SetFromMetadata(layerMetadata);
                    }
                    else
                    {
                        heterogeneousLayer = new HeterogeneousLayer(layerMetadata);
                        m_layerMap.Add(layerId, heterogeneousLayer);
                    }
                    m_layerPublisher?.CheckStore(layerId, heterogeneousLayer);
                    // The handler is copied to a local before the null check, so it is not read
                    // twice.
                    TileLayerUpdatedDelegate layerUpdated = OnTileLayerUpdated;
                    if (layerUpdated != null)
                    {
                        layerUpdated(layerId);
                    }
                }
            }
        }
        /// <summary>
        /// Stores the layer's bay regular, replacing any earlier value.
        /// </summary>
        private void SetBayRegular(int bayRegular, string layerId)
        {
            m_layerIdToBayRegular[layerId] = bayRegular;
        }

        /// <summary>
        /// Returns the bay recorded for the layer, or -1 (InvalidBayRegular) if there is none.
        /// </summary>
        internal int AttachPlugin(string layerId) => m_layerIdToBayRegular.TryGetValue(layerId, out int value) ? value : -1;
        /// <summary>
        /// Removes the layers from the map only; m_layers is not changed.
        /// </summary>
        private void RemoveLayers(IEnumerable<LayerMetadata> layers)
        {
            foreach (LayerMetadata layerMetadata in layers)
            {
                lock (m_layerMap) { m_layerMap.Remove(layerMetadata.LayerId); }
            }
        }
        /// <summary>
        /// Only marks the project unsaved.
        /// </summary>
        internal void TestPartition() { m_unsavedData = true; }
        /// <summary>
        /// In query mode, displays are inverted on every tile except the queried one; the swapped
        /// tile ID is compared, so a tile swapped with the queried tile is not inverted.
        /// </summary>
        private void UpdateQueryInversion(LayerSelectionBlock block)
        {
            int swappedTileId = SwapManager.Instance.GetSwappedTileId(block.TileId);
            if (m_inQueryMode && swappedTileId != QueriedTileId)
            {
                block.InvertBankLcdDisplays(true);
                block.InvertLcdDisplay(true);
            }
            else
            {
                block.InvertBankLcdDisplays(false);
                block.InvertLcdDisplay(false);
            }
        }
        /// <summary>
        /// After a swap, query inversion is worked out again and every selection block is redrawn
        /// with false.
        /// </summary>
        public void OnSwapEvent()
        {
            foreach (LayerSelectionBlock layerSelectionBlock in m_layerSelectionBlocks)
            {
                this.UpdateQueryInversion(layerSelectionBlock);
                layerSelectionBlock.HideServer(false);
            }
        }
        /// <summary>
        /// Counts the used slots in a 1-based bank of a heterogeneous layer, e.g. bank 2 checks
        /// slots 16 to 31; unknown or non-heterogeneous layers give 0.
        /// </summary>
        public int GetNumberOfConfiguredPathsInBank(string layerId, int bankNum)
        {
            lock (m_layerMap)
            {
                if (m_layerMap.TryGetValue(layerId, out IAssignerLayer layer))
                {
                    HeterogeneousLayer heterogeneousLayer = layer as HeterogeneousLayer;
                    if (heterogeneousLayer != null)
                    {
                        int configuredPathsInBankCount = 0;
                        int i = (bankNum - 1) * 16;
                        while (i < (bankNum - 1) * 16 + 16)
                        {
                            // A slot counts as used if its regularity is not None.
                            configuredPathsInBankCount += (heterogeneousLayer.Regulars[i].Regularity == AssignerRegularity.None ? 0 : 1);
                            i++;
                        }
                        return configuredPathsInBankCount;
                    }
                }
                return 0;
            }
        }
        /// <summary>
        /// Leaves exactly one layer's flag set among a tile's layers, and one on-tile bank in it:
        /// the first non-empty flagged layer wins, otherwise the first non-empty layer, otherwise
        /// the first layer.
        /// </summary>
        private static void FixOnTileFlags(IReadOnlyList<LayerMetadata> layers)
        {
            if (layers.Count == 0)
            {
                return;
            }
            LayerMetadata onTileLayer = null;
            // Flagged layers after the chosen one, and empty flagged layers, have every bank flag
            // cleared.
            foreach (LayerMetadata layerMetadata in layers)
            {
                if (layerMetadata.LayerOnTile)
                {
                    if (onTileLayer == null && !layerMetadata.IsEmpty)
                    {
                        onTileLayer = layerMetadata;
                    }
                    else
                    {
                        foreach (BankMetadata bankMetadata in layerMetadata.Banks)
                        {
                            bankMetadata.BankOnTile = false;
                        }
                    }
                }
            }
            if (onTileLayer == null)
            {
                foreach (LayerMetadata layerMetadata in layers)
                {
                    if (!layerMetadata.IsEmpty)
                    {
                        onTileLayer = layerMetadata;
                        break;
                    }
                }
            }
            // All layers are empty, so the first one is used.
            if (onTileLayer == null)
            {
                onTileLayer = layers[0];
            }
            // The bank works the same way: the first non-empty flagged bank is kept, then the
            // first non-empty bank, then bank 0.
            bool bankOnTileFound = false;
            foreach (BankMetadata bankMetadata in onTileLayer.Banks)
            {
                if (bankMetadata.BankOnTile)
                {
                    if (!bankOnTileFound && !bankMetadata.IsEmpty)
                    {
                        bankOnTileFound = true;
                    }
                    else
                    {
                        bankMetadata.BankOnTile = false;
                    }
                }
            }
            if (!bankOnTileFound)
            {
                foreach (BankMetadata bankMetadata in onTileLayer.Banks)
                {
                    if (!bankMetadata.IsEmpty)
                    {
                        bankMetadata.BankOnTile = true;
                        bankOnTileFound = true;
                        break;
                    }
                }
            }
            if (!bankOnTileFound)
            {
                onTileLayer.Banks[0].BankOnTile = true;
            }
        }
        /// <summary>
        /// Finds a tile whose user layers are all empty, i.e. every bank regular's layer is empty,
        /// and returns those layers, or nothing if no tile qualifies.
        /// </summary>
        private IEnumerable<LayerMetadata> FindEmptyTileLayers()
        {
            lock (m_layersLock)
            {
                List<LayerMetadata> emptyLayers = m_layers.Where(layer => layer.LayerType == LayerType.Source && layer.IsEmpty).ToList();
                while (emptyLayers.Count > 0)
                {
                    int tileId = emptyLayers.First().TileId;
                    List<LayerMetadata> tileLayers = emptyLayers.Where(layer => layer.TileId == tileId).ToList();
                    // A tile with even one non-empty layer is skipped.
                    if (tileLayers.Count == AssignerRegularityHelper.NumRegulars(AssignerRegularity.Bank))
                    {
                        return tileLayers;
                    }
                    // The tile's layers are removed so the loop moves on to the next tile; it ends
                    // when every tile has been checked.
                    emptyLayers = emptyLayers.Except(tileLayers).ToList();
                }
            }
            return Enumerable.Empty<LayerMetadata>();
        }
        /// <summary>
        /// Restores saved user layers into the current hardware: layers with a matching ID take
        /// their saved content, then saved tiles with no match are placed on empty tiles, and then
        /// swap data, on-tile flags and screen assignments are restored.
        /// </summary>
        private void LoadAction(LayersMemento memento)
        {
            lock (m_userLayerLock)
            {
                // Only user layers in the memento are used; any system or query entries in it are
                // ignored.
                List<LayerMetadata> loadedLayers = memento.Layers.Where(layer => layer.LayerType == LayerType.Source).ToList();
                bool tileOnScreen;
                lock (m_layersLock)
                {
                    List<LayerMetadata> matchedLayers = new List<LayerMetadata>();
                    foreach (LayerMetadata currentLayer in m_layers.Where(layer => layer.LayerType == LayerType.Source))
                    {
                        // Matched by full layer ID, which holds the tile ID and bank regular, so a
                        // layer matches only if the same tile ID still exists.
                        LayerMetadata loadedLayer = loadedLayers.Find(layer => layer.LayerId == currentLayer.LayerId);
                        if (loadedLayer != null)
                        {
                            currentLayer.CopyUserEditableData(loadedLayer, LedColourType.Green);
                            matchedLayers.Add(loadedLayer);
                        }
                        else
                        {
                            // Current layers with no saved match are reset to defaults, so content
                            // from an earlier showfile does not remain.
                            currentLayer.ResetUserEditableData(LedColourType.Green, LedColourType.Green);
                        }
                    }
                    s_trace.TraceInformation("Loaded {0} user layers into the current hardware configuration", matchedLayers.Count);
                    loadedLayers = loadedLayers.Except(matchedLayers).ToList();
                    // Each pass places one saved tile's layers onto a wholly empty current tile,
                    // by layer regular; it stops when nothing is left or no empty tile remains.
                    while (loadedLayers.Count > 0)
                    {
                        s_trace.TraceInformation("{0} user layers need mapping to the current hardware configuration.", loadedLayers.Count);
                        // Whether a tile counts as empty is worked out again on every pass from
                        // the current layers.
                        List<LayerMetadata> emptyTileLayers = FindEmptyTileLayers().ToList();
                        if (emptyTileLayers.Count > 0)
                        {
                            int tileId = loadedLayers.First().TileId;
                            List<LayerMetadata> tileLayers = loadedLayers.Where(layer => layer.TileId == tileId).ToList();
                            foreach (LayerMetadata loadedLayer in tileLayers)
                            {
                                // A saved layer whose regular has no counterpart on the target
                                // tile is dropped.
                                LayerMetadata targetLayer = emptyTileLayers.FirstOrDefault(layer => layer.LayerRegular == loadedLayer.LayerRegular);
                                if (targetLayer != null)
                                {
                                    s_trace.TraceInformation("Mapping new layer (Id: {0}, TileId: 0x{1:x4}) to current layer (Id: {2}, TileId: 0x{3:x4})", loadedLayer.LayerId, loadedLayer.TileId, targetLayer.LayerId, targetLayer.TileId);
                                    targetLayer.CopyUserEditableData(loadedLayer, LedColourType.Green);
                                }
                            }
                            // That saved tile's layers are removed whether or not all of them were
                            // placed, so the loop always makes progress.
                            loadedLayers = loadedLayers.Except(tileLayers).ToList();
                        }
                        else
                        {
                            s_trace.TraceInformation("No more empty tiles to map loaded user layers onto.");
                            break;
                        }
                    }
                    UpdateLayers(m_layers);
                }
                // Runs after the layers lock is released but still under the user-layer lock.
                foreach (TileConfigurationBlock tileConfigurationBlock in m_tileConfigurationBlocks)
                {
                    tileConfigurationBlock.Refresh(true);
                }
                // Tiles in memory but not in the saved swap data have their swap data cleared; a
                // memento with no swap data leaves the current swap data as it is.
                if (memento.SwapMetaDataDictionary != null)
                {
                    foreach (KeyValuePair<int, SwapMetaData> keyValuePair in memento.SwapMetaDataDictionary)
                    {
                        LoadVector(keyValuePair.Key).SetMetadata(keyValuePair.Value);
                    }
                    foreach (int key in m_swapMetaData.Keys.Except(memento.SwapMetaDataDictionary.Keys).ToList())
                    {
                        m_swapMetaData[key].ClearMetaData();
                    }
                }
                // Records whether any tile was put on screen.
                tileOnScreen = false;
                foreach (var layerSelectionBlock in m_layerSelectionBlocks)
                {
                    List<LayerMetadata> blockLayers;
                    lock (m_layersLock)
                    {
                        blockLayers = m_layers.Where(layer => layer.TileId == layerSelectionBlock.TileId && layer.LayerType == LayerType.Source).ToList();
                    }
                    if (blockLayers.Count == 0)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "No user layers for tile {0} found",
                            layerSelectionBlock.TileId);
                    }
                    else
                    {
                        FixOnTileFlags(blockLayers);
                        layerSelectionBlock.HideServer(true);
                        // When restricted, only the saved first-screen tile is forced to screen,
                        // and only once.
                        if (m_restrictToOneChannelView)
                        {
                            if (layerSelectionBlock.TileId == memento.GetTileIdOnFirstScreen())
                            {
                                if (!tileOnScreen)
                                {
                                    layerSelectionBlock.ForceBankToScreenStateTrue();
                                    tileOnScreen = true;
                                }
                            }
                        }
                        else if (memento.OnScreenIdsContains(layerSelectionBlock.TileId))
                        {
                            // When not restricted, every tile listed as on screen is forced to
                            // screen.
                            layerSelectionBlock.ForceBankToScreenStateTrue();
                            tileOnScreen = true;
                        }
                        // Run for every block that has user layers, whether or not it went to
                        // screen.
                        layerSelectionBlock.ReapplyLastLayerBankSelectionCtrlValue();
                    }
                }
                // If no saved tile reached a screen, the follow-detail tile, if any, is forced to
                // screen instead.
                if (!tileOnScreen)
                {
                    foreach (LayerSelectionBlock layerSelectionBlock in m_layerSelectionBlocks)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("LoadAction: looking at tile ID {0} (pass 2).", layerSelectionBlock.TileId));
                        if (layerSelectionBlock.TileId == RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore.GetFollowDetailTileId())
                        {
                            s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("LoadAction: forcing follow detail tile {0} to screen.", layerSelectionBlock.TileId));
                            layerSelectionBlock.ForceBankToScreenStateTrue();
                            break;
                        }
                    }
                }
                // The metadata is sent once at the end, under the user-layer lock.
                AllocateConfig();
            }
        }
        /// <summary>
        /// Adds the "Layer" command level with "List" and "Show" to the command interpreter.
        /// </summary>
        private void AddDiagnosticCommands()
        {
            CmdLevel cmdLevel = new CmdLevel("Layer", "Layer Manager diagnostics");
            Interp.Instance.AddCmd(cmdLevel);
            cmdLevel.AddCmd(new Cmd("List", "List all the layers the Layer Manager has.", this.ListLayersCmd));
            cmdLevel.AddCmd(new Cmd("Show", "<Layer ID> Show the layer with the given ID.", this.ShowLayerCmd));
        }
        /// <summary>
        /// Prints every map key with the layer's string form, under the map lock.
        /// </summary>
        private void ListLayersCmd()
        {
            Console.WriteLine("Available layers:");
            lock (m_layerMap)
            {
                foreach (KeyValuePair<string, IAssignerLayer> keyValuePair in m_layerMap)
                {
                    Console.WriteLine(string.Format("  \"{0}\" {1}", keyValuePair.Key, keyValuePair.Value));
                }
            }
        }
        /// <summary>
        /// The rest of the command line is taken as the layer ID, with nothing trimmed or parsed.
        /// </summary>
        private void ShowLayerCmd()
        {
            string text = Interp.Instance.RestOfLine();
            Console.WriteLine("Showing layer with Layer ID \"" + text + "\"");
            IAssignerLayer assignerLayer = null;
            lock (m_layerMap)
            {
                m_layerMap.TryGetValue(text, out assignerLayer);
            }
            if (assignerLayer == null)
            {
                Console.WriteLine("  No layer with Layer ID \"" + text + "\" found.");
                return;
            }
            Console.WriteLine(string.Format("  Number of Regulars: {0}", assignerLayer.GetNumberOfRegulars()));
            // The layer is read outside the map lock, so another thread can change it while it
            // prints.
            for (int i = 0; i < assignerLayer.GetNumberOfRegulars(); i++)
            {
                assignerLayer.GetElementAt(i, out int regular, out AssignerRegularity regularity, out LayerElementFlagEnum flags);
                Console.WriteLine($"    {i:D3} Regular:{regular} Regularity:{regularity} Flags[{flags}]");
            }
            // Also prints the last layer value sent to each channel view.
            foreach (KeyValuePair<int, AssignBankToScreenFunction> keyValuePair in s_bankToScreenFunctions)
            {
                Console.WriteLine("Screen {0} has tile {1} assigned", keyValuePair.Key, keyValuePair.Value.LastDisplayedValue?.ToDisplayString());
            }
        }
        /// <summary>
        /// The item name and file name are both "Layers".
        /// </summary>
        string IProjectItem.Name() => "Layers";
        string IProjectItem.FileName() => "Layers";
        int IProjectItem.DataMajorVersion() => 2;
        int IProjectItem.DataMinorVersion() => 2;
        /// <summary>
        /// Reports the flag that every layer edit sets.
        /// </summary>
        bool IProjectItem.UnsavedData() => m_unsavedData;
        /// <summary>
        /// Saves only user layers, plus the tile on each channel view, each channel tile's regular,
        /// and the swap data.
        /// </summary>
        void IProjectItem.Save(out ProjectItemMemento memento)
        {
            LayersMemento layersMemento = new LayersMemento();
            List<LayerMetadata> userLayers = new List<LayerMetadata>();
            lock (m_layersLock)
            {
                userLayers.AddRange(
                    m_layers.Where(layer => layer.LayerType == LayerType.Source).ToList());
            }
            layersMemento.Layers = userLayers;
            // One entry per channel view, in the dictionary's enumeration order; -1 marks a view
            // with no tile.
            layersMemento.TileIdsCurrentlyOnScreen = new int[s_tileIdOnChannelView.Count];
            int index = 0;
            foreach (int tileId in ((IEnumerable<int>)s_tileIdOnChannelView.Values))
            {
                layersMemento.TileIdsCurrentlyOnScreen[index] = tileId;
                index++;
            }
            // Each channel tile's ID with its Regular at save time.
            layersMemento.TileIdToRegular = new Dictionary<int, int>();
            foreach (RalneRen.Platform.ConsoleHardwareConfiguration.TileConfig tileConfig in RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore.GetTileConfigs().Where(tile => PRIRORA.NetworkTypes.TileTypeExtensions.IsChannelTileType(tile.TileType)))
            {
                layersMemento.TileIdToRegular.Add(tileConfig.Id, tileConfig.Regular);
            }
            // The live swap dictionary is placed in the memento, not a copy.
            layersMemento.SwapMetaDataDictionary = m_swapMetaData;
            IProjectItem projectItem = this;
            memento = new ProjectItemMemento(layersMemento, projectItem.Name(), projectItem.FileName(), projectItem.DataMajorVersion(), projectItem.DataMinorVersion(), projectItem.UnsavedData());

            s_trace.TraceEvent(TraceEventType.Verbose, 0, string.Format("Save {0} empty user layers, {1} non-empty user layers",
                layersMemento.Layers.Count(layer => layer.IsEmpty),
                layersMemento.Layers.Count(layer => !layer.IsEmpty)));
        }
        /// <summary>
        /// Called by the project after a save.
        /// </summary>
        void IProjectItem.ClearUnsavedDataFlag() => m_unsavedData = false;
        /// <summary>
        /// Checks the memento before loading: a missing memento or layer list throws
        /// NullReferenceException, and a memento of the wrong type throws InvalidCastException.
        /// </summary>
        void IProjectItem.Load(ProjectItemMemento memento)
        {
            if (memento == null || memento.Memento == null)
            {
                throw new NullReferenceException("Memento is null.");
            }
            LayersMemento layersMemento = memento.Memento as LayersMemento;
            if (layersMemento == null)
            {
                throw new InvalidCastException(string.Format(
                    "Memento is of type {0}, but expected {1}.",
                    memento.Memento.GetType(), typeof(LayersMemento)));
            }
            if (layersMemento.Layers == null)
            {
                throw new NullReferenceException("loadMemento.Layers is null.");
            }
            LoadAction(layersMemento);
        }
        void IProjectItem.WaitForLoadCompletion() { }
        /// <summary>
        /// Returns to a blank state: user layers are reset, any query is ended and its layers are
        /// removed from the map.
        /// </summary>
        void IProjectItem.Clear()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "Clear all user layers to empty.");
            // InitUserLayers replaces the user layers and publishes the empty ones.
            InitUserLayers();
            m_queryFunctions?.Unquery();
            QueriedTileId = null;
            m_inQueryMode = false;
            if (m_queryLayers != null)
            {
                RemoveLayers(m_queryLayers);
                m_queryLayers = null;
            }
        }
        void IProjectItem.SafeShutdown() { }
        void IProjectItem.WaitForSafeShutdownCompletion() { }
        /// <summary>
        /// Accepts major versions up to the current 2, so later major versions are rejected.
        /// </summary>
        bool IProjectItem.CheckValidDataVersion(int majorVersion) => majorVersion <= ((IProjectItem)this).DataMajorVersion();
        /// <summary>
        /// Bay regular for each layer ID, set when user layers are created or tile layers arrive;
        /// entries are never removed.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, int> m_layerIdToBayRegular = new Dictionary<string, int>();
        /// <summary>
        /// All layer metadata (Source, System and Query types); guarded by m_layersLock.
        /// </summary>
        private readonly List<LayerMetadata> m_layers = new List<LayerMetadata>();
        /// <summary>
        /// Swap data for each tile, created on demand by LoadVector; it is not guarded by a lock.
        /// </summary>
        private readonly Dictionary<int, SwapMetaData> m_swapMetaData = new Dictionary<int, SwapMetaData>();
        private readonly List<TileConfigurationBlock> m_tileConfigurationBlocks = new List<TileConfigurationBlock>();
        private readonly List<LayerSelectionBlock> m_layerSelectionBlocks = new List<LayerSelectionBlock>();
        /// <summary>
        /// Connected channel-tile IDs in configured order; guarded by locking the list itself.
        /// </summary>
        private readonly List<int> m_connectedTileIds = new List<int>();
        /// <summary>
        /// Guards the query mode, query tile and query layers.
        /// </summary>
        private readonly object m_queryLock = new object();
        private string m_queryPathName = string.Empty;
        /// <summary>
        /// Taken before m_layersLock when both are needed, so cleaning and loading user layers do
        /// not overlap.
        /// </summary>
        private readonly object m_userLayerLock = new object();
        private readonly object m_layersLock = new object();
        /// <summary>
        /// The ID prefix for factory (System) layers; CheckStore matches it with a trailing space.
        /// </summary>
        public static readonly string s_systemLayerMetadataName = "FACT";
        /// <summary>
        /// The ID prefix for user (Source) layers.
        /// </summary>
        public static readonly string s_userLayerMetadataName = "USER";
        public const int InvalidBayRegular = -1;
        /// <summary>
        /// The layer index a layer change names when the whole layer changed, from its top (layers raise it with -1).
        /// </summary>
        public const int Top = -1;
        private readonly AutoEventAssignerControl m_queryPathLabelCtrl;
        private readonly AutoEventAssignerControl m_restrictToSingleChannelViewCtrl;
        /// <summary>
        /// Set by the restrict control's prepare event; the LED is ignored until it is true.
        /// </summary>
        private bool m_restrictCtrlValid = false;
        private bool m_inQueryMode = false;
        private int? m_queriedTileId = null;
        /// <summary>
        /// True after a non-failing showfile command and until a failing one; it decides whether
        /// overview changes clean user layers.
        /// </summary>
        private bool m_cleanUserLayers = false;
        /// <summary>
        /// Current query layers, or null when there is no query; HideContext reads it to decide
        /// what a tile shows.
        /// </summary>
        private List<LayerMetadata> m_queryLayers = null;
        private IUsesQueryFunctions m_queryFunctions;
        /// <summary>
        /// Static, so CreatePerScreenFunctions builds the per-view functions once per process.
        /// </summary>
        private static bool s_perScreenFunctionsCreated = false;
        /// <summary>
        /// Number of channel views; views run from 1 to this value.
        /// </summary>
        private static readonly int s_maxChannelViews = UISizes.MaxChannelViews;
        private static readonly Dictionary<int, AssignGuiBankToScreen> s_guiBankToScreen = new Dictionary<int, AssignGuiBankToScreen>();
        private static readonly Dictionary<int, AssignBankToScreenFunction> s_bankToScreenFunctions = new Dictionary<int, AssignBankToScreenFunction>();
        private static readonly Dictionary<int, ReadonlyIntAssignerFunction> s_tileIdCalledToScreenFunctions = new Dictionary<int, ReadonlyIntAssignerFunction>();
        /// <summary>
        /// The tile on each channel view (1-based), or -1 for none; written only through
        /// SetTileIdOnChannelView after construction.
        /// </summary>
        private static readonly Dictionary<int, int> s_tileIdOnChannelView = new Dictionary<int, int>();
        /// <summary>
        /// True makes every screen use channel view 1; restored to true by the constructor and
        /// changed only in SetRestrictToOneChannelView.
        /// </summary>
        private bool m_restrictToOneChannelView = true;
    }
}
