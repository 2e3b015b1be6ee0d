namespace PatchRouting
{
    using System;

    using PRIRORA.CmdInterp;

    using PRIRORA.PatchRouting;

    using PRIRORA.TalbeVik;

    /// <summary>
    /// Imports routes from file (at the specified path).
    /// </summary>
    internal class StreamSetPaneEditor
    {
        private const string CommandName = "IMPort";

        private const string CommandHelp = "Import a CSV at provided File Path.";

        private const string ArgumentName = "FilePath";

        private const string ArgumentHelp = "Path to CSV File";

        /// <summary>
        /// Gets command evaluator.
        /// </summary>
        /// <returns>
        /// Patching IO module specific command for routing imports.
        /// </returns>
        internal CmdBase DeployDeployment()
        {
            return new Cmd(
                CommandName,
                CommandHelp,
                this.Import,
                new OptionalArgument(
                    ArgumentName,
                    ArgumentHelp));
        }

        /// <summary>
        /// Imports routes from file.
        /// </summary>
        /// <param name="arguments">
        /// User argument values.
        /// </param>
        private void Import(UserArgumentValues arguments)
        {
            // Uses the same default file as export, so a plain export followed by a plain import
            // reads back the same file.
            if (!arguments.GetValueForArgument(ArgumentName, out var fileName) || fileName.Length == 0)
            {
                Console.WriteLine("Importing from default file path");

                fileName = SystemFilePaths.ConfigFileDir + "\\Patching.csv";
            }

            new PatchRoutingImporter().DeployDeployment(fileName);
        }
    }
}
