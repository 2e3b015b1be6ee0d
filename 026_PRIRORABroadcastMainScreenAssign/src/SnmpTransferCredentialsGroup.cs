/*
 * Declares the SNMP transfer credential assignment. It builds one AFL control group at
 * BothFormatComponent with six Snmp.Transfer controls, and one AFL function group with six Snmp
 * functions, all at channel 0 and index 0. Controls and functions are added in the same order
 * (enabled, username, privacy, authentication, privacy protocol, authentication protocol), so the
 * nth control sits beside the nth function.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class SnmpTransferCredentialsGroup : GroupBuilder
    {
        /// <summary>
        /// The control group is not kept in a field, so this public id is how the group is named.
        /// </summary>
        public static readonly ControlGroupId SnmpTransferCredentialsControlGroupId =
            new ControlGroupId("SnmpTransferCredentialsControls", AssignerRegularity.AFL);

        public static readonly FunctionGroupId SnmpTransferCredentialsFunctionGroupId =
            new FunctionGroupId("SnmpTransferCredentialsFunctions", AssignerRegularity.AFL);

        public SnmpTransferCredentialsGroup()
        {
        }

        protected override void BuildControlGroups()
        {
            var theSnmpTransferCredentialsControlGroup =
                new ControlGroup(SnmpTransferCredentialsControlGroupId, AssignerControlLocation.BothFormatComponent);

            // Each control is given regularity AFL and the two zero indices explicitly, the same
            // values that every function in BuildFunctionGroups uses.
            theSnmpTransferCredentialsControlGroup.AddControl("Snmp.Transfer.Enabled", AssignerRegularity.AFL, 0, 0);
            theSnmpTransferCredentialsControlGroup.AddControl("Snmp.Transfer.Username", AssignerRegularity.AFL, 0, 0);
            theSnmpTransferCredentialsControlGroup.AddControl("Snmp.Transfer.Privacy", AssignerRegularity.AFL, 0, 0);
            theSnmpTransferCredentialsControlGroup.AddControl("Snmp.Transfer.Authentication", AssignerRegularity.AFL, 0, 0);
            theSnmpTransferCredentialsControlGroup.AddControl("Snmp.Transfer.PrivProtocol", AssignerRegularity.AFL, 0, 0);
            theSnmpTransferCredentialsControlGroup.AddControl("Snmp.Transfer.AuthProtocol", AssignerRegularity.AFL, 0, 0);
        }

        protected override void BuildFunctionGroups()
        {
            // Function names drop the Transfer segment, so the sixth control,
            // Snmp.Transfer.AuthProtocol, sits beside the sixth function, Snmp.AuthProtocol.
            var theSnmpTransferCredentialsFunctionGroups = new FunctionGroup(SnmpTransferCredentialsFunctionGroupId);
            theSnmpTransferCredentialsFunctionGroups.AddFunction("Snmp.Enabled", AssignerRegularity.AFL, 0, 0);
            theSnmpTransferCredentialsFunctionGroups.AddFunction("Snmp.Username", AssignerRegularity.AFL, 0, 0);
            theSnmpTransferCredentialsFunctionGroups.AddFunction("Snmp.Privacy", AssignerRegularity.AFL, 0, 0);
            theSnmpTransferCredentialsFunctionGroups.AddFunction("Snmp.Authentication", AssignerRegularity.AFL, 0, 0);
            theSnmpTransferCredentialsFunctionGroups.AddFunction("Snmp.PrivProtocol", AssignerRegularity.AFL, 0, 0);
            theSnmpTransferCredentialsFunctionGroups.AddFunction("Snmp.AuthProtocol", AssignerRegularity.AFL, 0, 0);
        }
    }
}
