namespace PRIRORA.USBTiles.Broadcast
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using AssignerLib;
    using DeviceManagement;
    using DisplayUtils;
    using NetworkTypes;
    using Severity;

    /// <inheritdoc />
    /// <summary>
    /// The TileBitmapDisplayControl common functionality for display legends/values
    /// </summary>
    public class EncoderLabelTileBitmapDisplayControl : TileBitmapDisplayControl, IDisplaysLegendOrValue
    {
        #region Fields (19)

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("EncoderLabelTileBitmapDisplayControl");

        /// <summary>
        /// The display region for the encoder's value
        /// </summary>
        protected readonly int m_encoderValueX;

        /// <summary>
        /// The display y for the encoder's value
        /// </summary>
        protected readonly int m_encoderValueY;

        /// <summary>
        /// The display width for the encoder's value
        /// </summary>
        protected readonly int m_encoderValueWidth;

        /// <summary>
        /// The display height for the encoder's value
        /// </summary>
        protected readonly int m_encoderValueHeight;

        /// <summary>
        /// The font code for displaying the encoder's value
        /// </summary>
        protected readonly TileBitmapDisplayFonts.FontList m_encoderValueFont;

        /// <summary>
        /// The display region for the encoder's legend
        /// </summary>
        protected readonly int m_encoderLegendX;

        /// <summary>
        /// The display y for the encoder's legend
        /// </summary>
        protected readonly int m_encoderLegendY;

        /// <summary>
        /// The display width for the encoder's legend
        /// </summary>
        protected readonly int m_encoderLegendWidth;

        /// <summary>
        /// The display height for the encoder's legend
        /// </summary>
        protected readonly int m_encoderLegendHeight;

        /// <summary>
        /// The font code for displaying the encoder's legend
        /// </summary>
        protected readonly TileBitmapDisplayFonts.FontList m_encoderLegendFont;

        /// <summary>
        /// The display region for the control's label
        /// </summary>
        protected readonly int m_labelX;

        /// <summary>
        /// The display region for the control's label
        /// </summary>
        protected readonly int m_labelY;

        /// <summary>
        /// The display region for the control's label
        /// </summary>
        protected readonly int m_labelWidth;

        /// <summary>
        /// The display height for the control's label
        /// </summary>
        protected readonly int m_labelHeight;

        /// <summary>
        /// The font code for displaying the control's label
        /// </summary>
        protected readonly TileBitmapDisplayFonts.FontList m_labelFont;

        /// <summary>
        /// The base string alignment determines where along the display the text appears
        /// </summary>
        protected readonly StringAlignment m_labelVerticalAlignment;

        /// <summary>
        /// Whether this control displays the encoder's legend
        /// </summary>
        private readonly bool displayLegend;

        private bool outputValid;


        #endregion Fields

        #region Constructors (1)

        /// <param name="tileBitmapDisplay">the bitmap this control can draw on</param>
        /// <param name="displayLegend">Whether this control displays legends on screen</param>
        /// <param name="createLabelControl">Whether to create a label control to include in network</param>
        public EncoderLabelTileBitmapDisplayControl(USBTiles.Tile tile, string name, AssignerRegularity regularity, int regular, int index, TileBitmapDisplay tileBitmapDisplay,
            bool displayLegend = true, bool createLabelControl = false)
            : base(name, regularity, regular, index, tileBitmapDisplay)
        {
            // The value takes the lower half of the bitmap, the legend the second quarter, and the
            // label starts at the top.
            m_encoderValueY = tileBitmapDisplay.Bitmap.HalfHeight;
            m_encoderValueWidth = tileBitmapDisplay.Bitmap.Width;
            m_encoderValueHeight = tileBitmapDisplay.Bitmap.HalfHeight;
            m_encoderValueFont = TileBitmapDisplayFonts.FontList.Large;

            m_encoderLegendY = tileBitmapDisplay.Bitmap.OneQuarterHeight;
            m_encoderLegendWidth = tileBitmapDisplay.Bitmap.Width;
            m_encoderLegendHeight = tileBitmapDisplay.Bitmap.OneQuarterHeight;
            m_encoderLegendFont = TileBitmapDisplayFonts.FontList.Medium;

            m_labelY = 0;
            m_labelWidth = tileBitmapDisplay.Bitmap.Width;
            // Without a legend the label takes the whole upper half instead of only the top
            // quarter.
            m_labelHeight = displayLegend ? tileBitmapDisplay.Bitmap.OneQuarterHeight : tileBitmapDisplay.Bitmap.HalfHeight;
            m_labelFont = TileBitmapDisplayFonts.FontList.Medium;

            m_labelVerticalAlignment = StringAlignment.Near;

            this.displayLegend = displayLegend;

            // The label control is registered on the tile under the name with ".Label" appended
            // and drives only the label region of this bitmap.
            if (createLabelControl)
            {
                var labelAssignerControl = new EventAssignerControl(name + ".Label", regularity, regular, index);
                labelAssignerControl.PrepareChanged += LabelPrepareChanged;
                labelAssignerControl.DisplayChanged += DisplayLabel;
                tile.AddControl(labelAssignerControl);
            }
        }

        #endregion Constructors

        #region Methods (6)

        // Interface Methods (2) 

        void IDisplaysLegendOrValue.DisplayPrepareData(PrepareEventArgs args)
        {
            // Invalid output clears the value region, but the legend below is still redrawn from
            // the same args.
            if (args.OutputValid != OutputValidity.Valid)
            {
                DisplayEncoderValue(string.Empty);
            }

            if (displayLegend)
            {
                string legendText;
                
                // Null or empty legends draw an empty string, which clears the legend region
                // instead of leaving stale text.
                if (args.Legends == null || args.Legends.Length < 1)
                {
                    legendText = string.Empty;
                }
                else
                {
                    // Candidates are passed in order, so FindStringToFit can choose the one that
                    // fits the region.
                    legendText = FindStringToFit(new List<string>(args.Legends), m_encoderLegendX, m_encoderLegendY, m_encoderLegendWidth,
                        m_encoderLegendHeight,
                        m_encoderLegendFont, true);
                }

                BitmapDisplay.Bitmap.DrawString(legendText, m_encoderLegendX, m_encoderLegendY, m_encoderLegendWidth, m_encoderLegendHeight,
                    m_encoderLegendFont,
                    true, StringAlignment.Center, StringAlignment.Center, true, false, false);

                // Every draw is followed by Send so the change reaches the tile screen
                // immediately.
                BitmapDisplay.Send();
            }
        }

        void IDisplaysLegendOrValue.DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs args, PrepareEventArgs lastPrepareArgs, bool recentlyMoved)
        {
            // Values arriving while output is invalid are ignored, which keeps the value region
            // blank after DisplayPrepareData cleared it.
            if (lastPrepareArgs.OutputValid == OutputValidity.Valid)
            {
                DisplayEncoderValue(valueDisplayStringGenerator.FullDisplayString(args, lastPrepareArgs, null));
            }
        }

        #region Private Methods (4) 

        private void DisplayEncoderValue(string valueString)
        {
            BitmapDisplay.Bitmap.DrawString(valueString, m_encoderValueX, m_encoderValueY, m_encoderValueWidth, m_encoderValueHeight, m_encoderValueFont,
                false, StringAlignment.Center, StringAlignment.Center, true, false, false);

            BitmapDisplay.Send();
        }

        private void LabelPrepareChanged(object sender, PrepareEventArgs args)
        {
            // Cached so later label values can be dropped while output is invalid.
            outputValid = args.OutputValid == OutputValidity.Valid;

            if (!outputValid)
            {
                // A null list clears the label region.
                DisplayLabel(null);
            }
        }

        private void DisplayLabel(List<string> labels)
        {
            // Null labels give an empty string, which blanks the label area.
            string labelText = labels != null ? FindStringToFit(labels, m_labelX, m_labelY, m_labelWidth, m_labelHeight, m_labelFont, true) : string.Empty;

            BitmapDisplay.Bitmap.DrawString(labelText, m_labelX, m_labelY, m_labelWidth, m_labelHeight, m_labelFont, true,
                StringAlignment.Center, m_labelVerticalAlignment, true, false, false);

            BitmapDisplay.Send();
        }

        private void DisplayLabel(object sender, ValueEventArgs args)
        {
            // While output is invalid, label updates are ignored and the blank label stays.
            if (outputValid)
            {
                List<string> labelText;

                if (args is TextValueEventArgs textValueEventArgs)
                {
                    labelText = new List<string> { textValueEventArgs.TxtValue };
                }
                else if (args is StringListValueEventArgs stringListValueEventArgs)
                {
                    labelText = stringListValueEventArgs.StringListValue;
                }
                else
                {
                    // An unsupported value type is logged and the label is cleared instead of
                    // keeping old text.
                    labelText = null;
                    traceSource.TraceEvent(TraceEventType.Error, 0, "DisplayLabel can't display value of type {0}.",
                        args.GetType());
                }

                DisplayLabel(labelText);
            }
        }

        #endregion Private Methods
        #endregion Methods
    }
}
