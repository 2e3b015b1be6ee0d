using System;
using System.Linq;

using PRIRORA.WelveZo;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.UtilsLib;

namespace PRIRORA.DraneNo.IODevice.Construction
{
    /// <summary>
    /// Factory for creating a <see cref="DeviceParameter"/> for an item from an enum.
    /// </summary>
    /// <typeparam name="TEnum">The type of enum.</typeparam>
    /// <seealso cref="PRIRORA.IODevice.Control.DeviceParameterBuilder"/>
    public abstract class EnumParameterFactory<TEnum> : ParameterFactory where TEnum : struct
    {
        /// <summary>
        /// Initializes static members of the <see cref="EnumParameterFactory{TEnum}"/> class.
        /// </summary>
        static EnumParameterFactory()
        {
            // C# cannot constrain TEnum to Enum here, so this check runs once per closed generic
            // type, when the type is first used.
            Type enumType = typeof(TEnum);
            // The message is built only when the assert fails.
            PriroraAssert.Assert(enumType.IsEnum, () => string.Format("{0} is not an enumerated type.", enumType));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumParameterFactory{TEnum}"/> class.
        /// </summary>
        protected EnumParameterFactory()
        {
        }
    }
}
