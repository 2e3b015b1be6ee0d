/*
 * Turns each value of a multi-binding into a bool and returns them all as an object[] in the same
 * order, not as one combined value. A bool is kept as it is, and a Visibility becomes true only
 * when it is Visible. Any other kind of value makes the whole result UnsetValue, with an error
 * trace unless that value is itself UnsetValue. ConvertBack is refused, and a shared instance is
 * exposed through Instance.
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
    /// Converts a set of Visibility or Boolean values to Booleans.
    /// Visibility.Visible results in true.  Any other Visibility results in false.
    /// </para>
    /// </summary>
    public sealed class MultiVisibleToMultiBoolConverter : IMultiValueConverter
    {
        #region Construction

        public MultiVisibleToMultiBoolConverter()
        {
        }
        #endregion // Construction

        #region Class data

        /// <summary>
        /// Shared instance returned by Instance.
        /// </summary>
        private static readonly MultiVisibleToMultiBoolConverter s_instance = new MultiVisibleToMultiBoolConverter();

        #endregion // Class data


        #region Methods - IMultiValueConverter members
        public object Convert(object[]                             value,
                              Type                                 targetType, 
                              object                               parameter,
                              CultureInfo                          culture)
        {
            // For a one-dimensional array GetLength(0) equals Length; a null array throws
            // NullReferenceException here.
            int count = value.GetLength(0);
            // The output has one slot per input in the same order, so an empty input gives an
            // empty array.
            object[] convertedValue = new object[count];

            for (int i = 0; i < count; ++i)
            {
                // Hidden and Collapsed both give false, so {Visible, true, Collapsed} gives {true,
                // true, false}.
                object element = value[i];
                if (element is bool)
                    convertedValue[i] = (bool) element;
                else if (element is Visibility)
                    convertedValue[i] = ((Visibility)value[i] == Visibility.Visible);
                else if (element == DependencyProperty.UnsetValue)
                {
                    // One unresolved binding makes the whole result UnsetValue rather than a
                    // partial array, and nothing is logged.
                    return DependencyProperty.UnsetValue;
                }
                else
                {
                    // Null and any type other than bool or Visibility stop the conversion; a
                    // string at index 2 logs "value[2] should be a bool or Visibility".
                    global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "MultiVisibleToMultiBoolConverter: value[{0}] should be a bool or Visibility", i);
                    return DependencyProperty.UnsetValue;
                }
            }
            // The result is an object[] whose elements are boxed bools.
            return convertedValue;
        }

        public object[] ConvertBack(object                           value,
                                     Type[]                         targetType,
                                     object                          parameter,
                                     CultureInfo                     culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "MultiVisibleToMultiBoolConverter: ConvertBack not supported");
            // Returns null instead of throwing, so no value is pushed back.
            return null;
        }
        #endregion // Methods - IMultiValueConverter members

        #region Properties
        public static MultiVisibleToMultiBoolConverter Instance
        {
            get { return s_instance; }
        }
        #endregion // Properties
    }
}
