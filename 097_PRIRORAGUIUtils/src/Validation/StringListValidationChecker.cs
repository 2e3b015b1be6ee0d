/*
 * DependencyObject that exposes a list of strings as a bindable dependency property.
 */
using System.Collections.Generic;
using System.Windows;

namespace PRIRORA.GUIUtils.Validation
{
    public class StringListValidationChecker : DependencyObject
    {
        /// <summary>
        /// Registered without metadata, so the default value is null. Only assigning a new list
        /// counts as a change; editing the list in place does not.
        /// </summary>
        public static readonly DependencyProperty CurrentListProperty = DependencyProperty.Register("CurrentList", typeof(List<string>), typeof(StringListValidationChecker));
        public List<string> CurrentList
        {
            get { return (List<string>)GetValue(CurrentListProperty); }
            set { SetValue(CurrentListProperty, value); }
        }
    }
}
