using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Helper
{
    /// <summary>
    /// The SNMP credentials that the front panel transfers (TSA-32263): the functions of the main screen's SNMP transfer
    /// credentials group (026's SnmpTransferCredentialsGroup): whether transfer is enabled, and the user name, privacy
    /// and authentication passwords and protocols. Each holds what its control last set.
    /// </summary>
    public class SnmpCredentialsTransfer
    {
        private readonly ToggleSwitchFunction enabled;
        private readonly AssignerLib.TextAssignerFunction[] credentials;

        public SnmpCredentialsTransfer()
        {
            enabled = new ToggleSwitchFunction("Snmp.Enabled", AssignerRegularity.AFL, 0, 0);
            string[] names = { "Snmp.Username", "Snmp.Privacy", "Snmp.Authentication", "Snmp.PrivProtocol", "Snmp.AuthProtocol" };
            credentials = new AssignerLib.TextAssignerFunction[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                AssignerLib.TextAssignerFunction function = null;
                function = new AssignerLib.TextAssignerFunction(names[i], AssignerRegularity.AFL, 0, 0, new TextValueEventArgs(string.Empty),
                    text => function.SendValue(text));
                credentials[i] = function;
            }
        }
    }
}
