namespace PRIRORA.AssignerLib.Adaptors
{
    using System.Collections.Generic;
    using NetworkTypes;

    public partial class FunctionForwardingAssignerFunction<TSelectionValueEventArgs>
    {
        /// <summary>
        /// A selector control follows the selector function; its value, through
        /// valueEventArgsToIndex, picks which of the switched functions this function forwards
        /// input to and takes its display and prepare data from. One control is assigned to each
        /// switched function.
        /// </summary>
        public FunctionForwardingAssignerFunction(FunctionId functionId,
                                                  FunctionId selectorFunctionId,
                                                  AssignerFunctionLocation selectorFunctionLocation,
                                                  ValueEventArgsToIndex valueEventArgsToIndex,
                                                  AssignerFunctionLocation switchedFunctionsLocation,
                                                  params FunctionId[] switchedFunctionsIds)
            : base(functionId, DisplayAs.Arbitrary, null, InputValidity.Indifferent, OutputValidity.Indifferent)
        {
            this.valueEventArgsToIndex = valueEventArgsToIndex;
            this.controlPrepareData = new Dictionary<EventAssignerControl, PrepareEventArgs>();
            this.switchedControls = new EventAssignerControl[switchedFunctionsIds.Length];

            for (int i = 0; i < switchedFunctionsIds.Length; i++)
            {
                var control = new EventAssignerControl(new ControlId(functionId.Name + ".Switched" + i, functionId.Regularity, functionId.Regular, functionId.Index));
                control.PrepareChanged += SwitchedControl_PrepareDataChanged;
                control.DisplayChanged += SwitchedControl_DisplayChanged;
                this.switchedControls[i] = control;
                Assigner.TheAssigner.AssignById(control, switchedFunctionsIds[i], switchedFunctionsLocation);
            }

            var selectorControl = new EventAssignerControl(new ControlId(functionId.Name + ".Selector", functionId.Regularity, functionId.Regular, functionId.Index));
            selectorControl.PrepareChanged += SelectorControl_PrepareDataChanged;
            selectorControl.DisplayChanged += SelectorControl_DisplayChanged;
            Assigner.TheAssigner.AssignById(selectorControl, selectorFunctionId, selectorFunctionLocation);
        }
    }
}
