/*
 * Provides one LED switch for each channel name option, in the helper's priority order. On
 * loading, switches are paired with options by position, and each switch is bound to the control
 * name the helper returns for its option.
 */
using System.Collections.Generic;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Linq;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class ChannelNameOptionsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public ChannelNameOptionsViewModel()
        {
            // Select creates one new switch for each option, so the list has the same length and
            // order as PriorityOrder; the positional pairing in LoadInScope relies on this.
            ChannelNameOptionsCtrls = new List<LedSwitchAssignerControlViewModel>(ChannelNameOptionHelper.PriorityOrder.Select(option => new LedSwitchAssignerControlViewModel()));
        }
        public List<LedSwitchAssignerControlViewModel> ChannelNameOptionsCtrls { get; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Zip pairs the Nth switch with the Nth option and stops at the shorter sequence; the
            // cast gives the dictionary keys the type IBuildsAssignerControl.
            var optionsDict = ChannelNameOptionsCtrls.Zip(ChannelNameOptionHelper.PriorityOrder, (control, option) => new { Control = control, Name = ChannelNameOptionHelper.GetSettingControlName(option) }).ToDictionary(pair => pair.Control as IBuildsAssignerControl, pair => pair.Name);
            assignerScope.BuildAssignerControls(optionsDict);
        }
    }
}
