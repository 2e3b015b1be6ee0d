/*
 * Code-behind for a XAML-defined view that loads its markup and exposes one bindable boolean,
 * IsOutput, which XAML can set or bind.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.SignalSwitcher
{
    /// <summary>
    ///     Interaction logic for SignalSwitcherRoutesView.xaml
    /// </summary>
    public partial class SignalSwitcherRoutesView
    {
        public SignalSwitcherRoutesView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registering it as a dependency property lets it take bindings and styles, and it reads
        /// false when nothing sets it.
        /// </summary>
        public static readonly DependencyProperty IsOutputProperty =
            DependencyProperty.Register("IsOutput", typeof(bool), typeof(SignalSwitcherRoutesView),
                new PropertyMetadata(false));

        public bool IsOutput
        {
            // Wrapper that reads and writes the dependency property's stored value.
            get => (bool)GetValue(IsOutputProperty);
            set => SetValue(IsOutputProperty, value);
        }
    }
}
