/*
 * Code-behind for another group box defined in XAML; its constructor only calls
 * InitializeComponent to build the content from markup.
 */
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOSetupTEngine.TEngine
{
    /// <summary>
    /// Interaction logic for EngineIoConfigGroupBoxView.xaml
    /// </summary>
    public partial class EngineIoConfigGroupBoxView : GroupBox
    {
        //  ctor
        public EngineIoConfigGroupBoxView()
        {
            InitializeComponent();
        }
    }
}
