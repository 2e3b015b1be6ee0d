using System;
using System.Globalization;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// The value a DawControlMessage carries. Each kind of control has its own value type; the
    /// protocol handlers check the type they need and trace an error for any other.
    /// </summary>
    public abstract class DawControlValue
    {
    }

    /// <summary>A whole number: a V-Pot or jog delta, a meter level or an LED ring value.</summary>
    public class IntDawControlValue : DawControlValue
    {
        public IntDawControlValue(int value)
        {
            Value = value;
        }

        public int Value { get; }

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>A real number: a fader level in dB.</summary>
    public class DoubleDawControlValue : DawControlValue
    {
        public DoubleDawControlValue(double value)
        {
            Value = value;
        }

        public double Value { get; }

        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>On or off: a touch, a clip or an overload state.</summary>
    public class BoolDawControlValue : DawControlValue
    {
        public static readonly BoolDawControlValue True = new BoolDawControlValue(true);
        public static readonly BoolDawControlValue False = new BoolDawControlValue(false);

        public BoolDawControlValue(bool value)
        {
            Value = value;
        }

        public bool Value { get; }

        public override string ToString() => Value.ToString();
    }

    /// <summary>Text: a channel name, a label, the timecode or the mode display.</summary>
    public class StringDawControlValue : DawControlValue
    {
        public StringDawControlValue(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public override string ToString() => Value;
    }

    /// <summary>A button press or release sent to the DAW.</summary>
    public class SwitchDawControlValue : DawControlValue
    {
        /// <summary>Press is 0: the MCU note-on builder sends action 0 as velocity 127.</summary>
        public enum SwitchAction
        {
            Press = 0,
            Release = 1
        }

        public static readonly SwitchDawControlValue Press = new SwitchDawControlValue(SwitchAction.Press);
        public static readonly SwitchDawControlValue Release = new SwitchDawControlValue(SwitchAction.Release);

        public SwitchDawControlValue(SwitchAction value)
        {
            Value = value;
        }

        public SwitchAction Value { get; }

        public override string ToString() => Value.ToString();
    }

    /// <summary>The state of a button's lamp as the DAW reports it.</summary>
    public class LedDawControlValue : DawControlValue
    {
        public static readonly LedDawControlValue LedOff = new LedDawControlValue(LedStatus.Off);
        public static readonly LedDawControlValue LedOn = new LedDawControlValue(LedStatus.On);
        public static readonly LedDawControlValue LedFlash = new LedDawControlValue(LedStatus.Flash);

        public LedDawControlValue(LedStatus value)
        {
            Value = value;
        }

        public LedStatus Value { get; }

        public override string ToString() => Value.ToString();
    }

    /// <summary>One value of an enumeration, such as a channel's DawAutoMode.</summary>
    public class EnumDawControlValue<TEnum> : DawControlValue where TEnum : struct, IConvertible
    {
        public EnumDawControlValue(TEnum value)
        {
            Value = value;
        }

        public TEnum Value { get; }

        public override string ToString() => Value.ToString();
    }
}
