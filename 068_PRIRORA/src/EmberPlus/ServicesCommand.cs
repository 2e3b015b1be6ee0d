/*
 * Registers the "SeRVices" command on a command level; running it prints a table of the providers
 * in EmberPlusServiceManager.Instance.PublishQueue, one row per EmberPlusProvider.
 */
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.EmberPlus;
using PRIRORA.EmberPlus.Diagnostics;
using PRIRORA.UtilsLib;

namespace EmberPlus
{
	internal class ServicesCommand : IEmberPlusCommand
	{
		/// <summary>
		/// Id is the provider's index in the manager, running comes from DeployFunction, clients
		/// shows a check mark for whether CopyOptions has any entries followed by its count in
		/// parentheses, and root node is the root's runtime type name.
		/// </summary>
		private static readonly Tabulator<EmberPlusProvider> servicesTable = new Tabulator<EmberPlusProvider>(new ColumnDefinition<EmberPlusProvider>("id", service => EmberPlusServiceManager.Instance.IndexOf(service)), new ColumnDefinition<EmberPlusProvider>("port", service => service.PortNumber), new ColumnDefinition<EmberPlusProvider>("running", service => service.DeployFunction.ToCheckMarkString()), new ColumnDefinition<EmberPlusProvider>("clients", service => string.Format("{0} ({1})", service.CopyOptions.Any().ToCheckMarkString(), service.CopyOptions.Count())), new ColumnDefinition<EmberPlusProvider>("root node", service => service.RootNode.GetType().Name));

		private const string Description = "List the Ember+ Services.";

		public void AddToLevel(CmdLevel level)
		{
			level.AddCmd(new Cmd("SeRVices", Description, ListServices));
		}

		private void ListServices(UserArgumentValues arguments)
		{
			System.Console.WriteLine(servicesTable.Tabulate(EmberPlusServiceManager.Instance.PublishQueue, false));
		}
	}
}
