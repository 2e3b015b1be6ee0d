using PRIRORA.CmdInterp;
using PRIRORA.PatchRouting;
using PRIRORA.TalbeVik;
using Console = System.Console;

namespace PatchRouting
{
	/// <summary>
	/// Command to allow routing exports.
	/// </summary>
    internal class ExportCommand
	{
		#region Fields and Properties

		/// <summary>
		/// ID of export command.
		/// </summary>
        private const string commandId = "EXPort";

		/// <summary>
		/// Description of export command.
		/// </summary>
        private const string commandDescription = "Export a CSV to provided File Path.";

		/// <summary>
		/// Id of file path argument.
		/// </summary>
        private const string filePathArgumentId = "FilePath";

		/// <summary>
		/// Description of file path argument.
		/// </summary>
        private const string filePathArgumentDescription = "Path to CSV File";

		#endregion

		#region Methods

		/// <summary>
		/// Creates an export command.
		/// </summary>
		/// <returns>export command.</returns>
        internal CmdBase CreateCommand() {
            // The file path argument is optional. When it is left out, the handler falls back to
            // the default file.
            return new Cmd(commandId, commandDescription, HandleExport, new OptionalArgument(filePathArgumentId, filePathArgumentDescription));
        }

		/// <summary>
		/// Handler for export command.
		/// </summary>
		/// <param name="arguments">List of parameters.</param>
        private void HandleExport(UserArgumentValues arguments) {
            string path;
            // A missing argument and an empty one are treated the same way, so both fall back to
            // the default path.
            if (!arguments.GetValueForArgument(filePathArgumentId, out path)
                || path.Length == 0) {
                Console.WriteLine("Exporting to default file path");
                // Shares the default file with the import command, so exporting overwrites what a
                // bare import would read.
                path = SystemFilePaths.ConfigFileDir + @"\Patching.csv";
            }

            new PatchRoutingExporter().Export(path);
        }

		#endregion
	}
}
