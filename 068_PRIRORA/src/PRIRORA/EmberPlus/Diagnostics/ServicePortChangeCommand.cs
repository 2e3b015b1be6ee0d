/*
 * Changes the port of one Ember+ service: ChangePort parses the service id and the new port, then
 * passes both to the service manager's UpdateServicePort.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.EmberPlus.Diagnostics {
	public class ServicePortChangeCommand : IEmberPlusCommand {

		#region private fields

		private const string Desc = "Change Port of an Ember+ Service.";

		private const string ServiceIndex = "id";
		private const string PortArg = "newPort";

		#endregion //private fields

		#region IEmberPlusCommand Members

		public void AddToLevel(CmdLevel level) {
			level.AddCmd(new Cmd("SeRVicePortChange", Desc, this.ChangePort,
				new MandatoryArgument(ServiceIndex, "ID of Service"),
				new MandatoryArgument(PortArg, "New Port Number for Service")));
		}

		#endregion //IEmberPlusCommand Members

		private void ChangePort(UserArgumentValues args) {
			uint serviceIndex;
			if (!args.GetUInt32ValueForArgument(ServiceIndex, out serviceIndex)) return;

			int port;
			if (!args.GetInt32ValueForArgument(PortArg, out port)) return;

			// No range check is made here, so any Int32 port is passed to the manager, and the id
			// is cast to ushort, keeping its low 16 bits.
			EmberPlusServiceManager.Instance.UpdateServicePort((ushort)serviceIndex, port);
		}

	} //end class ServicePortChangeCommand
} //end namespace PRIRORA.EmberPlus.Diagnostics
