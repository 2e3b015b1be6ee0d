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
                         BuildGrouping(GroupingAttribute.Check(this, "None")));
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
