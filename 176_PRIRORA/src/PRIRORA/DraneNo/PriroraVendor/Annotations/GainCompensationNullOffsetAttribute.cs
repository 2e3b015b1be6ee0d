using System;

namespace PRIRORA.DraneNo.PriroraVendor.Annotations
{
    /// <summary>
    /// Gives a compensating trim gain parameter id the gain offset at which its compensation is null
    /// (178's CompensatingTrimGainParameterFactory reads it through
    /// <see cref="ISpecifiesGainCompensationNullOffset"/>).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class GainCompensationNullOffsetAttribute : Attribute, ISpecifiesGainCompensationNullOffset
    {
        public GainCompensationNullOffsetAttribute(float defaultNullOffset)
        {
            DefaultNullOffset = defaultNullOffset;
        }

        public float DefaultNullOffset { get; }
    }
}
