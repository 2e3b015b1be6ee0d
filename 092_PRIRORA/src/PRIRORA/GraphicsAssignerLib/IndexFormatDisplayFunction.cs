using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Function to provide an index based display.
    /// </summary>
    public class IndexFormatDisplayFunction : AssignerFunction
    {
        private string formatString;
        private AssignerRegularity slaveRegularityValue;
        private int displayNumber;

        private static readonly string[] Legends = { "IFDF" };

        /// <summary>
        /// Constructor for the function class.
        /// </summary>
        /// <param name="name">The function name.</param>
        /// <param name="regularity">The parent regularity.</param>
        /// <param name="regular">The parent regular.</param>
        /// <param name="index">The parent function index.</param>
        /// <param name="format">format string.</param>
        /// <param name="slaveRegularity">Spilled slave regularity</param>
        /// <param name="baseColour">The base colour</param>
        public IndexFormatDisplayFunction(string name, AssignerRegularity regularity, int regular, int index, string format, AssignerRegularity slaveRegularity, LedColourType baseColour = LedColourType.Red)
            : base(name, regularity, regular, index, DisplayAs.Triangle, null, InputValidity.Optional, OutputValidity.Mandatory, DisplayUnits.None,
                 baseColour, true)
        {
            AddLegends(Legends);

            formatString = format;
            slaveRegularityValue = slaveRegularity;

            // Without a slave regularity the raw index is shown and no map updates are followed.
            displayNumber = index;

            // Only this branch subscribes to map changes, so a later remap is reflected only for
            // functions with a slave regularity.
            if (slaveRegularity != AssignerRegularity.Empty)
            {
                displayNumber = PathNumMapViewer.TheViewer.GetDisplayNumber(slaveRegularity, index);
                PathNumMapViewer.TheViewer.MapChanged += OnMapChanged;
            }

            // -1 from the map means no display number; a dash is substituted so format strings
            // still render.
            string numberText = displayNumber == -1 ? "-" : displayNumber.ToString();
            var text = string.Format(format, numberText);
            SendToDisplays(new TextValueEventArgs(text));
        }

        private void OnMapChanged(object sender, AssignerRegularityEventArgs e)
        {
            if (e.Regularity == slaveRegularityValue)
            {
                var newNumber = PathNumMapViewer.TheViewer.GetDisplayNumber(slaveRegularityValue, Index);

                // Skips resending identical text when an unrelated remap of the same regularity
                // occurs.
                if (newNumber != displayNumber)
                {
                    displayNumber = newNumber;

                    string numberText = displayNumber == -1 ? "-" : displayNumber.ToString();
                    var text = string.Format(formatString, numberText);
                    SendToDisplays(new TextValueEventArgs(text));
                }
            }
        }

        #region Overridden/Allowed methods

        /// <summary>
        /// Send e values from the control function into the Assigners core function.
        /// </summary>
        /// <param name="e">The ValueEventArgs containing the data to be sent.</param>
        protected override void Input(ValueEventArgs e)
        {
            // Do not input anything
        }
        #endregion

    }
}
