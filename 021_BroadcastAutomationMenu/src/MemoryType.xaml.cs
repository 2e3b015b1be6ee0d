/*
 * Main window of the automation menu: a partial WPF window that gives its base a fixed window name
 * and the start-sequencer id it is built with.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.ApplicationViewController.ApplicationIncludes;

namespace BroadcastAutomationMenu {
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MemoryType : ApplicationViewMainWindow {
        public MemoryType(string systemStartSequencerId)
            : base("BroadcastAutomationMainWindow", systemStartSequencerId) {
            InitializeComponent();
        }
    }
}
