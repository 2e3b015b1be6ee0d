/*
 * Maps enum entry names to ParameterFactory types. The non-generic base lets the repository store
 * lookups for different enums together under EnumType, and the generic class seals both members,
 * so subclasses only supply ParameterFactories.
 */
using System;
using System.Collections.Generic;

namespace PRIRORA.IODevice.Control
{
    /// <summary>
    /// This contains, for a particular enumerising type EnumType,
    /// a set of Factories, keyed by EnumType
    /// Plugins use this to override base behaviours
    /// </summary>
    public abstract class ParameterFactoryLookup
    {
        protected ParameterFactoryLookup()
        {
        }

        internal abstract Type EnumType { get; }

        internal abstract Type GetFactoryType(string enumEntryName);
    }

    public abstract class ParameterFactoryLookup<TParameterEnum> : ParameterFactoryLookup where TParameterEnum : struct
    {
        protected ParameterFactoryLookup()
        {
        }

        internal sealed override Type EnumType
        {
            get { return typeof(TParameterEnum); }
        }

        internal sealed override Type GetFactoryType(string enumEntryName)
        {
            TParameterEnum enumEntry;
            Type factoryType;
            // The match ignores case, so "gain" finds an entry named Gain, and numeric strings
            // parse as well; an unparsable name or an entry missing from ParameterFactories gives
            // null, which the repository treats as no override.
            if (!Enum.TryParse(enumEntryName, true, out enumEntry) ||
                !ParameterFactories.TryGetValue(enumEntry, out factoryType))
            {
                return null;
            }

            return factoryType;
        }

        protected internal abstract Dictionary<TParameterEnum, Type> ParameterFactories { get; }
    }
}
