namespace PRIRORA.GUIFramework.Assigner
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for FileNotesView.xaml
    /// </summary>
    public partial class FileNotesView : UserControl
    {
        /// <summary>
        /// View only; content comes from its XAML and bindings.
        /// </summary>
        public FileNotesView()
        {
            this.InitializeComponent();
        }
    }
}
