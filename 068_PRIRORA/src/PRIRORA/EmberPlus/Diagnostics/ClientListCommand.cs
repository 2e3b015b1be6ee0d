/*
 * Adds a diagnostic command that takes a service id, looks that service up through
 * EmberPlusServiceManager, and prints a table of its connected clients.
 */
namespace PRIRORA.EmberPlus.Diagnostics
{
    using CmdInterp;
    using CmdInterp.OutputFormatting;

    using global::EmberPlus;

    public class ClientListCommand : IEmberPlusCommand
    {
        #region Constants

        private const string CmdDescription = "List the Ember+ Clients of a Service.";

        private const string KeyId = "id";

        #endregion

        #region Static Fields

        /// <summary>
        /// Built once and shared; each row shows a client's local and remote socket endpoints as
        /// text.
        /// </summary>
        private static readonly Tabulator<EmberPlusProviderClient> TabGen =
            new Tabulator<EmberPlusProviderClient>(
                        new ColumnDefinition<EmberPlusProviderClient>(
                            "local address", 
                            gew => gew.Socket.LocalEndPoint.ToString()), 
                        new ColumnDefinition<EmberPlusProviderClient>("remote address", 
                            gew => gew.Socket.RemoteEndPoint.ToString()));
        #endregion

        public void AddToLevel(CmdLevel level)
        {
            level.AddCmd(new Cmd("CLIents", CmdDescription, this.ListClients, new MandatoryArgument(KeyId, "ID of Service to Query")));
        }

        private void ListClients(UserArgumentValues argStore)
        {
            // If the id argument can't be read as an integer, the command ends without any output.
            if (!argStore.GetInt32ValueForArgument(KeyId, out int id))
            {
                return;
            }

            var service = EmberPlusServiceManager.Instance.GetService((ushort)id);
            if (service == null)
            {
                return;
            }

            // Prints the CopyOptions snapshot, so clients that connect or leave while the table is
            // built don't change it.
            System.Console.WriteLine(TabGen.Tabulate(service.CopyOptions, false));
        }
    }
}
