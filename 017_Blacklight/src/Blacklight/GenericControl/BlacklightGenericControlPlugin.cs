/*
 * Exported through MEF as a server bootstrap component; when composition builds it, the importing
 * constructor takes the command level from the imported provider and adds the console command of
 * every imported Blacklight diagnostic to that level.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl.Diagnostics;
using PRIRORA.UtilsLib.Platform.Composition;

// ReSharper disable once CheckNamespace

namespace Blacklight.GenericControl
{
    /// <summary>
    /// Blacklight control daemon plug-in.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    internal class BlacklightGenericControlPlugin : ServerBootstrapComponent
    {
        [ImportingConstructor]
        private BlacklightGenericControlPlugin([Import]IProvidesBlacklightCmdLevel cmdLevelProvider, [ImportMany] IEnumerable<IBlacklightDiagnostic> diagnostics)
        {
            var commandLevel = cmdLevelProvider.CmdLevel;

            // Each diagnostic adds its Cmd in the order it was imported, and an empty set of
            // diagnostics adds nothing.
            foreach (var diagnostic in diagnostics)
            {
                commandLevel.AddCmd(diagnostic.Cmd);
            }
        }
    }
}
