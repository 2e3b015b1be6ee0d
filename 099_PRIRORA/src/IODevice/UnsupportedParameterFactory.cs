/*
 * Abstract bases that meet the ParameterFactory and ParameterFactoryLookup contracts with members
 * that throw NotSupportedException whenever they are used.
 */
using System;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;

// ReSharper disable once CheckNamespace
namespace IODevice
{
    internal abstract class UnsupportedParameterFactory : PRIRORA.IODevice.Control.ParameterFactory
    {
        protected UnsupportedParameterFactory()
        {
        }

        protected override DeviceParameter Build(ParameterContext context, object[] behaviours)
        {
            throw new NotSupportedException();
        }
    }

    internal abstract class UnsupportedParameterFactoryLookup : PRIRORA.IODevice.Control.ParameterFactoryLookup
    {
        protected UnsupportedParameterFactoryLookup()
        {
        }

        /// <summary>
        /// Because the repository reads EnumType while registering a lookup, registering a subclass
        /// of this throws at registration time.
        /// </summary>
        internal override Type EnumType
        {
            get { throw new NotSupportedException(); }
        }

        internal override Type GetFactoryType(string enumEntryName)
        {
            throw new NotSupportedException();
        }
    }
}
