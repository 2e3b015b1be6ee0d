using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIRORA.WelveZo.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo
{
    /// <summary>
    ///     Provides helpers for determining when a program element was added or deprecated
    /// </summary>
    public static class VersioningExtensions
    {
        /// <summary>
        ///     Determines if this <see cref="Type" /> is present in the provided version
        /// </summary>
        /// <param name="type">Type to check</param>
        /// <param name="version">Version to check</param>
        /// <returns>True (present) or false (not present) , null if no versioned activity is specified for this type</returns>
        /// <exception cref="ArgumentException">Type is improperly versioned</exception>
        public static bool? IsPresentInVersion(this Type type, Version version)
        {
            PriroraAssert.Assert(type != null);
            // Attributes of the type and of every enclosing type are combined, so an outer
            // deprecation applies to nested types as well.
            return new VersionedActionHistory(GetVersionedActionsInternal(type)).ResolveVersion(version);
        }

        /// <summary>
        ///     Determines if this enumeration entry is present in the provided version
        /// </summary>
        /// <typeparam name="TEnum">Enum type</typeparam>
        /// <param name="enumEntry">Enumeration entry to check</param>
        /// <param name="version">Version to check</param>
        /// <returns>True (present) or false (not present)</returns>
        /// <exception cref="ArgumentException">Enumeration entry is improperly versioned</exception>
        public static bool? IsPresentInVersion<TEnum>(this TEnum enumEntry, Version version) where TEnum : struct
        {
            PriroraAssert.Assert(typeof(TEnum).IsEnum);
            // The entry's actions are merged with those of its enum type, so the latest addition
            // and the earliest deprecation across both decide the result.
            return new VersionedActionHistory(enumEntry.GetVersionedActions()).ResolveVersion(version);
        }

        /// <summary>
        ///     Determines if this <see cref="MemberInfo" /> is present in the provided version
        /// </summary>
        /// <param name="memberInfo">Member to check</param>
        /// <param name="version">Version to check</param>
        /// <returns>True (present) or false (not present), null if no versioned activity is specified for this property</returns>
        /// <exception cref="ArgumentException">Property is improperly versioned</exception>
        public static bool? IsPresentInVersion(this MemberInfo memberInfo, Version version)
        {
            PriroraAssert.Assert(memberInfo != null);
            return new VersionedActionHistory(GetVersionedActionsInternal(memberInfo)).ResolveVersion(version);
        }

        /// <summary>
        ///     Gets versioned action histories for each entry in the provided enum type
        /// </summary>
        /// <typeparam name="TEnum">Enum type</typeparam>
        /// <returns>Versioned action histories for each entry in the provided enum type</returns>
        /// <exception cref="ArgumentException">Enumeration entry is improperly versioned</exception>
        public static Dictionary<TEnum, VersionedActionHistory> GetVersionedActionHistories<TEnum>() where TEnum : struct
        {
            PriroraAssert.Assert(typeof(TEnum).IsEnum);
            // The type's actions are read once and shared by every entry instead of being read per
            // entry.
            var typeAttributes = GetVersionedActionsInternal(typeof(TEnum)).ToArray();
            // Enum values sharing a number would produce duplicate keys and make ToDictionary
            // throw ArgumentException; GetField by name also resolves only one of the aliases.
            return Enum.GetValues(typeof(TEnum))
                       .Cast<TEnum>()
                       .ToDictionary(x => x,
                                     x => new VersionedActionHistory(typeAttributes.Concat(
                                                                               typeof(TEnum).GetField(x.ToString())
                                                                                            .GetCustomAttributes(typeof(VersionActionAttribute), false)
                                                                                            .Cast<VersionActionAttribute>())));
        }

        /// <summary>
        ///     Gets versioned actions for the provided enumeration entry
        /// </summary>
        /// <typeparam name="TEnum">Enum type</typeparam>
        /// <param name="enumEntry">Enumeration entry</param>
        /// <returns>Versioned actions for provided entry</returns>
        /// <exception cref="ArgumentException">Enumeration entry is improperly versioned</exception>
        public static IEnumerable<ISpecifiesVersionedAction> GetVersionedActions<TEnum>(this TEnum enumEntry) where TEnum : struct
        {
            PriroraAssert.Assert(typeof(TEnum).IsEnum);
            foreach (var attribute in GetVersionedActionsInternal(typeof(TEnum)))
            {
                yield return attribute;
            }

            // ToString yields the entry name only for a defined, single value; a combined or
            // undefined value gives no matching field, and GetField then returns null.
            foreach (var attribute in typeof(TEnum).GetField(enumEntry.ToString()).GetCustomAttributes(typeof(VersionActionAttribute), false).Cast<VersionActionAttribute>())
            {
                yield return attribute;
            }
        }

        private static IEnumerable<VersionActionAttribute> GetVersionedActionsInternal(Type type)
        {
            PriroraAssert.Assert(type != null);
            // Declaring types are visited first, so outer attributes come before inner ones; the
            // order does not affect the result because the history picks actions by version.
            if (type.IsNested)
            {
                foreach (var attribute in GetVersionedActionsInternal(type.DeclaringType))
                {
                    yield return attribute;
                }
            }

            foreach (var attribute in type.GetAttributes<VersionActionAttribute>(true))
            {
                yield return attribute;
            }
        }

        /// <summary>
        /// Member attributes are combined with those of the declaring type chain, so a deprecated
        /// class hides all of its members.
        /// </summary>
        private static IEnumerable<VersionActionAttribute> GetVersionedActionsInternal(MemberInfo memberInfo)
        {
            PriroraAssert.Assert(memberInfo != null);
            foreach (var attribute in GetVersionedActionsInternal(memberInfo.DeclaringType))
            {
                yield return attribute;
            }

            // This overload of GetCustomAttributes searches inherited attributes, whereas the enum
            // field lookups above pass false.
            foreach (var attribute in memberInfo.GetCustomAttributes(typeof(VersionActionAttribute)).Cast<VersionActionAttribute>())
            {
                yield return attribute;
            }
        }
    }
}
