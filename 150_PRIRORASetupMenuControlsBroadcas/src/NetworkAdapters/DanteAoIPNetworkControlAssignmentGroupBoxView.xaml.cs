/*
 * Code-behind for a WPF group box that loads its XAML layout and stores a string-to-string
 * dictionary in one dependency property, so XAML bindings or callers can set it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.NetworkAdapters
{
    /// <summary>
    /// Interaction logic for DanteAoIPNetworkControlAssignmentGroupBoxView.xaml
    /// </summary>
    public partial class DanteAoIPNetworkControlAssignmentGroupBoxView : GroupBox
    {
        #region Constructor
        public DanteAoIPNetworkControlAssignmentGroupBoxView()
        {
            InitializeComponent();
        }
        #endregion Constructor

        #region Bindable Properties
        /// <summary>
        /// Registered without metadata, so the default value is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty AvailableAdaptersProperty =
            DependencyProperty.Register("AvailableAdapters",
                typeof (Dictionary<string, string>),
                typeof (DanteAoIPNetworkControlAssignmentGroupBoxView));

        public Dictionary<string, string> AvailableAdapters
        {
            // Returns null until a value is set, and editing entries inside the same dictionary
            // does not notify bindings.
            get => (Dictionary<string, string>) GetValue(AvailableAdaptersProperty);
            set => SetValue(AvailableAdaptersProperty, value);
        }
        #endregion Bindable Properties
    }
}
