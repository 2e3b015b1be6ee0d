/*
 * MEF builds this bootstrap component through its private importing constructor. It supplies the
 * command level provider and all IBlacklightDiagnostic exports it finds. The constructor adds each
 * diagnostic's command to that level, so registration happens once, at composition. No state is
 * kept afterwards.
 */
using PRIRORA.Blacklight.GenericControl.Diagnostics;
using PRIRORA.CmdInterp;

namespace Blacklight.GenericControl
{
    #region Using directives.

    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using PRIRORA.UtilsLib.Platform.Composition;

    #endregion

    /// <summary>
    /// Hooks up a collection of IConsoleCommands to the CommandLevel for the main dmi platform binary.
    /// </summary>
    [ExcludeFromCodeCoverage]

    [Export(typeof(IServerBootstrapComponent))]
    internal class BlacklightDiagnosticsRegistrar : ServerBootstrapComponent
    {
        [ImportingConstructor]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "This logic needs to be seen as only one flow of control; splitting it out creates incomprehensible code.")]
        private BlacklightDiagnosticsRegistrar([Import] IProvidesBlacklightCmdLevel cmdLevelProvider, [ImportMany] IEnumerable<IBlacklightDiagnostic> diagnosticCommands)
        {
            // The level is fetched once and shared by every added command. An empty diagnostics
            // collection leaves it unchanged.
            CmdLevel baseCmdLevel = cmdLevelProvider.CmdLevel;

            foreach (IBlacklightDiagnostic command in diagnosticCommands )
            {
                // Commands are added in the order the import enumerates them.
                baseCmdLevel.AddCmd(command.Cmd);
            }
        }
    }
}
