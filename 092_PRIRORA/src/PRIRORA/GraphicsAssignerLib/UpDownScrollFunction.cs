using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Function to provide a real number output to a display that will scroll by the number of items 
    /// represented in the function. Valid output only after SetScrolledItemCount is called with a valid item count.
    /// </summary>
    public class UpDownScrollFunction : AssignerFunction
    {
        #region Public constants

        /// <summary>
        /// The range of movement.
        /// </summary>
        public const double PositionRange = 10;
        /// <summary>
        /// Scroll to the start
        /// </summary>
        public const double InitialValue = 0;
        #endregion

        /// <summary>
        /// Mirrors the last position received from the control so a shrinking list can be detected.
        /// </summary>
        private double currentPosition;
        private double scrolledItemCount;
        private static readonly string[] Legends = { "Scrl", "Scroll" };

        /// <summary>
        /// Constructor.
        /// </summary>
        public UpDownScrollFunction(string name, int regular, AssignerRegularity regularity, int index)
            : base(name, regularity, regular, index, DisplayAs.PatchBaySourceList, new RealValueEventArgs(InitialValue), InputValidity.NoValidation, OutputValidity.Mandatory, DisplayUnits.None,
                 LedColourType.Red, true)
        {
            AddLegends(Legends);
        }

        /// <summary>
        /// Get or sets the ScrolledItemCount.
        /// </summary>
        public double ScrolledItemCount
        {
            get { return scrolledItemCount; }
            private set { scrolledItemCount = value; }
        }


        #region Overridden/Allowed methods
        /// <summary>
        /// Send e values from the control function into the Assigners core function.
        /// </summary>
        /// <param name="e">The ValueEventArgs containing the data to be sent.</param>
        protected override void Input(ValueEventArgs e)
        {
            if (e is RealValueEventArgs)
            {
                currentPosition = ((RealValueEventArgs)e).RealValue;
                SendToDisplays(e);
            }
        }

        /// <summary>
        /// Message to collate transmit data from the back end core function.
        /// </summary>
        protected override void CollatePrepareData()
        {
            // Common PrepareData initialization
            if (PrepareData == null)
            {
                PrepareData = new RealPrepareEventArgs();
            }

            RealPrepareEventArgs realPrepare = (RealPrepareEventArgs)PrepareData;
            // Scales travel so the full PositionRange spans the list. Example: 20 items gives 10 /
            // 20 = 0.5 per unit. A count of zero gives an infinite multiplier, hence output is
            // only meaningful after a valid count is set.
            realPrepare.TravelMultiplier = PositionRange / ScrolledItemCount;
            realPrepare.MappingScale = ScaleType.Linear;
            realPrepare.TravelMin = realPrepare.ScaledMin = 0;
            realPrepare.TravelMax = realPrepare.ScaledMax = ScrolledItemCount;

            base.CollatePrepareData();
        }
        #endregion



        /// <summary>
        /// Sets the item count
        /// </summary>
        /// <param name="itemCount"></param>
        public void SetScrolledItemCount(double itemCount)
        {
            ScrolledItemCount = itemCount;

            // When the list shrinks below the current position, the position is clamped to the new
            // end. Example: position 30, new count 12 moves to 12.
            if (currentPosition > itemCount) // Scrolled off the bottom, go back
            {
                // Prepares without a display update because the clamped position is sent
                // immediately after.
                PrepareAgainNoDisplay();
                currentPosition = ScrolledItemCount;
                SendToDisplays(new RealValueEventArgs(currentPosition));
            }
            else
            {
                PrepareAgain();
            }
        }
    }
}
