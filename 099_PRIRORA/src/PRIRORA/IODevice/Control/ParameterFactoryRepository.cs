/*
 * A single process-wide instance, created through Lazy on the first Instance access, holds
 * registered factories keyed by their concrete runtime type and lookups keyed by the enum type
 * they cover. EnumParameterBehaviours resolves FactoryAttribute types through GetFactory and then
 * calls ApplyFactoryOverrides, so a registered lookup decides the final factory for the entries it
 * names.
 */
using System;
using System.Collections.Generic;
using IODevice;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Control
{
    public sealed class ParameterFactoryRepository
    {
        private static readonly Lazy<ParameterFactoryRepository> instance =
            new Lazy<ParameterFactoryRepository>(() => new ParameterFactoryRepository());

        private readonly Dictionary<Type, ParameterFactory> factoriesByType;
        private readonly Dictionary<Type, ParameterFactoryLookup> lookupsByEnumType;

        private ParameterFactoryRepository()
        {
            factoriesByType = new Dictionary<Type, ParameterFactory>();
            lookupsByEnumType = new Dictionary<Type, ParameterFactoryLookup>();
        }

        public static ParameterFactoryRepository Instance
        {
            get { return instance.Value; }
        }

        public void RegisterParameterFactory(ParameterFactory parameterFactory)
        {
            PriroraAssert.Assert(parameterFactory != null);
            // Dictionary.Add throws ArgumentException if a factory of the same concrete type is
            // already registered, so each factory class can be registered once.
            factoriesByType.Add(parameterFactory.GetType(), parameterFactory);
        }

        public void RegisterParameterFactories(params ParameterFactory[] parameterFactories)
        {
            parameterFactories.ForEach(RegisterParameterFactory);
        }

        public void RegisterParameterFactoryLookup(ParameterFactoryLookup parameterFactoryLookup)
        {
            PriroraAssert.Assert(parameterFactoryLookup != null);
            // Only one lookup is allowed per enum type; a second lookup for the same enum throws
            // ArgumentException.
            lookupsByEnumType.Add(parameterFactoryLookup.EnumType, parameterFactoryLookup);
        }

        public void RegisterParameterFactoryLookups(params ParameterFactoryLookup[] parameterFactoryLookups)
        {
            parameterFactoryLookups.ForEach(RegisterParameterFactoryLookup);
        }

        internal ParameterFactory GetFactory(Type factoryType)
        {
            ParameterFactory factory;
            if (!factoriesByType.TryGetValue(factoryType, out factory))
            {
                // An unregistered type returns null rather than throwing, leaving the decision to
                // the caller.
                return null;
            }

            return factory;
        }

        internal void ApplyFactoryOverrides<TEnum>(Dictionary<TEnum, ParameterBehaviours> behavioursByEnumEntry)
        {
            ParameterFactoryLookup lookup;
            if (!lookupsByEnumType.TryGetValue(typeof(TEnum), out lookup))
            {
                return;
            }

            // The loop can run while the dictionary is being enumerated because it only changes
            // the Factory property on each value object and never changes the dictionary itself.
            foreach (KeyValuePair<TEnum, ParameterBehaviours> entry in
                behavioursByEnumEntry)
            {
                // Entry Gain becomes the string "Gain", which the lookup parses back. A type the
                // lookup names but that was never registered sets Factory to null, replacing the
                // factory the attribute supplied.
                Type factoryType = lookup.GetFactoryType(entry.Key.ToString());
                if (factoryType != null)
                {
                    entry.Value.Factory = GetFactory(factoryType);
                }
            }
        }
    }
}
