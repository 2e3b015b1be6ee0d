namespace PatchRouting
{
    using System;

    using PRIRORA.CmdInterp;

    using PRIRORA.PatchRouting;

    using PRIRORA.TalbeVik;

    /// <summary>
    /// Exports routes to file (at the specified path).
    /// </summary>
    internal class ContextScopePaneEditor
    {
        private const string CommandName = "EXPort";

        private const string CommandHelp = "Export a CSV to provided File Path.";

        private const string ArgumentName = "FilePath";

        private const string ArgumentHelp = "Path to CSV File";

        /// <summary>
        /// Gets command evaluator.
        /// </summary>
        /// <returns>
        /// Patching IO module specific command for routing exports.
        /// </returns>
        internal CmdBase DeployDeployment()
        {
            return new Cmd(
                CommandName,
                CommandHelp,
                this.Export,
                new OptionalArgument(
                    ArgumentName,
                    ArgumentHelp));
        }

        /// <summary>
        /// Exports routes to file.
        /// </summary>
        /// <param name="arguments">
        /// User argument values.
        /// </param>
        private void Export(UserArgumentValues arguments)
        {
            // A missing or empty path falls back to Patching.csv in the config directory.
            if (!arguments.GetValueForArgument(ArgumentName, out var filePath) || filePath.Length == 0)
            {
                Console.WriteLine("Exporting to default file path");

                filePath = SystemFilePaths.ConfigFileDir + "\\Patching.csv";
            }

            PatchRoutingExporter exporter = new PatchRoutingExporter();
            exporter.OpenSolution(filePath);
        }
    }
}
