using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Snmp;
using PRIRORA.SystemHealthMonitor;
using PRIRORA.UtilsLib;
using Xunit;

namespace Snmp.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    public class SnmpAgentTests
    {
        static SnmpMessage Ask(IPEndPoint agent, SnmpType type, Variable variable)
        {
            using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                client.Client.ReceiveTimeout = 5000;
                var request = new SnmpMessage(VersionCode.V2, new OctetString("private"),
                    new Pdu(type, 7, ErrorCode.NoError, 0, new List<Variable> { variable }));
                byte[] bytes = request.ToBytes();
                client.Send(bytes, bytes.Length, agent);
                IPEndPoint from = null;
                return SnmpMessage.Parse(client.Receive(ref from));
            }
        }

        [Fact]
        public void TheEnabledAgentAnswersAGetOfAHealthStatus()
        {
            var assigner = TestAssigner.Instance;
            var enabled = new ReadonlyBoolAssignerFunction("Snmp.Enabled", AssignerRegularity.Global, 0, 0, BoolValueEventArgs.False);
            var agent = new SnmpManager(BuildObjectStore.GetBroadcastObjectStore()) { Endpoint = new IPEndPoint(IPAddress.Loopback, 0) };
            Assert.Null(agent.ListeningEndpoint);
            Singleton<DataCache>.Instance.UpdateDataCache(SysHealthInfoType.MainDspBackupPsu, SysHealthStatusData.Bad);
            var psu = new ObjectIdentifier(BuildObjectStore.HealthObjectsOid + "." + ((int)SysHealthInfoType.MainDspBackupPsu + 1) + ".0");

            enabled.SendValue(true);
            IPEndPoint endpoint = agent.ListeningEndpoint;
            Assert.Equal(IPAddress.Loopback, endpoint.Address);

            SnmpMessage answer = Ask(endpoint, SnmpType.GetRequestPdu, new Variable(psu));
            Assert.Equal(7, answer.Pdu().RequestId.ToInt32Value);
            Assert.Equal(ErrorCode.NoError, answer.Pdu().ErrorStatus.ToErrorCode());
            Assert.Equal(SnmpResponse.Bad, Assert.IsType<Integer32>(Assert.Single(answer.Pdu().Variables).Data).ToInt32Value);

            enabled.SendValue(false);
            Assert.Null(agent.ListeningEndpoint);
        }
    }
}
