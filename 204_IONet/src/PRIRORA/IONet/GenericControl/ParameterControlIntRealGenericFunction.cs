using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// A whole-number function that an <see cref="IntParameterController"/> drives; the subclass
    /// sets its assigner function, storage and grouping. Each value it applies goes to the
    /// controller's handler.
    /// </summary>
    public abstract class ParameterControlIntRealGenericFunction : IntRealGenericFunction, IParameterControllerFunction<int>
    {
        private Action<int> updateHardwareHandler;

        protected ParameterControlIntRealGenericFunction(int initialValue, int min, int max)
            : base(new RealValueEventArgs(initialValue), min, max)
        {
        }

        ParameterController IParameterControllerFunction.ParameterController { get; set; }

        /// <summary>The controller that drives this function (null until one takes it).</summary>
        public ParameterController ParameterController => ((IParameterControllerFunction)this).ParameterController;

        int IParameterControllerFunction<int>.CurrentValue => CurrentIntValue;

        void IParameterControllerFunction<int>.SetValue(int value)
        {
            SetValue(new RealValueEventArgs(value));
        }

        void IParameterControllerFunction<int>.SetUpdateHardwareHandler(Action<int> handler)
        {
            updateHardwareHandler = handler;
        }

        /// <summary>
        /// Hands the value now applied to the controller, which requests it of the parameter.
        /// </summary>
        protected override void UpdateHardware()
        {
            updateHardwareHandler?.Invoke(CurrentIntValue);
        }
    }
}
