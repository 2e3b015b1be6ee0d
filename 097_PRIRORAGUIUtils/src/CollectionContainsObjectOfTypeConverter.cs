/*
 * Reports whether a sequence holds at least one element of the Type passed as the converter
 * parameter, as a boxed bool for one-way bindings. One shared instance is exposed through
 * Instance, and ConvertBack always throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace PRIRORA.GUIUtils
{
    /// <summary>
    /// Returns true if any items in the collection are of the type given.
    /// </summary>
    [ValueConversion(typeof(IEnumerable<object>), typeof(bool))]
    public class CollectionContainsObjectOfTypeConverter : IValueConverter
    {
        #region Construction
        public CollectionContainsObjectOfTypeConverter() { }
        #endregion // Construction

        #region Instance
        /// <summary>
        /// Created once during static initialisation and returned by every read of Instance.
        /// </summary>
        private static readonly CollectionContainsObjectOfTypeConverter s_instance = new CollectionContainsObjectOfTypeConverter();

        public static CollectionContainsObjectOfTypeConverter Instance{ get{ return s_instance; }}
        #endregion // Instance

        #region Methods - IValueConverter members

        public object Convert(object                               value,
                              Type                                 targetType,
                              object                               parameter,
                              CultureInfo                          culture)
        {
            // Relies on interface covariance, so a List<string> qualifies but a List<int> does
            // not, because covariance does not apply to value types; such a collection gives
            // false.
            IEnumerable<object> objectsToTest = value as IEnumerable<object>;
            // The parameter must be a Type object itself (for example one supplied with x:Type in
            // XAML); a type name given as a string fails this cast and the result is false.
            Type typeToSearch = parameter as Type;

            if (typeToSearch != null && objectsToTest != null)
            {
                foreach (object obj in objectsToTest)
                {
                    // IsInstanceOfType also matches derived classes and implemented interfaces,
                    // and never matches a null element; the loop stops at the first match.
                    if (typeToSearch.IsInstanceOfType(obj))
                        return true;
                }
            }

            // Reached for a null or non-enumerable value, a non-Type parameter, an empty sequence,
            // or no match.
            return false;
        }

        public object ConvertBack(object                           value,
                                  Type                             targetType,
                                  object                           parameter,
                                  CultureInfo                      culture)
        {
            // One-way only: any attempt to write back raises NotSupportedException.
            throw new NotSupportedException();
        }

        #endregion // Methods - IValueConverter members
    }
}
