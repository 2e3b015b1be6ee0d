namespace PRIRORA.IODevice.Behaviours
{
    using Parameter;
    using IONet.Parameters;
    using System;

    /// <summary>
    /// Implements a left-over ISerialisable-esque style design pattern to provide the <see cref="DeviceParameterFactory"/> with
    /// domain-knowledge about valid decibel ranges for a given <see cref="DeviceParameter"/>.
    /// 
    /// <example>
    ///     <code>
    ///         // Shows an example definition of an adjustable parameter
    ///         [Default(-10.0f)]
    ///         [GainRange]
    ///         public DeviceParameter Gain { get; }
    ///     </code>
    /// </example>
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public abstract class DecibelRangeAttribute : Attribute
    {
        /// <summary>
        /// Each subclass returns the valid decibel range for the parameter it decorates.
        /// </summary>
        public abstract DecibelRange BuildRange();

        /// <summary>
        /// Null means this range supplies no starting value.
        /// </summary>
        public virtual float? InitialValue { get { return null; } }
    }
}
