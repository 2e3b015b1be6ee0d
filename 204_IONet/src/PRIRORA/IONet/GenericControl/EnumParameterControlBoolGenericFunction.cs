using System;
using System.Diagnostics;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// A switch that a <see cref="BoolToEnumParameterController{TEnum}"/> drives: its on and off
    /// states stand for the enum values its converter gives. Its storage and grouping are built by
    /// the functions given, else named by the class's <see cref="StorageAttribute"/> and
    /// <see cref="GroupingAttribute"/> ("None" when absent); an <see cref="ActionLinkableAttribute"/>
    /// makes its switch action-linkable. Each value it applies goes to the controller's handler.
    /// </summary>
    public abstract class EnumParameterControlBoolGenericFunction<TEnum> : BoolGenericFunction, IParameterControllerFunction<TEnum>
        where TEnum : struct
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("EnumParameterControlBoolGenericFunction");

        private readonly IConvertsBoolToEnum<TEnum> converter;
        private Action<TEnum> updateHardwareHandler;
        private bool showingParameterValue;
        private TEnum? shownValue;

        protected EnumParameterControlBoolGenericFunction(FunctionId functionId, string[] legends, AutoSection autoSection,
                                                          IConvertsBoolToEnum<TEnum> converter, TEnum defaultValue,
                                                          Func<BoolGenericFunction, GenericStorage> buildStorage = null,
                                                          Func<BoolGenericFunction, GenericGrouping> buildGrouping = null)
            : base(BoolValueEventArgs.GetBoolValueEventArgs(converter.ToBool(defaultValue)))
        {
            this.converter = converter;
            SetFunctions(ActionLinkableAttribute.Check(this)
                             ? new ActionLinkableSwitchGenericAssignerFunction(functionId, legends, this)
                             : new SwitchGenericAssignerFunction(functionId, legends, this),
                         buildStorage != null ? buildStorage(this) : BuildStorage(StorageAttribute.Check(this, "None"), autoSection),
                         buildGrouping != null ? buildGrouping(this) : BuildGrouping(GroupingAttribute.Check(this, "None")));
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

        /// <summary>
        /// The parameter's value the switch shows, until the switch applies a value of its own.
        /// </summary>
        TEnum IParameterControllerFunction<TEnum>.CurrentValue => shownValue ?? converter.ToEnum(CurrentBoolValue.BoolValue);

        /// <summary>
        /// Shows the parameter's value. The switch holds less than the enum (several values may read
        /// off), so what it then applies is not handed back to the parameter.
        /// </summary>
        void IParameterControllerFunction<TEnum>.SetValue(TEnum value)
        {
            shownValue = value;
            showingParameterValue = true;
            try
            {
                SetValue(BoolValueEventArgs.GetBoolValueEventArgs(converter.ToBool(value)));
            }
            finally
            {
                showingParameterValue = false;
            }
        }

        void IParameterControllerFunction<TEnum>.SetUpdateHardwareHandler(Action<TEnum> handler)
        {
            updateHardwareHandler = handler;
        }

        /// <summary>
        /// Hands the enum value of the switch state now applied to the controller, which requests it
        /// of the parameter.
        /// </summary>
        protected override void UpdateHardware()
        {
            if (showingParameterValue)
                return;
            shownValue = null;
            updateHardwareHandler?.Invoke(converter.ToEnum(CurrentBoolValue.BoolValue));
        }
    }
}
