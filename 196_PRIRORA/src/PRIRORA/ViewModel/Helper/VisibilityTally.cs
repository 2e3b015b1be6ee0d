using System;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ViewModel.Helper
{
    /// <summary>
    /// Shows as visible only when the last prepare reported valid output and the last LED value was
    /// green.
    /// </summary>
    public class VisibilityTally : AssignerControl
    {
        /// <summary>
        /// The most recent LED value
        /// </summary>
        private LedValueEventArgs m_ledValue;
        /// <summary>
        /// The most recent prepare arguments, which report the output validity
        /// </summary>
        private PrepareEventArgs m_prepareArgs;
        /// <summary>
        /// Whether or not this tally is to be considered visible
        /// </summary>
        private bool m_isVisible;
        /// <summary>
        /// Event fired when <see cref="IsVisible"/> changes
        /// </summary>
        public event EventHandler IsVisibleChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="VisibilityTally" /> class.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of this instance within the assigner context, the context is specified by the <paramref name="regular"/> parameter.
        /// </param>
        /// <param name="regular">
        /// The number of channels represented by the assigner context, i.e. for 16ch metering will be 16, for 8ch 
        /// metering  will be 8, for 4ch metering will be 4.
        /// </param>
        /// <param name="name">The name to assign to this instance</param>
        /// <param name="regularity">The dsignated role this assigner has in the current host device</param>
        public VisibilityTally(string name, AssignerRegularity regularity, int regular, int index = 0)
            : base(name, regularity, regular, index)
        {
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        public bool IsVisible
        {
            get { return m_isVisible; }
            // Setting IsVisible directly does not raise IsVisibleChanged, and only
            // UpdateVisibility raises it.
            set { m_isVisible = value; }
        }

        public override void Display(ValueEventArgs e)
        {
            // Values that are not LED values are ignored and do not change the stored state.
            var evt = e as LedValueEventArgs;
            if (evt != null)
            {
                m_ledValue = evt;
                UpdateVisibility();
            }
        }

        public override void Prepare(PrepareEventArgs e)
        {
            m_prepareArgs = e;
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            // If either input has not yet been received, the null-conditional gives null, which is
            // not equal, so the tally stays hidden until both have arrived.
            bool isVisible = m_prepareArgs?.OutputValid == OutputValidity.Valid &&
                             m_ledValue?.LedStatus == LedStatus.Green;
            // The event fires only on a real change, so repeated identical updates are silent.
            if (isVisible != IsVisible)
            {
                IsVisible = isVisible;
                IsVisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
