/*
 * A WPF user control built from its markup that adds one bindable flag, ShowConnectionLeds.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    /// <summary>
    /// Interaction logic for DanteHcCardView.xaml
    /// </summary>
    public partial class DanteHcCardView : UserControl
    {
        public DanteHcCardView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Registered with a default of false, so the flag stays off until a binding, style or
        /// setter turns it on.
        /// </summary>
        public static readonly DependencyProperty ShowConnectionLedsProperty =
            DependencyProperty.Register(nameof(ShowConnectionLeds), typeof(bool), typeof(DanteHcCardView),
                new PropertyMetadata(false));

        /// <summary>
        /// WPF bindings and styles call GetValue and SetValue directly and skip this wrapper, so
        /// logic added here would not run for them.
        /// </summary>
        public bool ShowConnectionLeds
        {
            get { return (bool)GetValue(ShowConnectionLedsProperty); }
            set { SetValue(ShowConnectionLedsProperty, value); }
        }
    }
}
