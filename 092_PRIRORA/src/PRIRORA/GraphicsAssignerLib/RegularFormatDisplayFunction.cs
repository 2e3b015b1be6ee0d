using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UtilsLib;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Function to provide a regular based display for an AssignerFunction.
    /// </summary>
    public class RegularFormatDisplayFunction : AssignerFunction
    {
        private static readonly TextValueEventArgs BlankText = new TextValueEventArgs(string.Empty);
        private readonly string formatString;
        private int? displayedRegular;
        private readonly AssignerRegularity viewedRegularity;
        private int lastDisplayNumber = -1;

        /// <summary>
        /// Constructor for the function class.
        /// </summary>
        /// <param name="name">The function name.</param>
        /// <param name="regularity">The parent regularity.</param>
        /// <param name="regular">The parent regular.</param>
        /// <param name="index">The parent function index.</param>
        /// <param name="formatString">format string.</param>
        /// <param name="master">The master function for map viewing.</param>
        public RegularFormatDisplayFunction(string name, AssignerRegularity regularity, int regular, int index, string formatString, bool master)
            : base(name, regularity, regular, index, DisplayAs.Triangle, BlankText, InputValidity.Optional, OutputValidity.Mandatory, DisplayUnits.None,
                 LedColourType.Red, true)
        {
            this.formatString = formatString;

            // In master mode the displayed number follows the master that owns this path,
            // delivered through the "FormatMaster" helper, rather than this path's own regular.
            var aRrForMasterRegulars = AssignerRegularityHelper.GetMasterRegularity(regularity);

            if (master && (aRrForMasterRegulars != AssignerRegularity.Empty))
            {
                viewedRegularity = aRrForMasterRegulars;
                AutoEventAssignerControl masterRegularControl = new AutoEventAssignerControl("MasterRegularCtl", AssignerRegularity.UpDown, 0, 0);
                masterRegularControl.DisplayChanged += OnMasterRegularDisplayChanged;
                // The callback may fire during this call, so formatString is set first.
                AssignerLib.Assigner.TheAssigner.AssignByName(masterRegularControl, "FormatMaster", regularity, regular, 0, AssignerFunctionLocation.ActiveFunction);
            }
            else
            {
                viewedRegularity = regularity;
                SetRegular(regular);
            }

            // Any map change triggers FormatLine; the lastDisplayNumber check filters out
            // redundant redraws. A regularity the viewer maps none for keeps its identity numbering.
            PathNumMapViewerControl mapViewerControl = PathNumMapViewer.TheViewer.GetMapViewerControl(viewedRegularity);
            if (mapViewerControl != null) mapViewerControl.ValueChanged += OnMapViewerValueChanged;
        }
        private void OnMasterRegularDisplayChanged(object sender, ValueEventArgs e)
        {
            if (e is NullableIntValueEventArgs masterRegularIndex)
            {
                SetRegular(masterRegularIndex.NullableIntValue);
            }
            else
            {
                PriroraAssert.Assert(false, "RegularFormatDisplayFunction.MasterRegularDisplayChanged received unsupported args " + e.GetType());
            }
        }

        /// <summary>
        /// Null means no current master, which blanks the display.
        /// </summary>
        private void SetRegular(int? regular)
        {
            displayedRegular = regular;
            FormatLine();
        }

        private void OnMapViewerValueChanged(object sender, System.EventArgs e)
        {
            FormatLine();
        }

        private void FormatLine()
        {
            int displayNumber;

            if (displayedRegular.HasValue)
            {
                displayNumber = PathNumMapViewer.TheViewer.GetDisplayNumber(viewedRegularity, displayedRegular.Value);
            }
            else
            {
                displayNumber = -1;
            }

            // lastDisplayNumber starts at -1, so the initial blank state sends nothing until a
            // real number appears.
            if (displayNumber == lastDisplayNumber) return;
            lastDisplayNumber = displayNumber;

            if (lastDisplayNumber != -1)
            {
                var text = string.Format(formatString, lastDisplayNumber);
                SendToDisplays(new TextValueEventArgs(text));
            }
            else
            {
                SendToDisplays(BlankText);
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
