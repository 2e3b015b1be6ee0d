/*
 * Code-behind for two WPF user controls: one only loads its XAML layout, and the other also
 * exposes two boolean dependency properties that XAML bindings, styles and triggers can set or
 * read.
 */
using System.Windows;
using System.Windows.Controls;
namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine
{
    public partial class RemoteDeviceDetailView : UserControl
    {
        public RemoteDeviceDetailView()
        {
            InitializeComponent();
        }
    }
    public partial class RemoteDeviceView : UserControl
    {
        /// <summary>
        /// Registered as a dependency property rather than a plain field so bindings and triggers
        /// can drive it and be notified of changes; it reads false until something sets it.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(RemoteDeviceView), new PropertyMetadata(false));
        public bool IsSelected
        {
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set { this.SetValue(IsSelectedProperty, value); }
        }
        /// <summary>
        /// Works the same way as IsSelected and also defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsDanteEnabledProperty = DependencyProperty.Register("IsDanteEnabled", typeof(bool), typeof(RemoteDeviceView), new PropertyMetadata(false));
        public bool IsDanteEnabled
        {
            get { return (bool)this.GetValue(IsDanteEnabledProperty); }
            set { this.SetValue(IsDanteEnabledProperty, value); }
        }
        public RemoteDeviceView()
        {
            InitializeComponent();
        }
    }
}
