/*
 * Shows bus feed point choices and the current selection. Feed-point prepare args replace the
 * display list, and any prepare with invalid output clears the text and sets the point to None.
 * Display args set the text and point only while output is valid, and Send forwards a chosen point
 * to the control.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NetworkTypes;
    using UtilsLib;
    using UtilsLib.Strings;

    public class RouteFeedListViewModel : AssignerControlViewModel
    {
        private string m_routeFeedPointText;

        private BusFeedPoint m_routeFeedPoint;

        public BusFeedPoint RouteFeedPoint
        {
            get => this.m_routeFeedPoint;
            set
            {
                if (Equals(value, this.m_routeFeedPoint))
                {
                    return;
                }

                this.m_routeFeedPoint = value;
                this.OnPropertyChanged();
            }
        }

        public string RouteFeedPointText
        {
            get => this.m_routeFeedPointText;
            set
            {
                if (Equals(value, this.m_routeFeedPointText))
                {
                    return;
                }

                this.m_routeFeedPointText = value;
                this.OnPropertyChanged();
            }
        }

        private List<BusFeedPoint> m_routeFeedListDisplayList;

        public List<BusFeedPoint> RouteFeedListDisplayList
        {
            get => this.m_routeFeedListDisplayList;
            set
            {
                // No notification for the same reference or for equal contents, so rebuilding an
                // identical list on each prepare does not refresh bindings; null against non-null
                // counts as a change.
                if (Equals(value, this.m_routeFeedListDisplayList) ||
                    value != null && this.m_routeFeedListDisplayList != null &&
                    value.SequenceEqual(this.m_routeFeedListDisplayList))
                {
                    return;
                }

                this.m_routeFeedListDisplayList = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Anything that is not a BusFeedPoint is ignored, and nothing is sent before the control
        /// exists.
        /// </summary>
        public void Send(object value)
        {
            if (this.EventAssignerControl != null && value is BusFeedPoint point)
            {
                this.EventAssignerControl.Send(new BusFeedValueEventArgs(point));
            }
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            if (e is BusFeedPrepareEventArgs busFeedPrepareEventArgs)
            {
                // A new list is copied from the args each time; the SequenceEqual check in the
                // setter stops this from notifying when the contents match.
                this.RouteFeedListDisplayList = new List<BusFeedPoint>(busFeedPrepareEventArgs.AvailableFeedPoints);
            }

            // Runs for every prepare, including ones without feed points.
            if (e.OutputValid != OutputValidity.Valid)
            {
                this.RouteFeedPointText = string.Empty;
                this.RouteFeedPoint = BusFeedPoint.None;
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            if (e is BusFeedValueEventArgs busFeedValueArgs)
            {
                // Spaces become non-breaking spaces so the label keeps its words together. For
                // Auto, the effective point is appended in parentheses, as in "Auto (X)" with X
                // the effective point's description.
                string routeFeedPointDescription = busFeedValueArgs.BusFeedValue.ToDescription().ReplaceSpacesWithNonBreakingSpaces();
                if (busFeedValueArgs.BusFeedValue == BusFeedPoint.Auto)
                {
                    routeFeedPointDescription = $"{routeFeedPointDescription} ({busFeedValueArgs.GetEffectiveFeedPoint().ToDescription().ReplaceSpacesWithNonBreakingSpaces()})";
                }

                // The description is built even when output is invalid but is applied only when
                // output is valid.
                if (this.OutputValid == OutputValidity.Valid)
                {
                    this.RouteFeedPointText = routeFeedPointDescription;
                    this.RouteFeedPoint = busFeedValueArgs.BusFeedValue;
                }
            }
        }
    }
}
