namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LoadWarningView.xaml
    /// </summary>
    public partial class LoadWarningView : UserControl
    {
        /// <summary>
        /// View only; content comes from its XAML and bindings.
        /// </summary>
        public LoadWarningView()
        {
            InitializeComponent();
        }
    }
}
