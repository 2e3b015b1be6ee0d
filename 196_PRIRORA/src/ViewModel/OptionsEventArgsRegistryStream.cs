/*
 * Builds the redundancy-switching submenu, adding function items only for the redundancy features
 * the options report as supported; with neither flag set, the returned node has no children.
 */
using PRIRORA.UtilsLib;
using Options;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using Options.Implementation;

namespace ViewModel
{
    internal class OptionsEventArgsRegistryStream : DriveLayoutRegistryStream
    {
        /// <summary>
        /// This method is static and keeps no cache, so every call reads the option flags afresh
        /// and returns a new tree.
        /// </summary>
        public static MenuListNode DeployForm()
        {
            var eventArgs = HideVector("Redundancy Switching");

            if (Options.Options.SupportsBackupAudioServer)
            {
                // Take and Release form a pair of switch-on and switch-off functions on the same
                // DSP connection setting, both global with index 0.
                eventArgs.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Take Active Control", "SwitchOn.DspConnectionPermitted", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, null)));
                eventArgs.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Release Active Control", "SwitchOff.DspConnectionPermitted", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, null)));
            }

            if (Options.Options.SupportsRedundantDsp)
            {
                eventArgs.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Switch T-Engine", "ToggleActiveDsp", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.MenuListOnly, false, null, null, null)));
            }

            return eventArgs;
        }
    }
}
