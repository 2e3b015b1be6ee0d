using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.DraneNo.IODevice.Ownership
{
    /// <summary>
    /// A text parameter holding an owner name.
    /// </summary>
    public sealed class OwnerNameParameter : Parameter<string>
    {
        #region Constructors
        /// <summary>
        /// Registers the type once per AppDomain, before first use, so serializers that use the
        /// known-types list accept it.
        /// </summary>
        static OwnerNameParameter() => Parameter.AddKnownTypes(new Type[] { typeof(OwnerNameParameter) });

        /// <summary>
        /// Constructs the <see cref="OwnerNameParameter"/> object with the specified name and value setter.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="valueSetter">The <see cref="ISetsValue"/> implementing object.</param>
        public OwnerNameParameter(string name, ISetsValue valueSetter) : base(name, valueSetter)
        {
            base.DisplayAs = DisplayAs.Text;
        }
        #endregion
        #region Constructors - Copy

        /// <summary>
        /// Constructs the parameter object with settings from another.
        /// </summary>
        /// <param name="other">The parameter to copy.</param>
        public OwnerNameParameter(Parameter<string> other) : base(other)
        {
        }
        #endregion

        #region Overriden methods
        /// <summary>
        /// Copies through the copy constructor so the clone keeps its type as OwnerNameParameter.
        /// </summary>
        public override object DeepClone()
        {
            return new OwnerNameParameter(this);
        }
        #endregion
    }
}
