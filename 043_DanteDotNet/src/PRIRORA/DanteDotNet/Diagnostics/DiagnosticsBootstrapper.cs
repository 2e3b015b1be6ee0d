/*
 * Is exported through MEF as a server bootstrap component. It creates a "DANTE" command level and
 * registers it with the command interpreter singleton during construction. Once the imported
 * ICommand components are supplied, it asks each of them to add its commands under that level. So
 * every exported ICommand appears as a subcommand of DANTE.
 */
using System.ComponentModel.Composition;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.UtilsLib;

namespace PRIRORA.DanteDotNet.Diagnostics
{
    [Export(typeof(IServerBootstrapComponent))]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Satisfies import dependencies")]
    internal sealed class DiagnosticsBootstrapper : InitComponentImporter<ICommand> ,IServerBootstrapComponent 
    {
        private readonly CmdInterp.CmdLevel danteLevel = new CmdInterp.CmdLevel("DANTE", "Dante diagnostics.");

        [ImportingConstructor]
        public DiagnosticsBootstrapper( )
        {
            TraceConstruction();
            // The level is registered before any imports arrive, so the commands added to it later
            // become visible through the interpreter.
            Singleton<CmdInterp.Interp>.Instance.AddCmd(danteLevel);
        }

        protected override void HandleImportsSatisfied()
        {
            // The base class is called first. The Components loop then attaches each imported
            // command to the DANTE level.
            base.HandleImportsSatisfied();
            foreach (var command in Components)
            {
                command.AddToLevel(danteLevel);
            }
        }

        #region Implementation of IServerBootstrapComponent

        public void TraceConstruction( )
        {
            this.TraceConstructionExtension();
        }

        #endregion
    }
}
