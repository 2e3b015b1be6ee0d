/*
 * Describes fader event settings: a regularity, a regular number, an ignore-regular flag and a
 * path name, with change notification. New settings are sent from a chosen function menu node,
 * from toggling ignore-regular, or from a new regular number. AssembleFunctionsMenu builds the
 * menu nodes offered for that choice.
 */
using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.ViewModel.Events.CommonSettings
{
    public interface IFaderEventModuleSettings : INotifyPropertyChanged
    {
        AssignerRegularity Regularity { get; }

        int Regular { get; }
        bool IgnoreRegular { get; }
        string PathName { get; }

        IEnumerable<MenuListNode> AssembleFunctionsMenu();
        void SendNewSettingsFromMenuNode(FunctionMenuListNode funcNode);
        void SendNewSettingsFromTogglingIgnoreRegular();
        void SendNewSettingsFromNewRegular(int newRegular);
    }
}
