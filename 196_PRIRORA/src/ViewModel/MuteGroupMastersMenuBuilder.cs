using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UIConfig;
using PRIRORA.UIFramework;
using PRIRORA.ViewModel.MenuLists;

namespace ViewModel
{
    /// <summary>
    /// A service for providing the mute group master menu items
    /// </summary>
    internal class MuteGroupMastersMenuBuilder : MenuBuilderBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MuteGroupMastersMenuBuilder"/> class.
        /// </summary>
        public MuteGroupMastersMenuBuilder()
        {
        }

        /// <summary>
        /// Returns an instance of <see cref="MenuListNode" /> containing the mute group master switches.
        /// </summary>
        /// <returns>mute group masters menulist</returns>
        internal MenuListNode ShowServer()
        {
            //Create Root node for SoftKey for contained menu items
            MenuListNode results = NavigateBuilder("Mute Group Masters");

            // Both bounds are inclusive, so every mute group master from Min to Max gets a switch,
            // labelled with its own number (for example, Min 1 and Max 8 give "MG Master 1" to "MG
            // Master 8").
            for(int i = (int)AssignerRegularity.MuteGroupingMaster.Min(); i <= (int)AssignerRegularity.MuteGroupingMaster.Max(); ++i)
            {
                // Create a Assigner Menu node
                results.AddChild(new FunctionMenuListNode(
                    new SoftKeyFunctionMenuItem($"MG Master {i}",
                    "MuteGroupingMasterSwitch",
                    AssignerRegularity.Global,
                    0,
                    i,
                   AssignerFunctionLocation.SoftKeyScreen,
                    false)));
            }
            // The root node is returned freshly built on every call and is not cached.
            return results;
        }
    }
}
