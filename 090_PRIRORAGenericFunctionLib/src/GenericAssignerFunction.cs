using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// GenericAssignerFunction
    /// 
    /// An Assigner Function that displays a Generic Function.
    /// </summary>
    public abstract class GenericAssignerFunction : DisableableAssignerFunction
    {
        private static readonly SeverityTraceSource Logger = new SeverityTraceSource(nameof(GenericAssignerFunction));

        public const int ShortLegendLength = 4;

        private readonly GenericFunction genericFunction;
        private ValueEventArgs forcedValue;
        /// <summary>
        /// Null while no link group is assigned; RemoveLinkGroup sets it back to null once it
        /// empties.
        /// </summary>
        private HashSet<LinkGroup> assignedLinkGroups;

        /// <summary>
        /// ForceDisplay
        /// 
        /// Calling ForceDisplay will update what the current display value is for all displays associated
        /// with the assigner. Calling ForceDisplay with 'null' will restore the assigner to display the generic function.
        /// </summary>
        public void ForceDisplay(ValueEventArgs forcedValue)
        {
            // Compares by reference, so passing an equal but separate instance still triggers a
            // redraw.
            if (!ReferenceEquals(this.forcedValue, forcedValue))
            {
                this.forcedValue = forcedValue;
                CallUpdateDisplay();
            }
        }

        /// <summary>
        /// CallUpdateDisplay
        /// 
        /// If there is a ForceDisplay value then it will display the force value otherwise
        /// it will display the current values of the generic function.
        /// 
        /// CallUpdateDisplay will callback to the UpdateDisplay virtual method.
        /// </summary>
        protected void CallUpdateDisplay() {
            // Read once into a local so a concurrent ForceDisplay cannot change it between the
            // check and its use.
            var forcedVal = forcedValue;
            if (forcedVal == null)
            {
                UpdateDisplay(genericFunction.CurrentDisplayValue, genericFunction.CurrentUngroupedValue, genericFunction.CurrentValue);
            }
            else
            {
                // A forced value passes through the function's output limits and is then used for
                // all three display arguments.
                var restrictedForceVal = genericFunction.LimitOutputValue(forcedVal);
                UpdateDisplay(restrictedForceVal, restrictedForceVal, restrictedForceVal);
            }
        }

        //Update is ignored while a forced display value is set.
        public void Update(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal) {
            if (forcedValue == null) {
                UpdateDisplay(currentDisplayVal, currentUngroupedVal, currentVal); // call virtual method
            }
        }

        protected virtual void UpdateDisplay(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal) {
            var convertedOut = ConvertToOutput(currentDisplayVal, currentUngroupedVal, currentVal);
            SendToDisplays(convertedOut);
        }

        protected GenericAssignerFunction(FunctionId functionId, DisplayAs displayAs, string[] legends, GenericFunction genFunc, DisplayUnits displayUnits = DisplayUnits.Unknown) :
            base(functionId, displayAs, null, InputValidity.LocalDimension, OutputValidity.LocalDimension, displayUnits)
        {
            genericFunction = genFunc;
            AddLegends(legends);
        }

        protected GenericAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, DisplayAs displayAs, string[] legends, GenericFunction genFunc, DisplayUnits displayUnits = DisplayUnits.Unknown) :
            this(new FunctionId(name, regularity, regular, index), displayAs, legends, genFunc, displayUnits)
        {
        }

        public static InputValidity DefaultInputValidity => InputValidity.LocalDimension;
        public static OutputValidity DefaultOutputValidity => OutputValidity.LocalDimension;

        /// <summary>
        /// GenericFunction
        /// 
        /// Returns the Generic Function that assigner function is assigned to control.
        /// </summary>
        public GenericFunction GenericFunction => genericFunction;

        /// <summary>
        /// AssignerAction
        /// 
        /// Virtual method to use when user interaction changes the value - the assigner manager action should convert the input object
        /// into a matching generic function value event args. Mappings can be different between displays setup to track the assignerId
        /// value and the generic function value. ignoreAction should be set true if there is no valid mapping between the current input
        /// object and a new value event args.
        /// </summary>
        public abstract ValueEventArgs AssignerAction(ValueEventArgs currentDisplayValue, ValueEventArgs currentUngroupedValue, ValueEventArgs linkedRawInputVal, out bool ignoreAction);

        /// <summary>
        /// ConvertToOutput
        /// 
        /// The output value to send to displays by default sends the display value directly. Overriding this function
        /// converts the value to something else before sending.
        /// </summary>
        public virtual ValueEventArgs ConvertToOutput(ValueEventArgs currentDisplayVal, ValueEventArgs currentUngroupedVal, ValueEventArgs currentVal)
        {
            Logger.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "Using default convert to output for {0}", this);
            return currentDisplayVal;
        }

        /// <summary>
        /// Guards assignedLinkGroups, which touch handling, input linking and group add or remove
        /// can reach from different callers.
        /// </summary>
        private readonly object linkGroupLock = new object();

        /// <summary>
        /// AddLinkGroup
        /// 
        /// call this to make the assigner part of a LinkGroup. It doesn't matter how many displays are using it or if it is being
        /// displayed at all.
        /// </summary>
        public void AddLinkGroup(LinkGroup newLinkGroup)
        {
            PriroraAssert.Assert(newLinkGroup != null);
            lock (linkGroupLock)
            {
                if (assignedLinkGroups == null)
                {
                    assignedLinkGroups = new HashSet<LinkGroup>();
                }
                assignedLinkGroups.Add(newLinkGroup);
            }
        }

        /// <summary>
        /// RemoveLinkGroup
        /// 
        /// call this to remove an assigner from a linkgroup. If it is already not assigned to a linkgroup this has no effect.
        /// </summary>
        public void RemoveLinkGroup(LinkGroup linkGroup)
        {
            PriroraAssert.Assert(linkGroup != null);
            lock (linkGroupLock)
            {
                if (assignedLinkGroups != null)
                {
                    assignedLinkGroups.Remove(linkGroup);
                    if (assignedLinkGroups.Count == 0)
                    {
                        assignedLinkGroups = null;
                    }
                }
            }
        }

        /// <summary>
        /// Touch events drive automation and link-group touch state; other inputs change the value
        /// and spread it to linked functions.
        /// </summary>
        protected override void Input(ValueEventArgs rawVal)
        {
            // Throws if rawVal is not AssignerArgs.
            int? assigner_surface_id = (int)((AssignerArgs)rawVal).SurfaceId;
            //check for touches
            if (rawVal is TouchValueEventArgs evRaw) {
                if (evRaw.TouchValue == TouchEventType.Press) {
                    // Replay starts before link groups learn of the press, so linked functions see
                    // the touch after replay has begun.
                    if (ShouldStartReplayOnPress()) {
                        var mRec = new AutomationReplayValueEventArgs(evRaw.SurfaceId);
                        Input(mRec);
                    }
                }
                // Groups are copied under the lock and called outside it, so SetTouchState never
                // runs while the lock is held.
                LinkGroup[] linkGroups = null;
                lock (linkGroupLock)
                {
                    if (assignedLinkGroups != null)
                    {
                        linkGroups = assignedLinkGroups.ToArray();
                    }
                }
                if (linkGroups != null) {
                    foreach (LinkGroup lg in linkGroups)
                    {
                        // The second argument is true for unpress and false for press or any other
                        // touch value.
                        lg.SetTouchState(this, evRaw.TouchValue == TouchEventType.Unpress, assigner_surface_id);
                    }
                }
                if (evRaw.TouchValue == TouchEventType.Unpress) {
                    // Automation write is sent only on release, once the linked touch state has
                    // been cleared.
                    if (ShouldWriteOnUnpress()) {
                        var mWrite = new AutomationWriteValueEventArgs(evRaw.SurfaceId);
                        Input(mWrite);
                    }
                }
            }
            else {
                // Captured before the change so linking can work from the old and new display
                // values.
                var oldDisplay = genericFunction.CurrentDisplayValue;
                if (genericFunction.AssignerInput(rawVal)) {
                    //value has changed - do any linking.
                    HashSet<GenericAssignerFunction> gafArr = null;
                    lock (linkGroupLock)
                    {
                        //check if there are linked groups
                        if (assignedLinkGroups != null)
                        {
                            // A set, so a function that is in several shared groups is set only
                            // once.
                            gafArr = new HashSet<GenericAssignerFunction>();
                            foreach (LinkGroup lg in assignedLinkGroups)
                            {
                                foreach (GenericAssignerFunction gaf in lg.GetLinkedFunctions(this, assigner_surface_id))
                                {
                                    gafArr.Add(gaf);
                                }
                            }
                        }
                    }
                    if (gafArr != null && gafArr.Count > 0) {
                        //check this function will generate linking
                        var lb = genericFunction.LinkingBehaviour;
                        // The source can block sending links with InhibitTrigger; each target can
                        // block receiving with InhibitRespond; InhibitAll blocks both.
                        if (lb != GenericFunction.LinkingInhibits.InhibitAll && lb != GenericFunction.LinkingInhibits.InhibitTrigger) {
                            var newDisplay = genericFunction.CurrentDisplayValue;
                            var newUngrouped = genericFunction.CurrentUngroupedValue;
                            //set the values of other functions in the link group
                            foreach (GenericAssignerFunction gaf in gafArr) {
                                // Only targets whose input validity is LocalDimension are set;
                                // other targets are skipped.
                                if (gaf.InputValid == InputValidity.LocalDimension) {
                                    var gfToSetVal = gaf.GenericFunction;
                                    var lbSet = gfToSetVal.LinkingBehaviour;
                                    //check this function will respond to being linked
                                    if (lbSet != GenericFunction.LinkingInhibits.InhibitAll && lbSet != GenericFunction.LinkingInhibits.InhibitRespond) {
                                        var setVal = GetLinkingInputValue(gaf, oldDisplay, newDisplay, newUngrouped, rawVal);
                                        // Goes straight to the target's generic function, so the
                                        // target's own link groups are not visited and linking
                                        // does not cascade.
                                        gfToSetVal.AssignerInput(setVal);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private ValueEventArgs GetLinkingInputValue(GenericAssignerFunction inputFunction, ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue,
            ValueEventArgs rawInputValue)
        {
            // Replay and reset inputs reach linked functions unchanged; other inputs are mapped
            // through the target's GetLinkedInputValue.
            if (!(rawInputValue is AutomationReplayValueEventArgs || rawInputValue is ResetValueEventArgs))
            {
                return inputFunction.GetLinkedInputValue(inputFunctionPreviousDisplayValue, inputFunctionNewDisplayValue, inputFunctionNewUngroupedValue, rawInputValue);
            }
            else
            {
                return rawInputValue;
            }
        }

        /// <summary>
        /// By default, linked functions take the new display value of the source.
        /// </summary>
        protected virtual ValueEventArgs GetLinkedInputValue(ValueEventArgs inputFunctionPreviousDisplayValue, ValueEventArgs inputFunctionNewDisplayValue, ValueEventArgs inputFunctionNewUngroupedValue,
            ValueEventArgs rawInputValue)
        {
            return inputFunctionNewDisplayValue;
        }

        //Return true if snap mode is active and no link group is listening
        private bool ShouldStartReplayOnPress()
        {
            // While snap mode is active, a press starts replay unless a link group reports this
            // function as listening.
            var toReturn = false;
            var recallable = genericFunction.GetAutomatedEntity();
            if (recallable != null && recallable.SnapModeCurrentlyActive()) {
                toReturn = true;
                lock (linkGroupLock)
                {
                    if (assignedLinkGroups != null)
                    {
                        foreach (LinkGroup lg in assignedLinkGroups)
                        {
                            if (lg.ListDeployment(this, out bool listening) && listening) {
                                toReturn = false;
                                break;
                            }
                        }
                    }
                }
            }
            return toReturn;
        }
        //Return true if write on touch is active
        private bool ShouldWriteOnUnpress()
        {
            var toReturn = false;
            var recallable = genericFunction.GetAutomatedEntity();
            if ((recallable != null) && recallable.WriteOnTouchCurrentlyActive()) {
                toReturn = true;
            }
            return toReturn;
        }
        /// <summary>
        /// Sends the value through Input, as if it came from a control.
        /// </summary>
        public void FakeAssignerInput(ValueEventArgs inputVal) {
            Input(inputVal);
        }
    }
}
