using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.Severity;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;

namespace GraphicsAssigner
{
    /// <summary>
    /// Tracks which tiles are called to screen and assigns the spill feedback
    /// of the page accordingly.
    /// </summary>
    internal class PcitureDictionaryPaneEditor
    {
        private readonly int pageIndex;

        private readonly AssignerControl spillInfoControl;

        private IAssignerLayer spillLayer;

        private string spillLayerName;

        /// <summary>
        /// Dictionary of control index in form of <button function index in batch, current page number>. Accessed
        /// under lock on form.
        /// If a function does not appear in this dictionary it means its current page number is undefined.
        /// </summary>
        private readonly Dictionary<int, int> currentPageByControlIndex = new Dictionary<int, int>();

        /// <summary>
        /// This object serves as key for accessing of form state dictionaries.
        /// </summary>
        private readonly object stateLock = new object();

        /// <summary>
        /// Creates the spill helper for the specified page.
        /// </summary>
        /// <param name="pageIndex">Index of page in batch.</param>
        public PcitureDictionaryPaneEditor(int pageIndex)
        {
            this.pageIndex = pageIndex;

            // One spill info control serves the whole page; it is moved between units by
            // AssignSpillInfo rather than created per unit.
            var spillInfo = new AutoEventAssignerControl("GroupAssignerSpillHelper.SpillInfo",
            AssignerRegularity.Unit, 0, 0);
            spillInfo.DisplayChanged += OnSpillInfoDisplayChanged;

            this.spillInfoControl = spillInfo;

            // Tile controls are indexed from 1 to MaxChannelViews inclusive, and each control's
            // index is the key later stored in currentPageByControlIndex.
            for (var i = 1; i <= UISizes.MaxChannelViews; i++)
            {
                AutoEventAssignerControl tileControl =
                new AutoEventAssignerControl("GroupAssignerSpillHelper.TileCalledToScreen",
                AssignerRegularity.Unit, 0, i);
                tileControl.DisplayChanged += OnTileCalledToScreenDisplayChanged;
                Assigner.TheAssigner.AssignByName(tileControl, "TileIdCalledToScreen",
                AssignerRegularity.Panel, 0, i, AssignerFunctionLocation.Configuration);
            }
        }

        /// <summary>
        /// Sets the layer that is spilled when the spill feedback names it.
        /// </summary>
        /// <param name="layer">Layer to spill.</param>
        /// <param name="layerName">Name of the layer.</param>
        public void ExitOptions(
            IAssignerLayer layer, string layerName)
        {
            spillLayer = layer;
            spillLayerName = layerName;
        }

        /// <summary>
        /// Assigns the spill info function for the given unit index, or removes
        /// the assignment if no index is given.
        /// </summary>
        /// <param name="unitIndex"></param>
        private void AssignSpillInfo(int? unitIndex)
        {
            if (unitIndex != null)
            {
                Assigner.TheAssigner.AssignByName(spillInfoControl, "SpillInfo",
                                AssignerRegularity.Page, 0, unitIndex.Value,
                                AssignerFunctionLocation.Configuration);
            }
            else
            {
                // With no unit showing this page, the spill info control is reassigned to the
                // no-function id so that it no longer receives this page's spill info.
                Assigner.TheAssigner.AssignById(spillInfoControl, CommonFunctionIds.NoFunctionId,
                    AssignerFunctionLocation.Action);
            }
        }

        /// <summary>
        /// Called when the tile called to screen changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args">Page number of the tile.</param>
        private void OnTileCalledToScreenDisplayChanged(object sender,
                                           ValueEventArgs args)
        {
            // An invalid sender or value only asserts; the stored page numbers are left unchanged,
            // but the spill feedback is still recomputed below.
            if (!(sender is AssignerControl control))
            {
                PriroraAssert.Assert(false, "GroupAssignerSpillHelper.TileCallToScreenDisplayChanged called but sender is invalid: " + sender);
            }
            else if (!(args is IntValueEventArgs intValueEventArgs))
            {
                PriroraAssert.Assert(false, "GroupAssignerSpillHelper.TileCallToScreenDisplayChanged received unsupported value " + args);
            }
            else
            {
                var index = control.Index;
                lock (stateLock)
                {
                    // The latest page reported by this tile overwrites any earlier one, so each
                    // tile holds at most one entry.
                    currentPageByControlIndex[index] = intValueEventArgs.IntValue;
                }
            }
            UpdateSpillFeedback();
        }

