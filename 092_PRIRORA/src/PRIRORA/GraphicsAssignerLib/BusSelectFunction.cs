namespace PRIRORA.GraphicsAssignerLib
{
    using System;
    using System.IO;
    using System.Diagnostics;
    using System.Collections.Generic;
    using System.Linq;

    using Options;
    using AssignerLib;
    using NetworkTypes;
    using Severity;
    using UtilsLib;
    using GenericFunctionLib;
    using AssignerLib.FunctionViewer;
    using AssignerGroups;
    using RalneRen.Platform.PathNumberMapViewer;

    using GraphicsAssigner;

    /// <summary>
    /// Assigner specific implementation of AssignerFunction providing transition between bus regularities.
    /// 
    /// </summary>
    public class BusSelectFunction : RegularityRegularGenericFunction
    {
        /// <summary>
        /// Valid bus regularites.
        /// </summary>        
        readonly AssignerRegularity[] busRegularities;

        /// <summary>
        /// Primary bus regularity for path number maps.
        /// </summary>   
        readonly AssignerRegularity primaryBusRegularity;

        /// <summary>
        /// Cache of the previous busselect selection.
        /// Used to notify the select switch function when the bus selection changes.
        /// </summary>
        RegularAndRegularity previousSelection;

        /// <summary>
        /// Map viewer control of the primary bus, used to find the first visible display.
        /// </summary>
        readonly PathNumMapViewerControl primaryMapViewerControl;

        /// <summary>
        /// Function tracing.
        /// </summary>
        static readonly SeverityTraceSource trace = new SeverityTraceSource("BusSelectFunction");

        /// <summary>
        /// One select-switch function per regular of every valid bus regularity, keyed by bus. It
        /// stays empty when no switch function name is given, so the lookups in SelectBus then find
        /// nothing.
        /// </summary>
        readonly Dictionary<RegularAndRegularity, BusSelectSwitchFunction> selectSwitchCommands = new Dictionary<RegularAndRegularity, BusSelectSwitchFunction>();

        /// <summary>
        /// Placeholder for no selection.
        /// </summary>        
        static readonly RegularAndRegularity noSelection = RegularAndRegularity.Empty;

        /// <summary>
        /// Paging functions that use the bus as a reference for paging placement.
        /// </summary>
        readonly List<PagingFunction> pagingFunctions = new List<PagingFunction>();

        /// <summary>
        /// Function initialisation flag.
        /// </summary>
        bool needsInitialSelection = true;

        /// <summary>
        /// Creates a new BusSelectFunction.
        /// </summary>
        /// <param name="name">The name of this assigner function.</param>
        /// <param name="regularity">The row which this assigner function is assigned to.</param>
        /// <param name="regular">The column which this assigner function is assigned to.</param>
        /// <param name="index">The salvo index for this function.</param>
        /// <param name="legends">A name for the function.</param>
        /// <param name="validBusRegularities">The types of connected regularities to cover.</param>
        /// <param name="selectSwitchFunctionsName">The function notified on the previous and the new selection when the source changes.</param>
        public BusSelectFunction(string name, AssignerRegularity regularity, int regular, int index
                                 , string[] legends
                                 , AssignerRegularity[] validBusRegularities
                                 , string selectSwitchFunctionsName = null)
            : base(new RegularityRegularValueEventArgs(validBusRegularities[0], validBusRegularities[0].Min())
                   , validBusRegularities.Concat(new AssignerRegularity[] { noSelection.Regularity }))
        {
            // Precondition: at least one bus regularity. The first one becomes the primary bus and
            // supplies the initial value.
            PriroraAssert.Assert(validBusRegularities != null && validBusRegularities.Length > 0);

            SetFunctions(
              new RegularityRegularGenericAssignerFunction(name, regularity, regular, index, legends, this, DisplayAs.Pushbutton),
              new ClearOnlyShowfileStorageGenericStorage(this),
              new NoGenericGrouping(this));

            busRegularities = validBusRegularities;
            primaryBusRegularity = busRegularities[0];
            // Starting at the no-selection value means the first SelectBus has no previous switch
            // to clear.
            previousSelection = noSelection;

            if (!string.IsNullOrEmpty(selectSwitchFunctionsName))
            {
                // Every regular of every valid regularity gets a switch. Duplicate regularities in
                // the array would make Add throw on the repeated key.
                foreach (AssignerRegularity validRegularity in validBusRegularities)
                {
                    foreach (int busRegular in validRegularity.AllRegulars())
                    {
                        selectSwitchCommands.Add(
                            new RegularAndRegularity(validRegularity, busRegular),
                            new BusSelectSwitchFunction(selectSwitchFunctionsName, validRegularity, busRegular, 0, this));
                    }
                }
            }

            // Kept after the switch functions are created, so a selection pushed during the
            // refresh can reach them.
            RefreshHardware();

            // This is null when the primary regularity has no path number map. The initial
            // selection then stays at the constructor default.
            primaryMapViewerControl = PathNumMapViewer.TheViewer.GetMapViewerControl(primaryBusRegularity);
            if (primaryMapViewerControl != null)
            {
                primaryMapViewerControl.ValueChanged += PrimaryBusRegularityPathNumMapChanged;
                // Called once now, so displays that are already visible set the initial selection
                // straight away.
                PrimaryBusRegularityPathNumMapChanged(this, EventArgs.Empty);
            }
        }

        public RegularityRegularValueEventArgs CurrentSelection
        {
            get { return base.CurrentRegularityRegularValue; }
        }

        /// <summary>
        /// Called when we get a PathNumMapChanged event on the primary bus.
        /// Used to initialize bus selection check.
        /// </summary>
        void PrimaryBusRegularityPathNumMapChanged(object sender, EventArgs e)
        {
            if (primaryMapViewerControl == null)
            {
                PriroraAssert.Assert(false, "BusSelectFunction.PrimaryBusRegularityPathNumMapChanged called on object which doesn't support Path number maps.");
                return;
            }

            IReadOnlyList<int> visibleDisplayNumbers = primaryMapViewerControl.VisibleDisplayNumbers;

            // Losing every visible display re-arms the initial selection. The next time a display
            // appears, the bus is reset to it again.
            if (visibleDisplayNumbers.Count == 0)
            {
                // We need to wait until there is a primary display to connect to.
                needsInitialSelection = true;
                return;
            }

            if (needsInitialSelection)
            {
                // DisplayToRegular is indexed by display number. The first entry of the visible
                // list decides which bus is selected.
                var regular = primaryMapViewerControl.DisplayToRegular[visibleDisplayNumbers[0]];
                SetValue(new RegularityRegularValueEventArgs(primaryBusRegularity, regular), false);

                needsInitialSelection = false;
            }
        }

        /// <summary>
        /// Gives opportunity for function to update the hardware appropriately to track a new value.
        /// Should return, and not attempt to restart refresh
        /// </summary>
        protected override void UpdateHardware()
        {
            RegularityRegularValueEventArgs currentRrv = CurrentRegularityRegularValue;
            SelectBus(currentRrv.Regularity, currentRrv.Regular);
        }

        protected override ValueEventArgs RestrictValue(ValueEventArgs requestedVal)
        {
            ValueEventArgs result = requestedVal;
            var showfileStorage = GenericStorage as ShowfileStorageGenericStorage;
            // Only a showfile clear that resets to the initial value is redirected. The bus shown
            // on the first visible primary display replaces the default (primary regularity, its
            // Min regular).
            if (showfileStorage != null && showfileStorage.ShowfileClearing && primaryMapViewerControl != null && requestedVal.Equals(InitValue))
            {
                IReadOnlyList<int> visibleDisplayNumbers = primaryMapViewerControl.VisibleDisplayNumbers;
                // With no visible display the requested initial value is kept.
                if (visibleDisplayNumbers.Count > 0)
                {
                    int regular = primaryMapViewerControl.DisplayToRegular[visibleDisplayNumbers[0]];
                    result = new RegularityRegularValueEventArgs(primaryBusRegularity, regular);
                }
            }

            return result;
        }

        /// <summary>
        /// Register a new PagingFunction for this BusSelect. The function's EnsureVisible() method
        /// will be called with the (regularity,regular) pair of the bus.
        /// </summary>
        /// <param name="newPagingFunction">the PagingFunction to be called.</param>
        public void RegisterPagingFunction(PagingFunction newPagingFunction)
        {
            // No duplicate check. A function registered twice gets EnsureVisible twice per
            // selection.
            pagingFunctions.Add(newPagingFunction);
        }

        /// <summary>
        /// Called when the bus selection changes.
        ///
        /// Notifies the select switch functions of the previous and the new selection, and the paging functions of the new bus.
        /// </summary>
        void SelectBus(AssignerRegularity regularity, int regular)
        {
            // The no-selection regularity passes this check even though it is not in
            // busRegularities. It was added to the accepted set in the base call.
            if (regularity != noSelection.Regularity
                && !busRegularities.Contains<AssignerRegularity>(regularity))
            {
                trace.TraceEvent(TraceEventType.Error, 0
                                        , "Input received unsupported regularity {0}.", regularity);
                return;
            }
            // The range check also applies to the no-selection regularity, so its regular must lie
            // within that regularity's own Min..Max.
            if (regular < regularity.Min() || regular > regularity.Max())
            {
                trace.TraceEvent(TraceEventType.Error, 0
                                        , "Input received unsupported regular {0} for regularity {1}.", regular, regularity);
                return;
            }

            // The cache is swapped before notifying. Both the old and the new switch are refreshed
            // so one can drop its selected state and the other take it. Reselecting the same bus
            // refreshes that switch twice.
            RegularAndRegularity previous = previousSelection;
            RegularAndRegularity selection = new RegularAndRegularity(regularity, regular);
            previousSelection = selection;

            BusSelectSwitchFunction previousCommand;
            if (selectSwitchCommands.TryGetValue(previous, out previousCommand))
            {
                previousCommand.UpdateSelectedState();
            }
            if (selectSwitchCommands.TryGetValue(selection, out BusSelectSwitchFunction newCommand))
            {
                newCommand.UpdateSelectedState();
            }

            // Let the paging functions follow the new bus.
            if (selection.Regularity != default(AssignerRegularity))
            {
                // Paging follows only a non-default regularity, and the functions are called in
                // registration order.
                foreach (PagingFunction pageFunc in pagingFunctions)
                {
                    pageFunc.EnsureVisible(selection.Regularity, selection.Regular);
                }
            }
        }
    }
}
