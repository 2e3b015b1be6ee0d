namespace PRIRORA.USBTiles
{
    using DeviceManagement;
    using DisplayUtils;
    using NetworkTypes;

    /// <summary>
    /// The TileBitmapDisplayControl common functionality for display legends/values
    /// </summary>
    public abstract class ValueLegendTileBitmapDisplayControl : TileBitmapDisplayControl, IDisplaysLegendOrValue
    {
        #region Fields (1) 

        /// <summary>
        /// The last PrepareEventArgs passed to DisplayLegend
        /// </summary>
        protected PrepareEventArgs LastLegendPrepareEventArgs;

        #endregion Fields 

        #region Methods

        /// <summary>
        /// Draws the legend to the bitmap
        /// </summary>
        protected abstract void DrawLegend(PrepareEventArgs args);

        /// <summary>
        /// draw the value string
        /// </summary>
        protected abstract void DrawValueString(string valueString);

        #endregion Methods 

        #region Constructors (1) 

        /// <param name="tileBitmapDisplay">the bitmap this control can draw on</param>
        protected ValueLegendTileBitmapDisplayControl(string name, AssignerRegularity regularity, int regular, int index, TileBitmapDisplay tileBitmapDisplay)
            : base(name, regularity, regular, index, tileBitmapDisplay)
        { }

        #endregion Constructors 

        #region Methods (4) 

        // Public Methods (3) 

        public void DisplayPrepareData(PrepareEventArgs args)
        {
            // Prepare data only updates the legend here; value display is left to DisplayValue.
            DisplayLegend(args);
        }

        public void DisplayLegend(PrepareEventArgs args)
        {
            if (LastLegendPrepareEventArgs == null || !LastLegendPrepareEventArgs.Equals(args))
            {
                // Only a clone is stored, so later changes to the caller's args cannot alter the
                // cached legend; equal args keep the existing copy.
                LastLegendPrepareEventArgs = (PrepareEventArgs)args.Clone();
            }

            // The legend is drawn from the cached copy, not the passed args, so an override of
            // CheckAndDrawLegend sees the same data either way.
            CheckAndDrawLegend(args);
        }

        /// <summary>
        /// Check whether to draw the legend and draw it if so
        /// </summary>
        protected virtual void CheckAndDrawLegend(PrepareEventArgs args)
        {
            // Subclasses can override this to skip redundant redraws; the base always redraws.
            DrawLegend(LastLegendPrepareEventArgs);
        }

        public virtual void DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs args,
            PrepareEventArgs lastPrepareArgs, bool recentlyMoved)
        {
            // Nothing is drawn when output is not valid, so the previous value stays on screen.
            if (lastPrepareArgs.OutputValid == OutputValidity.Valid)
            {
                string valueStringBuilder = valueDisplayStringGenerator.FullDisplayString(args, lastPrepareArgs, null);

                DrawValueString(valueStringBuilder);
            }
        }

        #endregion Methods
    }
}
