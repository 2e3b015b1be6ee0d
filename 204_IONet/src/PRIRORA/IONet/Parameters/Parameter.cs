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
        /// <summary>A Dante device's own parameters (135's MP8R driver).</summary>
        Dante,
        /// <summary>A wireless receiver's own parameters (154's DeviceDriver).</summary>
        HAL,
        /// <summary>
        /// The family shown where no one family stands (039's I/O parameters family function: a
        /// master whose slaves' families differ, a connected slave).
        /// </summary>
        Vector,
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

        /// <summary>
        /// How a client shows the value (e.g. <see cref="PRIRORA.NetworkTypes.DisplayAs.Text"/> for an owner name).
        /// </summary>
        public PRIRORA.NetworkTypes.DisplayAs DisplayAs { get; set; }

        private readonly System.Collections.Generic.List<IMapsToParameter> mappedObjects = new System.Collections.Generic.List<IMapsToParameter>();

        /// <summary>What is mapped to this parameter now (its controllers), in the order they were mapped.</summary>
        public IMapsToParameter[] MappedObjects
        {
            get { lock (mappedObjects) { return mappedObjects.ToArray(); } }
        }

        /// <summary>Called by <paramref name="mapper"/> as it maps to this parameter or leaves it.</summary>
        internal void SetMapped(IMapsToParameter mapper, bool isMapped)
        {
            lock (mappedObjects)
            {
                mappedObjects.Remove(mapper);
                if (isMapped)
                    mappedObjects.Add(mapper);
            }
        }

        private static readonly System.Collections.Generic.HashSet<Type> knownTypes = new System.Collections.Generic.HashSet<Type>();

        /// <summary>
        /// Registers parameter types that a serializer of parameters must accept besides the ones
        /// it is given; repeats are ignored.
        /// </summary>
        public static void AddKnownTypes(params Type[] types)
        {
            lock (knownTypes)
            {
                foreach (var type in types)
                    knownTypes.Add(type);
            }
        }

        /// <summary>The parameter types registered through <see cref="AddKnownTypes"/>.</summary>
        public static Type[] KnownTypes
        {
            get { lock (knownTypes) { return new System.Collections.Generic.List<Type>(knownTypes).ToArray(); } }
        }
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

        /// <summary>
        /// A copy of <paramref name="other"/>: the same name, family, display and value holder.
        /// </summary>
        protected Parameter(Parameter<T> other)
            : this(other.Name, other.valueSetter)
        {
            Family = other.Family;
            DisplayAs = other.DisplayAs;
        }

        /// <summary>
        /// A copy of this parameter of the same type; subclasses return their own copies.
        /// </summary>
        public virtual object DeepClone() => new Parameter<T>(this);

        public T Value => valueSetter.FormattedValue;

        /// <summary>The value, as an object.</summary>
        public object ValueAsObject => Value;

        /// <summary>
        /// Whether the value's holder is enabled; a holder that has no enabled state always is.
        /// </summary>
        public bool IsEnabled => !(valueSetter is IHasEnabledState enabledState) || enabledState.IsEnabled;

        /// <summary>
        /// Gives the value; false while the parameter is disabled (the value is then not to be used).
        /// </summary>
        public bool GetValue(out T value)
        {
            value = Value;
            return IsEnabled;
        }

        private EventHandler isEnabledChanged;

        /// <summary>Raised, by this parameter, when its holder is enabled or disabled.</summary>
        public event EventHandler IsEnabledChanged
        {
            add
            {
                lock (this)
                {
                    if (isEnabledChanged == null && valueSetter is IHasEnabledState enabledState)
                        enabledState.IsEnabledChanged += OnHolderIsEnabledChanged;
                    isEnabledChanged += value;
                }
            }
            remove
            {
                lock (this)
                {
                    isEnabledChanged -= value;
                    if (isEnabledChanged == null && valueSetter is IHasEnabledState enabledState)
                        enabledState.IsEnabledChanged -= OnHolderIsEnabledChanged;
                }
            }
        }

        private void OnHolderIsEnabledChanged(object sender, EventArgs e) => isEnabledChanged?.Invoke(this, e);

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
