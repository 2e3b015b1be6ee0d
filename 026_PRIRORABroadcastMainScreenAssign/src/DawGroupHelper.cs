using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    /// <summary>
    /// The DAW-controlled paths' strip function panel pages (StripFunctionPanelFunctionsGroups builds them): the
    /// DAW control section of such a path shows its normal page, or its mute mode page while the DAW control's mute
    /// mode ("DawMuteMode") is lit.
    /// </summary>
    public static class DawGroupHelper
    {
        public static void BuildDawPathStripFunctionPanelGroupSwapper(FunctionGroupSpecifier[] dawPathSpecifiers)
        {
            new LedDrivenGroupSwapper(".DawFunctionPanelPage", "StripFPSection.DawControl.SubSection", "dawFunctionPanelPageSwap", dawPathSpecifiers,
                new LedDrivenGroupSwapper.FunctionDetails(null, "StripFPSection.DawControl.Page.Normal"),
                new LedDrivenGroupSwapper.FunctionDetails(new NetworkFunctionId("DawMuteMode", AssignerRegularity.DawFunctionPanel, 0, 0, AssignerFunctionLocation.Daw),
                    "StripFPSection.DawControl.Page.MuteMode"));
        }
    }
}
