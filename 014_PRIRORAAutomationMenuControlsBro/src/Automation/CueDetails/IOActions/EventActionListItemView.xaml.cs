using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

using PRIRORA.UtilsLib;

namespace PRIRORA.AutomationMenu.Controls.Broadcast.Automation.CueDetails.IOActions
{
    /// <summary>
    /// Interaction logic for EventActionListItemView.xaml
    /// </summary>
    public partial class EventActionListItemView : UserControl
    {
        public EventActionListItemView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// EventAndEventModuleEqualityConverter class.
        /// Provides an instance and a Convert implementation to determine
        /// whether a given id matches the given Tartan Event's id and the
        /// Tartan Event Module id.
        /// </summary>
        public class EventAndEventModuleEqualityConverter : IMultiValueConverter
        {
            /// <summary>
            /// The Instance of this converter
            /// </summary>
            private static readonly EventAndEventModuleEqualityConverter instance =
                                        new EventAndEventModuleEqualityConverter();

            /// <summary>
            /// Gets the Instance of this converter
            /// </summary>
            public static EventAndEventModuleEqualityConverter Instance { get { return instance; } }

            /// <summary>
            /// Expects four int values in the order left id, left event module id, right id, right
            /// event module id.
            /// </summary>
            public object Convert(object[] values,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
            {
                // OfType drops null, unset and non-int values, so a binding that has not resolved
                // yet shortens the array instead of throwing.
                int[] v = values.OfType<int>().ToArray();
                if (v.Length != 4)
                {
                    // Fires only when the caller passed a count other than four; four values with
                    // one non-int fall through to false silently.
                    PriroraAssert.Assert(values.Length == 4, "Incorrect number of values provided.");
                    return false;
                }

                var leftId = v[0];
                var leftEventModuleId = v[1];
                var rightId = v[2];
                var rightEventModuleId = v[3];

                // Both pairs must match; the same id under a different module id, such as 5/1
                // against 5/2, yields false.
                return leftId == rightId && leftEventModuleId == rightEventModuleId;
            }

            public object[] ConvertBack(object value,
                                        Type[] targetTypes,
                                        object parameter,
                                        CultureInfo culture)
            {
                // One-way only; returning null leaves the source values unchanged.
                return null;
            }
        }
    }
}
