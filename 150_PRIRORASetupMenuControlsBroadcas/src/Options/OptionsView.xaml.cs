/*
 * Code-behind for the options view, exposing HideOnS300 for bindings; it is true when the current
 * system capabilities model is not an S300.
 */
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UIFramework;

namespace PRIRORA.SetupMenu.Controls.Broadcast.Options
{
    public partial class OptionsView
    {
        public OptionsView()
        {
            InitializeComponent();
        }

        public bool HideOnS300
        {
            get { return !SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue().IsS300(); }
        }
    }
}
