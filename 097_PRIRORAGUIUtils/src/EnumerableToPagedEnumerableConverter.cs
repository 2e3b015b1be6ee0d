/*
 * Splits a bound sequence into consecutive pages whose size comes from the converter parameter,
 * for binding to a list of pages. Convert checks the value and the page size returned by
 * GetPageSize, then copies the items into a list and slices it. Conversion back is not supported.
 * A shared Instance is provided, and the converter keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using System.Windows;
using GUIUtils;

namespace PRIRORA.GUIUtils
{
    public class EnumerableToPagedEnumerableConverter : IValueConverter
    {
        public static EnumerableToPagedEnumerableConverter Instance { get; } = new EnumerableToPagedEnumerableConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return DependencyProperty.UnsetValue;
            }
            // Covariance lets sequences of reference types through, such as a list of strings. A
            // sequence of a value type like int is not an IEnumerable<object> and is rejected
            // here.
            var enumerableValue = value as IEnumerable<object>;
            if (enumerableValue == null)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "{0}: conversion requires an enumerable value argument", typeof(EnumerableToPagedEnumerableConverter));
                return DependencyProperty.UnsetValue;
            }

            var count = GetPageSize(parameter);
            // A missing, unparsable, zero or negative size all arrive here as a value below 1 and
            // return UnsetValue.
            if (count <= 0)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumerableToPagedEnumerableConverter: Page size must be greater than 0");
                return DependencyProperty.UnsetValue;
            }

            // For example, 10 items with a page size of 4 give 2 full pages and a remainder of 2,
            // so the pages hold items 0–3, 4–7 and 8–9. An empty source gives an empty list of
            // pages.
            var asList = enumerableValue.ToList();
            var completeChunks = asList.Count / count;
            var chunkRemainder = asList.Count % count;

            var pagedList = new List<IEnumerable<object>>();
            for (int i = 0; i < completeChunks; i++)
            {
                // Each page is copied into its own list, so later changes to the source do not
                // alter pages already produced.
                pagedList.Add(asList.Skip(i * count).Take(count).ToList());
            }
            if (chunkRemainder > 0)
            {
                pagedList.Add(asList.Skip(completeChunks * count).Take(chunkRemainder).ToList());
            }
            return pagedList;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "{0}: convert-back is not supported", typeof(EnumerableToPagedEnumerableConverter));
            return DependencyProperty.UnsetValue;
        }

        private int GetPageSize(object parameter)
        {
            int pageSize = 0;
            if (parameter == null)
            {
                ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumerableToPagedEnumerableConverter: Page size must be specified in parameter");
                return 0;
            }
            var parameterAsString = parameter as string;
            if (parameterAsString != null)
            {
                // A failed parse leaves pageSize at 0, which Convert then rejects.
                if (!int.TryParse(parameterAsString, out pageSize))
                {
                    ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumerableToPagedEnumerableConverter: Parameter must specify the page size. \"" + parameter + "\" cannot be cast to int");
                }
            }
            else
            {
                try
                {
                    // This is an unboxing cast, so only a boxed int succeeds; a boxed long or
                    // double is caught below and yields 0.
                    pageSize = (int)parameter;
                }
                catch (InvalidCastException)
                {
                    ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumerableToPagedEnumerableConverter: Parameter must specify the page size as a value that can be cast to int");
                }
            }
            return pageSize;
        }
    }
}
