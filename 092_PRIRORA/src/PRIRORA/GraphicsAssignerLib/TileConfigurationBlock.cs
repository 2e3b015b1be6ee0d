/*
 * Keeps one channel's view of a tile's layers and banks in step with the display functions that
 * show and edit it. The constructor builds four functions (colour, name, empty, select) for each
 * layer regular and each bank regular. It also builds single functions for the layer type, the
 * tile, sending a bank to screen, and the drag, drop, arrange and delete gestures, and each of
 * these passes user input into a private method here. Those methods change the cached
 * LayerMetadata objects in rootLayers and save each change through the LayerManager, while the
 * internal methods carry changes reported from elsewhere out to the displays. Refresh pushes the
 * tile, layers, banks and selection to the displays. Its selection-only form relies on rootLayers
 * having been loaded once by a full refresh, which the constructor does.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    ///     Encapsulates all of the functions necessary for a tile-configuration-block widget to return update notices for
    ///     channel layer|banks and names based upon a selection made by an associated tile-containing widget.
    /// </summary>
    public class TileConfigurationBlock
    {
        /// <summary>
        /// Shared trace source. BankSendToScreenFunction logs presses and rejected arguments
        /// through it.
        /// </summary>
        private static readonly SeverityTraceSource _log = new SeverityTraceSource("TileConfigurationBlock");

        /// <summary>
        /// Prefix for every function name created by this block, so blocks with different names
        /// create differently named functions.
        /// </summary>
        private readonly string name;
        /// <summary>
        /// Regulars of the selected bank. Refresh loads it from the bank, it is published under
        /// name + "Regulars", and arrange and disconnect edits change it before the bank is saved.
        /// </summary>
        private readonly HeterogeneousLayer rootRegulars = new HeterogeneousLayer();

        /// <summary>
        /// Whether the block is showing User or System layers. It decides which remembered tile id
        /// is used and which LayerManager calls Refresh makes.
        /// </summary>
        private LayerType causeLayerOrBank;

        /// <summary>
        /// Layer regular of the selected layer, starting at 1. Refresh marks as selected only the
        /// layer whose LayerRegular equals it.
        /// </summary>
        private int rootChanLayerNum;
        /// <summary>
        /// Channel view used when assigning the send-to-screen control and in log messages.
        /// </summary>
        private readonly int channelViewNum;
        /// <summary>
        /// Tile id remembered for System layers. SetLayerType restores it when switching back to
        /// System.
        /// </summary>
        private int systemTileId;
        /// <summary>
        /// Bank regular of the selected bank within the selected layer, starting at 1. Selecting
        /// another layer keeps this value.
        /// </summary>
        private int rootBankNum;
        /// <summary>
        /// Layer manager that hands out tile ids and layer lists and receives every change made
        /// here.
        /// </summary>
        private readonly LayerManager rootNode;
        /// <summary>
        /// Layers of the current tile as loaded by Refresh(true). The edit methods change these
        /// objects in place and then save them through rootNode.
        /// </summary>
        private List<LayerMetadata> rootLayers;
        /// <summary>
        /// When true, JoinFunction also requires the selected layer and bank to match, not only the
        /// tile and type.
        /// </summary>
        private readonly bool rootChanLayerOrBankEffects;

        /// <summary>
        /// Sends the list of tile ids and names. Refresh gives it the configured list for User and
        /// the factory list for System.
        /// </summary>
        private readonly TileNamesFunction causeIDandNames;

        /// <summary>
        /// Shows the current TileId and turns an entered tile id into a SelectTile call.
        /// </summary>
        private readonly TileSelectFunction causeTileFunction;
        /// <summary>
        /// The four per-layer arrays are indexed by AssignerRegularityHelper.ToIndex of the layer
        /// regular, with one entry per layer regular.
        /// </summary>
        private readonly LayerColourFunction[] rootChanLayers;
        private readonly LayerNameFunction[] rootLayerNames;
        private readonly LayerEmptyFunction[] rootLayerIsEmpty;
        private readonly LayerSelectFunction[] rootLayerSelects;
        /// <summary>
        /// Reports the selected layer by listening to every entry of rootLayerSelects.
        /// </summary>
        private readonly SelectionDisplayFunction causeLayerOrBankFunction;
        /// <summary>
        /// The four per-bank arrays are indexed by AssignerRegularityHelper.ToIndex of the bank
        /// regular.
        /// </summary>
        private readonly BankColourFunction[] rootBankColourIndexes;
        private readonly BankNameFunction[] rootBankNames;
        private readonly BankEmptyFunction[] rootBankIsEmpty;
        private readonly BankSelectFunction[] rootBankSelects;
        /// <summary>
        /// Reports the selected bank by listening to every entry of rootBankSelects.
        /// </summary>
        private readonly SelectionDisplayFunction rootBankSelectFunction;
        /// <summary>
        /// Kept so that Refresh can update the send-to-screen LED after each selection change.
        /// </summary>
        private readonly BankSendToScreenFunction rootBankSendFunction;
        /// <summary>
        /// Tile id remembered for User layers. SetLayerType restores it when switching back to
        /// User.
        /// </summary>
        private int userTileId;
        /// <summary>
        /// Colours offered as valid choices by the layer and bank colour functions.
        /// </summary>
        private static readonly LedColourType[] validColours;
        /// <summary>
        /// Static, so Refresh calls are serialised across every block and not only within one
        /// block.
        /// </summary>
        private static readonly object tileIDLock = new object();

        /// <summary>
        ///     Constructs a new TileConfigurationBlock from the supplied name, channel number, layer type and LayerManager.
        /// </summary>
        /// <param name="name">The unique name prefix for this configuration block.</param>
        /// <param name="channelViewNum">The channel for which this configuration block is dedicated.</param>
        /// <param name="initialLayerType">The initial layer-type for this configuration block function.</param>
        /// <param name="layerManager">
        ///     The layer manager which manages the event-passing and data storage for the system configuration graphics
        ///     components.
        /// </param>
        /// <param name="currentLayerOrBankEffectsRefresh">
        ///     Whether this configuration block should represent which layers/banks are in which effects and which layers and
        ///     banks should be shown to the user based upon their channel's currently selected effect.
        /// </param>
        public TileConfigurationBlock(string name, int channelViewNum, LayerType initialLayerType, LayerManager layerManager,
            bool currentLayerOrBankEffectsRefresh)
        {
            this.name = name;
            this.channelViewNum = channelViewNum;

            rootNode = layerManager;
            rootChanLayerOrBankEffects = currentLayerOrBankEffectsRefresh;
            // The tile list function is named after the block, like all the other functions
            // created here.
            causeIDandNames = new TileNamesFunction(name + "ChannelTileIDsAndNames");

            causeTileFunction = new TileSelectFunction(this);

            // Each layer regular gets its four functions in slot ToIndex(Layer, regular). The bank
            // loop below does the same for bank regulars.
            var count = AssignerRegularityHelper.NumRegulars(AssignerRegularity.Layer);
            rootChanLayers = new LayerColourFunction[count];
            rootLayerNames = new LayerNameFunction[count];
            rootLayerIsEmpty = new LayerEmptyFunction[count];
            rootLayerSelects = new LayerSelectFunction[count];

            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Layer))
            {
                var ind = AssignerRegularityHelper.ToIndex(AssignerRegularity.Layer, regular);
                rootChanLayers[ind] = new LayerColourFunction(this, regular);
                rootLayerNames[ind] = new LayerNameFunction(this, regular);
                rootLayerIsEmpty[ind] = new LayerEmptyFunction(this, regular);
                rootLayerSelects[ind] = new LayerSelectFunction(this, regular);
            }

            // Built after the select functions exist, since its constructor subscribes to each of
            // them.
            causeLayerOrBankFunction = new SelectionDisplayFunction(name + "SelectedLayer", AssignerRegularity.Any,
                0, 0, rootLayerSelects);

            var causeChanLayerType = name + "LayerType";
            // Holds the current layer type. The two switches below use the same function name,
            // causeChanLayerType, and neither switch is kept in a field.
            var lastArgs = new LayerTypeFunction(this, causeChanLayerType, initialLayerType);

            new EnumToSwitch<LayerType>(causeChanLayerType, AssignerRegularity.Any, 0, 0, name + "SelectSystemLayerType",
                new[] {"Sys", "System Layers"}, LayerType.System);
            new EnumToSwitch<LayerType>(causeChanLayerType, AssignerRegularity.Any, 0, 0, name + "SelectUserLayerType",
                new[] {"User", "User Layers"}, LayerType.User);

            var numRegulars = AssignerRegularityHelper.NumRegulars(AssignerRegularity.Bank);
            rootBankColourIndexes = new BankColourFunction[numRegulars];
            rootBankNames = new BankNameFunction[numRegulars];
            rootBankIsEmpty = new BankEmptyFunction[numRegulars];
            rootBankSelects = new BankSelectFunction[numRegulars];

            // Same per-regular construction as for layers, using the bank regularity and bank
            // index.
            foreach (var regular in AssignerRegularityHelper.AllRegulars(AssignerRegularity.Bank))
            {
                var ind = AssignerRegularityHelper.ToIndex(AssignerRegularity.Bank, regular);
                rootBankColourIndexes[ind] = new BankColourFunction(this, regular);
                rootBankNames[ind] = new BankNameFunction(this, regular);
                rootBankIsEmpty[ind] = new BankEmptyFunction(this, regular);
                rootBankSelects[ind] = new BankSelectFunction(this, regular);
            }

            rootBankSelectFunction = new SelectionDisplayFunction(name + "SelectedBank",
                AssignerRegularity.Any, 0, 0, rootBankSelects);
            rootBankSendFunction = new BankSendToScreenFunction(this);
            // The gesture functions get this block as their target and are not stored in fields.
            // Their Input methods call back into the private methods below.
            new BankEditFunction(this);
            new BankArrangeFunction(this);
            new BankDeleteFunction(this);
            new LayerDragDropFunction(this);
            new BankDragDropFunction(this);
            new BankSideDropFunction(this);
            new LayerSideDropFunction(this);

            // Exposes rootRegulars to other nodes under name + "Regulars".
            layerManager.PublishNode(name + "Regulars", rootRegulars);

            // Start state: no tile yet (0), with layer 1 and bank 1 selected. These must be set
            // before SetLayerType, because it refreshes.
            TileId = 0;
            causeLayerOrBank = initialLayerType;
            rootChanLayerNum = 1;
            rootBankNum = 1;

            // SetLayerType overwrites causeLayerOrBank with the function's current value. It then
            // selects the remembered id for that type, still 0 here, so Refresh requests a new
            // tile id from the layer manager.
            SetLayerType(lastArgs.CurrentEnumValue.EnumValue);

            // A second full refresh. A new tile id is only requested if TileId is still 0.
            Refresh(true);
        }

        /// <summary>
        ///     The unique TileId that is returned by the system when loading a unique Layer or Bank Configuration.
        /// </summary>
        public int TileId { get; private set; }

        /// <summary>
        /// Changes the colour of bank `regular` in the selected layer and saves it through
        /// PrintDirectory. An equal colour is neither written nor saved, and an unknown layer or
        /// bank changes nothing. Example: with layer 2 selected, setting bank 3 to a new colour
        /// touches only layer 2's bank 3.
        /// </summary>
        private void SetBankColour(int regular, LedColourType colour)
        {
            foreach (var layer in rootLayers)
            {
                if (layer.LayerRegular == rootChanLayerNum)
                {
                    foreach (var bank in layer.Banks)
                    {
                        if (bank.BankRegular == regular)
                        {
                            if (bank.BankColour != colour)
                            {
                                bank.BankColour = colour;
                                rootNode.PrintDirectory(TileId, causeLayerOrBank, rootChanLayerNum, regular, colour);
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Receives a bank colour change reported for a tile. It shows the change only when the
        /// tile, layer type and layer all match this block's current selection, because the bank
        /// functions show only the selected layer's banks.
        /// </summary>
        internal void HideServer(int tileID, LayerType layerOrBank, int layerRegular, int bankRegular,
            LedColourType colour)
        {
            if (tileID == TileId && layerOrBank == causeLayerOrBank && layerRegular == rootChanLayerNum)
            {
                rootBankColourIndexes[AssignerRegularityHelper.ToIndex(AssignerRegularity.Bank, bankRegular)]
                    .SendToDisplays(new EnumValueEventArgs<LedColourType>(colour));
            }
        }

        /// <summary>
        /// Same search as SetBankColour, but the name is written and saved through UpdateDirectory
        /// even when it has not changed.
        /// </summary>
        private void SetBankName(int regular, string name)
        {
            foreach (var layer in rootLayers)
            {
                if (layer.LayerRegular == rootChanLayerNum)
                {
                    foreach (var bank in layer.Banks)
                    {
                        if (bank.BankRegular == regular)
                        {
                            bank.BankName = name;
                            rootNode.UpdateDirectory(TileId, causeLayerOrBank, rootChanLayerNum, regular, name);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Name counterpart of HideServer. It pushes a bank name to that bank's name function only
        /// for this tile, type and selected layer.
        /// </summary>
        internal void NavigateIcon(int tileID, LayerType layerOrBank, int layerRegular, int bankRegular, string name)
        {
            if (tileID == TileId && layerOrBank == causeLayerOrBank && layerRegular == rootChanLayerNum)
            {
                rootBankNames[AssignerRegularityHelper.ToIndex(AssignerRegularity.Bank, bankRegular)]
                    .SendToDisplays(new TextValueEventArgs(name));
            }
        }

        /// <summary>
        /// Only the selection changes, so Refresh(false) reuses rootLayers without reloading them.
        /// </summary>
        private void SelectBank(int bankRegular)
        {
            rootBankNum = bankRegular;
            Refresh(false);
        }

        /// <summary>
        /// Layer counterpart of SetBankColour. It matches on the layer regular alone, since any
        /// layer can be recoloured, and saves through ChangeAspect only when the colour differs.
        /// </summary>
        private void SetLayerColour(int regular, LedColourType colour)
        {
            foreach (var layer in rootLayers)
            {
                if (layer.LayerRegular == regular)
                {
                    if (layer.LayerColour != colour)
                    {
                        layer.LayerColour = colour;
                        rootNode.ChangeAspect(TileId, causeLayerOrBank, regular, colour);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Unlike HideServer, it makes no layer check, because every layer regular has its own
        /// colour function.
        /// </summary>
        internal void ResolveMenuItem(int tileID, LayerType layerOrBank, int layerRegular, LedColourType colour)
        {
            if (tileID == TileId && layerOrBank == causeLayerOrBank)
            {
                rootChanLayers[AssignerRegularityHelper.ToIndex(AssignerRegularity.Layer, layerRegular)]
                    .SendToDisplays(new EnumValueEventArgs<LedColourType>(colour));
            }
        }

        /// <summary>
        /// Writes the name of the first layer with this regular and saves it through ProcessPage,
        /// even if the name is unchanged.
        /// </summary>
        private void SetLayerName(int regular, string name)
        {
            foreach (var layer in rootLayers)
            {
                if (layer.LayerRegular == regular)
                {
                    layer.LayerName = name;
                    rootNode.ProcessPage(TileId, causeLayerOrBank, regular, name);
                    return;
                }
            }
        }

        /// <summary>
        /// Layer-name counterpart of ResolveMenuItem, filtered by tile and layer type only.
        /// </summary>
        internal void SaveDomain(int tileID, LayerType layerOrBank, int layerRegular, string name)
        {
            if (tileID == TileId && layerOrBank == causeLayerOrBank)
            {
                rootLayerNames[AssignerRegularityHelper.ToIndex(AssignerRegularity.Layer, layerRegular)]
                    .SendToDisplays(new TextValueEventArgs(name));
            }
        }

        /// <summary>
        /// The bank number is kept, so bank 3 stays selected when moving from layer 1 to layer 2.
        /// </summary>
        private void SelectLayer(int regular)
        {
            rootChanLayerNum = regular;
            Refresh(false);
        }

        /// <summary>
        /// Switching type restores the tile id remembered for that type. For any other LayerType
        /// value, the current tile is refreshed as it is.
        /// </summary>
        private void SetLayerType(LayerType layerOrBank)
        {
            causeLayerOrBank = layerOrBank;
            if (causeLayerOrBank == LayerType.User)
            {
                SelectTile(userTileId);
            }
            else if (causeLayerOrBank == LayerType.System)
            {
                SelectTile(systemTileId);
            }
            else
            {
                Refresh(true);
            }
        }

        /// <summary>
        ///     Refreshes the associated CBU based upon any layer or bank changes.
        /// </summary>
        /// <param name="refreshLayers">Whether to refresh the list of available layers and banks for this configuration block.</param>
        public void Refresh(bool refreshLayers)
        {
            // Held for the whole refresh, so refreshes from different blocks never interleave
            // their tile id allocation or display updates.
            lock (tileIDLock)
            {
                if (refreshLayers)
                {
                    // Id 0 means there is no tile yet. A new id is requested for User or System,
                    // and for any other type the id stays 0.
                    if (TileId == 0)
                    {
                        if (causeLayerOrBank == LayerType.User)
                        {
                            TileId = rootNode.BatchBuildLine();
                        }
                        else if (causeLayerOrBank == LayerType.System)
                        {
                            TileId = rootNode.ShowPane();
                        }
                    }
                    // Published on every full refresh, including right after a new id was
                    // allocated.
                    causeTileFunction.SendToDisplays(new IntValueEventArgs(TileId));
                    switch (causeLayerOrBank)
                    {
                        case LayerType.User:
                            causeIDandNames.SendTiles(rootNode.GetConfiguredChanTileIdAndNames());
                            break;
                        case LayerType.System:
                            causeIDandNames.SendTiles(rootNode.GetFactoryTileIdAndNames());
                            break;
                    }

                    // Replaces the cached list as a whole. Objects from the previous list are no
                    // longer edited by this block.
                    rootLayers = rootNode.LoadDialog(TileId, causeLayerOrBank);
                    // Only layers in the loaded list are sent. Displays for regulars missing from
                    // the list keep what they showed before.
                    foreach (var layer in rootLayers)
                    {
                        var ind = AssignerRegularityHelper.ToIndex(AssignerRegularity.Layer, layer.LayerRegular);
                        rootChanLayers[ind].SendToDisplays(new EnumValueEventArgs<LedColourType>(layer.LayerColour));
                        rootLayerNames[ind].SendToDisplays(new TextValueEventArgs(layer.LayerName));
                        rootLayerIsEmpty[ind].SendToDisplays(BoolValueEventArgs.GetBoolValueEventArgs(layer.IsEmpty));
                    }
                }

                // Runs on every refresh, and is the only part Refresh(false) runs. Example: with
                // layer 2 and bank 3 selected, layer 2 is marked selected and the other layers
                // unselected. Layer 2's banks are sent, only bank 3 is selected, and bank 3's
                // regulars are copied into rootRegulars.
                foreach (var layer in rootLayers)
                {
                    var ind = AssignerRegularityHelper.ToIndex(AssignerRegularity.Layer, layer.LayerRegular);
                    if (layer.LayerRegular == rootChanLayerNum)
                    {
                        rootLayerSelects[ind].Selected = true;

                        foreach (var bank in layer.Banks)
                        {
                            var bankind =
                                AssignerRegularityHelper.ToIndex(AssignerRegularity.Bank, bank.BankRegular);
                            rootBankColourIndexes[bankind]
                                .SendToDisplays(new EnumValueEventArgs<LedColourType>(bank.BankColour));
                            rootBankNames[bankind].SendToDisplays(new TextValueEventArgs(bank.BankName));
                            rootBankIsEmpty[bankind]
                                .SendToDisplays(BoolValueEventArgs.GetBoolValueEventArgs(bank.IsEmpty));

                            // If no bank of the selected layer has this regular, rootRegulars
                            // keeps its previous content.
                            if (bank.BankRegular == rootBankNum)
                            {
                                rootBankSelects[bankind].Selected = true;
                                rootRegulars.SetRegulars(bank.Regulars);
                            }
                            else
                            {
                                rootBankSelects[bankind].Selected = false;
                            }
                        }
                    }
                    else
                    {
                        rootLayerSelects[ind].Selected = false;
                    }
                }
                // Comes last, so the send-to-screen LED sees the final selection.
                rootBankSendFunction.UpdateDisplay();
            }
        }

        /// <summary>
        /// Compares another block's current tile, type, layer and bank with this block's, using the
        /// overload below.
        /// </summary>
        internal bool JoinFunction(TileConfigurationBlock tileConfigBlock)
        {
            return JoinFunction(tileConfigBlock.TileId, tileConfigBlock.causeLayerOrBank,
                tileConfigBlock.rootChanLayerNum, tileConfigBlock.rootBankNum);
        }

        /// <summary>
        /// Example: with rootChanLayerOrBankEffects false, tile 5 User matches any layer and bank
        /// of tile 5 User. With it true, the layer and bank must also equal this block's selection.
        /// </summary>
        internal bool JoinFunction(int tileID, LayerType layerOrBank, int layerRegular, int bankRegular)
        {
            if (!rootChanLayerOrBankEffects)
            {
                return tileID == TileId && layerOrBank == causeLayerOrBank;
            }
            return tileID == TileId && layerOrBank == causeLayerOrBank && layerRegular == rootChanLayerNum &&
                   bankRegular == rootBankNum;
        }

        /// <summary>
        /// Sets the id and stores it for the current type before Refresh. When the id is 0, Refresh
        /// replaces TileId with a new id, but the stored value stays 0.
        /// </summary>
        private void SelectTile(int newTileID)
        {
            TileId = newTileID;
            if (causeLayerOrBank == LayerType.User)
            {
                userTileId = TileId;
            }
            else if (causeLayerOrBank == LayerType.System)
            {
                systemTileId = TileId;
            }
            Refresh(true);
        }

        /// <summary>
        /// Turns 1-based dragged positions into slots of rootRegulars and skips any position for
        /// which GetRegular returns false. Example: positions [1, 3] read slots 0 and 2.
        /// </summary>
        private List<RegularAndRegularity> GetDraggedRegulars(BankCopyContainer rootRegularData)
        {
            List<RegularAndRegularity> list = new List<RegularAndRegularity>();
            foreach (var draggedPathRegular in rootRegularData.DraggedPathRegulars)
            {
                AssignerRegularity rootRegularity;
                int rootRegular;
                if (rootRegulars.GetRegular(draggedPathRegular - 1, out rootRegular, out rootRegularity))
                {
                    list.Add(new RegularAndRegularity(rootRegularity, rootRegular));
                }
            }

            return list;
        }

        /// <summary>
        /// The destination is also 1-based. The layer manager gets this block and the dragged
        /// regulars, and its result decides the LED BankEditFunction shows.
        /// </summary>
        private bool EditBank(BankCopyContainer rootRegularData)
        {
            return rootNode.NavigateMenu(this, rootRegularData.DestinationPathRegular - 1, GetDraggedRegulars(rootRegularData));
        }

        /// <summary>
        /// Dragged positions index rootLayers directly, so position 2 gives rootLayers[1]. An empty
        /// layer list sends an empty list to the layer manager.
        /// </summary>
        private bool DragDropLayers(BankCopyContainer rootRegularData)
        {
            var draggedLayers = new List<LayerMetadata>();

            if (rootLayers.Count > 0)
            {
                foreach (var offset in rootRegularData.DraggedPathRegulars)
                {
                    draggedLayers.Add(rootLayers[offset - 1]);
                }
            }

            return rootNode.CloneContext(this, draggedLayers,
                rootRegularData.DestinationPathRegular - 1);
        }

        /// <summary>
        /// Collects banks of the selected layer by 1-based position and passes that layer's id. If
        /// no layer matches, the id stays null and the list stays empty.
        /// </summary>
        private bool DragDropBanks(BankCopyContainer rootRegularData)
        {
            var layerID = default(string);
            var draggedBanks = new List<BankMetadata>();

            foreach (var layerDisk in rootLayers)
            {
                if (layerDisk.LayerRegular == rootChanLayerNum)
                {
                    foreach (var regular in rootRegularData.DraggedPathRegulars)
                    {
                        draggedBanks.Add(layerDisk.Banks[regular - 1]);
                    }

                    layerID = layerDisk.LayerId;
                    break;
                }
            }

            return rootNode.InsertOutline(this, layerID, draggedBanks,
                rootRegularData.DestinationPathRegular - 1);
        }

        /// <summary>
        /// Copies the given layers over rootLayers, starting at index layerAfter and using one
        /// following slot per layer. Slots past the end are skipped. Example: layerAfter 2 with two
        /// layers writes rootLayers[2] and rootLayers[3].
        /// </summary>
        internal bool CheckDialog(List<LayerMetadata> layers, int layerAfter)
        {
            for (var i = 0; i < layers.Count; i++)
            {
                var layer = layers[i];
                if (layerAfter + i < rootLayers.Count)
                {
                    var layerToSwap = rootLayers[layerAfter + i];

                    // A layer dropped onto itself is left untouched.
                    if (layer.LayerId != layerToSwap.LayerId)
                    {
                        layerToSwap.LayerName = layer.LayerName;
                        layerToSwap.LayerColour = layer.LayerColour;

                        // Only bank positions present in both layers are copied, and each copied
                        // bank is saved through OpenComponent.
                        for (var bi = 0; bi < layerToSwap.Banks.Count; bi++)
                        {
                            if (bi < layer.Banks.Count)
                            {
                                BankMetadata bankToSwap = layer.Banks[bi];
                                BankMetadata bankToReplace = layerToSwap.Banks[bi];
                                bankToReplace.BankColour = bankToSwap.BankColour;
                                bankToReplace.BankName = bankToSwap.BankName;

                                // A new list with new RegularAndRegularity entries, so source and
                                // destination banks share no regular objects afterwards.
                                bankToReplace.Regulars = new List<RegularAndRegularity>();
                                foreach (var bankToSwapRegular in bankToSwap.Regulars)
                                {
                                    bankToReplace.Regulars.Add(new RegularAndRegularity(bankToSwapRegular.Regularity,
                                        bankToSwapRegular.Regular));
                                }

                                rootNode.OpenComponent(TileId, layerToSwap, bankToReplace);
                            }
                        }
                    }
                }
            }

            // Always reports success, even when nothing was copied.
            return true;
        }

        /// <summary>
        /// Bank counterpart of CheckDialog, writing into the selected layer starting at bank index
        /// bankAfter. Example: bankAfter 4 with three banks writes that layer's banks at indices 4,
        /// 5 and 6 when they exist.
        /// </summary>
        internal bool CheckMethod(string layerID, List<BankMetadata> banks, int bankAfter)
        {
            foreach (var layer in rootLayers)
            {
                if (layer.LayerRegular == rootChanLayerNum)
                {
                    // Returns false when the banks came from the selected layer itself. It returns
                    // true otherwise, even when no layer is selected.
                    if (layer.LayerId == layerID)
                    {
                        return false;
                    }

                    for (var i = 0; i < banks.Count; i++)
                    {
                        var sourceBank = banks[i];
                        if (i + bankAfter < layer.Banks.Count)
                        {
                            var destBank = layer.Banks[i + bankAfter];
                            destBank.BankName = sourceBank.BankName;
                            destBank.BankColour = sourceBank.BankColour;

                            destBank.Regulars = new List<RegularAndRegularity>();
                            foreach (var sourceRegular in sourceBank.Regulars)
                            {
                                destBank.Regulars.Add(new RegularAndRegularity(sourceRegular.Regularity,
                                    sourceRegular.Regular));
                            }

                            rootNode.OpenComponent(TileId, layer, destBank);
                        }
                    }

                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Reorders the selected bank's regulars. rootRegulars is changed first, then copied into a
        /// new list on the selected bank, and the bank is saved. rootRegulars stays changed even
        /// when false is returned for a missing layer or bank.
        /// </summary>
        private bool ArrangeBank(BankCopyContainer rootRegularData)
        {
            // Destination position arrives 1-based and becomes a 0-based slot.
            int regularAfter = rootRegularData.DestinationPathRegular - 1;
            List<int> draggedRegulars = rootRegularData.DraggedPathRegulars;

            List<RegularAndRegularity> sourceRegulars = GetDraggedRegulars(rootRegularData);
            rootRegulars.MoveRegulars(regularAfter, sourceRegulars, draggedRegulars, 2);
            LayerMetadata layerToChange = rootLayers.FirstOrDefault(IsSelectedLayer);
            if (layerToChange == null)
            {
                return false;
            }

            BankMetadata bankToChange = layerToChange.Banks.FirstOrDefault(IsSelectedBank);
            if (bankToChange == null)
            {
                return false;
            }

            // A new list, so later reorders of rootRegulars do not alter this bank's list until it
            // is saved again.
            bankToChange.Regulars = new List<RegularAndRegularity>(rootRegulars.Regulars);

            rootNode.OpenComponent(TileId, layerToChange, bankToChange);

            return true;
        }

        /// <summary>
        /// Swaps the on-tile flag, colour, name and regular list of two banks in the selected
        /// layer. Only the first dragged position is used, and both positions are 1-based.
        /// Out-of-range positions stop the search with no change, and true is still returned.
        /// </summary>
        private bool SwapBanks(BankCopyContainer rootRegularData)
        {
            var sourceBank = rootRegularData.DraggedPathRegulars[0] - 1;
            int destBank = rootRegularData.DestinationPathRegular - 1;
            foreach (var layer in rootLayers)
            {
                if (layer.LayerRegular == rootChanLayerNum)
                {
                    if (sourceBank < 0 || sourceBank >= layer.Banks.Count ||
                        destBank < 0 || destBank >= layer.Banks.Count)
                    {
                        break;
                    }

                    bool onTile = layer.Banks[sourceBank].BankOnTile;
                    LedColourType colour = layer.Banks[sourceBank].BankColour;
                    string bankName = layer.Banks[sourceBank].BankName;
                    // The list reference itself is swapped between the banks, not copied.
                    List<RegularAndRegularity> regulars = layer.Banks[sourceBank].Regulars;

                    layer.Banks[sourceBank].BankOnTile = layer.Banks[destBank].BankOnTile;
                    layer.Banks[sourceBank].BankColour = layer.Banks[destBank].BankColour;
                    layer.Banks[sourceBank].BankName = layer.Banks[destBank].BankName;
                    layer.Banks[sourceBank].Regulars = layer.Banks[destBank].Regulars;

                    layer.Banks[destBank].BankOnTile = onTile;
                    layer.Banks[destBank].BankColour = colour;
                    layer.Banks[destBank].BankName = bankName;
                    layer.Banks[destBank].Regulars = regulars;

                    rootNode.OpenComponent(TileId, layer, layer.Banks[destBank]);

                    // Passes false for layers, where SwapLayers passes true.
                    rootNode.SelectPciture(false, true);
                    break;
                }
            }

            return true;
        }

        /// <summary>
        /// Swaps colour, name and bank list between two layers at 1-based positions in rootLayers.
        /// LayerId and LayerRegular stay with their position. Example: dragging 1 onto 3 swaps the
        /// contents of rootLayers[0] and rootLayers[2]. Returns true in every case.
        /// </summary>
        private bool SwapLayers(BankCopyContainer rootRegularData)
        {
            var sourceLayer = rootRegularData.DraggedPathRegulars[0] - 1;
            int destLayer = rootRegularData.DestinationPathRegular - 1;

            if (sourceLayer >= 0 && sourceLayer < rootLayers.Count && destLayer >= 0 && destLayer < rootLayers.Count)
            {
                var layerColour = rootLayers[sourceLayer].LayerColour;
                var layerName = rootLayers[sourceLayer].LayerName;
                var banks = rootLayers[sourceLayer].Banks;

                rootLayers[sourceLayer].LayerColour = rootLayers[destLayer].LayerColour;
                rootLayers[sourceLayer].LayerName = rootLayers[destLayer].LayerName;
                rootLayers[sourceLayer].Banks = rootLayers[destLayer].Banks;

                rootLayers[destLayer].LayerColour = layerColour;
                rootLayers[destLayer].LayerName = layerName;
                rootLayers[destLayer].Banks = banks;

                rootNode.SelectPciture(true, true);
            }

            return true;
        }

        /// <summary>
        /// Applies the same regular change to rootRegulars and, through DisconnectPath, to the
        /// selected bank's stored regulars, then saves that bank. Nothing is saved when no bank
        /// matches the selection.
        /// </summary>
        internal void UnregisterSolution(int regularAfter, List<RegularAndRegularity> regulars)
        {
            rootRegulars.SetRegulars(regularAfter, regulars);

            foreach (var layer in rootLayers)
            {
                if (layer.LayerRegular == rootChanLayerNum)
                {
                    foreach (var bank in layer.Banks)
                    {
                        if (bank.BankRegular == rootBankNum)
                        {
                            HeterogeneousLayer.DisconnectPath(bank.Regulars, regularAfter, regulars);
                            rootNode.OpenComponent(TileId, layer, bank);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles one delete gesture, which can cover whole layers, whole banks of the selected
        /// layer, and single path slots of the selected bank.
        /// </summary>
        private void DeleteTiles(TileDeleteContainer deleteContainer)
        {
            // Path positions arrive 1-based. The copy holds 0-based slots, so [1, 4] becomes [0,
            // 3].
            var bankRegulars = new List<int>(deleteContainer.PathRegulars);
            for (var i = 0; i < deleteContainer.PathRegulars.Count; i++)
            {
                bankRegulars[i] = deleteContainer.PathRegulars[i] - 1;
            }

            var layerDeleted = false;
            foreach (var layer in rootLayers)
            {
                // A listed layer is reset in full. Each of its banks loses slots 0 to 15 and its
                // colour and name, and the layer gets colour Off and the name "User " plus its
                // regular, for example "User 2".
                if (deleteContainer.LayerRegulars.IndexOf(layer.LayerRegular) >= 0)
                {
                    layerDeleted = true;
                    foreach (var bank in layer.Banks)
                    {
                        ClearBankRegulars(layer, bank, Enumerable.ToList(Enumerable.Range(0, 16)));

                        bank.BankColour = LedColourType.Off;
                        bank.BankName = string.Empty;
                    }

                    layer.LayerColour = LedColourType.Off;
                    layer.LayerName = "User " + layer.LayerRegular;
                }
                else if (layer.LayerRegular == rootChanLayerNum)
                {
                    // Only the selected layer's banks are handled one by one. Listed banks are
                    // reset in full, while the selected bank, if not listed, loses only the given
                    // path slots.
                    foreach (var bank in layer.Banks)
                    {
                        if (deleteContainer.BankRegulars.IndexOf(bank.BankRegular) >= 0)
                        {
                            ClearBankRegulars(layer, bank, Enumerable.ToList(Enumerable.Range(0, 16)));

                            bank.BankColour = LedColourType.Off;
                            bank.BankName = string.Empty;
                        }
                        else if (bank.BankRegular == rootBankNum && bankRegulars.Count > 0)
                        {
                            ClearBankRegulars(layer, bank, bankRegulars);
                        }
                    }
                }
            }

            // layerDeleted tells the layer manager whether any layer-level data changed.
            rootNode.SelectPciture(layerDeleted, true);
        }

        /// <summary>
        /// Clears the given 0-based slots with CheckImage and saves the bank at once, so every
        /// cleared bank is saved separately.
        /// </summary>
        private void ClearBankRegulars(LayerMetadata layerToDelete, BankMetadata bankToDelete, List<int> bankRegulars)
        {
            HeterogeneousLayer.CheckImage(bankToDelete.Regulars, bankRegulars);

            rootNode.OpenComponent(TileId, layerToDelete, bankToDelete);
        }

        /// <summary>
        /// Predicates used with FirstOrDefault in ArrangeBank to find the current selection.
        /// </summary>
        private bool IsSelectedBank(BankMetadata bank)
        {
            return bank.BankRegular == rootBankNum;
        }

        private bool IsSelectedLayer(LayerMetadata layer)
        {
            return layer.LayerRegular == rootChanLayerNum;
        }

        /// <summary>
        /// One per layer regular. It offers validColours as the choices, shows Green by default,
        /// and passes a chosen colour to SetLayerColour.
        /// </summary>
        private class LayerColourFunction : AssignerFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public LayerColourFunction(TileConfigurationBlock tileConfigBlock, int regular)
                : base(tileConfigBlock.name + "LayerColour", AssignerRegularity.Layer, regular, 0,
                    DisplayAs.ColourIndex, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Text,
                    LedColourType.Green)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            /// <summary>
            /// Creates the enum prepare data on first use, then sets the colour list every time
            /// before the base collation runs.
            /// </summary>
            protected override void CollatePrepareData()
            {
                if (PrepareData == null)
                {
                    PrepareData = new EnumPrepareEventArgs<LedColourType>();
                }
                (PrepareData as EnumPrepareEventArgs<LedColourType>).ValidEnumEntries = validColours;

                base.CollatePrepareData();
            }

            protected override void Input(ValueEventArgs e)
            {
                // Arguments of any other type are ignored.
                var colourArgs = e as EnumValueEventArgs<LedColourType>;

                if (colourArgs != null)
                {
                    tileConfigBlock.SetLayerColour(Regular, colourArgs.EnumValue);
                }
            }
        }

        /// <summary>
        /// Bank counterpart of LayerColourFunction. Chosen colours go to SetBankColour, which
        /// applies them within the selected layer.
        /// </summary>
        private class BankColourFunction : AssignerFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public BankColourFunction(TileConfigurationBlock tileConfigBlock, int regular)
                : base(tileConfigBlock.name + "BankColour", AssignerRegularity.Bank, regular, 0,
                    DisplayAs.ColourIndex, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.Text,
                    LedColourType.Green)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void CollatePrepareData()
            {
                if (PrepareData == null)
                {
                    PrepareData = new EnumPrepareEventArgs<LedColourType>();
                }
                (PrepareData as EnumPrepareEventArgs<LedColourType>).ValidEnumEntries = validColours;

                base.CollatePrepareData();
            }

            protected override void Input(ValueEventArgs e)
            {
                var colourArgs = e as EnumValueEventArgs<LedColourType>;

                if (colourArgs != null)
                {
                    tileConfigBlock.SetBankColour(Regular, colourArgs.EnumValue);
                }
            }
        }

        /// <summary>
        /// Passes typed text for its layer regular to SetLayerName. Input that is not text is
        /// ignored.
        /// </summary>
        private class LayerNameFunction : AssignerFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public LayerNameFunction(TileConfigurationBlock tileConfigBlock, int regular)
                : base(tileConfigBlock.name + "LayerName", AssignerRegularity.Layer, regular, 0, DisplayAs.Text, null, InputValidity.Valid,
                    OutputValidity.Valid)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void Input(ValueEventArgs e)
            {
                var textArgs = e as TextValueEventArgs;

                if (textArgs != null)
                {
                    tileConfigBlock.SetLayerName(Regular, textArgs.TxtValue);
                }
            }
        }

        /// <summary>
        /// Passes typed text for its bank regular to SetBankName, which applies it within the
        /// selected layer.
        /// </summary>
        private class BankNameFunction : AssignerFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public BankNameFunction(TileConfigurationBlock tileConfigBlock, int regular)
                : base(tileConfigBlock.name + "BankName", AssignerRegularity.Bank, regular, 0, DisplayAs.Text, null,
                    InputValidity.Valid,
                    OutputValidity.Valid)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void Input(ValueEventArgs e)
            {
                var textArgs = e as TextValueEventArgs;

                if (textArgs != null)
                {
                    tileConfigBlock.SetBankName(Regular, textArgs.TxtValue);
                }
            }
        }

        /// <summary>
        /// Selecting its layer regular calls SelectLayer. Deselection does nothing here, since
        /// Refresh sets the other layers' Selected flags itself.
        /// </summary>
        private class LayerSelectFunction : SelectionFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public LayerSelectFunction(TileConfigurationBlock tileConfigBlock, int regular)
                : base(tileConfigBlock.name + "SelectLayer", regular, AssignerRegularity.Layer, 0)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void Select(bool selected)
            {
                if (selected)
                {
                    tileConfigBlock.SelectLayer(Regular);
                }
            }
        }

        /// <summary>
        /// Shows which member of a group of select functions is selected. Whenever one becomes
        /// selected it sends that member's regularity and regular, and deselection sends nothing.
        /// It takes no input.
        /// </summary>
        private class SelectionDisplayFunction : AssignerFunction
        {
            public SelectionDisplayFunction(string name, AssignerRegularity regularity, int regular,
                int deviceID,
                IEnumerable<SelectionFunction> other)
                : base(name, regularity, regular, deviceID, DisplayAs.Toolbar, null, InputValidity.Valid,
                    OutputValidity.Valid)
            {
                foreach (var selectFunction in other)
                {
                    selectFunction.OnSelectedChanged += OnSelectedChanged;
                }
            }

            private void OnSelectedChanged(SelectionFunction sender, bool hideImages)
            {
                if (sender.Selected)
                {
                    SendToDisplays(new RegularityRegularValueEventArgs(sender.Regularity, sender.Regular));
                }
            }

            protected override void Input(ValueEventArgs e)
            {
            }
        }

        /// <summary>
        /// Selecting its bank regular calls SelectBank. Deselection does nothing here.
        /// </summary>
        private class BankSelectFunction : SelectionFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public BankSelectFunction(TileConfigurationBlock tileConfigBlock, int regular)
                : base(tileConfigBlock.name + "SelectBank", regular, AssignerRegularity.Bank, 0)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void Select(bool selected)
            {
                if (selected)
                {
                    tileConfigBlock.SelectBank(Regular);
                }
            }
        }

        /// <summary>
        /// Holds the current LayerType, limited to System and User, and hands each change to
        /// SetLayerType. It uses the No storage and grouping variants.
        /// </summary>
        private class LayerTypeFunction : EnumGenericFunction<LayerType>
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public LayerTypeFunction(TileConfigurationBlock tileConfigBlock, string name,
                LayerType initialLayerType)
                : base(new EnumValueEventArgs<LayerType>(initialLayerType),
                    new[] {LayerType.System, LayerType.User}, false)
            {
                this.tileConfigBlock = tileConfigBlock;
                SetFunctions(new EnumGenericAssignerFunction<LayerType>(name, AssignerRegularity.Any,
                    0, 0, new[] {"Type", "Layer Type"}, this,
                    DisplayAs.ColourIndex)
                    , new NoGenericStorage(this), new NoGenericGrouping(this));
            }

            /// <summary>
            /// SetLayerType switches to the tile remembered for the new type and refreshes.
            /// </summary>
            protected override void UpdateHardware()
            {
                tileConfigBlock.SetLayerType(CurrentEnumValue.EnumValue);
            }
        }

        /// <summary>
        /// Accepts any int as a tile id and selects it, since its range is int.MinValue to
        /// int.MaxValue. Refresh also sends the current TileId back out through this function.
        /// </summary>
        private class TileSelectFunction : IntAssignerFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public TileSelectFunction(TileConfigurationBlock tileConfigBlock)
                : base(tileConfigBlock.name + "SelectTile", AssignerRegularity.Any, 0, 0, DisplayAs.IntSwitch,
                    null, int.MinValue, int.MaxValue, InputValidity.Valid, OutputValidity.Valid)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void IntInput(IntValueEventArgs e)
            {
                tileConfigBlock.SelectTile(e.IntValue);
            }
        }

        /// <summary>
        /// Button that sends the selected bank's position to the channel's AssignGuiBankToScreen
        /// control. It lights while the position last reported by that control equals the
        /// selection.
        /// </summary>
        private class BankSendToScreenFunction : AssignerFunction
        {
            private TileConfigurationBlock tileConfigBlock;
            private readonly AutoEventAssignerControl bankToScreenControl;
            /// <summary>
            /// Last position reported by the control. It is null until the first report, and until
            /// then UpdateDisplay does nothing.
            /// </summary>
            private LayerPositionValueEventArgs lastPosition;

            public BankSendToScreenFunction(TileConfigurationBlock tileConfigBlock)
                : base(tileConfigBlock.name + "SendBankToScreen", AssignerRegularity.Any, 0, 0,
                    DisplayAs.Button)
            {
                this.tileConfigBlock = tileConfigBlock;

                bankToScreenControl = new AutoEventAssignerControl(tileConfigBlock.name + "BankToScreenControl",
                    AssignerRegularity.None, 0, 0);
                bankToScreenControl.DisplayChanged += OnControlDisplayChanged;
                AssignerLib.Assigner.TheAssigner.AssignByName(bankToScreenControl, "AssignGuiBankToScreen",
                    AssignerRegularity.Any, 0, tileConfigBlock.channelViewNum,
                    AssignerFunctionLocation.SignalNameDictionary);
            }

            /// <summary>
            /// Treats unloaded layers or a selection number below 1 as empty. Otherwise it uses the
            /// selection numbers minus one as list positions, so layer 2, bank 3 reads
            /// rootLayers[1].Banks[2].
            /// </summary>
            private bool IsSelectedBankEmpty
            {
                get
                {
                    if (tileConfigBlock.rootLayers == null || tileConfigBlock.rootLayers.Count <= 0
                                                           || tileConfigBlock.rootChanLayerNum < 1 ||
                                                           tileConfigBlock.rootBankNum < 1)
                    {
                        return true;
                    }

                    return tileConfigBlock.rootLayers[tileConfigBlock.rootChanLayerNum - 1]
                        .Banks[tileConfigBlock.rootBankNum - 1].IsEmpty;
                }
            }

            /// <summary>
            /// Each report replaces lastPosition. An argument of another type sets it to null.
            /// </summary>
            private void OnControlDisplayChanged(object sender, ValueEventArgs e)
            {
                lastPosition = e as LayerPositionValueEventArgs;
                UpdateDisplay();
            }

            /// <summary>
            /// Press or Toggle sends the position. Other switch values do nothing, and input that
            /// is not a switch is logged as an error.
            /// </summary>
            protected override void Input(ValueEventArgs e)
            {
                var switchArgs = e as SwitchValueEventArgs;
                if (switchArgs != null)
                {
                    if (switchArgs.SwitchValue == SwitchEventType.Press ||
                        switchArgs.SwitchValue == SwitchEventType.Toggle)
                    {
                        _log.TraceEvent(TraceEventType.Verbose, 0,
                            "TileConfigurationBlock with name \"{0}\" and channelview {1} called.",
                            tileConfigBlock.name, tileConfigBlock.channelViewNum);

                        if (IsSelectedBankEmpty)
                        {
                            return;
                        }

                        // The index is (bank - 1) * 16, so bank 3 gives 32.
                        bankToScreenControl.Send(new LayerPositionValueEventArgs(
                            tileConfigBlock.rootLayers[tileConfigBlock.rootChanLayerNum - 1]
                                .LayerId,
                            (tileConfigBlock.rootBankNum - 1)*16));

                        _log.TraceEvent(TraceEventType.Information, 0,
                            "User requested loading of the bank {0} {1} to screen",
                            tileConfigBlock.rootLayers[tileConfigBlock.rootChanLayerNum - 1].LayerName,
                            tileConfigBlock.rootBankNum);
                    }
                }
                else
                {
                    _log.TraceEvent(TraceEventType.Error, 0,
                        "BankSendToScreenFunction Input received invalid args of type {0}", e.GetType());
                }
            }

            /// <summary>
            /// Three states. An empty bank gives invalid input, passive output and the LED off. A
            /// reported position with this layer's id and index gives the LED on. Anything else is
            /// valid with the LED off. Example: bank 2 selected and a reported index of 16 in the
            /// same layer lights it.
            /// </summary>
            internal void UpdateDisplay()
            {
                if (lastPosition != null)
                {
                    if (IsSelectedBankEmpty)
                    {
                        SetInputValidity(InputValidity.InvalidInputSignal, true);
                        SetOutputValidity(OutputValidity.Passive, true);
                        SendToDisplays(LedValueEventArgs.Off);
                    }
                    else if (lastPosition.LayerName ==
                             tileConfigBlock.rootLayers[tileConfigBlock.rootChanLayerNum - 1].LayerId
                             && lastPosition.LayerIndex == (tileConfigBlock.rootBankNum - 1)*16)
                    {
                        SetInputValidity(InputValidity.Valid, true);
                        SetOutputValidity(OutputValidity.Valid, true);
                        SendToDisplays(LedValueEventArgs.On);
                    }
                    else
                    {
                        SetInputValidity(InputValidity.Valid, true);
                        SetOutputValidity(OutputValidity.Valid, true);
                        SendToDisplays(LedValueEventArgs.Off);
                    }
                }
            }
        }

        /// <summary>
        /// Passes a dropped container to EditBank and shows On on success, Off otherwise. Null
        /// containers and other argument types are ignored.
        /// </summary>
        private class BankEditFunction : AssignerFunction
        {
            private TileConfigurationBlock tileConfigBlock;

            public BankEditFunction(TileConfigurationBlock tileConfigBlock)
                : base(tileConfigBlock.name + "BankEdit", AssignerRegularity.Any, 0, 0,
                    DisplayAs.BankMapFunction)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void Input(ValueEventArgs e)
            {
                var copyArgs = e as BankCopyContainerValueEventArgs;
                if (copyArgs != null)
                {
                    if (copyArgs.BankCopyContainer != null)
                    {
                        if (tileConfigBlock.EditBank(copyArgs.BankCopyContainer))
                        {
                            SendToDisplays(LedValueEventArgs.On);
                            return;
                        }

                        SendToDisplays(LedValueEventArgs.Off);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, calling ArrangeBank. It shows Off when no layer or bank is selected.
        /// </summary>
        private class BankArrangeFunction : AssignerFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public BankArrangeFunction(TileConfigurationBlock tileConfigBlock)
                : base(tileConfigBlock.name + "BankArrange", AssignerRegularity.Any, 0, 0,
                    DisplayAs.BankMapFunction)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void Input(ValueEventArgs e)
            {
                var copyArgs = e as BankCopyContainerValueEventArgs;
                if (copyArgs != null)
                {
                    if (copyArgs.BankCopyContainer != null)
                    {
                        if (tileConfigBlock.ArrangeBank(copyArgs.BankCopyContainer))
                        {
                            SendToDisplays(LedValueEventArgs.On);
                        }
                        else
                        {
                            SendToDisplays(LedValueEventArgs.Off);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, calling SwapBanks. Since SwapBanks always returns true, On is shown.
        /// </summary>
        private class BankSideDropFunction : AssignerFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public BankSideDropFunction(TileConfigurationBlock tileConfigBlock)
                : base(tileConfigBlock.name + "BankSideDrop", AssignerRegularity.Any, 0, 0,
                    DisplayAs.BankMapFunction)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void Input(ValueEventArgs e)
            {
                var copyArgs = e as BankCopyContainerValueEventArgs;
                if (copyArgs != null)
                {
                    if (copyArgs.BankCopyContainer != null)
                    {
                        if (tileConfigBlock.SwapBanks(copyArgs
                            .BankCopyContainer))
                        {
                            SendToDisplays(LedValueEventArgs.On);
                        }
                        else
                        {
                            SendToDisplays(LedValueEventArgs.Off);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, calling SwapLayers, which also always returns true.
        /// </summary>
        private class LayerSideDropFunction : AssignerFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public LayerSideDropFunction(TileConfigurationBlock tileConfigBlock)
                : base(tileConfigBlock.name + "LayerSideDrop", AssignerRegularity.Any, 0, 0,
                    DisplayAs.BankMapFunction)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void Input(ValueEventArgs e)
            {
                var copyArgs = e as BankCopyContainerValueEventArgs;
                if (copyArgs != null)
                {
                    if (copyArgs.BankCopyContainer != null)
                    {
                        if (tileConfigBlock.SwapLayers(copyArgs.BankCopyContainer))
                        {
                            SendToDisplays(LedValueEventArgs.On);
                        }
                        else
                        {
                            SendToDisplays(LedValueEventArgs.Off);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Starts with passive output and sends no LED state. A delete container is passed to
        /// DeleteTiles.
        /// </summary>
        private class BankDeleteFunction : AssignerFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public BankDeleteFunction(TileConfigurationBlock tileConfigBlock)
                : base(tileConfigBlock.name + "BankDelete", AssignerRegularity.Any, 0, 0,
                    DisplayAs.BankDeleteFunction, null, InputValidity.Valid, OutputValidity.Passive)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void Input(ValueEventArgs e)
            {
                var deleteArgs = e as TileDeleteContainerValueEventArgs;
                if (deleteArgs != null)
                {
                    if (deleteArgs.TileDeleteContainer != null)
                    {
                        tileConfigBlock.DeleteTiles(deleteArgs.TileDeleteContainer);
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, calling DragDropLayers and showing the layer manager's result.
        /// </summary>
        private class LayerDragDropFunction : AssignerFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public LayerDragDropFunction(TileConfigurationBlock tileConfigBlock)
                : base(tileConfigBlock.name + "LayerDragDrop", AssignerRegularity.Any, 0, 0,
                    DisplayAs.BankMapFunction)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void Input(ValueEventArgs e)
            {
                var copyArgs = e as BankCopyContainerValueEventArgs;
                if (copyArgs != null)
                {
                    if (copyArgs.BankCopyContainer != null)
                    {
                        if (tileConfigBlock.DragDropLayers(copyArgs.BankCopyContainer))
                        {
                            SendToDisplays(LedValueEventArgs.On);
                        }
                        else
                        {
                            SendToDisplays(LedValueEventArgs.Off);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern, calling DragDropBanks and showing the layer manager's result.
        /// </summary>
        private class BankDragDropFunction : AssignerFunction
        {
            private readonly TileConfigurationBlock tileConfigBlock;

            public BankDragDropFunction(TileConfigurationBlock tileConfigBlock)
                : base(tileConfigBlock.name + "BankDragDrop", AssignerRegularity.Any, 0, 0,
                    DisplayAs.BankMapFunction)
            {
                this.tileConfigBlock = tileConfigBlock;
            }

            protected override void Input(ValueEventArgs e)
            {
                var copyArgs = e as BankCopyContainerValueEventArgs;
                if (copyArgs != null)
                {
                    if (copyArgs.BankCopyContainer != null)
                    {
                        if (tileConfigBlock.DragDropBanks(copyArgs.BankCopyContainer))
                        {
                            SendToDisplays(LedValueEventArgs.On);
                        }
                        else
                        {
                            SendToDisplays(LedValueEventArgs.Off);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Display-only LED for one layer regular, which Refresh feeds with the layer's IsEmpty
        /// flag. It is marked InvalidInputSignal and ignores input.
        /// </summary>
        private class LayerEmptyFunction : AssignerFunction
        {
            public LayerEmptyFunction(TileConfigurationBlock tileConfigBlock, int regular)
                : base(tileConfigBlock.name + "LayerEmpty", AssignerRegularity.Layer, regular, 0, DisplayAs.Led,
                    null, InputValidity.InvalidInputSignal, OutputValidity.Valid)
            {
            }

            protected override void Input(ValueEventArgs e)
            {
            }
        }

        /// <summary>
        /// Display-only LED for one bank regular of the selected layer, which Refresh feeds with
        /// IsEmpty. It ignores input.
        /// </summary>
        private class BankEmptyFunction : AssignerFunction
        {
            public BankEmptyFunction(TileConfigurationBlock tileConfigBlock, int regular)
                : base(tileConfigBlock.name + "BankEmpty", AssignerRegularity.Bank, regular, 0, DisplayAs.Led,
                    null, InputValidity.InvalidInputSignal, OutputValidity.Valid)
            {
            }

            protected override void Input(ValueEventArgs e)
            {
            }
        }
    }
}
