/*
 * Holds a property name and value, and turns the value into short one-line display text:
 * collections are joined, other values use ToString.
 */
using System.Collections;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.Diagnostics.Reflection {
    public sealed class PropertyNameValuePair {
        public PropertyNameValuePair() { }

        public string Name { get; set; }

        public object Value { get; set; }

        internal object DisplayValue {
            get {
                var value = Value;
                // A null Value stays null instead of becoming text.
                return value == null ? null : Abbreviate(ToDisplayString(value));
            }
        }

        private static string ToDisplayString(object value) {
            return value is ICollection collection
                ? collection.AsString(false, false, ",")
                : value.ToString();
        }

        private static object Abbreviate(string value) {
            var lines = value.Split('\n');
            // Only multi-line text is cut: "ab\r\ncd" splits into "ab\r" and "cd", TakeWhile drops
            // the "\r", giving "ab...".
            return lines.Length == 1
                ? value
                : new string(lines[0].TakeWhile(c => c != '\n' && c != '\r').ToArray()) + "...";
        }
    }
    }
