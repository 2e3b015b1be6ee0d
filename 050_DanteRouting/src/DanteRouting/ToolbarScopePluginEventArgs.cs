using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Severity = PRIRORA.UtilsLib.Severity;

namespace DanteRouting
{
    /// <summary>
    /// In cooperation with <see cref="PRIRORA.DanteRouting.Diagnostics.ICommand" /> instances, builds
    /// the DanteRouting I/O shell <see cref="CmdLevel" /> holding their commands.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ToolbarScopePluginEventArgs : InitComponentImporter<PRIRORA.DanteRouting.Diagnostics.ICommand>, IServerBootstrapComponent
    {
        /// <summary>
        /// The command level is shared by all instances and added to the interpreter once, when the
        /// type is first used.
        /// </summary>
        private static readonly CmdLevel danteRouting;
        static ToolbarScopePluginEventArgs()
        {
            danteRouting = 
                new CmdLevel("DanteRouting", "Commands relating to types in the DanteRouting namespace.");
            Singleton<Interp>.Instance.AddCmd(danteRouting);
        }

        /// <summary>
        /// Constructor suitable for adding this component to a MEF catalog.
        /// </summary>
        [ImportingConstructor]
        private ToolbarScopePluginEventArgs()
        {
            TraceConstruction();
        }

        /// <inheritdoc />
        public void TraceConstruction()
        {
            this.TraceConstructionExtension();
        }

        /// <inheritdoc />
        protected override void HandleImportsSatisfied()
        {
            // The base call must run first so that Components is populated before their commands
            // are added.
            base.HandleImportsSatisfied();
            foreach (var command in Components)
            {
                // Every imported command lands under the DanteRouting level; duplicate command
                // names are left to CmdLevel to handle.
                danteRouting.AddCmd(command.Cmd);
            }
        }
    }
}
