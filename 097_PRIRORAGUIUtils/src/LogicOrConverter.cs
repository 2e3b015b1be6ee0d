/*
 * Multi-binding converter that returns true when any bound value is a boolean true. Entries that
 * are not bool, such as UnsetValue from an unresolved binding or null, are skipped rather than
 * treated as errors. ConvertBack is refused.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// <para>
    /// Converts a set of boolean values into a single boolean value via a logic OR across them.
    /// </para>
    /// </summary>
    public sealed class LogicOrConverter : IMultiValueConverter
    {
        #region Construction

        /// <summary>
        /// Public so XAML can create its own instance; Instance offers a shared one.
        /// </summary>
        public LogicOrConverter()
        {
        }
        #endregion // Construction

        #region Methods - IMultiValueConverter members
        public object Convert(object[]                             values,
                              Type                                 targetType, 
                              object                               parameter,
                              CultureInfo                          culture)
        {
            // Return true if any value is true (only if there is a value).
            bool result = false;
            // A null array gives false.
            if (values != null)
            {
                // OfType keeps only the bool entries, for example {false, UnsetValue, true} gives
                // true, {UnsetValue, UnsetValue} gives false, and an empty array gives false.
                if (values.OfType<bool>().Any(flag => flag.Equals(true)))
                {
                    result = true;
                }
            }

            return result;
        }

        public object[] ConvertBack(object                         value, 
                                  Type[]                           targetTypes, 
                                  object                           parameter,
                                  CultureInfo                      culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LogicOrConverter: ConvertBack not supported");
            // Returns null instead of throwing, so nothing is pushed back to the sources.
            return null;
        }
        #endregion // Methods - IMultiValueConverter members

        #region Properties
        /// <summary>
        /// Initialised once when the type is first used and shared by every reference.
        /// </summary>
        public static LogicOrConverter Instance { get; } = new LogicOrConverter();
        #endregion // Properties
    }
}
