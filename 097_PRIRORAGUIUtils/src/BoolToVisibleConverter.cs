/*
 * Maps a bool to a WPF Visibility for bindings: true gives Visible and false gives a configurable
 * hidden state, while ConvertBack reads only Visible as true. The public constructor yields a
 * mutable converter that starts at Hidden, and the two static instances are fixed at Hidden and
 * Collapsed. Bad input and refused settings are traced through ConverterTrace.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using PRIRORA.UtilsLib.Platform;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public sealed class BoolToVisibleConverter : IValueConverter
    {
        /// <summary>
        /// Equals the value the public constructor assigns, so a converter created in markup hides
        /// without collapsing unless Invisible is set.
        /// </summary>
        public const Visibility DefaultInvisibility = Visibility.Hidden;

        public BoolToVisibleConverter()
        {
            invisible = Visibility.Hidden;
        }

        /// <summary>
        /// Used only by the two static instances; setting isReadOnly here makes the Invisible
        /// setter refuse every later change to them.
        /// </summary>
        private BoolToVisibleConverter(Visibility invisible)
        {
            this.invisible = invisible;
            isReadOnly = true;
        }

        public static BoolToVisibleConverter HiddenInstance { get; } = new BoolToVisibleConverter(Visibility.Hidden);
        public static BoolToVisibleConverter CollapsedInstance { get; } = new BoolToVisibleConverter(Visibility.Collapsed);

        public Visibility Invisible
        {
            get
            {
                return invisible;
            }

            set
            {
                // Visible is refused because false would then map to the same value as true; the
                // old value stays and an error is traced.
                if (value != Visibility.Visible)
                {
                    if (IsReadOnly == false)
                    {
                        invisible = value;
                    }
                    else
                    {
                        ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                            "BoolToVisibleConverter: Converter instance is read-only");
                    }
                }
                else
                {
                    ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                        "BoolToVisibleConverter: invalid Visibility value");
                }
            }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                // For example, false becomes Collapsed on CollapsedInstance and Hidden on
                // HiddenInstance or a default-constructed converter.
                return (bool)value ? Visibility.Visible : invisible;
            }

            if (ProcessUtil.IsInDesignMode == false)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    String.Format("BoolToVisibleConverter: Cannot convert non-bool value to Visibility. value is {0}", value));
            }

            // UnsetValue makes the binding use its FallbackValue or the property default instead
            // of failing.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Visibility)
            {
                // Hidden and Collapsed both read back as false, so the round trip does not keep
                // which of the two was used.
                return (Visibility)value == Visibility.Visible;
            }

            if (ProcessUtil.IsInDesignMode == false)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    String.Format("BoolToVisibleConverter: Cannot convert back non-Visibility value to bool. value is {0}", value));
            }

            return DependencyProperty.UnsetValue;
        }

        private Visibility invisible;
        private readonly bool isReadOnly;
    }
}
