using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UIFramework;
using PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
    /// <summary>
    /// Builds the redundancy takeover menu; entries appear only for the options the console
    /// supports.
    /// </summary>
    internal class RedundancyTakeoverMenuBuilder : MenuBuilderBase
    {
        public static PRIRORA.UIFramework.MenuListNode AttachDatabase()
        {
            var result = NavigateBuilder(caption: "Redundancy Switching");
            // Take and Release drive the same function name with SwitchOn and SwitchOff, so they
            // must stay paired.
            if (Options.Options.SupportsBackupAudioServer)
            {
                result.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
                    displayName: "Take Active Control",
                    fnName: "PressHold.SwitchOn.DspConnectionPermitted",
                    assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem,
                    regular: 0, extra: 0, functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false)));
                result.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
                    displayName: "Release Active Control",
                    fnName: "PressHold.SwitchOff.DspConnectionPermitted",
                    assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem,
                    regular: 0, extra: 0, functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false)));
            }
            // If neither option is set the caller still gets an empty "Redundancy Switching" node
            // back.
            if (Options.Options.SupportsRedundantDsp)
            {
                result.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
                    displayName: "Switch T-Engine",
                    fnName: "PressHold.ToggleActiveDsp",
                    assignerRegularity: AssignerRegularity.CommandCardDisplaySelectItem,
                    regular: 0, extra: 0, functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false)));

            }
            return result;
        }
    }
}
