/*
 * Builds and refines AssignerScope values from attributes on an object's type and from the values
 * of its specially marked properties. GenerateScope makes a new scope and requires a regularity
 * attribute, using zero or empty for an absent regular value, index or prefix. ModifyScope starts
 * from a parent scope and overrides only the parts the object supplies, appending any name prefix.
 * The attribute classes below carry this metadata: a type-level regularity and name prefix, and
 * property-level markers for the regular and index values.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Reflection;

namespace PRIRORA.UIFramework.Assigner.Annotations
{
    public static class Extensions
    {
        /// <summary>
        /// Throws InvalidOperationException when the object's type has no ScopeRegularityAttribute,
        /// because regularity is the one part with no default.
        /// </summary>
        public static AssignerScope GenerateScope(this object obj)
        {
            PriroraAssert.Assert(obj != null);

            var regularityAttribute = obj.GetAttribute<ScopeRegularityAttribute>(false);
            if (regularityAttribute == null)
            {
                throw new InvalidOperationException("Element generating scope must define a regularity");
            }

            // Reads an int from the property tagged with the matching marker attribute; when the
            // result is null, the scope falls back to 0.
            var regular = obj.GetPropertyValue<ScopeRegularSpecifierPropertyAttribute, int>();
            var index = obj.GetPropertyValue<ScopeIndexSpecifierPropertyAttribute, int>();
            var namePrefix = obj.GetAttribute<ScopeNamePrefixAttribute>(false);

            return new AssignerScope
            {
                Regularity = regularityAttribute.Value,
                Regular = regular?.Value ?? 0,
                Index = index?.Value ?? 0,
                NamePrefix = namePrefix?.Value ?? string.Empty
            };
        }

        public static AssignerScope ModifyScope(this object obj, AssignerScope scope)
        {
            PriroraAssert.Assert(obj != null, "obj != null");
            PriroraAssert.Assert(scope != null, "scope != null");

            // Changes go to a new scope built from the parent, not to the scope argument itself.
            var newScope = new AssignerScope(scope);

            var regularityAttribute = obj.GetAttribute<ScopeRegularityAttribute>(false);
            if (regularityAttribute != null)
            {
                newScope.Regularity = regularityAttribute.Value;
            }

            var regular = obj.GetPropertyValue<ScopeRegularSpecifierPropertyAttribute, int>();
            if (regular != null)
            {
                newScope.Regular = regular.Value;
            }

            var index = obj.GetPropertyValue<ScopeIndexSpecifierPropertyAttribute, int>();
            if (index != null)
            {
                newScope.Index = index.Value;
            }

            var namePrefix = obj.GetAttribute<ScopeNamePrefixAttribute>(false);
            if (namePrefix != null)
            {
                // Prefixes build up through nesting: a parent prefix "Ch" and this type's "Eq"
                // give "ChEq", while regularity, regular and index are replaced outright.
                newScope.NamePrefix += namePrefix.Value;
            }

            return newScope;
        }
    }


    // Other metadata
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ScopeIndexSpecifierPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public class ScopeNamePrefixAttribute : Attribute
    {
        private readonly string m_value;

        public ScopeNamePrefixAttribute(string value)
        {
            m_value = value;
        }

        public string Value => m_value;
    }

    // Scope metadata
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public class ScopeRegularityAttribute : Attribute
    {
        private readonly AssignerRegularity m_value;

        public ScopeRegularityAttribute(AssignerRegularity value)
        {
            m_value = value;
        }

        public AssignerRegularity Value => m_value;
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ScopeRegularSpecifierPropertyAttribute : Attribute
    {
    }
}
