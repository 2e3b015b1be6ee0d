using System;
using PRIRORA.GenericFunctionLib;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;

namespace PRIRORA.IONet.GenericControl
{
    /// <summary>
    /// Controls an analogue gain of a device on the network (a <see cref="GainParameter"/>: a mic or line gain, its
    /// compensation point or trim) through a knob in decibels, its range that of the parameter mapped. The knob is stored
    /// in the snapshots of its automation section and grouped: a master sets its slaves.
    /// </summary>
    public class GroupedFloatAnalogueGainParameterController : ParameterController<float>
    {
        private static readonly string[] DefaultNames = { "Gain", "Analogue Gain" };

        private readonly GainFunction gainFunction;

        public GroupedFloatAnalogueGainParameterController(FunctionId functionId, AutoSection autoSection)
            : this(functionId, autoSection, DefaultNames)
        {
        }

        public GroupedFloatAnalogueGainParameterController(FunctionId functionId, AutoSection autoSection, string[] names)
            : this(new GainFunction(functionId, autoSection, names))
        {
        }

        private GroupedFloatAnalogueGainParameterController(GainFunction gainFunction)
            : base(gainFunction)
        {
            this.gainFunction = gainFunction;
        }

        /// <summary>The knob takes the range of the gain before it shows the gain's value.</summary>
        public override bool Map(Parameter parameter)
        {
            if (parameter is GainParameter gainParameter)
            {
                gainFunction.SetGroupedMinMax(gainParameter.DecibelRange.Minimum, gainParameter.DecibelRange.Maximum);
            }
            return base.Map(parameter);
        }

        private sealed class GainFunction : RealGenericFunction, IParameterControllerFunction<float>
        {
            private Action<float> updateHardwareHandler;

            public GainFunction(FunctionId functionId, AutoSection autoSection, string[] names)
                : base(new RealValueEventArgs(0), 0, 0)
            {
                SetFunctions(new KnobGenericAssignerFunction(functionId, DisplayAs.dB, names, this),
                             new SnapshotStorageGenericStorage(this, autoSection),
                             new MasterSetsSlavesMasterSlaveGenericGrouping(this));
            }

            ParameterController IParameterControllerFunction.ParameterController { get; set; }

            float IParameterControllerFunction<float>.CurrentValue => (float)CurrentRealValue.RealValue;

            void IParameterControllerFunction<float>.SetValue(float value)
            {
                SetValue(new RealValueEventArgs(value));
            }

            void IParameterControllerFunction<float>.SetUpdateHardwareHandler(Action<float> handler)
            {
                updateHardwareHandler = handler;
            }

            /// <summary>Hands the value now applied to the controller, which requests it of the parameter.</summary>
            protected override void UpdateHardware()
            {
                updateHardwareHandler?.Invoke((float)CurrentRealValue.RealValue);
            }
        }
    }
}
