using System;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// One plane of the panner graph: a horizontal and a vertical position, each with its spread.
    /// </summary>
    public class PanGraphViewModel : ViewModel
    {
        private bool horizontalSpreadReducesPositionToMin;
        private bool verticalSpreadReducesPositionToMin;
        private bool verticalTravelInverted;

        public PanGraphViewModel(RealAssignerControlViewModel horizontalPosition, RealAssignerControlViewModel horizontalSpread,
            RealAssignerControlViewModel verticalPosition, RealAssignerControlViewModel verticalSpread)
        {
            HorizontalPosition = horizontalPosition;
            HorizontalSpread = horizontalSpread;
            VerticalPosition = verticalPosition;
            VerticalSpread = verticalSpread;
        }

        public RealAssignerControlViewModel HorizontalPosition { get; }
        public RealAssignerControlViewModel HorizontalSpread { get; }
        public RealAssignerControlViewModel VerticalPosition { get; }
        public RealAssignerControlViewModel VerticalSpread { get; }

        public event EventHandler HorizontalSpreadReducesPositionToMinChanged;
        public event EventHandler VerticalSpreadReducesPositionToMinChanged;
        public event EventHandler VerticalTravelInvertedChanged;

        /// <summary>Whether a wider horizontal spread moves the shown position towards the minimum.</summary>
        public bool HorizontalSpreadReducesPositionToMin
        {
            get { return horizontalSpreadReducesPositionToMin; }
            set
            {
                if (value == horizontalSpreadReducesPositionToMin) return;
                horizontalSpreadReducesPositionToMin = value;
                OnPropertyChanged(nameof(HorizontalSpreadReducesPositionToMin));
                HorizontalSpreadReducesPositionToMinChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Whether a wider vertical spread moves the shown position towards the minimum.</summary>
        public bool VerticalSpreadReducesPositionToMin
        {
            get { return verticalSpreadReducesPositionToMin; }
            set
            {
                if (value == verticalSpreadReducesPositionToMin) return;
                verticalSpreadReducesPositionToMin = value;
                OnPropertyChanged(nameof(VerticalSpreadReducesPositionToMin));
                VerticalSpreadReducesPositionToMinChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Whether the vertical minimum is shown at the top.</summary>
        public bool VerticalTravelInverted
        {
            get { return verticalTravelInverted; }
            set
            {
                if (value == verticalTravelInverted) return;
                verticalTravelInverted = value;
                OnPropertyChanged(nameof(VerticalTravelInverted));
                VerticalTravelInvertedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
