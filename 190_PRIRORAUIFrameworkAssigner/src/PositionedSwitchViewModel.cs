namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A switch with its place in a monitor format layout (0 to 1 across and down the container).
    /// </summary>
    public class PositionedSwitchViewModel : ContainerViewModel
    {
        private double xPosition;
        private double yPosition;

        public PositionedSwitchViewModel()
        {
            AddChildren(Switch = new LedSwitchAssignerControlViewModel());
        }

        public LedSwitchAssignerControlViewModel Switch { get; }

        public double XPosition
        {
            get { return xPosition; }
            set
            {
                if (value == xPosition) return;
                xPosition = value;
                OnPropertyChanged(nameof(XPosition));
            }
        }

        public double YPosition
        {
            get { return yPosition; }
            set
            {
                if (value == yPosition) return;
                yPosition = value;
                OnPropertyChanged(nameof(YPosition));
            }
        }
    }
}
