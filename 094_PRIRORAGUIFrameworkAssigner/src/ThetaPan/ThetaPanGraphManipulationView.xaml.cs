/*
 * DragPanel subclass for the 2D manipulation view whose code-behind only loads its XAML content
 * and adds no behaviour.
 */
namespace PRIRORA.GUIFramework.Assigner.ThetaPan
{
    using PRIRORA.UIFramework.Assigner.ThetaPan;
    using PRIRORA.WpfCustomControls;

    /// <summary>
    /// Interaction logic for ThetaPanGraphManipulationView.xaml.
    /// </summary>
    public partial class ThetaPanGraphManipulationView : DragPanel
    {
        public ThetaPanGraphManipulationView()
        {
            // Creates the elements declared in the XAML markup.
            this.InitializeComponent();
        }
    }
}
