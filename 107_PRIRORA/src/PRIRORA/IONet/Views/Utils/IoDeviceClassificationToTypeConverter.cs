/*
 * A one-way WPF value converter that maps a device classification string to a display type name
 * through a fixed table. Strings not found in the table are returned unchanged, null stays null,
 * and any non-string value yields DependencyProperty.UnsetValue. ConvertBack always returns
 * UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PRIRORA.IONet.Views.Utils
{
    public class IoDeviceClassificationToTypeConverter : IValueConverter
    {
        /// <summary>
        /// The converter holds no per-instance state, so one shared instance serves every binding.
        /// </summary>
        public static IoDeviceClassificationToTypeConverter Instance { get; } = new IoDeviceClassificationToTypeConverter();

        /// <summary>
        /// Keys must match exactly, using the default case-sensitive comparer. That is why "SB
        /// 16.12 B" and "SB 16.12" can both exist without one matching the other.
        /// </summary>
        private static readonly Dictionary<string, string> s_classificationToTypeMap = new Dictionary<string, string>
        {
            {"8 I/O Dante Stage Box (Compensated)", "Net I/O SB 8.8 (Comp)"},
            {"8 I/O Dante Stage Box", "Net I/O SB 8.8"},
            {"16 In Dante Stage Box (Compensated)", "Net I/O SB i16 (Comp)"},
            {"16 In Dante Stage Box", "Net I/O SB i16"},
            {"SB 16.12 B", "Net I/O SB 16.12 (Comp)"},
            {"SB 16.12", "Net I/O SB 16.12"},
            {"SB 32.24 B", "Net I/O SB 32.24 (Comp)"},
            {"SB 32.24", "Net I/O SB 32.24"},
            {"A16.D16", "Net I/O A16.D16"},
            {"A32", "Net I/O A32"},
            {"D64", "Net I/O D64"},
            {"GPIO32", "Net I/O GPIO32"},
            {"MADI Bridge", "Net I/O MADI Bridge"},
            {"DanteHC", "Dante HC"},
            {"Dante HC SRC", "Dante HC SRC"}
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            var device = value as string;
            if (device == null)
            {
                // UnsetValue tells the binding that no value was produced, so it uses its fallback
                // value.
                return DependencyProperty.UnsetValue;
            }

            // For example, "A32" becomes "Net I/O A32", while an unlisted "A64" is returned as
            // "A64".
            if (s_classificationToTypeMap.ContainsKey(device))
            {
                return s_classificationToTypeMap[device];
            }

            return device;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
