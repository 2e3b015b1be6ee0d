using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;

namespace ViewModel
{
    /// <summary>
    /// Builds the redundancy switching menu. It is rebuilt on every call and is not cached.
    /// </summary>
    internal class RedundancySwitchingMenuBuilder : MenuBuilderBase
    {
        public RedundancySwitchingMenuBuilder() : base() {

        }

        /// <summary>
        /// Reads the option flags each time, so the result matches the options at the moment of the
        /// call. If neither feature is supported, the root comes back with no children.
        /// </summary>
        public static MenuListNode AttachDatabase()
        {
            MenuListNode commandRoot = NavigateBuilder("Redundancy Switching");

            // Take and release are added together as a pair, and only when a backup audio server
            // is supported.
            if (Options.Options.SupportsBackupAudioServer)
            {
                commandRoot.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
                    "Take Active Control",
                    "SwitchOn.DspConnectionPermitted",
                    AssignerRegularity.ActiveRegular5,
                    0, 0,
                    AssignerFunctionLocation.Event,
                    false)));

                commandRoot.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
                    "Release Active Control",
                    "SwitchOff.DspConnectionPermitted",
                    AssignerRegularity.ActiveRegular5,
                    0, 0,
                    AssignerFunctionLocation.Event,
                    false)));
            }
            if (Options.Options.SupportsRedundantDsp)
            {
                commandRoot.AddChild(new FunctionMenuListNode(new SoftKeyFunctionMenuItem(
                    "Switch T-Engine",
                    "ToggleActiveDsp",
                    AssignerRegularity.ActiveRegular5,
                    0, 0,
                    AssignerFunctionLocation.Event,
                    false)));
            }

            return commandRoot;
        }
    }
}
