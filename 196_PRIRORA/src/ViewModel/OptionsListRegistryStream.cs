/*
 * Fills a redundancy menu from two option flags: the backup audio server option adds take and
 * release control keys, and the redundant DSP option adds a toggle key.
 */
using Options;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;

namespace ViewModel
{
    /// <summary>
    /// Provides top level menus with a sub menu list gated by product options
    /// </summary>
    class OptionsListRegistryStream : DriveLayoutRegistryStream
    {
        public OptionsListRegistryStream()
        {
        }

        /// <summary>
        /// With both options set the menu holds three keys in the order take, release, switch; with
        /// neither set it is returned empty. All keys use the console-global regularity, regular 0
        /// and location Up, and their function names carry the PressHold prefix.
        /// </summary>
        public static MenuListNode DeployForm()
        {
            MenuListNode hackExecution = HideVector("Redundancy Switching");

            if (Options.Options.SupportsBackupAudioServer)
            {
                hackExecution.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Take Active Control", "PressHold.SwitchOn.DspConnectionPermitted", AssignerRegularity.ClientPaneGlobal, 0, 0, AssignerFunctionLocation.Up)));
                hackExecution.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Release Active Control", "PressHold.SwitchOff.DspConnectionPermitted", AssignerRegularity.ClientPaneGlobal, 0, 0, AssignerFunctionLocation.Up)));
            }

            if (Options.Options.SupportsRedundantDsp)
            {
                hackExecution.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem("Switch T-Engine", "PressHold.ToggleActiveDsp", AssignerRegularity.ClientPaneGlobal, 0, 0, AssignerFunctionLocation.Up)));
            }

            return hackExecution;
        }
    }
}
