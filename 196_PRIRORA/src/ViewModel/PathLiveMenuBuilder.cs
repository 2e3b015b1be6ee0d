using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;

namespace ViewModel
{
    /// <summary>
    /// Builds the "Path Live" tree: one node per instance of each of three regularities, each
    /// holding a "Tx Mode" submenu with Rehearsal and On Air keys.
    /// </summary>
    internal sealed class PathLiveMenuBuilder : MenuBuilderBase
    {
        internal PRIRORA.UIFramework.MenuListNode GenerateActivity()
        {
            var result = NavigateBuilder(caption: "Path Live");
            var destinationPath = new Dictionary<AssignerRegularity, string>();
            destinationPath.Add(AssignerRegularity.CommandCardDisplaySelectItem, "Path Live Global");
            destinationPath.Add(AssignerRegularity.AudioMeterViewTab, "Studio");
            destinationPath.Add(AssignerRegularity.MonitorControlSignalSelect, "Control Monitor");
            // Dictionary enumeration order is not guaranteed, so the order of these top-level
            // groups in the menu rests on the dictionary, not on the Add order.
            foreach (var reg in destinationPath)
            {
                var regular = reg.Key;
                var label = reg.Value;
                foreach (var r in AssignerRegularityHelper.AllRegulars(regular))
                {
                    // The instance number is appended only when the regularity has more than one
                    // instance, e.g. "Studio 2" with several but plain "Studio" with one.
                    var pathLabel = label + ((AssignerRegularityHelper.NumRegulars(regular) > 1) ? " " + r.ToString() : string.Empty);
                    var pathLabelNode = NavigateBuilder(pathLabel);
                    var urlPathLabel = NavigateBuilder("Tx Mode");
                    // Each key appends its mode to this shorthand, so an assigned key reads as
                    // "<path>: Tx Mode Rehearsal" or "<path>: Tx Mode On Air".
                    var idPathLabel = pathLabel + ": Tx Mode ";
                    var modeSwitchMenuItem = new SoftKeyFunctionMenuItem(displayName: "Rehearsal", fnName: "PressHold.TransmissionModeRehearsalOnOff", assignerRegularity: regular, regular: r, extra: 0, 
                        functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false, shorthandName: idPathLabel + "Rehearsal");
                    urlPathLabel.AddChild(new FunctionMenuListNode(modeSwitchMenuItem));
                    var stateSwitchMenuItem = new SoftKeyFunctionMenuItem(displayName: "On Air", fnName: "PressHold.TransmissionModeOnAirOnOff", assignerRegularity: regular, regular: r, extra: 0, 
                        functionLocation: AssignerFunctionLocation.MainPrirora, hideFromEzUi: false, shorthandName: idPathLabel + "On Air");
                    urlPathLabel.AddChild(new FunctionMenuListNode(stateSwitchMenuItem));
                    // Each instance gets its own path node added to the root, so N instances give
                    // N sibling nodes.
                    pathLabelNode.AddChild(urlPathLabel); result.AddChild(pathLabelNode);
                }
            }
            return result;
        }
    }
}
