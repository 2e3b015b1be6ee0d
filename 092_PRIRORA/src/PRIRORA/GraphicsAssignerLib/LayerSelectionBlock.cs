/*
 * Tracks, for one console tile, which layer is cued and which layer and bank are called, and keeps
 * the next/previous triggers, the cue display, the bank slots, the bank-to-tile and bank-to-screen
 * assignments and the swap block in step with that state. The cued layer (currentLayer) moves
 * through the next/previous triggers or SearchDevice. The called pair (lastCalledLayer,
 * lastCalledBank) changes in SaveDomain and HideServer, which also keep the BankOnTile flags so
 * that the called bank is the one that ends up flagged. A selection arriving through the
 * layer/bank control runs CleanBitmap, which cues the layer first and then calls the bank inside
 * it. The constructor ends with HideServer to read the initial state back from the layer manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ConsoleHardwareConfiguration = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration.ConsoleHardwareConfigStore;
using SingleLayerMetadata = PRIRORA.NetworkTypes.LayerMetadata;
using SingleBankMetadata = PRIRORA.NetworkTypes.BankMetadata;
using GraphicsAssigner;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib.Ranges;
using PRIRORA.GraphicsAssignerLib.Swap;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Layer and bank selection state for a single tile, resolved to a bay regular and screen group
    /// when constructed.
    /// </summary>
    public class LayerSelectionBlock
    {
        static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("LayerSelectionBlock");

        /// <summary>
        /// The only two inversion values InvertLcdDisplay ever sends, built once and shared by
        /// every instance.
        /// </summary>
        static readonly InverseTileBitmapDisplayValueEventArgs invertedDisplayValue = new InverseTileBitmapDisplayValueEventArgs(true);
        static readonly InverseTileBitmapDisplayValueEventArgs normalDisplayValue = new InverseTileBitmapDisplayValueEventArgs(false);

        /// <summary>
        /// Last inversion state sent to the cue function; it starts false, so a first call with
        /// false sends nothing.
        /// </summary>
        bool lcdDisplayInverted;
        /// <summary>
        /// Bay regular found from tileId; every assigner function this class creates is keyed by
        /// it.
        /// </summary>
        readonly int bayIndex;
        readonly int ScreenIndex;
        readonly int tileId;

        readonly LayerManager layerManager;

        readonly LayerCueFunction layerCueFunc;
        readonly EventTriggerSwitchAssignerFunction nextLayerTrigFunc;
        readonly EventTriggerSwitchAssignerFunction previousLayerTrigFunc;
        readonly ReadonlyLedAssignerFunction layerColour;
        /// <summary>
        /// currentLayer is the cued layer whose banks fill the slots and whose name is marked on
        /// the cue display; lastCalledLayer and lastCalledBank are what is actually called to the
        /// tile, and they can differ from the cued layer until a bank is called.
        /// </summary>
        SingleLayerMetadata currentLayer, lastCalledLayer;
        /// <summary>
        /// Bank-to-screen switch; while it is selected, CloseMenu also assigns the called bank to
        /// the screen.
        /// </summary>
        readonly SelectionFunction bankToScreenSelectionFunction;
        SingleBankMetadata lastCalledBank;

        public readonly SwapSelectionBlock m_swapBlock;

        readonly AutoEventAssignerControl m_layerBankSelectionCtrl;


        readonly AssignBankToTileFunction m_assignBankToTileFunc;

        /// <summary>
        /// One bank slot per regular in Local | CommonBetweenScreens, indexed by
        /// AssignerRegularityHelper.ToIndex of a bank regular.
        /// </summary>
        readonly LayerBankSlot[] m_insertBankFunc;

        readonly SelectedLayerBankFunction m_getLayerBankFunc;

        /// <summary>
        /// Last value that arrived from the selection control, kept so
        /// ReapplyLastLayerBankSelectionCtrlValue can run it again.
        /// </summary>
        LayerBankEventArgs m_lastReceivedLayerBankCtrlValue;


        public LayerSelectionBlock(LayerManager layerManager, int tileId)
        {
            this.layerManager = layerManager;
            this.tileId = tileId;


            // Determine regular and screen from the tileId
            int? regular = ConsoleHardwareConfiguration.GetBayRegularFromTileId(tileId);
            // When the tile maps to no bay regular, the error is traced and construction stops, so
            // none of the functions below are created and HideServer is not run.
            if (regular == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    "LayerSelectionBlock: Cannot create for tile with ID 0x{0:x4} as cannot find bay regular!",
                    tileId);
                return;
            }

            bayIndex = regular.Value;
            ScreenIndex = ConsoleHardwareConfiguration.GetScreenGroupFromTileBayAsInt(bayIndex);

            // Next steps the cued layer by +1 through ResolveStream; the Prev trigger below steps
            // it by -1 through HideFunction.
            nextLayerTrigFunc = new EventTriggerSwitchAssignerFunction("NextLayer", AssignerRegularity.Local, bayIndex, 0
                , new[] { "Next" }, ResolveStream, LedStatus.LEDOn, LedStatus.LEDFlash, null, LedColourType.Normal);
            previousLayerTrigFunc = new EventTriggerSwitchAssignerFunction("PrevLayer", AssignerRegularity.Local, bayIndex
                , 0
                , new[] { "Prev" }, HideFunction, LedStatus.LEDOn, LedStatus.LEDFlash, null, LedColourType.Normal);

            // Swap data for this tile is loaded from the layer manager and passed by ref into the
            // swap block, which also gets this instance.
            SwapMetaData swapMetaData = layerManager.LoadVector(tileId);
            m_swapBlock = new SwapSelectionBlock(this, bayIndex, ref swapMetaData);

            bankToScreenSelectionFunction = new SelectionFunction("BankToScreen", bayIndex, AssignerRegularity.Local, 0,
                false, false, LedColourType.Normal, null);
            bankToScreenSelectionFunction.AddLegend("Screen");
            // Selecting the Screen function runs EnableDatabase.
            bankToScreenSelectionFunction.OnSelect += EnableDatabase;

            // These two functions are constructed without keeping a reference; this class never
            // touches them again.
            new ActualTileBankToScreenFunction(bayIndex, this.layerManager);
            new PathSelectToScreenSelectFunction(bayIndex, tileId, bankToScreenSelectionFunction); // Select if this box should go to screen or not

            layerCueFunc = new LayerCueFunction(bayIndex);

            layerColour = new ReadonlyLedAssignerFunction("LayerColor", AssignerRegularity.Local, bayIndex, 0,
                LedStatus.LEDFlash, null, LedColourType.Normal);

            // Builds the slots in the order AllRegulars yields the regulars, which is the order
            // NavigateIcon relies on when it indexes them with ToIndex.
            m_insertBankFunc =
                AssignerRegularityHelper.AllRegulars(AssignerRegularity.Local | AssignerRegularity.CommonBetweenScreens)
                    .Select((x) => new LayerBankSlot(this, bayIndex, x)).ToArray();

            m_assignBankToTileFunc = new AssignBankToTileFunction(bayIndex);

            m_getLayerBankFunc = new SelectedLayerBankFunction("SelectedLayerBankFunc", AssignerRegularity.Local,
                bayIndex, 0);

            m_layerBankSelectionCtrl = new AutoEventAssignerControl("LayerSelectionCtrl", AssignerRegularity.Local,
                bayIndex, 0);
            // The handler is attached before the control is assigned to the selected-layer-bank
            // function.
            m_layerBankSelectionCtrl.DisplayChanged += m_layerBankSelectionCtrl_DisplayChanged;
            AssignerLib.Assigner.TheAssigner.Assign(m_layerBankSelectionCtrl, m_getLayerBankFunc);

            // Set the initial state
            HideServer();
        }

        public int ScreenNum
        {
            get { return ScreenIndex; }
        }


        public int TileId
        {
            get { return tileId; }
        }


        /// <summary>
        /// Checks against the cued layer, not the called one, so currentLayer must be set before
        /// calling.
        /// </summary>
        public bool IsTheCurrentlySwappedBank(int bankRegular)
        {
            return m_swapBlock.IsTheCurrentlySwappedBank(currentLayer.LayerId, bankRegular);
        }


        public void AssignSwapBankReleased()
        {
            m_swapBlock.AssignSwapBankReleased();
        }


        /// <summary>
        /// Needs a called layer; the layerId and bankRegular passed in are what get stored, not the
        /// called pair. Nothing is stored while the called layer is a Monitor layer.
        /// </summary>
        public void StoreOriginalLayer(string layerId, int bankRegular)
        {
            //If the current layer or bank is null, this means we have no layers/banks on this tile.
            //In this case do nothing.
            if (lastCalledLayer == null)
            {
                return;
            }

            // Don't save original layer if its a monitor layer type
            if (lastCalledLayer.LayerType != LayerType.Monitor)
            {
                m_swapBlock.StoreOriginalLayer(layerId, bankRegular);
                layerManager.TestPartition();
                TraceSource.TraceEvent(TraceEventType.Information, 0, "Storing Layer:{0}, bank;{1}", layerId,
                    bankRegular);
            }
        }


        /// <summary>
        /// Starts or stops swapping to the given bank in the current layer.
        /// </summary>
        /// <param name="bankRegular"></param>
        internal void ChangeAssistant(int bankRegular)
        {
            // Check: Should we swap?
            if (IsTheCurrentlySwappedBank(bankRegular))
            {
                // Choosing the bank that is already swapped clears the swap instead, so a second
                // press toggles it off.
                m_swapBlock.ClearSwapButton();
            }
            else
            {
                // The called layer and bank are stored before the swap bank is assigned to the
                // cued layer.
                StoreOriginalLayer(lastCalledLayer.LayerId, lastCalledBank.BankRegular);

                m_swapBlock.AssignSwapBank(currentLayer.LayerId, bankRegular);
            }

            layerManager.TestPartition(); // Send status to display
        }

        /// <summary>
        /// Sends the called layer and a bank position to the screen, then reports the tile to the
        /// screen in every case, even with no called layer. The position is the bank's regular
        /// index times 16, e.g. index 2 gives 32; a missing bank or a regular below 1 gives 0.
        /// </summary>
        private void EnableDatabase(SelectionFunction function, bool state)
        {
            if (lastCalledLayer != null)
            {
                int offset;
                if (lastCalledBank == null || lastCalledBank.BankRegular < 1)
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0,
                        "BankToScreen: m_calledBank is null or < 1");
                    offset = 0;
                }
                else
                {
                    offset = AssignerRegularityHelper.ToIndex(
                        AssignerRegularity.Local | AssignerRegularity.CommonBetweenScreens,
                        lastCalledBank.BankRegular) * 16;
                }

                TraceSource.TraceEvent(TraceEventType.Information, 0, "BankToScreen: calling layer:{0} bank index: {1}",
                    lastCalledLayer.LayerId, offset);
                layerManager.AssignBankToScreen(bayIndex, new LayerPositionValueEventArgs(lastCalledLayer.LayerId, offset));
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "BankToScreen: m_calledLayer is null");
            }

            layerManager.TileCalledToScreen(ScreenNum, tileId);
        }


        internal void ConnectSolution()
        {
            // Clears the bank-to-screen selection so CloseMenu stops assigning to the screen.
            bankToScreenSelectionFunction.Selected = false;
        }

        void ResolveStream()
        {
            RemoveVector(1);
        }

        void HideFunction()
        {
            RemoveVector(-1);
        }

        /// <summary>
        /// Position of the cued layer in the given list, or -1 when it is not in it.
        /// </summary>
        int ResolveForm(List<SingleLayerMetadata> ltrs)
        {
            return ltrs.IndexOf(currentLayer);
        }

        /// <summary>
        /// Sets the layer that is being cued to the specified layer
        /// </summary>
        /// <param name="layerId"></param>
        internal void SearchDevice(string layerId)
        {
            // Layers are read for the tile this one is swapped with, as given by SwapManager, not
            // always for tileId itself.
            int swappedTileId = SwapManager.Instance.GetSwappedTileId(tileId);

            var manager = layerManager.HideContext(swappedTileId);
            if (manager.Count == 0)
            {
                return;
            }

            // Only non-empty layers can be cued by id, and the cue window is built from this
            // filtered list.
            List<SingleLayerMetadata> collection = manager.Where((x) => !x.IsEmpty).ToList();

            for (int index = 0; index < collection.Count; index++)
            {
                SingleLayerMetadata layer = collection[index];
                if (layer.LayerId != layerId) continue;
                currentLayer = layer;

                // Create layer cue arguments
                LayerCueEventArgs layerCue = OpenSolution(collection, index);

                SortDisk(layerCue);
                NavigateIcon();
                return;
            }

            // On no match the cued layer, displays and triggers stay as they were.
            TraceSource.TraceEvent(TraceEventType.Information, 0, "Unable to change to requested layer: {0}", layerId);
        }


        /// <summary>
        /// Moves the cued layer by i places through the non-empty layers. The new index is the
        /// current position plus i, kept in 0..Count-1 by RangeWrap.Wrap; e.g. cued at index 1 of 3
        /// and Next gives 2. A cued layer not in the list starts from -1, so Next gives 0.
        /// </summary>
        void RemoveVector(int i)
        {
            int swappedTileId = SwapManager.Instance.GetSwappedTileId(tileId);

            var layers = layerManager.HideContext(swappedTileId);
            if (layers.Count == 0)
            {
                return;
            }

            List<SingleLayerMetadata> filteredLayers = layers.Where((x) => !x.IsEmpty).ToList();
            LayerCueEventArgs layerCue;
            // When every layer is empty the first layer of the full list is cued, so currentLayer
            // is never left null while any layer exists.
            if (filteredLayers.Count == 0)
            {
                currentLayer = layers[0];

                layerCue = OpenSolution(layers, 0);
            }
            else
            {
                int layerIndex = RangeWrap.Wrap(ResolveForm(filteredLayers) + i, 0, filteredLayers.Count - 1);

                currentLayer = filteredLayers[layerIndex];

                layerCue = OpenSolution(filteredLayers, layerIndex);

                TraceSource.TraceEvent(TraceEventType.Information, 0,
                    "ChangeCuedLayerByOffset: changing to layer index {0}, name {1}", layerIndex, currentLayer.LayerName);
            }

            SortDisk(layerCue);
            NavigateIcon();
        }


        /// <summary>
        /// Rebuilds the cued and called state from the layer manager. It runs on construction and
        /// whenever callers want to resync.
        /// </summary>
        internal void HideServer(bool includeBanks = true)
        {
            int swappedTileId = SwapManager.Instance.GetSwappedTileId(tileId);

            var metadatas = layerManager.HideContext(swappedTileId);
            if (metadatas.Count == 0)
            {
                return;
            }

            // Called bank at entry, compared at the end to decide whether the manager needs to be
            // updated.
            SingleBankMetadata lastCuedBank = lastCalledBank;

            var manager = metadatas.Where((x) => !x.IsEmpty).ToList();
            LayerCueEventArgs layerCue;

            if (manager.Count == 0)
            {
                currentLayer = metadatas[0];

                layerCue = OpenSolution(metadatas, 0);
            }
            else
            {
                int layerIndex = ResolveForm(manager);
                // The cued layer is kept while it is still a non-empty layer; otherwise the first
                // layer flagged LayerOnTile is cued.
                if (layerIndex == -1 || currentLayer.IsEmpty)
                {
                    for (int index = 0; index < manager.Count; index++)
                    {
                        if (!manager[index].LayerOnTile) continue;

                        layerIndex = index;
                        currentLayer = manager[index];
                        break;
                    }
                }

                // With no layer on the tile, the first non-empty entry is cued; the list holds
                // only non-empty layers, so this picks index 0.
                if (layerIndex == -1)
                {
                    for (int i = 0; i < manager.Count; ++i)
                    {
                        if (manager[i].IsEmpty) continue;

                        layerIndex = i;
                        currentLayer = manager[i];
                        break;
                    }
                }

                layerCue = OpenSolution(manager, layerIndex);
            }

            SortDisk(layerCue);

            bool set = false;

            // Looks for the bank flagged BankOnTile. Only the first such bank per layer is taken,
            // but the outer loop keeps going, so the last layer holding one wins.
            foreach (SingleLayerMetadata layer in metadatas)
            {
                foreach (SingleBankMetadata bank in layer.Banks.Where((x) => x.BankOnTile))
                {
                    set = true;

                    // False only when the called layer so far is a Monitor layer and the layer
                    // being scanned is not; then, or when includeBanks is false, the earlier bank
                    // keeps its flag in this loop.
                    bool b = (layer.LayerType == LayerType.Monitor || lastCalledLayer == null || lastCalledLayer.LayerType != LayerType.Monitor);
                    if (lastCalledBank != null && lastCalledBank != bank && b && includeBanks)
                    {
                        lastCalledBank.BankOnTile = false;
                    }

                    lastCalledLayer = layer;
                    lastCalledBank = bank;
                    break;
                }
            }

            // No bank is on the tile, so the first bank of the cued layer is called and flagged;
            // that layer must have at least one bank.
            if (!set)
            {
                lastCalledLayer = currentLayer;
                lastCalledBank = currentLayer.Banks[0];
                lastCalledBank.BankOnTile = true;
            }

            // Whatever the earlier loop did, every flagged bank except the called one is cleared,
            // so after this line only lastCalledBank carries BankOnTile.
            List<SingleBankMetadata> list = metadatas.SelectMany((x) => x.Banks.Where((bank) => bank.BankOnTile)).ToList();
            foreach (SingleBankMetadata bank in list.Where((x) => x != lastCalledBank))
            {
                bank.BankOnTile = false;
            }

            m_swapBlock.SetSwapButtonState(true);
            NavigateIcon();
            CloseMenu();

            // The manager is told only when the called bank differs from the one at entry, so a
            // resync with no change sends nothing to it.
            if (lastCalledBank != lastCuedBank)
            {
                layerManager.TestPartition();
                layerManager.AllocateConfig();
            }
        }


        /// <summary>
        /// Pushes a cue window to the displays. Fewer than two names disables both step triggers,
        /// since there is nothing to step to. The cued layer's colour goes out first.
        /// </summary>
        void SortDisk(LayerCueEventArgs layerCue)
        {
            if (currentLayer == null || layerCue == null)
            {
                return;
            }

            if (layerCue.LayerNames.Count < 2)
            {
                nextLayerTrigFunc.SetValidity(false);
                previousLayerTrigFunc.SetValidity(false);
            }
            else
            {
                nextLayerTrigFunc.SetValidity(true);
                previousLayerTrigFunc.SetValidity(true);
            }

            // Send Color to non-local LED (sneaky, do it here)
            layerColour.SendToDisplays(LedValueEventArgs.Create(LedStatus.LEDOn, currentLayer.LayerColour, LedColourType.Normal));
            layerCueFunc.SendToDisplays(layerCue);
        }

        /// <summary>
        /// Refreshes one slot per bank of the cued layer. The called bank's slot shows name and
        /// colour when the bank has content or the layer is a Monitor layer, and it is the only
        /// slot that can get DisposeSymbol(true). Empty banks get CopyOptions instead.
        /// </summary>
        void NavigateIcon()
        {
            if (currentLayer == null) return;

            foreach (var bank in currentLayer.Banks)
            {
                var db = m_insertBankFunc[AssignerRegularityHelper.ToIndex(AssignerRegularity.Local | AssignerRegularity.CommonBetweenScreens, bank.BankRegular)];

                // A Monitor layer shows its bank names even where the called bank is empty.
                var p = currentLayer.LayerType == LayerType.Monitor;

                if (bank == lastCalledBank)
                {
                    if (!bank.IsEmpty || p)
                    {
                        db.InsertEditor(bank.BankColour, bank.BankName, p);
                        db.DisposeSymbol(true);
                    }
                    else
                    {
                        db.CopyOptions();
                        db.DisposeSymbol(false);
                    }
                }
                else
                {
                    if (bank.IsEmpty)
                    {
                        db.CopyOptions();
                    }
                    else
                    {
                        db.InsertEditor(bank.BankColour, bank.BankName, p);
                    }

                    db.DisposeSymbol(false);
                }
            }
        }

        /// <summary>
        /// Sends the called layer and its bank position (regular index times 16, as in
        /// EnableDatabase) to the bank-to-tile function, and also to the screen when bank-to-screen
        /// is selected.
        /// </summary>
        void CloseMenu()
        {
            if (lastCalledLayer == null || lastCalledBank == null)
            {
                return;
            }

            var display = new LayerPositionValueEventArgs(lastCalledLayer.LayerId, AssignerRegularityHelper.ToIndex(AssignerRegularity.Local | AssignerRegularity.CommonBetweenScreens, lastCalledBank.BankRegular) * 16);
            m_assignBankToTileFunc.SendToDisplays(display);

            if (bankToScreenSelectionFunction.Selected)
            {
                layerManager.AssignBankToScreen(bayIndex, display);
            }
        }

        /// <summary>
        /// Selects a bank in the cued layer; currentLayer must be set.
        /// </summary>
        internal void AddIcon(int bankRegular)
        {
            AddIcon(currentLayer.LayerId, bankRegular);
        }

        /// <summary>
        /// Changes no state here; the layer/bank pair is sent through the selection control, whose
        /// DisplayChanged event this class handles.
        /// </summary>
        internal void AddIcon(string layerId, int iBankRegular)
        {
            LayerBankEventArgs arg = new LayerBankEventArgs(layerId, iBankRegular);
            m_layerBankSelectionCtrl.Send(arg);
        }

        /// <summary>
        /// A value of another type stores null, so a later replay does nothing.
        /// </summary>
        void m_layerBankSelectionCtrl_DisplayChanged(object sender, ValueEventArgs args)
        {
            LayerBankEventArgs layerBankEventArgs = args as LayerBankEventArgs;
            if (layerBankEventArgs != null)
            {
                CleanBitmap(layerBankEventArgs);
            }

            m_lastReceivedLayerBankCtrlValue = layerBankEventArgs;
        }


        public void ReapplyLastLayerBankSelectionCtrlValue()
        {
            var value = m_lastReceivedLayerBankCtrlValue;
            if (value != null)
            {
                CleanBitmap(value);
            }
        }


        /// <summary>
        /// Leaves swap mode unless the chosen layer and bank are the swapped pair. The original
        /// layer is stored only outside swap mode, so the stored pair is kept while a swap lasts.
        /// Then the layer is cued and the bank called. That order matters because SaveDomain
        /// searches the bank in currentLayer; if the layer id is not found, the bank is searched in
        /// the previously cued layer.
        /// </summary>
        void CleanBitmap(LayerBankEventArgs layerBankEventArgs)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "m_layerBankSelectionCtrl_DisplayChanged {0} {1}",
                layerBankEventArgs.LayerId, layerBankEventArgs.BankIndex);

            if (!m_swapBlock.IsTheCurrentlySwappedBank(layerBankEventArgs.LayerId, layerBankEventArgs.BankIndex))
            {
                m_swapBlock.InSwapMode = false;
            }

            if (!m_swapBlock.InSwapMode)
            {
                StoreOriginalLayer(layerBankEventArgs.LayerId, layerBankEventArgs.BankIndex);
            }

            SearchDevice(layerBankEventArgs.LayerId);
            SaveDomain(layerBankEventArgs.BankIndex);
        }

        /// <summary>
        /// Calls a bank of the cued layer by regular. Only a non-empty bank with that regular is
        /// accepted; otherwise nothing changes and the manager is not told.
        /// </summary>
        internal void SaveDomain(int iBankRegular)
        {
            if (currentLayer == null)
            {
                return;
            }

            TraceSource.TraceEvent(TraceEventType.Information, 0, "CallBank {0}", iBankRegular);

            SingleBankMetadata singleBankMetadata = currentLayer.Banks.FirstOrDefault((x) => x.BankRegular == iBankRegular && !x.IsEmpty);
            if (singleBankMetadata != null)
            {
                singleBankMetadata.BankOnTile = true;
                // The new bank is flagged before the old one is cleared; the flag stays set when
                // the same bank is called again.
                if (lastCalledBank != null && lastCalledBank != singleBankMetadata)
                {
                    lastCalledBank.BankOnTile = false;
                }

                lastCalledBank = singleBankMetadata;
                lastCalledLayer = currentLayer;

                NavigateIcon();
                CloseMenu();
                layerManager.TestPartition();
                layerManager.AllocateConfig();
            }
        }

        /// <summary>
        /// Builds the names for the cue display and the position of the cued one among them. A null
        /// list or an out-of-range index traces an error and gives an empty list at 0.
        /// </summary>
        LayerCueEventArgs OpenSolution(List<SingleLayerMetadata> layers, int cuedLayerIndex)
        {
            if (layers == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "null layer list");
                return new LayerCueEventArgs(new List<string>(), 0);
            }

            if (cuedLayerIndex < 0 || cuedLayerIndex >= layers.Count)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "CreateCueArgs() invalid cuedLayerIndex {0}, size of layers list {1}",
                    cuedLayerIndex, layers.Count);
                return new LayerCueEventArgs(new List<string>(), 0);
            }

            if (layers.Count == 0)
            {
                return new LayerCueEventArgs(new List<string>(), 0);
            }

            // With every layer empty, only a first layer of Monitor type is shown, and then alone.
            if (layers.All((layer) => layer.IsEmpty))
            {
                if (layers[0].LayerType == LayerType.Monitor)
                {
                    return new LayerCueEventArgs(new List<string> { layers[0].LayerName }, 0);
                }

                return new LayerCueEventArgs(new List<string>(), 0);
            }

            List<string> layerNames = new List<string>();
            int cuedLayerInd = -1;

            // Don't insert empty layers at top
            if (layers.Count >= 3)
            {
                if (cuedLayerIndex == 0)
                {
                    layerNames.Add(layers[0].LayerName);
                    layerNames.Add(layers[1].LayerName);
                    layerNames.Add(layers[2].LayerName);
                    cuedLayerInd = 0;
                }
                else if (cuedLayerIndex == layers.Count - 1)
                {
                    layerNames.Add(layers[layers.Count - 3].LayerName);
                    layerNames.Add(layers[layers.Count - 2].LayerName);
                    layerNames.Add(layers[layers.Count - 1].LayerName);
                    cuedLayerInd = 2;
                }
                else
                {
                    layerNames.Add(layers[cuedLayerIndex - 1].LayerName);
                    layerNames.Add(layers[cuedLayerIndex].LayerName);
                    layerNames.Add(layers[cuedLayerIndex + 1].LayerName);
                    cuedLayerInd = 1;
                }
            }
            else if (layers.Count == 2)
            {
                layerNames.Add(layers[0].LayerName);
                layerNames.Add(layers[1].LayerName);
                cuedLayerInd = cuedLayerIndex == 0 ? 0 : 1;
            }
            else
            {
                layerNames.Add(layers[0].LayerName);
                cuedLayerInd = 0;
            }

            return new LayerCueEventArgs(layerNames, cuedLayerInd);
        }


        /// <summary>
        /// Selects bank-to-screen through InputSelect rather than setting Selected, as
        /// ConnectSolution does to clear it.
        /// </summary>
        public void ForceBankToScreenStateTrue()
        {
            bankToScreenSelectionFunction.InputSelect(true);
        }


        /// <summary>
        /// Called by CueLayer to update all of the different assigner function instances
        /// to using the correct symbol set.
        ///
        /// We do it here as our layerCueFunction responds to non-local changes,
        /// rather than just making a new function.
        /// </summary>
        /// <param name="invertLcdDisplay"></param>
        public void InvertLcdDisplay(bool invertLcdDisplay)
        {
            // Sends only on a change, so repeated calls with the same value send nothing.
            if (lcdDisplayInverted == invertLcdDisplay)
            {
                return;
            }

            lcdDisplayInverted = invertLcdDisplay;
            layerCueFunc.SendToDisplays(lcdDisplayInverted ? invertedDisplayValue : normalDisplayValue);
        }


        /// <summary>
        /// Called by CueLayer to update the inversion of the bank displays
        /// </summary>
        /// <param name="shouldInvert"></param>
        public void InvertBankLcdDisplays(bool shouldInvert)
        {
            // update banks to use (or not use) proper database symbol sets
            foreach (LayerBankSlot function in m_insertBankFunc)
            {
                // Every slot is updated on each call, with no check against the previous value.
                function.UpdateReference(shouldInvert);
            }
        }
    }
}
