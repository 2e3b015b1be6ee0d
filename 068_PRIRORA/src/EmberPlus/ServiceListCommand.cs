/*
 * Lists every Ember+ service known to the service manager as a console table, registered as a
 * command on whichever CmdLevel is passed to AddToLevel. The static tabulator turns each service
 * into one row, and ListServices hands it the manager's Services and prints the result.
 */
using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.EmberPlus.Diagnostics;

namespace EmberPlus {

	internal class ServiceListCommand : IEmberPlusCommand {

		#region private fields

		private const string Desc = "List the Ember+ Services.";

		/// <summary>
		/// The id column is recomputed for each row through the manager's IndexOf. The clients
		/// column pairs a check mark for any connected client with the count, so three clients show
		/// the mark followed by (3).
		/// </summary>
		private static readonly Tabulator<EmberPlusService> emberPlusServiceTabulator = new Tabulator<EmberPlusService>(
			new ColumnDefinition<EmberPlusService>("id", s => PRIRORA.EmberPlus.EmberPlusServiceManager.Instance.IndexOf(s)),
			new ColumnDefinition<EmberPlusService>("port", s => s.PortNumber),
			new ColumnDefinition<EmberPlusService>("running", s => s.IsRunning.ToCheckMarkString()),
			new ColumnDefinition<EmberPlusService>("clients", s => String.Format("{0} ({1})", s.Clients.Any().ToCheckMarkString(), s.Clients.Count())),
			new ColumnDefinition<EmberPlusService>("root node", s => s.RootNode.GetType().Name));

		#endregion //private fields

		#region IEmberPlusCommand Members

		public void AddToLevel(CmdLevel level) {
			level.AddCmd(new Cmd("SeRVices", Desc, this.ListServices));
		}

		#endregion //IEmberPlusCommand Members

		private void ListServices(UserArgumentValues args) {
			Console.WriteLine(emberPlusServiceTabulator.Tabulate(PRIRORA.EmberPlus.EmberPlusServiceManager.Instance.Services, false));
		}

	} //end class ServiceListCommand
} //end namespace EmberPlus
