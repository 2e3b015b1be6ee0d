/*
 * Starts or stops one Ember+ service from the console. RunService reads the service id and a run
 * flag, then calls StartService on the service manager for true and StopService for false.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.EmberPlus.Diagnostics {
	public class ServiceRunCommand : IEmberPlusCommand {

		#region private fields

		private const string Desc = "Run an Ember+ Service.";

		private const string ServiceIndex = "id";
		private const string RunArg = "run";

		#endregion //private fields

		#region IEmberPlusCommand Members

		public void AddToLevel(CmdLevel level) {
			level.AddCmd(new Cmd("SeRViceRun", Desc, this.RunService,
				new MandatoryArgument(RunArg, "Whether to run the service"),
				new MandatoryArgument(ServiceIndex, "ID of Service to Query")));
		}

		#endregion //IEmberPlusCommand Members

		private void RunService(UserArgumentValues args) {
			uint serviceIndex;
			// If either argument fails to parse, the command ends before the manager is called,
			// and the id is narrowed to ushort before use.
			if (!args.GetUInt32ValueForArgument(ServiceIndex, out serviceIndex)) return;

			bool run;
			if (!args.GetBoolValueForArgument(RunArg, out run)) return;

			if (run) {
				EmberPlusServiceManager.Instance.StartService((ushort)serviceIndex);
			} else {
				EmberPlusServiceManager.Instance.StopService((ushort)serviceIndex);
			}
		}

	} //end class ServiceRunCommand
} //end namespace PRIRORA.EmberPlus.Diagnostics
