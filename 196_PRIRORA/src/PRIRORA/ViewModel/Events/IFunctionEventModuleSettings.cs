/*
 * Describes function event settings with change notification: a network function ID, a display
 * name, a path name, an ignore-regular flag and whether a regular can be specified. Two
 * IsSpecifiableRegularity overloads test either a regularity or a function ID. New settings are
 * sent from a function menu node, from toggling ignore-regular, or from a new regular number, and
 * AssembleFunctionsMenu builds the nodes for that menu.
 */
using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.Events
{
    public interface IFunctionEventModuleSettings : INotifyPropertyChanged
    {
        NetworkFunctionId FunctionId { get; }

        bool CanSpecifyRegular { get; }
        string DisplayName { get; }
        bool IgnoreRegular { get; }
        string PathName { get; }

        bool IsSpecifiableRegularity(AssignerRegularity regularity);
        bool IsSpecifiableRegularity(FunctionId functionId);
        IEnumerable<MenuListNode> AssembleFunctionsMenu();
        void SendNewSettingsFromMenuNode(FunctionMenuListNode funcNode);
        void SendNewSettingsFromTogglingIgnoreRegular();
        void SendNewSettingsFromNewRegular(int newRegular);
    }
}
