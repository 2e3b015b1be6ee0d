/*
 * A WPF user control built from its markup that adds one bindable flag, IsActive.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    /// <summary>
    /// Interaction logic for LockControl.xaml
    /// </summary>
    public partial class LockControl : UserControl
    {
        public LockControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with a default of true, so the control counts as active until something sets
        /// it false.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(LockControl),
                new PropertyMetadata(true));

        /// <summary>
        /// Bindings and styles reach the value through GetValue and SetValue, not through this
        /// wrapper.
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }
    }
}
