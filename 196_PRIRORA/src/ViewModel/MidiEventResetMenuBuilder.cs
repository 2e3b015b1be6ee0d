using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using MiscAssignerArgs = PRIRORA.NetworkTypes.MiscAssignerArgs;

namespace ViewModel
{
    /// <summary>
    /// Menu list and funciton assigner provider for generic MIDI assignment in Group Attribute 
    /// </summary>
    class MidiEventResetMenuBuilder : MenuBuilderBase
    {
        public MidiEventResetMenuBuilder()
        {

        }

        public MenuListNode UncheckNode()
        {
            // Builds a fresh node on every call, so callers do not share one instance. The entry
            // is the global "MidiReset" function, with both numeric arguments left at zero.
            return new FunctionMenuListNode(new MiscAssignerArgs.SoftKeyFunctionMenuItem(
                "MIDI Event Reset",
                "MidiReset",
                AssignerRegularity.Global,
                0,
                0,
                AssignerFunctionLocation.Basic));
        }
    }
}
