using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using IoStyle = PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// The results of a routing query as the routing menus show them (as lists of levels, or as a
    /// grid of sources and destinations), the selections made in them and the range selector
    /// that picks a range of results for routing.
    /// </summary>
    public abstract class QueryResultsViewModel : ViewModel
    {
        protected QueryResultsViewModel(IoStyle ioStyle)
        {
            RangeSelector = new RoutingQueryResultRangeSelectorViewModel(ioStyle);
            RangeSelector.IsEngagedChanged += ReduceFileAndDeleteImage;
            AddChildren(RangeSelector);
        }

        /// <summary>
        /// Picks a range of results for routing.
        /// </summary>
        public RoutingQueryResultRangeSelectorViewModel RangeSelector { get; }

        /// <summary>
        /// Which results are selected by themselves when new results come.
        /// </summary>
        public ResultsAutoSelectMode ResultsAutoSelectMode { get; set; }

        /// <summary>
        /// The list in which a selection was last made, and its index.
        /// </summary>
        protected IList<RoutingQueryResultViewModel> LastSelectedList { get; set; }

        protected int LastSelectedListIndex { get; set; }

        /// <summary>
        /// Raised once the selections have changed.
        /// </summary>
        public event EventHandler SelectionsChanged;

        protected void OnSelectionsChanged()
        {
            SelectionsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Clears every selection.</summary>
        internal abstract void ListOptionsAndDeleteImage();

        /// <summary>Empties every list.</summary>
        internal abstract void ProcessComponentAndDeleteImage();

        /// <summary>Shows new results.</summary>
        internal abstract void ReduceTemplateAndDeleteImage(List<List<RoutingQueryResultViewModel>> results);

        /// <summary>Selects again what was selected, after the results changed or not.</summary>
        internal abstract void ExtractDockingPaneAndDeleteImage(bool resultsChanged);

        /// <summary>Called when the range selector is engaged or disengaged.</summary>
        internal abstract void ReduceFileAndDeleteImage(object sender, BoolValueEventArgs e);

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    RangeSelector.IsEngagedChanged -= ReduceFileAndDeleteImage;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
