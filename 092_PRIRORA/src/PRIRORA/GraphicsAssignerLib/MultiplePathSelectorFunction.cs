using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform;
using NetworkFunctionId = PRIRORA.NetworkTypes.NetworkFunctionId;

namespace PRIRORA.GraphicsAssignerLib
{
    /// <summary>
    /// Class for selecting between two displayed paths
    /// </summary>
    public class MultiplePathSelectorFunction : AssignerFunction
    {
        #region Member variables
        /// <summary>
        /// The saved display value of the first path.
        /// </summary>
        private RegularityRegularValueEventArgs valueA;

        /// <summary>
        /// The saved display value of the second path.
        /// </summary>
        private RegularityRegularValueEventArgs valueB;

        /// <summary>
        /// The <see cref="AssignerControl"/> used for input 1.
        /// </summary>
        private readonly AutoEventAssignerControl channel1Switch;

        /// <summary>
        /// The <see cref="AssignerControl"/> used for input 2.
        /// </summary>
        private readonly AutoEventAssignerControl channel2Switch;

        /// <summary>
        /// The <see cref="AssignerControl"/> used for the component to switch between inputs.
        /// </summary>
        private readonly AutoEventAssignerControl channelSelectSwitch;

        /// <summary>
        /// Selected input, determines which latched input to forward to output.
        /// </summary>
        private bool selectedInput;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiplePathSelectorFunction"/> class.
        /// </summary>
        /// <param name="name">name of the function</param>
        /// <param name="pathAFunctionId">function id of the first path</param>
        /// <param name="pathBFunctionId">function id of the second path</param>
        /// <param name="pathSelectorFuntionId">function id of the path select</param>
        public MultiplePathSelectorFunction(string name, NetworkFunctionId pathAFunctionId, NetworkFunctionId pathBFunctionId, NetworkFunctionId pathSelectorFuntionId)
            : base(
                name,
                AssignerRegularity.Config,
                0,
                0,
                DisplayAs.DisplayRegularityRegularValue,
                new RegularityRegularValueEventArgs(AssignerRegularity.Unused, 0),
                InputValidity.AlwaysValid,
                OutputValidity.DeepReadOnly,
                DisplayUnits.Numbers,
                LedColourType.Unused,
                true)
        {
            // The slots start as non-null empty paths; the store helper refuses to write into a
            // null slot, so without these no path would ever be kept.
            this.valueA = new RegularityRegularValueEventArgs();
            this.valueB = new RegularityRegularValueEventArgs();

            // Monitor the first path
            this.channel1Switch = new AutoEventAssignerControl(
                "Automatic",
                AssignerRegularity.Automatic,
                0,
                0); 

            // Subscribed before assignment so that a value published as part of the assignment is
            // stored.
            this.channel1Switch.DisplayChanged += this.Channel1SwitchChanged;

            // The first path is bound to the function id passed as path A.
            AssignerLib.Assigner.TheAssigner.AssignById(
                this.channel1Switch,
                pathAFunctionId,
                pathAFunctionId.Location);

            // Monitor the second path
            this.channel2Switch = new AutoEventAssignerControl(
                "Automatic",
                AssignerRegularity.Automatic,
                0,
                0);

            // The second path's subscription, made before its assignment for the same reason.
            this.channel2Switch.DisplayChanged += this.Channel2SwitchChanged;

            // The second path is bound to the function id passed as path B.
            AssignerLib.Assigner.TheAssigner.AssignById(
                this.channel2Switch,
                pathBFunctionId,
                pathBFunctionId.Location);
          
            // Monitor channel select 
            this.channelSelectSwitch = new AutoEventAssignerControl(
                "Automatic",
                AssignerRegularity.Automatic,
                0,
                0);

            // Subscribed before assignment so the initial selection state is applied.
            this.channelSelectSwitch.DisplayChanged += this.ChannelSelectSwitchChanged;

            // The selector switch reads an on or off light value from the function given as the
            // path selector.
            AssignerLib.Assigner.TheAssigner.AssignById(
                this.channelSelectSwitch,
                pathSelectorFuntionId,
                pathSelectorFuntionId.Location);
        }
        #endregion

        /// <summary>
        /// Handler for changes in the value of the first fader path.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Contains value.</param>
        private void Channel1SwitchChanged(object sender, ValueEventArgs e)
        {
            // The path is stored whether or not it is the selected one, so switching later shows
            // the latest value straight away.
            this.SaveValue(e, ref valueA);
            Trace.TraceEvent(TraceEventType.Verbose, 0, "primary path changed");

            // The output is re-sent even when the other path is selected, so the displays are
            // refreshed with that selected value.
            this.ReevaluateOutput();
        }

        /// <summary>
        /// Handler for changes in the value of the second fader path.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Contains value.</param>
        private void Channel2SwitchChanged(object sender, ValueEventArgs e)
        {
            // The second path is stored even while the first is selected.
            this.SaveValue(e, ref valueB);
            Trace.TraceEvent(TraceEventType.Verbose, 0, "secondary path changed");

            // Re-sends the selected path after the second path changes.
            this.ReevaluateOutput();
        }

        /// <summary>
        /// Stores a path value in the given slot when it is a path value.
        /// </summary>
        /// <param name="e">The received value.</param>
        /// <param name="target">The slot to store the path in.</param>
        private void SaveValue(ValueEventArgs e, ref RegularityRegularValueEventArgs target)
        {
            // Values that are not paths leave the stored path unchanged.
            var value = e as RegularityRegularValueEventArgs;
            // Values that are not paths, and slots that are null, are ignored, so a slot keeps its
            // last path.
            if (value == null || target == null)
            {
                // Returning here leaves the slot's last path in place.
                return;
            }

            // The received instance is stored as it is, not a copy.
            target = value;
        }

        /// <summary>
        /// Private handler for a change in the channel selection switch
        /// </summary>
        /// <param name="sender">Object sending</param>
        /// <param name="e">event arg</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0"),
        SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        private void ChannelSelectSwitchChanged(object sender, ValueEventArgs e)
        {
            // Logged at Verbose, so it is not shown at this source's Information level.
            Trace.TraceEvent(TraceEventType.Verbose, 0, "path Selector changed");

            // A value that is not a light value, or a light that is off, selects the first path;
            // anything else but off selects the second.
            var value = e as LedValueEventArgs;
            // Any light status except off counts as selecting the second path.
            this.selectedInput = value != null && value.LedStatus != LedStatus.Off;

            // The value will always be valid, it is whether the output value passes its validation defines whether
            // the value is written to the controller.
            this.SetInputValidity(InputValidity.AlwaysValid, true);

            // The stored value of the newly selected path is sent at once, without waiting for
            // that path to change.
            this.ReevaluateOutput();
        }

        /// <summary>
        /// Forwards the input to the currently selected path.
        /// </summary>
        /// <param name="input">Value to forward.</param>
        protected override void Input(ValueEventArgs input)
        {
            (this.selectedInput ? this.channel2Switch : this.channel1Switch).Send(input);
        }

        /// <summary>
        /// Private method to send out the value desired.
        /// </summary>
        private void ReevaluateOutput()
        {
            // The first path is shown when the selector is off; the second path is shown when it
            // is on.
            var value = this.selectedInput ? this.valueB : this.valueA;
            // Sends the stored instance itself, which is the empty path until a path value
            // arrives.
            this.SendToDisplays(value);
        }

        /// <summary>
        /// Trace source
        /// </summary>
        public static readonly SeverityTraceSource Trace = new SeverityTraceSource("MultiplePathSelectorFunction", SourceLevels.Information);
    }
}
