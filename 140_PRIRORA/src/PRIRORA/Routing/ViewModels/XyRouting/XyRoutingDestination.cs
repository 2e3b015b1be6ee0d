/*
 * One cell of the XY routing grid. It wraps a RoutingQueryResultViewModel whose IsSelected flag
 * stores the cell's route request, listens to that result's routed-state events, and unsubscribes
 * from them on disposal. Highlight and availability flags raise property change notifications for
 * bindings. IsSelected and ToggleRequested instead raise plain events, which the grid view model
 * and the labels listen to. Column and row addresses place the cell in the grid and stay 0 when
 * not given.
 */
using System;
using PRIRORA.UtilsLib;
using PRIRORA.UIFramework;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.Routing.ViewModels.XyRouting
{
    public class XyRoutingDestination : ViewModel
    {
        /// <summary>
        /// The query result must be non-null. The handlers attached here are detached again in
        /// Dispose.
        /// </summary>
        public XyRoutingDestination(RoutingQueryResultViewModel routingQueryResult, int? columnAddress = null, int? rowAddress = null)
        {
            PriroraAssert.Assert(routingQueryResult != null);
            RoutingQueryResult = routingQueryResult;
            RoutingQueryResult.SubjectIsRoutedChanged += RoutingQueryResultOnSubjectIsRoutedChanged;
            RoutingQueryResult.SubjectIsRoutedToAnyChildrenChanged += RoutingQueryResultOnSubjectIsRoutedToAnyChildrenChanged;
            if (columnAddress != null)
                ColumnAddress = (int)columnAddress;
            if (rowAddress != null)
                RowAddress = (int)rowAddress;
        }

        public RoutingQueryResultViewModel RoutingQueryResult { get; private set; }

        public int MostRecentColumn { get; set; }
        public int MostRecentRow { get; set; }

        public event EventHandler ToggleRequested;
        public event EventHandler IsSelectedChanged;

        /// <summary>
        /// Indicates whether the result should be requested for routing to or from.
        /// </summary>
        public bool IsChangeRequested
        {
            // Reads and writes go through RoutingQueryResult.IsSelected, so anything else holding
            // the same result view model sees the same request state.
            get
            {
                return RoutingQueryResult != null && RoutingQueryResult.IsSelected;
            }
            set
            {
                if (RoutingQueryResult != null)
                {
                    RoutingQueryResult.IsSelected = value;
                    OnPropertyChanged(nameof(IsChangeRequested));
                }
            }
        }

        bool isSelected;
        /// <summary>
        /// Raises IsSelectedChanged rather than a property change notification, and does so even
        /// when the value does not change.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                IsSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Indicates whether the column header should be highlighted.
        /// </summary>
        bool columnIsSelected;
        public bool ColumnIsSelected
        {
            get
            {
                return columnIsSelected;
            }
            set
            {
                columnIsSelected = value;
                OnPropertyChanged(nameof(ColumnIsSelected));
            }
        }

        /// <summary>
        /// Indicates whether the row header should be highlighted.
        /// </summary>
        bool rowIsSelected;
        public bool RowIsSelected
        {
            get
            {
                return rowIsSelected;
            }
            set
            {
                rowIsSelected = value;
                OnPropertyChanged(nameof(RowIsSelected));
            }
        }

        bool singleSourceRangeRouteAvailable;
        public bool SingleSourceRangeRouteAvailable
        {
            get
            {
                return singleSourceRangeRouteAvailable;
            }
            set
            {
                singleSourceRangeRouteAvailable = value;
                OnPropertyChanged(nameof(SingleSourceRangeRouteAvailable));
            }
        }

        bool oneToOneRangeRouteAvailable;
        public bool OneToOneRangeRouteAvailable
        {
            get
            {
                return oneToOneRangeRouteAvailable;
            }
            set
            {
                oneToOneRangeRouteAvailable = value;
                OnPropertyChanged(nameof(OneToOneRangeRouteAvailable));
            }
        }

        /// <summary>
        /// Indicates whether a destination that was already requested will be unmade
        /// by the most recent route request.
        /// </summary>
        bool routeWillBeUnmadeByNewRoute;
        public bool RouteWillBeUnmadeByNewRoute
        {
            get
            {
                return routeWillBeUnmadeByNewRoute;
            }
            set
            {
                routeWillBeUnmadeByNewRoute = value;
                OnPropertyChanged(nameof(RouteWillBeUnmadeByNewRoute));
            }
        }

        /// <summary>
        /// Indicates whether a route request to this destination is allowed or not.
        /// </summary>
        public bool RoutingDisallowed
        {
            get
            {
                return false;
            }
        }

        int columnAddress;
        /// <summary>
        /// Used when highlighting to compare this cell against others in the same row; it stays 0
        /// unless given to the constructor.
        /// </summary>
        public int ColumnAddress
        {
            get
            {
                return columnAddress;
            }
            set
            {
                columnAddress = value;
            }
        }

        int rowAddress;
        /// <summary>
        /// Used to pick this cell's row across all columns and to compare cells within a column; it
        /// stays 0 unless given to the constructor.
        /// </summary>
        public int RowAddress
        {
            get
            {
                return rowAddress;
            }
            set
            {
                rowAddress = value;
            }
        }

        /// <summary>
        /// Raises ToggleRequested, which each XyRoutingDestinationLabel built over this cell uses
        /// to recompute its route state.
        /// </summary>
        public void OnToggleRequested() => ToggleRequested?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// The request sticks only when it is asked for and the result is neither restricted nor
        /// disallowed; otherwise false is written. Example: calling TrySetChangeRequested(true) on
        /// a restricted result sets IsChangeRequested to false.
        /// </summary>
        public void TrySetChangeRequested(bool changeRequested)
        {
            IsChangeRequested = changeRequested && !RoutingQueryResult.IsRestricted && !RoutingDisallowed;
        }

        /// <summary>
        /// A change in the result's routed state makes any pending request and to-be-unmade flag
        /// stale, so both are reset.
        /// </summary>
        void RoutingQueryResultOnSubjectIsRoutedChanged(object sender, EventArgs e)
        {
            IsChangeRequested = false;
            RouteWillBeUnmadeByNewRoute = false;
        }

        /// <summary>
        /// Tells bindings to reread RoutingDisallowed whenever routing to children changes.
        /// </summary>
        void RoutingQueryResultOnSubjectIsRoutedToAnyChildrenChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(RoutingDisallowed));
        }

        /// <summary>
        /// Detaching the handlers stops the result view model from holding delegates to this cell.
        /// Base disposal runs in finally, so it happens even if detaching throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && RoutingQueryResult != null)
                {
                    RoutingQueryResult.SubjectIsRoutedChanged -= RoutingQueryResultOnSubjectIsRoutedChanged;
                    RoutingQueryResult.SubjectIsRoutedToAnyChildrenChanged -= RoutingQueryResultOnSubjectIsRoutedToAnyChildrenChanged;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
