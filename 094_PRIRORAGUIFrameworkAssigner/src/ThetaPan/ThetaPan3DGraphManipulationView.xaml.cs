/*
 * DragPanel subclass whose code-behind only loads its XAML-defined content and adds no logic of
 * its own.
 */
namespace PRIRORA.GUIFramework.Assigner.ThetaPan
{
    using PRIRORA.UIFramework.Assigner.ThetaPan;
    using PRIRORA.WpfCustomControls;

    /// <summary>Interaction logic for ThetaPan3DGraphManipulationView.xaml.</summary>
    public partial class ThetaPan3DGraphManipulationView : DragPanel
    {
        public ThetaPan3DGraphManipulationView()
        {
            // Builds the children declared in the XAML markup.
            this.InitializeComponent();
        }
    }
}
