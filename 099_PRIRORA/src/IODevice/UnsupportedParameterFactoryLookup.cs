/*
 * Generic lookup base whose ParameterFactories getter throws NotSupportedException, so
 * GetFactoryType throws for any name that parses as a TEnum entry.
 */
using System;
using System.Collections.Generic;

// ReSharper disable CheckNamespace

namespace IODevice
{
    internal abstract class UnsupportedParameterFactoryLookup<TEnum> : PRIRORA.IODevice.Control.ParameterFactoryLookup<TEnum> where TEnum : struct
    {
        protected UnsupportedParameterFactoryLookup()
            : base()
        {
        }

        protected internal override Dictionary<TEnum, Type> ParameterFactories
        {
            get { throw new NotSupportedException(); }
        }
    }
}
