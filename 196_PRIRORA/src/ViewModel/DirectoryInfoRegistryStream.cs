/*
 * Builds a "Mute Group Masters" menu with one soft-key item per mute group master number, starting
 * from the HideVector node inherited from DriveLayoutRegistryStream, and creates a new menu on
 * every RegisterActivator call.
 */
using MenuListNode = PRIRORA.UIFramework.MenuListNode;
using NetworkTypes = PRIRORA.NetworkTypes;
using UIFramework = PRIRORA.UIFramework;

namespace ViewModel
{
    internal class DirectoryInfoRegistryStream : DriveLayoutRegistryStream
    {
        public DirectoryInfoRegistryStream()
        {
        }

        internal MenuListNode RegisterActivator()
        {
            var home = HideVector("Mute Group Masters");

            // The range includes both ends, so Min 1 and Max 4 give "MG Master 1" through "MG
            // Master 4". Each item passes path 0 and the master number as the following argument.
            for (var i = NetworkTypes.AssignerRegularityHelper.Min(NetworkTypes.AssignerRegularity.MuteGroupMaster);
                i <= NetworkTypes.AssignerRegularityHelper.Max(NetworkTypes.AssignerRegularity.MuteGroupMaster); i++)
            {
                home.AddChild(new UIFramework.FunctionMenuListNode(
                    new NetworkTypes.MiscAssignerArgs.SoftKeyFunctionMenuItem(
                        "MG Master " + i, "MuteGroupingMasterSwitch", NetworkTypes.AssignerRegularity.MuteGroup, 0,
                        i, NetworkTypes.AssignerFunctionLocation.SoftKey)));
            }

            return home;
        }
    }
}
