using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Class for formatting text based on an image fader path.
    /// </summary>
    /// <remarks>
    /// formatFunction A string specifier for formatting the resultant text.
    /// </remarks>
    public class PathRegularFormatFunction : AssignerFunction
    {
        #region Member variables
        /// <summary>
        /// Format function defining output display [text] layout, see <see cref="string.Format(string, object[])"/>,
        /// this must include the {0} placeholder where the image number will be placed.
        /// </summary>
        private readonly string formatFunction;

        /// <summary>
        /// Default value to output if path selected is not known.
        /// </summary>
        private readonly string noPhotoAvailable;

        /// <summary>
        /// Regularity of currently selected path.
        /// </summary>
        private AssignerRegularity selectedRegularity;

        /// <summary>
        /// Regular of currently selected path.
        /// </summary>
        private int selectedRegular;

        /// <summary>
        /// The currently mapped path fader index.
        /// </summary>
        private int mappedIndex = -1;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PathRegularFormatFunction"/> class.
        /// </summary>
        /// <param name="name">name of the function</param>
        /// <param name="format">formatting text string e.g. "{0}"</param>
        /// <param name="defaultValue">default text to output, when the path becomes unknown</param>
        public PathRegularFormatFunction(string name, string format, string defaultValue)
            : base(
                name,
                AssignerRegularity.Config,
                0,
                0,
                DisplayAs.DisplayRegularityRegularValue,
                new TextValueEventArgs(defaultValue),
                InputValidity.AlwaysValid,
                OutputValidity.DeepReadOnly,
                DisplayUnits.Numbers,
                LedColourType.Unused,
                true)
        {
            // The format must contain a {0} placeholder; the display number is put in there, e.g.
            // "{0}" with number 12 gives "12".
            this.formatFunction = format;
            // The default text is also the initial display value, so nothing changes on screen
            // until a path maps to a number.
            this.noPhotoAvailable = defaultValue;

            // Listen for notifications that the path number mapping has been recalculated.
            PathNumMapViewer.TheViewer.MapChanged +=
                this.OnViewMapped;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Sets the selected regularity and regular.
        /// </summary>
        /// <param name="regularity">The regularity.</param>
        /// <param name="regular">The regular.</param>
        public void SetSelectedRegularityRegular(AssignerRegularity regularity, int regular)
        {
            // Both parts are set before the lookup so it never mixes a new regularity with an old
            // regular.
            this.selectedRegularity = regularity;
            this.selectedRegular = regular;

            // The display is updated only when the mapped number differs from the last one shown.
            this.ReevaluateOutput();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Event handler for change in the viewer mapping
        /// </summary>
        /// <param name="sender">The origin of the event.</param>
        /// <param name="e">Containing element.</param>
        private void OnViewMapped(object sender, AssignerRegularityEventArgs e)
        {
            // Re-evaluate when the mapping of the selected regularity changes.
            if (e.Regularity == this.selectedRegularity)
            {
                // Mapping changes for other regularities are ignored since they cannot change this
                // path's number.
                this.ReevaluateOutput();
            }
        }

        /// <summary>
        /// Intercept the input flows
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            // No need to do anything when display value alters.
        }
        #endregion

        /// <summary>
        /// Re-evaluate the output state
        /// </summary>
        private void ReevaluateOutput()
        {
            // An index of -1 means the path has no display number.
            var index = PathNumMapViewer.TheViewer.GetDisplayNumber(this.selectedRegularity, this.selectedRegular);
            // No new text is sent when the number is unchanged, including -1 twice.
            if (this.mappedIndex == index)
            {
                // Returning here sends nothing for an unchanged number.
                return;
            }
            
            // Starting at -1 means an unmapped first path sends nothing, which leaves the default
            // text shown.
            this.mappedIndex = index;
            // A mapped number uses the format; -1 shows the default text.
            this.SendToDisplays(
                this.mappedIndex != -1
                    ? new TextValueEventArgs(string.Format(this.formatFunction, this.mappedIndex))
                    : new TextValueEventArgs(this.noPhotoAvailable));
        }
    }
}
