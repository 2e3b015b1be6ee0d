/*
 * Reads only the Count of the bound value, first through the generic ICollection<object> interface
 * and then through the non-generic ICollection. Null or anything else is traced and returns
 * UnsetValue, and the reverse direction is always refused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Converts an ICollection content to a boolean.
    /// True if the collection is empty.
    /// False if the collection contains at least one item.
    /// </summary>
    public sealed class EmptyCollectionToBoolConverter : IValueConverter
    {
        public EmptyCollectionToBoolConverter() { }

        private static readonly EmptyCollectionToBoolConverter s_instance = new EmptyCollectionToBoolConverter();
        public static EmptyCollectionToBoolConverter Instance
        {
            get { return s_instance; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                    "EmptyCollectionToBoolConverter.Convert: value must be non-null");
                return DependencyProperty.UnsetValue;
            }

            // Generic interfaces are invariant, so a List<string> fails this cast and is counted
            // through the non-generic path instead.
            var collection = value as ICollection<object>;
            if (collection != null)
            {
                return (collection.Count == 0);
            }

            // Arrays and List<T> implement ICollection; a type that implements only ICollection<T>
            // for a T other than object reaches neither branch.
            var nonGenericCollection = value as ICollection;
            if (nonGenericCollection != null)
            {
                return (nonGenericCollection.Count == 0);
            }

            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "EmptyCollectionToBoolConverter.Convert: Unsupported type");
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No collection can be rebuilt from a bool, so every call traces an error and returns
            // UnsetValue.
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0,
                "EmptyCollectionToBoolConverter.ConvertBack: Unsupported");
            return DependencyProperty.UnsetValue;
        }
    }
}
