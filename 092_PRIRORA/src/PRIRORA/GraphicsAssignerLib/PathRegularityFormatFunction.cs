using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Class for formatting text based on an image fader path regularity label.
    /// </summary>
    /// <remarks>
    /// formatFunction A string specifier for formatting the resultant text.
    /// </remarks>
    public class PathRegularityFormatFunction : AssignerFunction
    {
        /// <summary>
        /// Whether to output the long label instead of the short one.
        /// </summary>
        private readonly bool useLongLabel;

        /// <summary>
        /// Regularity of currently selected path.
        /// </summary>
        private AssignerRegularity selected;

        /// <summary>
        /// Initializes a new instance of the <see cref="PathRegularityFormatFunction"/> class.
        /// </summary>
        /// <param name="name">name of the function</param>
        /// <param name="longLabel">Whether to use the long label</param>
        public PathRegularityFormatFunction(string name, bool longLabel)
            : base(
                name,
                AssignerRegularity.Config,
                0,
                0,
                DisplayAs.DisplayRegularityRegularValue,
                new TextValueEventArgs(AssignerRegularityHelper.Label(AssignerRegularity.Unused)),
                InputValidity.AlwaysValid,
                OutputValidity.DeepReadOnly,
                DisplayUnits.Numbers,
                LedColourType.Unused,
                true)
        {
            // Fixed at construction, so one instance always shows either long or short labels.
            this.useLongLabel = longLabel;
        }

        /// <summary>
        /// Set the regularity of the currently selected path.
        /// </summary>
        public AssignerRegularity SelectedRegularity
        {
            set
            {
                // Setting the same regularity again sends nothing.
                if (this.selected != value)
                {
                    // Stored before the label is computed, so the label always matches the new
                    // regularity.
                    this.selected = value;
                    // The label is re-sent only when the regularity really changes.
                    this.ReevaluateOutput();
                }
            }
        }

        /// <summary>
        /// Intercept the input flows
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            // No need to do anything when display value alters.
        }

        /// <summary>
        /// Re-evaluate the output state
        /// </summary>
        private void ReevaluateOutput()
        {
            // The label choice is fixed for the life of the instance.
            var value = this.useLongLabel
                ? AssignerRegularityHelper.LongLabel(this.selected)
                : AssignerRegularityHelper.Label(this.selected);
            // The label text is sent to the displays each time the regularity changes.
            this.SendToDisplays(new TextValueEventArgs(value));
        }
    }
}
