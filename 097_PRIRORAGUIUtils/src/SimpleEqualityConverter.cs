/*
 * Returns true when the bound value equals the converter parameter according to the value's own
 * Equals, and false otherwise. A null value matches only a null parameter. The conversion is
 * one-way.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// <para>
    /// Return true if a value is the same as the parameter passed, otherwise false.
    /// </para>
    /// </summary>
    public sealed class SimpleEqualityConverter : IValueConverter
    {
        #region Construction

        public SimpleEqualityConverter()
        {
        }
        #endregion // Construction

        #region Methods - IValueConverter members
        public object Convert(object                               value,
                              Type                                 targetType,
                              object                               parameter,
                              CultureInfo                          culture)
        {
            // Null against null gives true; null against any non-null parameter gives false, so
            // Equals is never called on null.
            if (value == null)
            {
                return parameter == null;
            }
            // Types must match: a literal ConverterParameter in XAML arrives as a string, so an
            // int 3 compared with "3" gives false because Int32.Equals needs an Int32.
            return value.Equals(parameter);
        }

        public object ConvertBack(object                           value,
                                  Type                             targetTypes,
                                  object                           parameter,
                                  CultureInfo                      culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "SimpleEqualityConverter: ConvertBack not supported");
            // Logs and returns UnsetValue, so no value is written back.
            return DependencyProperty.UnsetValue;
        }
        #endregion // Methods - IValueConverter members

        #region Properties
        /// <summary>
        /// Initialised once and shared; the public constructor still allows separate instances.
        /// </summary>
        public static SimpleEqualityConverter Instance { get; } = new SimpleEqualityConverter();
        #endregion // Properties
    }
}
