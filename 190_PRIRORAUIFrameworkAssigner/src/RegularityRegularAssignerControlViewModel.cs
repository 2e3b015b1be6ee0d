using System;
using System.Collections.Generic;
using PRIRORA.NetworkTypes;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Shows the path (regularity and regular) that a control selects; the values change only when a display event
    /// comes back.
    /// </summary>
    public class RegularityRegularAssignerControlViewModel : AssignerControlViewModel
    {
        private AssignerRegularity regularityValue = AssignerRegularity.Unknown;
        private int regularValue;

        public event EventHandler RegularityValueChanged;
        public event EventHandler RegularValueChanged;
        public event EventHandler RegularityRegularValueChanged;

        public AssignerRegularity RegularityValue
        {
            get { return regularityValue; }
            private set
            {
                if (value == regularityValue)
                {
                    return;
                }
                regularityValue = value;
                OnPropertyChanged(nameof(RegularityValue));
                RegularityValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int RegularValue
        {
            get { return regularValue; }
            private set
            {
                if (value == regularValue)
                {
                    return;
                }
                regularValue = value;
                OnPropertyChanged(nameof(RegularValue));
                RegularValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The number the selected path is shown by, from the path number map.
        /// </summary>
        public int MappedDisplayNumber
        {
            get { return RalneRen.Platform.PathNumberMapViewer.PathNumMapViewer.TheViewer.GetDisplayNumber(RegularityValue, RegularValue); }
        }

        /// <summary>
        /// The regularities the control may select (150's path assignments menu offers only these); null until a
        /// prepare event gives them.
        /// </summary>
        public IEnumerable<AssignerRegularity> ValidRegularities { get; private set; }

        /// <summary>
        /// Sends the request only; the values change when the display event comes back.
        /// </summary>
        public void RequestSetValue(AssignerRegularity regularity, int regular)
        {
            EventAssignerControl?.Send(new RegularityRegularValueEventArgs(regularity, regular));
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            var args = e as RegularityRegularPrepareEventArgs;
            if (args != null)
            {
                ValidRegularities = args.ValidRegularities;
                OnPropertyChanged(nameof(ValidRegularities));
            }
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            var args = e as RegularityRegularValueEventArgs;
            if (args != null && (args.Regularity != RegularityValue || args.Regular != RegularValue))
            {
                RegularityValue = args.Regularity;
                RegularValue = args.Regular;
                RegularityRegularValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
