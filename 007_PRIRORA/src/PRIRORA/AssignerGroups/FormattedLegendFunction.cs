/*
 * Shows one line of text built from the legends of another named assigner function. The
 * constructor makes a helper control and assigns it to that original function. Each PrepareChanged
 * event from the helper puts the longest legend into the stored format string and sends the result
 * to the displays. Until that first event, the text is empty.
 */
using System.Globalization;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
    /// <summary>
    /// Pull legends from a named Assigner Function, apply a formatting string and draw as LCD
    /// Colour MsgDisp.
    /// </summary>
    public class FormattedLegendFunction : AssignerFunction
    {
        #region Construction

        public FormattedLegendFunction(string name, AssignerRegularity regularity, int regular, int index, string originalFunctionName, AssignerFunctionLocation originalFunctionLocation, string formatString)
            : base( name,
                    regularity,
                    regular,
                    index,
                    DisplayAs.FormattedText,
                    emptyText,
                    InputValidity.AlwaysValid,
                    OutputValidity.Undefined,
                    DisplayUnits.Words,
                    LedColourType.Red,
                    true)
        {
            _formatString = formatString;
            var helper = new AutoEventAssignerControl(name + "_HelperCtrl");
            // The handler is attached before AssignByName below, so every PrepareChanged the
            // helper raises after that call reaches OnPrepareChanged.
            helper.PrepareChanged += OnPrepareChanged;
            AddLegends(legendNames);
            // The original function is looked up with this function's own regularity, regular
            // number and index, but with its own location.
            AssignerLib.Assigner.TheAssigner.AssignByName (helper, originalFunctionName, regularity, regular, index, originalFunctionLocation);
        }

        #endregion

        #region Private Data

        private readonly string _formatString;

        /// <summary>
        /// One shared empty text value, passed to the base constructor as the starting display
        /// value.
        /// </summary>
        private static readonly TextValueEventArgs emptyText = new TextValueEventArgs(string.Empty);

        #endregion

        #region Event Handling & Input
        private static readonly string[] legendNames = {"FmLg"};

        // Format the longest legend and send it to the displays.
        private void OnPrepareChanged(object sender, PrepareEventArgs e)
        {
            SetBaseColour(e.BaseColour, true);
            // Only one argument is supplied, so the format string may use only {0}; for example,
            // "Bus {0}" with longest legend "Mix 3" gives "Bus Mix 3", while a {1} makes
            // string.Format throw FormatException.
            var result = string.Format(CultureInfo.InvariantCulture, _formatString, e.LongestLegend());
            SendToDisplays(new TextValueEventArgs(result));
        }

        protected override void Input(ValueEventArgs e)
        {}

        #endregion
    }
}
