/*
 * GroupBox code-behind whose only addition is the AvailableAdapters dependency property, a
 * string-to-string dictionary that XAML can bind to. It is registered without metadata, so the
 * value stays null until a binding or caller assigns a dictionary.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.NetworkAdapters
{
    public partial class NetworkAssignmentGroupBoxView : GroupBox
    {
        public NetworkAssignmentGroupBoxView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty AvailableAdaptersProperty =
            DependencyProperty.Register("AvailableAdapters",
                                        typeof(Dictionary<string, string>), typeof(
                                            NetworkAssignmentGroupBoxView));


        public Dictionary<string, string> AvailableAdapters
        {
            get => (Dictionary<string, string>)GetValue(AvailableAdaptersProperty);
            set => SetValue(AvailableAdaptersProperty, value);
        }
    }
}
