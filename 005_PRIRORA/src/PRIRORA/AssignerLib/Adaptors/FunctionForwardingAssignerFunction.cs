/*
 * Forwards one function to whichever of several switched controls a selector currently picks. A
 * caller-supplied delegate turns the selector's display value into an index, and that index picks
 * currentControl. Input is then sent only to that control, and only display changes from that
 * control reach this function's displays. Prepare data reported by every switched control is
 * cached per control under prepareDataLock. When the selector moves to another control, that
 * control's last known prepare data is applied straight away and its display is refreshed.
 */
namespace PRIRORA.AssignerLib.Adaptors
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using NetworkTypes;
    using Severity;
    using UtilsLib;

    /// <summary>
    /// The trace source lives in a non-generic class, so every TSelectionValueEventArgs
    /// instantiation shares this one logger, which records warnings and above.
    /// </summary>
    internal static class FunctionForwardingTrace
    {
        public static readonly SeverityTraceSource Logger = new SeverityTraceSource("FunctionForwardingAssignerFunction", SourceLevels.Warning);
    }

    public partial class FunctionForwardingAssignerFunction<TSelectionValueEventArgs> : AssignerFunction
        where TSelectionValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Maps a selector display value to an index into switchedControls; an index below zero or
        /// at or above the number of controls selects no control.
        /// </summary>
        public delegate int ValueEventArgsToIndex(TSelectionValueEventArgs args);

        private readonly EventAssignerControl[] switchedControls;
        /// <summary>
        /// Set only by the selector handler, and null after an invalid index; while it is null,
        /// input and switched display changes are not forwarded.
        /// </summary>
        private EventAssignerControl currentControl;
        private readonly ValueEventArgsToIndex valueEventArgsToIndex;

        private readonly Dictionary<EventAssignerControl, PrepareEventArgs> controlPrepareData;     // Because we want the dictionary to be thread safe.

        private readonly object prepareDataLock = new object();

        /// <summary>
        /// Builds the FunctionId from its four parts and chains to the constructor that takes a
        /// FunctionId.
        /// </summary>
        public FunctionForwardingAssignerFunction(string functionName,
                                                    AssignerRegularity functionRegularity,
                                                    int functionRegular,
                                                    int functionIndex,
                                                    FunctionId selectorFunctionId,
                                                    AssignerFunctionLocation selectorFunctionLocation,
                                                    ValueEventArgsToIndex valueEventArgsToIndex,
                                                    AssignerFunctionLocation switchedFunctionsLocation,
                                                    params FunctionId[] switchedFunctionsIds)
            : this(new FunctionId(functionName, functionRegularity, functionRegular, functionIndex), selectorFunctionId, selectorFunctionLocation, valueEventArgsToIndex, switchedFunctionsLocation, switchedFunctionsIds)
        {
        }

        /// <summary>
        /// Shared fallback with Indifferent input and output validity, used until a switched
        /// control's prepare data has been applied.
        /// </summary>
        private static readonly PrepareEventArgs defaultPrepareData = new PrepareEventArgs
                                                                    {
                                                                            InputValid = InputValidity.Indifferent, OutputValid = OutputValidity.Indifferent
                                                                    };

        /// <summary>
        /// Stores the result of Clone rather than the argument itself, so later changes to
        /// PrepareData do not touch the per-control cache. The controls are then re-prepared
        /// without a display call, because the caller refreshes the display itself.
        /// </summary>
        private void ApplyPrepareData(PrepareEventArgs prepareEventArgs)
        {
            this.PrepareData = (PrepareEventArgs)prepareEventArgs.Clone();

            PrepareAllControls(PrepareDisplayAction.DontCallDisplay);
        }

        protected override void CollatePrepareData()
        {
            // Fills in the default only when nothing has been applied yet, so data set by
            // ApplyPrepareData is kept.
            if (this.PrepareData == null)
            {
                this.PrepareData = defaultPrepareData;
            }
        }

        private void SelectorControl_PrepareDataChanged(object sender, PrepareEventArgs prepareEventArgs)
        {
        }

        private void SelectorControl_DisplayChanged(object sender, ValueEventArgs valueEventArgs)
        {
            var e = valueEventArgs as TSelectionValueEventArgs;
            PriroraAssert.Assert(e != null, "FunctionForwardingAssignerFunction.SelectorControl_DisplayChanged: e must be non-null and of type TSelectionValueEventArgs.");

            // With three switched controls, an index of 2 selects the last one, and an index of 3
            // or -1 clears currentControl.
            int selectedControlIndex = this.valueEventArgsToIndex(e);

            this.currentControl = selectedControlIndex >= 0 && selectedControlIndex < this.switchedControls.Length ? this.switchedControls[selectedControlIndex] : null;

            // The field is read once into a local, so the rest of this handler works with one
            // reference even if the field changes meanwhile.
            EventAssignerControl selectedControl = this.currentControl;

            if (selectedControl != null)
            {
                PrepareEventArgs prepareEventArgs = null;

                lock (this.prepareDataLock)
                {
                    // A control that has not reported prepare data yet has no entry, so the
                    // current PrepareData is kept.
                    this.controlPrepareData.TryGetValue(selectedControl, out prepareEventArgs);
                }

                if (prepareEventArgs != null)
                {
                    this.ApplyPrepareData(prepareEventArgs);
                }

                // Called after currentControl is set, so any display change this refresh raises
                // from the selected control passes the check in SwitchedControl_DisplayChanged.
                selectedControl.RefreshDisplay();
            }
            else
            {
                // currentControl is already null here, so input is dropped until the selector
                // gives a valid index; this is logged as an error in development mode and as
                // information otherwise.
                FunctionForwardingTrace.Logger.TraceEvent(
                    ProcessUtil.IsInDevelopmentMode ? TraceEventType.Error : TraceEventType.Information,
                    string.Format("SelectorControl for {0} yielded invalid Control index {1}", Id, selectedControlIndex));
            }
        }

        private void SwitchedControl_PrepareDataChanged(object sender, PrepareEventArgs prepareEventArgs)
        {
            // Prepare data is cached even for controls that are not selected, so it is ready when
            // the selector picks them.
            if (sender is EventAssignerControl eac)
            {
                lock (this.prepareDataLock)
                {
                    this.controlPrepareData[eac] = prepareEventArgs;
                }

                // Only the selected control's prepare data becomes this function's prepare data
                // right away.
                if (ReferenceEquals(this.currentControl, eac))
                {
                    this.ApplyPrepareData(prepareEventArgs);
                }
            }
        }

        private void SwitchedControl_DisplayChanged(object sender, ValueEventArgs valueEventArgs)
        {
            // Display changes from controls other than the selected one are ignored.
            if (ReferenceEquals(this.currentControl, sender as EventAssignerControl))
            {
                SendToDisplays(valueEventArgs);
            }
        }

        protected internal override void Input(ValueEventArgs e)
        {
            // Reading the field once means the null check and Send use the same reference.
            EventAssignerControl selectedControl = this.currentControl;
            if (selectedControl != null)
            {
                selectedControl.Send(e);
            }
        }
    }
}
