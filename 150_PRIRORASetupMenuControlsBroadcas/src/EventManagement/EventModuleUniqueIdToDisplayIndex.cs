using System;
using System.Windows;
using System.Windows.Data;
using PRIRORA.ViewModel.Events;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement
{
    /// <summary>
    /// Converter to transform a left or right module's unique ID into the corresponding order in the list of sources/destinations.
    /// This converter is typically used for media player modules.
    /// </summary>
    public class EventModuleUniqueIdToDisplayIndex : IMultiValueConverter
    {
        /// <summary>
        /// The converter keeps no state, so one shared instance can serve every binding.
        /// </summary>
        private static readonly EventModuleUniqueIdToDisplayIndex s_instance = new EventModuleUniqueIdToDisplayIndex();

        /// <summary>
        /// Singleton instance of <see cref="EventModuleUniqueIdToDisplayIndex"/>
        /// </summary>
        public static EventModuleUniqueIdToDisplayIndex Instance
        {
            get { return s_instance; }
        }

        /// <summary>
        /// Given the left or right module's unique ID, and the event object, convert to the corresponding order in the list of sources/destinations
        /// If an error occurred, <see cref="DependencyProperty.UnsetValue"/> is returned.
        /// </summary>
        /// <param name="values">The left or right module's unique ID (Element [0]) and the event object (Element [1])</param>
        /// <param name="targetType">Unused</param>
        /// <param name="parameter">The boolean parameter, if true use the event destination, if false use the event source (default: false)</param>
        /// <param name="culture">Unused</param>
        /// <returns>The corresponding order in the list of sources/destinations</returns>
        public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Both the ID and the event are required, in that order; any other count returns
            // UnsetValue.
            if (values == null || values.Length != 2) { return DependencyProperty.UnsetValue; }
            if (values[0] == null || values[1] == null) { return DependencyProperty.UnsetValue; }

            // Only a boxed Int32 is accepted. A long, short or numeric string ID returns
            // UnsetValue instead of being converted.
            if (!(values[0] is Int32)) { return DependencyProperty.UnsetValue; }
            int uniqueId = (Int32)values[0];
            // Binding placeholders such as DependencyProperty.UnsetValue are not null, so this
            // type check also rejects them.
            Event ev = values[1] as Event;
            if (ev == null) { return DependencyProperty.UnsetValue; }

            bool determineDestination = false;
            if (parameter != null)
            {
                if (parameter is bool)
                    determineDestination = (bool)parameter;
                else
                {
                    bool value;
                    // A string parameter such as "True" or "false" from XAML is parsed ignoring
                    // case. Text that fails to parse leaves the default false, so sources are
                    // used.
                    if (Boolean.TryParse(parameter.ToString(), out value))
                        determineDestination = value;
                }
            }

            int retVal = determineDestination ? ev.IndexOfEventDestinationWithUniqueId(uniqueId) : ev.IndexOfEventSourceWithUniqueId(uniqueId);
            // The event's lookup gives a 0-based position, and adding 1 makes it 1-based for
            // display. For example, a module found at index 2 is shown as 3.
            return retVal + 1;
        }

        /// <summary>
        /// Unsupported
        /// Throws a <see cref="NotSupportedException"/>
        /// </summary>
        /// <param name="value">Unused</param>
        /// <param name="targetTypes">Unused</param>
        /// <param name="parameter">Unused</param>
        /// <param name="culture">Unused</param>
        public Object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Display positions are never mapped back to module IDs.
            throw new NotSupportedException();
        }
    }
}
