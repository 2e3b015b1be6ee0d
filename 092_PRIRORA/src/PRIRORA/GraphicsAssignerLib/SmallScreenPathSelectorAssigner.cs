using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using NetworkFunctionId = PRIRORA.NetworkTypes.NetworkFunctionId;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Sets up the functions for displaying the currently selected path - small screen version.
    /// </summary>
    public class SmallScreenPathSelectorAssigner
    {
        /// <summary>
        /// Internal member path selector.
        /// </summary>
        private readonly MultiplePathSelectorFunction pathSelectorFunction;

        /// <summary>
        /// Internal member path regular format function.
        /// </summary>
        private readonly PathRegularFormatFunction pathRegularFormatFunction;

        /// <summary>
        /// Internal member path regularity format function.
        /// </summary>
        private readonly PathRegularityFormatFunction pathRegularityFormatFunction;

        /// <summary>
        /// Initializes a new instance of the <see cref="SmallScreenPathSelectorAssigner"/> class.
        /// </summary>
        public SmallScreenPathSelectorAssigner()
        {
            // Construct the network function id's for the three inputs channels.
            var focusLockModeFunctionId =
                new NetworkFunctionId("FocusLockMode", AssignerRegularity.Config, 0, 0, AssignerFunctionLocation.Display);

            // All three state functions use Config regularity with zero indexes at the display
            // location.
            var focusFaderLockStateFunctionId =
                new NetworkFunctionId("FocusFaderLockState", AssignerRegularity.Config, 0, 0, AssignerFunctionLocation.Display);

            // This id is given as the assign-mode input, which can also switch the light on while
            // the fader is locked.
            var selectFocusFaderSetupModeOnFunctionId =
                new NetworkFunctionId("SelectFocusFaderSetupModeOn", AssignerRegularity.Config, 0, 0, AssignerFunctionLocation.Display);

            // Construct and configure the FocusPathDisplayed assigner function.
            new FocusPathDisplayedAssignerFunction(
                "FocusPathDisplayed",
                focusLockModeFunctionId,
                focusFaderLockStateFunctionId,
                selectFocusFaderSetupModeOnFunctionId);

            // Construct and configure the main path channel selector (get the display path).
            var pathSelectorFunctionId = new NetworkFunctionId(
                "MasterSelectedPath",
                AssignerRegularity.Config,
                0,
                0,
                AssignerFunctionLocation.Display);

            // Passed as path B, so it is shown only while the selector's light is on.
            var focusFaderPathFunctionId = new NetworkFunctionId(
                "FocusFaderPath",
                AssignerRegularity.Config,
                0,
                0,
                AssignerFunctionLocation.Display);

            // Local location, because the light function it names is built in this process just
            // above and must exist before the selector binds to it.
            var focusPathDisplayedFunctionId = new NetworkFunctionId(
                "FocusPathDisplayed",
                AssignerRegularity.Config,
                0,
                0,
                AssignerFunctionLocation.Local);

            // The light built above drives the selector: on shows the focus fader path, off shows
            // the master-selected path.
            this.pathSelectorFunction = new MultiplePathSelectorFunction(
                "SmallScreenSelectedPath",
                pathSelectorFunctionId,
                focusFaderPathFunctionId,
                focusPathDisplayedFunctionId);

            // Construct and configure the path regular format function.
            // "{0}" is needed for each format function - the {0} will be replaced with the
            // formatted regular or regularity representation for the currently selected path.
            this.pathRegularFormatFunction = new PathRegularFormatFunction(
                "SmallScreenPathShortFormatRegular",
                "{0}",
                "-");

            // Construct and configure the path regularity format function.
            this.pathRegularityFormatFunction = new PathRegularityFormatFunction(
                "SmallScreenPathShortFormatRegularity",
                false);

            // Construct and configure the actual selected path assigner to feed the format functions.
            var assigner = new AutoEventAssignerControl(
                "Automatic",
                AssignerRegularity.Automatic,
                0,
                0);

            // Subscribed before assignment so the first selected path reaches both format
            // functions.
            assigner.DisplayChanged += this.SelectionSwitchChanged;

            // Bound locally, because the selector function is created in this process.
            AssignerLib.Assigner.TheAssigner.AssignById(
                assigner,
                this.pathSelectorFunction.Id,
                AssignerFunctionLocation.Local);
        }

        /// <summary>
        /// Handler for changes in the selected path.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Contains value.</param>
        private void SelectionSwitchChanged(object sender, ValueEventArgs e)
        {
            // Logged at Verbose, so it is not shown at this source's Information level.
            Trace.TraceEvent(TraceEventType.Verbose, 0, "path Selector changed");

            // Send the value to the format functions.
            var pathValue = e as RegularityRegularValueEventArgs;
            // Values that are not paths are dropped, so both format functions keep showing the
            // last path.
            if (pathValue != null)
            {
                // The number text is refreshed only when the mapped number changes.
                this.pathRegularFormatFunction.SetSelectedRegularityRegular(pathValue.Regularity, pathValue.Regular);
                // The label is refreshed only when the regularity changes.
                this.pathRegularityFormatFunction.SelectedRegularity = pathValue.Regularity;
            }
        }

        /// <summary>
        /// Trace source
        /// </summary>
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource("SmallScreenPathSelectorAssigner", SourceLevels.Information);
    }
}
