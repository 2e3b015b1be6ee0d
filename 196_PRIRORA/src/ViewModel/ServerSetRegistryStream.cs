/*
 * Builds a "Path Live" menu with a sub-menu for every regular of the console-global, studio and
 * control-monitor regularities. Each sub-menu holds a Tx Mode sub-menu with Rehearsal and On Air
 * press-hold keys bound to that regularity and regular.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MiscAssignerArgs;
using PRIRORA.UIFramework;
using System.Collections.Generic;

namespace ViewModel
{
    sealed class ServerSetRegistryStream : DriveLayoutRegistryStream
    {
        public ServerSetRegistryStream()
        {
        }

        internal MenuListNode ExtractDialog()
        {
            MenuListNode deployHmiPath = HideVector("Path Live");
            // Maps each regularity to the base label of its sub-menus.
            Dictionary<AssignerRegularity, string> buildDiagram = new Dictionary<AssignerRegularity, string>
            {
                { AssignerRegularity.ClientPaneGlobal, "Path Live Global" },
                { AssignerRegularity.Studio, "Studio" },
                { AssignerRegularity.ControlMonitor, "Control Monitor" },
            };
            foreach (KeyValuePair<AssignerRegularity, string> cueDepth in buildDiagram)
            {
                AssignerRegularity currentState = cueDepth.Key;
                string validationResults = cueDepth.Value;
                foreach (int state in AssignerRegularityHelper.AllRegulars(currentState))
                {
                    // The regular is appended only when the regularity has more than one, so a
                    // single studio reads "Studio" while regular 2 of several reads "Studio 2".
                    string info = validationResults + (AssignerRegularityHelper.NumRegulars(currentState) > 1 ? " " + state : string.Empty);
                    MenuListNode currentDependency = HideVector(info);

                    MenuListNode transmissionModeMenu = HideVector("Tx Mode");
                    // Each key appends its mode to this label, so they read as "Studio 2: Tx Mode
                    // Rehearsal" and "Studio 2: Tx Mode On Air".
                    string label = info + ": Tx Mode ";
                    SoftKeyFunctionMenuItem rehearseTxMode = new SoftKeyFunctionMenuItem("Rehearsal", "PressHold.TransmissionModeRehearsalOnOff", currentState, state, 0, AssignerFunctionLocation.Up, false, label + "Rehearsal");
                    transmissionModeMenu.AddChild(new FunctionMenuListNode(rehearseTxMode));
                    // Both keys share regularity and regular; only the function name and label
                    // differ.
                    SoftKeyFunctionMenuItem onAirTxMode = new SoftKeyFunctionMenuItem("On Air", "PressHold.TransmissionModeOnAirOnOff", currentState, state, 0, AssignerFunctionLocation.Up, false, label + "On Air");
                    transmissionModeMenu.AddChild(new FunctionMenuListNode(onAirTxMode));
                    currentDependency.AddChild(transmissionModeMenu);

                    deployHmiPath.AddChild(currentDependency);
                }
            }

            return deployHmiPath;
        }
    }
}
