using System;
using System.Diagnostics;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.IONet.GenericControl.GenericFunctions
{
    /// <summary>
    /// A switch that a <see cref="BoolParameterController"/> drives. Its storage and grouping are
    /// named by the class's <see cref="StorageAttribute"/> and <see cref="GroupingAttribute"/>
    /// ("None" when absent); each value it applies goes to the controller's handler.
    /// </summary>
    public abstract class BoolParameterControlBoolGenericFunction : BoolGenericFunction, IParameterControllerFunction<bool>
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("BoolParameterControlBoolGenericFunction");

        private Action<bool> updateHardwareHandler;

        protected BoolParameterControlBoolGenericFunction(FunctionId functionId, string[] legends, AutoSection autoSection, bool initialValue)
            : base(BoolValueEventArgs.GetBoolValueEventArgs(initialValue))
        {
            SetFunctions(new SwitchGenericAssignerFunction(functionId, legends, this),
                         BuildStorage(StorageAttribute.Check(this, "None"), autoSection),
                         BuildGrouping());
        }

        /// <summary>
        /// The function's grouping: by default the one its class's <see cref="GroupingAttribute"/>
        /// names; a subclass whose grouping no name gives builds its own (039's clip flag).
        /// </summary>
        protected virtual GenericGrouping BuildGrouping()
        {
            return BuildGrouping(GroupingAttribute.Check(this, "None"));
        }

        /// <summary>The controller that drives this function (null until one takes it).</summary>
        public ParameterController ParameterController => ((IParameterControllerFunction)this).ParameterController;

        /// <summary>
        /// Sets the value as <see cref="GenericFunction.SetValue"/> does, from
        /// <paramref name="origin"/> (a <see cref="FunctionNewValueOrigin"/>); the function's
        /// display is prepared again for it only if <paramref name="prepareAgain"/> (else the
        /// value shows at its next prepare).
        /// </summary>
        public void SetValue(ValueEventArgs value, bool prepareAgain, int origin)
        {
            base.SetValue(value, false, (FunctionNewValueOrigin)origin);
            if (prepareAgain)
                GenericAssignerFunction.PrepareAgain();
        }

        private GenericStorage BuildStorage(string storage, AutoSection autoSection)
        {
            switch (storage)
            {
                case "None":
                    return new NoGenericStorage(this);
                case "Snapshot":
                    return new SnapshotStorageGenericStorage(this, autoSection);
                default:
                    // An unknown name leaves the function unstored rather than unbuilt.
                    Trace.TraceEvent(TraceEventType.Error, 0, "Cannot create storage \"{0}\" for {1}", storage, this);
                    return new NoGenericStorage(this);
            }
        }

        private GenericGrouping BuildGrouping(string grouping)
        {
            switch (grouping)
            {
                case "None":
                    return new NoGenericGrouping(this);
                case "Relative":
                    return new BoolRelativeMasterSlaveGenericGrouping(this);
                case "LinkTo":
                    return new LinkToMasterSlaveGenericGrouping(this);
                case "MasterSetsSlaves":
                    return new MasterSetsSlavesMasterSlaveGenericGrouping(this);
                default:
                    Trace.TraceEvent(TraceEventType.Error, 0, "Cannot create grouping \"{0}\" for {1}", grouping, this);
                    return new NoGenericGrouping(this);
            }
        }

        ParameterController IParameterControllerFunction.ParameterController { get; set; }

        bool IParameterControllerFunction<bool>.CurrentValue => CurrentBoolValue.BoolValue;

        void IParameterControllerFunction<bool>.SetValue(bool value)
        {
            SetValue(BoolValueEventArgs.GetBoolValueEventArgs(value));
        }

        void IParameterControllerFunction<bool>.SetUpdateHardwareHandler(Action<bool> handler)
        {
            updateHardwareHandler = handler;
        }

        /// <summary>
        /// Hands the value now applied to the controller, which requests it of the parameter.
        /// </summary>
        protected override void UpdateHardware()
        {
            updateHardwareHandler?.Invoke(CurrentBoolValue.BoolValue);
        }
    }
}
