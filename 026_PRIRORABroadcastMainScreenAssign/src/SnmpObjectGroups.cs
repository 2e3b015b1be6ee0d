/*
 * Sets up the SNMP object entries for the broadcast main screen assigner as two groups: a control
 * group shown in the side panel and a matching function group. Each group is identified by a
 * public static id that pairs a name with Profile regularity. The two build overrides are the
 * hooks this builder supplies to GroupBuilder.
 */
#region Using Directives

using System;

using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

#endregion

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class SnmpObjectGroups : GroupBuilder
    {
        /// <summary>
        /// Public and static so other code can refer to the control group by the same id.
        /// </summary>
        public static readonly ControlGroupId SnmpObjectsControlGroupId =
            new ControlGroupId("SnmpObjectControls", AssignerRegularity.Profile);

        public static readonly FunctionGroupId SnmpObjectsFunctionGroupId =
            new FunctionGroupId("SnmpObjectFunctions", AssignerRegularity.Profile);

        protected override void BuildControlGroups()
        {
            // The whole control group is placed in the side panel, and every control added below
            // uses Profile regularity.
            var controlGroup = new ControlGroup(SnmpObjectsControlGroupId, AssignerControlLocation.SidePanel);

            controlGroup.AddControl("Snmp.Object.PsuStatus", AssignerRegularity.Profile);
            // Repeats the PsuStatus name with the extra arguments 0 and 1, so the group holds two
            // PsuStatus entries.
            controlGroup.AddControl("Snmp.Object.PsuStatus", AssignerRegularity.Profile, 0, 1);
            controlGroup.AddControl("Snmp.Object.OcpNicPrimary", AssignerRegularity.Profile);
            controlGroup.AddControl("Snmp.Object.OcpNicSecondary", AssignerRegularity.Profile);
            controlGroup.AddControl("Snmp.Object.DanteNicPrimary", AssignerRegularity.Profile);
            controlGroup.AddControl("Snmp.Object.DanteNicSecondary", AssignerRegularity.Profile);
            controlGroup.AddControl("Snmp.Object.StudioIntegrationNic", AssignerRegularity.Profile);
            controlGroup.AddControl("Snmp.Object.ConnectivityNic", AssignerRegularity.Profile);
            controlGroup.AddControl("Snmp.Object.MainDspMainPsu", AssignerRegularity.Profile);
            controlGroup.AddControl("Snmp.Object.MainDspBackupPsu", AssignerRegularity.Profile);
            controlGroup.AddControl("Snmp.Object.BackupDspMainPsu", AssignerRegularity.Profile);
            controlGroup.AddControl("Snmp.Object.BackupDspBackupPsu", AssignerRegularity.Profile);
        }

        protected override void BuildFunctionGroups()
        {
            // No location is given for the group itself; functions that need one pass it
            // individually.
            var functionGroup = new FunctionGroup(SnmpObjectsFunctionGroupId);

            // The two PsuPowerStatus entries both sit at Arc with Profile regularity and differ
            // only in the fourth argument, 0 versus 1.
            functionGroup.AddFunction("PsuPowerStatus", AssignerRegularity.Profile, 0, 0, AssignerFunctionLocation.Arc);
            functionGroup.AddFunction("PsuPowerStatus", AssignerRegularity.Profile, 0, 1, AssignerFunctionLocation.Arc);
            // From here on, functions use Module regularity rather than the Profile regularity of
            // the controls.
            functionGroup.AddFunction("OcpPrimary AdapterSelection", AssignerRegularity.Module);
            functionGroup.AddFunction("OcpSecondary AdapterSelection", AssignerRegularity.Module);
            functionGroup.AddFunction("DantePrimary AdapterSelection", AssignerRegularity.Module);
            functionGroup.AddFunction("DanteSecondary AdapterSelection", AssignerRegularity.Module);
            functionGroup.AddFunction("StudioIntegration AdapterSelection", AssignerRegularity.Module);
            // Only the Lan function is placed at Background.
            functionGroup.AddFunction("Lan AdapterSelection", AssignerRegularity.Module, 0, 0, AssignerFunctionLocation.Background);
            functionGroup.AddFunction("MainDspMainPsu", AssignerRegularity.Module);
            functionGroup.AddFunction("MainDspBackupPsu", AssignerRegularity.Module);
            functionGroup.AddFunction("BackupDspMainPsu", AssignerRegularity.Module);
            functionGroup.AddFunction("BackupDspBackupPsu", AssignerRegularity.Module);
        }
    }
}
