using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// <para>
    /// Converts a set of boolean values into a single boolean value via a logic AND-NOT across them.
    /// </para>
    /// </summary>
    public sealed class LogicANotBConverter : IMultiValueConverter
    {
        #region Construction
        public LogicANotBConverter()
        {
        }
        #endregion // Construction

        #region Class data

        private static readonly LogicANotBConverter s_instance = new LogicANotBConverter();

        #endregion // Class data


        #region Methods - IMultiValueConverter members
        public object Convert(object[]                             values,
                              Type                                 targetType, 
                              object                               parameter,
                              CultureInfo                          culture)
        {
            // Return true if any values are A and not B 
            bool result = false;
            if (values != null)
            {
                // The array must have exactly two entries, both bool. If either is unset or of
                // another type, the result is false.
                if (values.Length == 2)
                {
                    // Only perform the ANotB if two bool values are received, there maybe other bindings (such as Alerts) that we need to ignore.
                    System.Collections.Generic.List<bool> boolValues = values.OfType<bool>().ToList();
                    if (boolValues.Count() == 2)
                    {
                        // A and not B is being tested, so need to perform that on the boolean values passed.
                        if (boolValues[0] && !boolValues[1])
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        public object[] ConvertBack(object                         value, 
                                  Type[]                           targetTypes, 
                                  object                           parameter,
                                  CultureInfo                      culture)
        {
            global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "LogicANotBConverter: ConvertBack not supported");
            return null;
        }
        #endregion // Methods - IMultiValueConverter members

        #region Properties
        public static LogicANotBConverter Instance
        {
            get { return s_instance; }
        }
        #endregion // Properties
    }
}
