using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerLib.Adaptors
{
    /// <summary>
    /// Takes the messages from one of two function or control sources and passes them on to the display.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public class TwoToOneSwitch : TwoToOneSwitchBase
    {
        private class ChangeoverControl : AssignerControl
        {
            private readonly TwoToOneSwitch parent;
            public ChangeoverControl(
                string name,
                AssignerRegularity regularity,
                int regular,
                int index,
                TwoToOneSwitch parent
            ) : base(name, regularity, regular, index)
            {
                this.parent = parent;
            }

            PrepareEventArgs prepareEventArgs;

            /// <summary>
            /// Process displayed led value to copy Led appearance back to this device.
            /// </summary>
            public override void Display(ValueEventArgs e)
            {
                // The LED value counts only after a prepare with defined output; otherwise the
                // changeover falls back to false.
                if (prepareEventArgs != null  &&  prepareEventArgs.OutputValid == OutputValidity.Defined)
                {
                    if (e is LedValueEventArgs ledValueEventArgs)
                    {
                        // LED on maps to false and any other status maps to true, so the active
                        // function is chosen from the inverse of the LED status.
                        parent.SetChangeoverState(ledValueEventArgs.LedStatus != LedStatus.LedOn);
                    }
                    else
                    {
                        s_trace.TraceEvent (
                            System.Diagnostics.TraceEventType.Error, 0,
                            "TwoToOneSwitchChangeoverControl Display() called but ValueEventArgs ({0}) isn't correct type ({1})", e.GetType(),
                            typeof(LedValueEventArgs));
                    }
                }
                else
                {
                    parent.SetChangeoverState(false);
                }

            }

            public override void Prepare(PrepareEventArgs e)
            {
                // A non-LED prepare is logged but still stored, so Display then relies on the
                // value type check.
                if (e.DisplayAs != DisplayAs.Led)
                {
                    s_trace.TraceEvent (
                        System.Diagnostics.TraceEventType.Error, 0,
                        "TwoToOneSwitchChangeoverControl received Prepare with DisplayAs {0}", e.DisplayAs);
                }
                // The last prepare decides how later display values are treated.
                prepareEventArgs = e;
            }
        }

        /// <summary>
        /// This constructor is private and is reached through the public overload, which always
        /// passes rootNode as false.
        /// </summary>
        TwoToOneSwitch(
            NetworkFunctionId offOriginalFunctionId,
            NetworkFunctionId onOriginalFunctionId,
            FunctionId combinedFunctionId,
            NetworkFunctionId changeoverFunctionId,
            string[] combinedFunctionLegends = null,
            FunctionType? pullLegendsFrom = null,
            FunctionType? pullColourFrom = null,
            FunctionType? lockInputTo = null,
            FunctionType? lockOutputFrom = null,
            bool rootNode = false
            )
            : base (
                offOriginalFunctionId, 
                onOriginalFunctionId, 
                combinedFunctionId, 
                combinedFunctionLegends, 
                pullLegendsFrom, 
                pullColourFrom, 
                lockInputTo, 
                lockOutputFrom, 
                rootNode)
        {
            // 1:1 switch controls the other end of the direct link to on the combined
            // function.  We can really link them together and they will work.

            var twoToOneSwitchControl = new ChangeoverControl(
                    name:       combinedFunctionId.Name + ".TwoToOneSwitch.ChangeoverControl",
                    regularity: combinedFunctionId.Regularity,
                    regular:    combinedFunctionId.Regular,
                    index:      combinedFunctionId.Index,
                    parent:     this
                );

            // The changeover control must be assigned to the changeover function at that
            // function's own location, so LED status from there drives the source selection.
            Assigner.TheAssigner.AssignById (
                control: twoToOneSwitchControl, 
                functionId: changeoverFunctionId, 
                functionLocation: changeoverFunctionId.Location);
        }

        /// <summary>
        /// Scan each parameter, if absent revert to default behaviours listed below.
        /// This is a leaf object, so not expecting these objects to be supplied with fixed values when instance is constructed.
        /// NOT YET SUPPORTED: Legend source, Colour Source, Input Lock, Output Lock.
        /// </summary>
        /// <param name="offOriginalFunctionId">Identity of Off function to connect to.</param>
        /// <param name="onOriginalFunctionId">Identity of On function to connect to.</param>
        /// <param name="combinedFunctionId">Identity and function to create switching adaptor function. 
        /// Should _not_ see an assign request from this, so should assign manually if switching functions required.</param>
        /// <param name="changeoverFunctionId">Identity of combined Led status function.  Must be assigned to new function.</param>
        /// <param name="combinedFunctionLegends">Legends to adopt.  If supplied, these override any legends coming from On or Off function.
        ///     Case sensitive!
        ///     If set to Off, legends are treated as complete at construction, don't need supplying before changeover.
        ///     If set to On, don't need supplying until changeover.
        /// </param>
        /// <param name="pullLegendsFrom">Which slot to take legends from.  Case sensitive.
        ///     Off = take from original Off or supplied combined Legends.
        ///     On = take from original On Legends or supplied combine Legends.
        ///     Ignored if combinedFunctionLegends not present at construction time.
        /// </param>
        /// <param name="pullColourFrom">Which slot to take colours from.  Case sensitive.
        ///     Off = take from original Off.  Added to combined list if required at each change.
        ///     On = take from original On.  Added to combined list if required at each change.
        /// </param>
        /// <param name="lockInputTo">Which switch to input to.  Case sensitive.
        ///     Off = Switch (i.e. takes value) from off input, but top toggle still switches.
        ///     On = Switch (i.e. takes value) from on input, but top toggle still switches.
        /// </param>
        /// <param name="lockOutputFrom">Which switch to output from.  Case sensitive.
        ///     Off = Switch (i.e. takes value) from off input, but top toggle still switches.
        ///     On = Switch (i.e. takes value) from on input, but top toggle still switches.
        /// </param>
        // No Locks, no legends.  All handled from On/Off input functions.
        public TwoToOneSwitch (
            NetworkFunctionId                   offOriginalFunctionId,
            NetworkFunctionId                   onOriginalFunctionId, 
            FunctionId                          combinedFunctionId,
            NetworkFunctionId                    changeoverFunctionId,
            string[]                            combinedFunctionLegends = null,
            FunctionType?                       pullLegendsFrom = null,
            FunctionType?                       pullColourFrom  = null, 
            FunctionType?                       lockInputTo = null,
            FunctionType?                       lockOutputFrom = null
        ) : this(
            offOriginalFunctionId, 
            onOriginalFunctionId, 
            combinedFunctionId, 
            changeoverFunctionId, 
            combinedFunctionLegends, 
            pullLegendsFrom, 
            pullColourFrom, 
            lockInputTo,
            lockOutputFrom,
            false)
        {
        }

        /// <summary>
        /// True and false are passed straight to SetActiveFunction; the inversion from LED status
        /// happens in ChangeoverControl.Display.
        /// </summary>
        void SetChangeoverState (bool state)
        {
            SetActiveFunction (state);
        }


    }
}