        private void OnSpillInfoDisplayChanged(object sender, ValueEventArgs args)
        {
            var value = args as LayerPositionValueEventArgs;
            if (value == null)
            {
                return;
            }
            // Only a spill naming the layer set by ExitOptions is acted on, and only if that layer
            // is a SpillingLayer; before ExitOptions is called both fields are null, so a spill is
            // dropped unless its layer name is also null.
            if (spillLayerName == value.LayerName)
            {
                if (spillLayer != null)
                {
                    var layer = spillLayer as SpillingLayer;
                    if (layer != null)
                    {
                        layer.Spill(value.LayerIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Searches currentPageByControlIndex for a control showing this page and assigns the spill info
        /// function to it.
        /// </summary>
        private void UpdateSpillFeedback()
        {
            // The first tile found showing this page wins. Dictionary order is not defined, so if
            // two tiles show the same page, either may be chosen.
            int? unitIndex = null;
            lock (stateLock)
            {
                foreach (var indexPagePair in currentPageByControlIndex)
                {
                    if (indexPagePair.Value == pageIndex)
                    {
                        unitIndex = indexPagePair.Key;
                        break;
                    }
                }
            }
            // Called outside the lock so the assigner call does not run while stateLock is held.
            AssignSpillInfo(unitIndex);
        }
    }

    internal class ClientLayoutPaneEditor
    {
        private static readonly SeverityTraceSource trace =
            new SeverityTraceSource("BankSelectionBlock");

        private static readonly InverseTileBitmapDisplayValueEventArgs invertedCallBitmap =
            new InverseTileBitmapDisplayValueEventArgs(true);

        private static readonly InverseTileBitmapDisplayValueEventArgs normalCallBitmap =
            new InverseTileBitmapDisplayValueEventArgs(false);

        private static readonly LedValueEventArgs assignSwapBankLed =
            LedValueEventArgs.Create(LedStatus.On, LedColourType.Red, LedColourType.Off);

        private static readonly LedValueEventArgs bankColourOff = LedValueEventArgs.Off;

        private bool callBitmapInverted;
        private readonly ReadonlyLedAssignerFunction bankColour;
        private readonly StringDisplayAssignerFunction bankName;
        private readonly PressReleaseFunction bankCall;
        private readonly PressReleaseFunction assignSwapBank;
        private readonly LayerSelectionBlock layerSelectionBlockEntry;
        private readonly int bankIndex;

        public ClientLayoutPaneEditor(
            LayerSelectionBlock layerSelectionBlockEntry, int unit, int bankId)
        {
            this.layerSelectionBlockEntry = layerSelectionBlockEntry;
            this.bankIndex = bankId;

            bankColour = new ReadonlyLedAssignerFunction("BankColor",
                AssignerRegularity.Region,
                unit, bankId,
                LedStatus.Off, null, LedColourType.Off);

            bankName = new StringDisplayAssignerFunction("BankName",
            AssignerRegularity.Region,
            unit, bankId, null, null);

            bankCall = new PressReleaseFunction("BankCall",
            AssignerRegularity.Region, unit, bankId);

            bankCall.AddLegend("Call");
            bankCall.OnPressed += OnBankCallPressed;

            assignSwapBank = new PressReleaseFunction("AssignSwapBank",
                AssignerRegularity.Region,
                unit, bankId);
            assignSwapBank.OnPressed = OnAssignSwapBankPressed;
            assignSwapBank.OnReleased = OnAssignSwapBankReleased;

            // Every block starts disabled until ListEmulator supplies its colour and name.
            UnregisterConfig();
        }

        /// <summary>
        /// Sets whether the call bitmap of the bank name is shown inverted
        /// </summary>
        /// <param name="inverted"></param>
        internal void ExitTemplate(bool inverted)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "InvertCallDisplayBitmap set state: {0} member state:{1}", inverted, callBitmapInverted);
            // Sends to the displays only when the state changes, so repeating the same value
            // causes no traffic.
            if (callBitmapInverted != inverted)
            {
                callBitmapInverted = inverted;
                //call to update the condition of the call bitmap
                bankName.SendToDisplays(callBitmapInverted
                    ? invertedCallBitmap
                    : normalCallBitmap);
            }
        }

        /// <summary>
        /// sets default state for whole bank selector block
        /// </summary>
        public void UnregisterConfig()
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Bank selection block {0} disabled", bankIndex);
            bankColour.SetOutputValidity(OutputValidity.Fault, true);
            bankColour.SendToDisplays(bankColourOff);
            bankCall.SetOutputValidity(OutputValidity.Fault, true);
            bankCall.SetInputValidity(InputValidity.Fault, true);
            bankName.SendToDisplays(new TextValueEventArgs(string.Empty));
            assignSwapBank.SetValidity(false);
        }

        /// <summary>
        /// This method enables the call function after configuration is done correctly
        /// </summary>
        /// <param name="pColor"></param>
        /// <param name="pBankName"></param>
        /// <param name="pBankCallPresent"></param>
        public void ListEmulator(LedColourType pColor, string pBankName, bool pBankCallPresent)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Bank selection block {0} enabled", bankIndex);
            bankColour.SetOutputValidity(OutputValidity.Valid, true);
            // An enabled bank flashes its colour; disabling sets it back to off.
            bankColour.SendToDisplays(LedValueEventArgs.Create(LedStatus.Flash, pColor, LedColourType.Off));
            bankCall.SetOutputValidity(OutputValidity.Valid, true);
            bankCall.SetInputValidity(InputValidity.Valid, true);
            bankName.SendToDisplays(new TextValueEventArgs(pBankName));
            // Swap-bank assignment is offered only when no bank call is present.
            assignSwapBank.SetValidity(!pBankCallPresent);
        }

        /// <summary>
        /// Sets whether the bank call button is shown as selected.
        /// </summary>
        /// <param name="pSelected"></param>
        public void AttachToolbox(bool pSelected)
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Bank call {0} selected set to {1}", bankIndex, pSelected);
            bankCall.SendToDisplays(pSelected ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }

        #region control process
        /// <summary>
        /// This is when the bank call control has been pressed. It calls the bank.
        /// </summary>
        private void OnBankCallPressed()
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Bank call {0} pressed", bankIndex);
            layerSelectionBlockEntry.CleanControl(bankIndex);
        }

