using System;
using PRIRORA.CmdInterp;
using PRIRORA.PatchRouting;
using PRIRORA.TalbeVik;

namespace PatchRouting
{
	/// <summary>
	/// Command to allow routing imports.
	/// </summary>
    internal class ImportCommand
	{
		#region Fields and Properties

		/// <summary>
		/// ID of import command.
		/// </summary>
        private const string commandId = "IMPort";

		/// <summary>
		/// Description of import command.
		/// </summary>
        private const string commandDescription = "Import a CSV at provided File Path.";

		/// <summary>
		/// Id of file path argument.
		/// </summary>
        private const string filePathArgumentId = "FilePath";

		/// <summary>
		/// Description of file path argument.
		/// </summary>
        private const string filePathArgumentDescription = "Path to CSV File";

		#endregion

		#region Public Member Functions

		/// <summary>
		/// Creates an import command.
		/// </summary>
		/// <returns>Import command.</returns>
        internal CmdBase CreateCommand() {
            // The file path argument is optional. When it is left out, the handler falls back to
            // the default file.
            return new Cmd(commandId, commandDescription, HandleImport, new OptionalArgument(filePathArgumentId, filePathArgumentDescription));
        }

		/// <summary>
		/// Handler for import command.
		/// </summary>
		/// <param name="arguments">List of parameters.</param>
        private void HandleImport(UserArgumentValues arguments) {
		    string path;
            // A missing argument and an empty one are treated the same way, so both fall back to
            // the default path.
            if (!arguments.GetValueForArgument(filePathArgumentId, out path)
                || path.Length == 0) {
                Console.WriteLine("Importing from default file path");
                // Reads the same default file that a bare export writes.
                path = SystemFilePaths.ConfigFileDir + @"\Patching.csv";
            }

            new PatchRoutingImporter().Import(path);
        }

		#endregion
	}
}
