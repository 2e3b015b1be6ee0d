using System;
using System.Diagnostics;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;

namespace PRIRORA.IONet.GenericControl.GenericFunctions
{
    /// <summary>
    /// An enum function that an <see cref="EnumParameterController{TEnum}"/> drives. Its storage is
    /// named by the class's <see cref="StorageAttribute"/> ("None" when absent); each value it
    /// applies goes to the controller's handler.
    /// </summary>
    public class EnumParameterControlEnumGenericFunction<TEnum> : EnumGenericFunction<TEnum>, IParameterControllerFunction<TEnum>
        where TEnum : struct
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("EnumParameterControlEnumGenericFunction");

        private Action<TEnum> updateHardwareHandler;

        public EnumParameterControlEnumGenericFunction(FunctionId functionId, string[] legends, AutoSection autoSection,
                                                       EnumValueEventArgs<TEnum> initialValue)
            : base(initialValue)
        {
            SetFunctions(new EnumGenericAssignerFunction<TEnum>(functionId, legends, this),
                         BuildStorage(StorageAttribute.Check(this, "None"), autoSection),
                         new NoGenericGrouping(this));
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

        ParameterController IParameterControllerFunction.ParameterController { get; set; }

        TEnum IParameterControllerFunction<TEnum>.CurrentValue => CurrentEnumValue.EnumValue;

        void IParameterControllerFunction<TEnum>.SetValue(TEnum value)
        {
            SetValue(new EnumValueEventArgs<TEnum>(value));
        }

        void IParameterControllerFunction<TEnum>.SetUpdateHardwareHandler(Action<TEnum> handler)
        {
            updateHardwareHandler = handler;
        }

        /// <summary>
        /// Hands the value now applied to the controller, which requests it of the parameter.
        /// </summary>
        protected override void UpdateHardware()
        {
            updateHardwareHandler?.Invoke(CurrentEnumValue.EnumValue);
        }
    }
}