        /// <summary>
        /// This is when the control has been pressed. The 'Assign Swap Bank' colour is now set to red
        /// </summary>
        private void OnAssignSwapBankPressed()
        {
            trace.TraceEvent(TraceEventType.Verbose, 0, "Bank call {0} assigned to swap bank", bankIndex);
            // The red lamp is set after the layer selection block has been told, and it stays lit
            // until the layer selection block acts on the release.
            layerSelectionBlockEntry.ListConnection(bankIndex);
            assignSwapBank.SendToDisplays(assignSwapBankLed);
        }

        private void OnAssignSwapBankReleased()
        {
            layerSelectionBlockEntry.AssignSwapBankReleased();
        }

        #endregion
    }

    internal class IconScopePaneEditor : AssignerFunction
    {
        /// <summary>
        /// Manager of the layers whose names are pushed.
        /// </summary>
        private readonly LayerManager layerManager;

        public IconScopePaneEditor(LayerManager layerManager)
            : base("LayerPush", AssignerRegularity.Panel,
            0, 0, DisplayAs.LedGridBitmap, null, InputValidity.Valid, OutputValidity.Valid,
            DisplayUnits.Off, LedColourType.Off, true)
        {
            this.layerManager = layerManager;
        }

        /// <summary>
        /// Passes the received text on to the layer manager
        /// </summary>
        /// <param name="e"></param>
        protected override void Input(ValueEventArgs e)
        {
            var value = e as TextValueEventArgs;
            if (value != null)
            {
                layerManager.RegisterProcess(value.TxtValue);
            }
        }

        /// <summary>
        /// Pushes the feedback for this function to note when a connector
        /// has been called.
        /// </summary>
        /// <param name="name">Name of connector.</param>
        /// <param name="layer">Layer over which connector is active.</param>
        public void RegisterProcess(string name, HeterogeneousLayer layer)
        {
            int index = layerManager.RegisterVector(name);

            // The index comes from the layer manager's registration of this name, so repeated
            // names are expected to give the same index.
            SendToDisplays(new TileLayerEventArgs(name, index, layer.Regulars));
        }
    }

    internal static class ConnectionStreamPaneEditor
    {
        public static void ListDomain(this SoftKeyFunctionMenuItem miSoftkey, Dictionary<Tuple<AssignerRegularity, int>, string> dictFunctionNames)
        {
            PriroraAssert.Assert((object)miSoftkey != null);
            PriroraAssert.Assert(dictFunctionNames != null);

            if (miSoftkey.IsDisplayNumber == true)
            {
                miSoftkey.ContextDisplay = PathLabelsMonitor.GetPathLabel(miSoftkey.Regularity, miSoftkey.Regular);
            }
            else
            {
                Tuple<AssignerRegularity, int> tuplefunctionNameDict = Tuple.Create(miSoftkey.Regularity, miSoftkey.Regular);
                // A missing key gives an empty label instead of throwing.
                miSoftkey.ContextDisplay = (dictFunctionNames.ContainsKey(tuplefunctionNameDict)) ? dictFunctionNames[tuplefunctionNameDict] : string.Empty;
            }
        }
    }
}
