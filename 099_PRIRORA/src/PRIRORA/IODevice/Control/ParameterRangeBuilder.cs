/*
 * Builds a collection of device parameters for an enum type, keyed by each enum member, from
 * per-member behaviours supplied by an EnumParameterBehaviours instance. BuildParameters fills a
 * BuildClosure with the host and a name prefix, then maps every entry of the behaviour dictionary
 * through CreateFromPair, which calls CreateParameter through a stored delegate. Each parameter
 * comes from that member's factory, with a context that names it after the enum type and member.
 */
namespace PRIRORA.IODevice.Control
{
    using PRIRORA.IODevice.Behaviours;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.UtilsLib;
    using global::IODevice;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Automatically formats and instantiates an adjustable <see cref="DeviceParameter"/> for each value of the specified
    /// Enum TEnum type.
    /// </summary>
    public sealed class ParameterRangeBuilder
    {
        /// <summary>
        /// Supplies, through GetBehavioursByEnumEntry, the per-member info that each parameter is built from.
        /// </summary>
        private readonly EnumParameterBehaviours m_profiler = new EnumParameterBehaviours();

        /// <summary>
        /// The private constructor means the only instance comes from Instance, which creates it
        /// lazily on first access.
        /// </summary>
        private ParameterRangeBuilder() { }

        private static readonly Lazy<ParameterRangeBuilder> s_instance
                = new Lazy<ParameterRangeBuilder>(() => new ParameterRangeBuilder());

        public static ParameterRangeBuilder Instance { get { return s_instance.Value; } }

        /// <typeparam name="TEnum">The Enum type to key each formatted parameter against.</typeparam>
        public EnumeratedParametersCollection<TEnum> BuildParameters<TEnum>(IHostsDeviceParameters host)
            where TEnum : struct
        {
            BuildClosure<TEnum> closure = new BuildClosure<TEnum>();
            closure.host = host;
            PriroraAssert.Assert(closure.host != null);

            if (m_profiler == null)
            {
                throw new InvalidOperationException("Parameter profiler is unavailable");
            }

            var enumType = typeof(TEnum);

            PriroraAssert.Assert(enumType.IsEnum);

            // Type.ToString gives the full type name, so member Gain of Ns.Levels yields the name
            // Ns.Levels.Gain.
            closure.namePrefix = enumType + ".";
            // This must be set before the dictionary is built, because CreateFromPair calls it for
            // every entry.
            closure.parameterCreator = closure.CreateParameter;

            return new EnumeratedParametersCollection<TEnum>(m_profiler.GetBehavioursByEnumEntry<TEnum>()
                                          .ToDictionary(x => x.Key,
                                            closure.CreateFromPair));
        }

         sealed class BuildClosure<T0> where T0 : struct
        {
            public IHostsDeviceParameters host;

            public Func<T0, ParameterBehaviours, DeviceParameter> parameterCreator;

            public string namePrefix;

            public DeviceParameter CreateParameter(T0 key, ParameterBehaviours info)
            {
                // A member without a factory still gets a dictionary entry, with a null value.
                if (info.Factory == null)
                {
                    return null;
                }

                // The behaviours array is cloned so each factory call receives its own shallow
                // copy.
                return info.Factory.Create(new ParameterContext
                {
                    Host = this.host,
                    Name = this.namePrefix + key.ToString()
                }, (object[])info.Behaviours.Clone());
            }

            public DeviceParameter CreateFromPair(KeyValuePair<T0, ParameterBehaviours> pair)
            {
                return parameterCreator(pair.Key, pair.Value);
            }
        }
    }
}
