using System;

namespace PRIRORA.IONet.Parameters
{
    /// <summary>
    /// The kind of thing whose parameters a parameter belongs to.
    /// </summary>
    public enum Families
    {
        None,
        Device,
    }

    /// <summary>
    /// A named value published on the network for a domain.
    /// </summary>
    public abstract class Parameter
    {
        protected Parameter(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Families Family { get; set; }
    }

    /// <summary>
    /// A network parameter of type <typeparamref name="T"/> that mirrors the value held by its
    /// <see cref="ISetsValue"/> (e.g. a device's own parameter) and hands set requests to it.
    /// </summary>
    public class Parameter<T> : Parameter
    {
        /// <summary>
        /// Where the parameter's value is held and set.
        /// </summary>
        public interface ISetsValue
        {
            T FormattedValue { get; }
            bool RequestSet(T value);
            event EventHandler<ParameterValueUpdatedEventArgs<T>> ValueUpdated;
        }

        private readonly ISetsValue valueSetter;

        public Parameter(string name, ISetsValue valueSetter)
            : base(name)
        {
            this.valueSetter = valueSetter ?? throw new ArgumentNullException(nameof(valueSetter));
            valueSetter.ValueUpdated += (sender, e) => ValueUpdated?.Invoke(this, e);
        }

        public T Value => valueSetter.FormattedValue;

        /// <summary>
        /// Asks the value's holder to take <paramref name="value"/>; false if it refuses.
        /// </summary>
        public bool RequestSet(T value) => valueSetter.RequestSet(value);

        public event EventHandler<ParameterValueUpdatedEventArgs<T>> ValueUpdated;
    }

    public class BoolParameter : Parameter<bool>
    {
        public BoolParameter(string name, ISetsValue valueSetter) : base(name, valueSetter) { }
    }

    public class EnumParameter<TEnum> : Parameter<TEnum> where TEnum : struct
    {
        public EnumParameter(string name, ISetsValue valueSetter) : base(name, valueSetter) { }
    }
}
