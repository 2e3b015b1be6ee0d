using System;

namespace PRIRORA.IONet.Parameters
{
    // The network parameter types that devices' parameters publish (178's device parameters build
    // them in BuildNetParameter).

    public class IntParameter : Parameter<int>
    {
        public IntParameter(string name, ISetsValue valueSetter) : base(name, valueSetter) { }
    }

    public class StringParameter : Parameter<string>
    {
        public StringParameter(string name, ISetsValue valueSetter) : base(name, valueSetter) { }
    }

    /// <summary>A momentary action: setting it true fires it.</summary>
    public class PulseParameter : Parameter<bool>
    {
        public PulseParameter(string name, ISetsValue valueSetter) : base(name, valueSetter) { }
    }

    /// <summary>A switch that may also be held on momentarily.</summary>
    public class SwitchWithMomentaryParameter : BoolParameter
    {
        public SwitchWithMomentaryParameter(string name, ISetsValue valueSetter) : base(name, valueSetter) { }
    }

    /// <summary>The slot of the meter that shows a channel's level.</summary>
    public class MeterSlotParameter : Parameter<int>
    {
        public MeterSlotParameter(string name, ISetsValue valueSetter) : base(name, valueSetter) { }
    }

    /// <summary>A gain, in decibels, within its <see cref="DecibelRange"/>.</summary>
    public abstract class GainParameter : Parameter<float>
    {
        protected GainParameter(string name, ISetsValue parameterSetsValue, DecibelRange decibelRange)
            : base(name, parameterSetsValue)
        {
            DecibelRange = decibelRange;
        }

        public DecibelRange DecibelRange { get; }
    }

    public class FloatGainParameter : GainParameter
    {
        public FloatGainParameter(string name, ISetsValue parameterSetsValue, DecibelRange decibelRange)
            : base(name, parameterSetsValue, decibelRange) { }
    }

    /// <summary>A gain that a device compensates (e.g. a mic gain offset by its trim).</summary>
    public class FloatCompensatedGainParameter : FloatGainParameter
    {
        public FloatCompensatedGainParameter(string name, ISetsValue parameterSetsValue, DecibelRange decibelRange)
            : base(name, parameterSetsValue, decibelRange) { }
    }

    /// <summary>A trim gain that compensates another gain; at <see cref="DefaultNullOffset"/> it compensates nothing.</summary>
    public class FloatCompensatingTrimGainParameter : FloatGainParameter
    {
        public FloatCompensatingTrimGainParameter(string name, ISetsValue parameterSetsValue, DecibelRange decibelRange, float defaultNullOffset)
            : base(name, parameterSetsValue, decibelRange)
        {
            DefaultNullOffset = defaultNullOffset;
        }

        public float DefaultNullOffset { get; }
    }
}
