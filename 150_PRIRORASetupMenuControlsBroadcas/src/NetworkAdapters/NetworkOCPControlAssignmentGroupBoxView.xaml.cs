/*
 * GroupBox code-behind that adds a single bindable dependency property, AvailableAdapters, holding
 * a string-to-string dictionary. No metadata or change callback is registered, so the property
 * starts as null and assigning it triggers no logic in this class.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.NetworkAdapters
{
    public partial class NetworkOCPControlAssignmentGroupBoxView : GroupBox
    {
        public NetworkOCPControlAssignmentGroupBoxView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty AvailableAdaptersProperty =
            DependencyProperty.Register("AvailableAdapters",
                                        typeof(Dictionary<string, string>), typeof(
                                            NetworkOCPControlAssignmentGroupBoxView));


        public Dictionary<string, string> AvailableAdapters
        {
            get => (Dictionary<string, string>)GetValue(AvailableAdaptersProperty);
            set => SetValue(AvailableAdaptersProperty, value);
        }
    }
}
