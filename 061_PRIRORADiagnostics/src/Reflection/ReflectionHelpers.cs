/*
 * Reads the public static properties of a type by reflection and renders them as a two-column
 * name/value table, using each pair's abbreviated DisplayValue for the value column.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PRIRORA.CmdInterp.OutputFormatting;

namespace PRIRORA.Diagnostics.Reflection {
    public static class ReflectionHelpers {
        /// <summary>
        /// Select is lazy, so each getter runs (with a null target, as the properties are static)
        /// only when the sequence is enumerated.
        /// </summary>
        public static IEnumerable<PropertyNameValuePair> GetValuesOfPublicStaticProperties(System.Type type)
            => type.GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(p => new PropertyNameValuePair { Name = p.Name, Value = p.GetValue(null) });

        public static string TabulatePropertyValues(IEnumerable<PropertyNameValuePair> properties) {
            using (var tabulator = new Tabulator<PropertyNameValuePair>(
                new ColumnDefinition<PropertyNameValuePair>(
                    "name", p => p.Name),
                new ColumnDefinition<PropertyNameValuePair>(
                    "value", p => p.DisplayValue)))
                return tabulator.Tabulate(properties, false);
        }
    }
    }
