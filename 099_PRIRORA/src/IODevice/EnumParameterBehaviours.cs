/*
 * For an enum type, maps each entry to the factory and attributes declared on that entry's field,
 * then lets ParameterFactoryRepository swap factories for entries named by a registered lookup.
 * Attributes are read by reflection once per field and cached, so later calls return the same
 * ParameterBehaviours objects, including Factory changes made by earlier overrides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;

// ReSharper disable CheckNamespace
namespace IODevice
{
    internal sealed class EnumParameterBehaviours
    {
        private readonly Dictionary<FieldInfo, ParameterBehaviours> behavioursByField =
            new Dictionary<FieldInfo, ParameterBehaviours>();

        public Dictionary<TEnum, ParameterBehaviours> GetBehavioursByEnumEntry<TEnum>() where TEnum : struct
        {
            Type enumType = typeof(TEnum);
            // Zip pairs the behaviours of the i-th name with the i-th value, relying on GetNames
            // and GetValues sharing one order; two names with the same value make ToDictionary
            // throw ArgumentException on the duplicate key.
            Dictionary<TEnum, ParameterBehaviours> behavioursByEnumEntry =
                Enum.GetNames(enumType)
                    .Select(enumType.GetField)
                    .Select(GetBehaviours)
                    .Zip(Enum.GetValues(enumType).Cast<TEnum>(),
                        (behaviours, value) => new BehaviourValuePair<ParameterBehaviours, TEnum>(behaviours, value))
                    .ToDictionary(x => x.value, x => x.behaviour);
            ParameterFactoryRepository.Instance.ApplyFactoryOverrides(behavioursByEnumEntry);
            return behavioursByEnumEntry;
        }

        private ParameterBehaviours GetBehaviours(FieldInfo field)
        {
            // The lock makes the check-then-fill of the cache one step when called from several
            // threads.
            lock (behavioursByField)
            {
                if (behavioursByField.ContainsKey(field))
                {
                    return behavioursByField[field];
                }

                ParameterBehaviours behaviours = ReadBehaviours(field);
                behavioursByField[field] = behaviours;
                return behaviours;
            }
        }

        private ParameterBehaviours ReadBehaviours(FieldInfo field)
        {
            ParameterFactory factory = null;
            // Only the first FactoryAttribute counts and inherited ones are ignored; with none, or
            // with an unregistered factory type, Factory stays null.
            object[] factoryAttributes = field.GetCustomAttributes(typeof(FactoryAttribute), false);
            if (factoryAttributes.Length != 0)
            {
                FactoryAttribute factoryAttribute = (FactoryAttribute)factoryAttributes[0];
                factory = ParameterFactoryRepository.Instance.GetFactory(factoryAttribute.FactoryType);
            }

            // Every other attribute becomes the list that ParameterFactory.Create scans for
            // ReadOnly, Colour and Snapshotted.
            object[] otherAttributes =
                field.GetCustomAttributes(false).Except(factoryAttributes).ToArray();
            return new ParameterBehaviours { Factory = factory, Behaviours = otherAttributes };
        }
    }

    internal sealed class ParameterBehaviours
    {
        /// <summary>
        /// One shared instance with null Factory and Behaviours, so setting its properties changes
        /// it for every holder.
        /// </summary>
        public static readonly ParameterBehaviours Empty = new ParameterBehaviours();

        public ParameterFactory Factory { get; set; }

        public object[] Behaviours { get; set; }
    }
}
