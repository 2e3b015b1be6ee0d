/*
 * Code-behind for the MIDI event settings view that tells the bound settings model to send its new
 * settings whenever the inc/dec control changes value.
 */
using System.Windows.Controls;
using PRIRORA.ViewModel.Events;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.CommonSettings
{
    public partial class MidiEventSettingsView : UserControl
    {
        public MidiEventSettingsView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Does nothing unless DataContext implements IMidiEventModuleSettings.
        /// </summary>
        private void IncDecViewControl_OnValueChanged(object sender, System.EventArgs e)
        {
            if (DataContext is IMidiEventModuleSettings vm)
            {
                vm.SendNewSettingsAfterIncDecChange();
            }
        }
    }
}
