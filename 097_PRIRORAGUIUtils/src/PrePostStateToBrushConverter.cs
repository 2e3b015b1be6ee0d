/*
 * Maps a bool to one of two brushes taken from application resources: true gives the
 * LedGreenBackgroundBrush resource and false gives LedBackgroundBrush. Both brushes are looked up
 * once when the type is first used and then shared by every binding. Any value that is not a bool
 * is traced as an error and yields UnsetValue, and ConvertBack is refused.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// <para>
    /// Converts a PrePostState value into a Brush.
    /// </para>
    /// </summary>
    public sealed class PrePostStateToBrushConverter : IValueConverter
    {
        #region Construction
        public PrePostStateToBrushConverter()
        {
        }
        #endregion // Construction

        #region Class data

        /// <summary>
        /// Field initialisers run before the static constructor body, but creating the instance
        /// does not touch the brushes, so this order is safe to keep.
        /// </summary>
        private static readonly PrePostStateToBrushConverter s_instance = new PrePostStateToBrushConverter();
        private static readonly SolidColorBrush s_onBrush;
        private static readonly SolidColorBrush s_offBrush;

        /// <summary>
        /// Runs once on first use, so Application.Current and its resources must already exist by
        /// then. If there is no application, the failure is a TypeInitializationException. A
        /// missing key makes TryFindResource return null, and that brush stays null for the rest of
        /// the run.
        /// </summary>
        static PrePostStateToBrushConverter()
        {
           s_onBrush = (SolidColorBrush)Application.Current.TryFindResource("LedGreenBackgroundBrush");
           s_offBrush = (SolidColorBrush)Application.Current.TryFindResource("LedBackgroundBrush");
        }

        #endregion // Class data


        #region Methods - IValueConverter members
        public object Convert(object                               value,
                              Type                                 targetType, 
                              object                               parameter,
                              CultureInfo                          culture)
        {
            if (value is bool isOn)
            {
                // Returns the cached brush objects, so later changes to those resources are not
                // picked up.
                return !isOn ? s_offBrush : s_onBrush;
            }
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "PrePostStateToBrushConverter: Cannot convert a non-bool value");
            // Covers null and any non-bool value.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object                           value, 
                                  Type                             targetType, 
                                  object                           parameter,
                                  CultureInfo                      culture)
        {
            // Logs and returns UnsetValue so the source is never written to.
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "PrePostStateToBrushConverter: ConvertBack not supported");
            return DependencyProperty.UnsetValue;
        }
        #endregion // Methods - IValueConverter members

        #region Properties
        public static PrePostStateToBrushConverter Instance
        {
            get { return s_instance; }
        }
        #endregion // Properties
    }
}
