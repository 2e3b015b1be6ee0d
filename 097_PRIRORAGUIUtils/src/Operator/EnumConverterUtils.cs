namespace PRIRORA.GUIUtils.Operator
{
    using System;
    using System.Diagnostics;
    using System.Windows;

    /// <summary>
    /// Utilities for converting from a enum type to string and vice versa.
    /// </summary>
    public static class EnumConverterUtils
    {
        #region Public Methods

        /// <summary>
        /// Convert enum to string.
        /// </summary>
        /// <param name="value">The Enum entry.</param>
        /// <returns>String representation.</returns>
        public static string EnumToString(object value)
        {
            // A non-enum value gives an empty string. A value with no named member, such as a
            // combined flag or an out-of-range number, also gives an empty string.
            string enumOut = string.Empty;

            if (!(value is Enum))
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumConverterUtils.EnumToString: value {0} provided is not an Enum entry.", value);
                return enumOut;
            }

            string str = System.Enum.GetName(value.GetType(), value);
            if (str != null)
            {
                enumOut = str;
            }

            return enumOut;
        }

        /// <summary>
        /// Convert string to Enum type.
        /// </summary>
        /// <param name="value">The string representation.</param>
        /// <param name="targetType">Type we want the enum in.</param>
        /// <returns>The converted enum types.</returns>
        public static object StringToEnum(string value, Type targetType)
        {
            if (targetType.IsEnum)
            {
                try
                {
                    // An empty string is treated as "no value" instead of being passed to
                    // Enum.Parse. A null value reaches Enum.Parse, which throws, and is caught
                    // below.
                    if (value == string.Empty)
                    {
                        return DependencyProperty.UnsetValue;
                    }

                    // Matching ignores case. Enum.Parse also accepts numeric strings and
                    // comma-separated names.
                    return Enum.Parse(targetType, value, true);
                }
                catch (Exception ex)
                {
                    global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumConverterUtils.StringToEnum: Conversion failed with {0}", ex.ToString());
                }
            }
            else
            {
                global::GUIUtils.ConverterTrace.Source.TraceEvent(TraceEventType.Error, 0, "EnumConverterUtils.StringToEnum: Cannot convert non-Enum type to Enum");
            }

            // Every failure path ends here, so callers only ever see a parsed enum or UnsetValue.
            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
