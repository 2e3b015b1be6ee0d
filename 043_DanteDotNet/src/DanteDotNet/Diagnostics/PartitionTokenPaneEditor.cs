using PRIRORA.CmdInterp;
using ConMon = PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    ///     Top level ConMon command menu
    /// </summary>
    internal sealed class PartitionTokenPaneEditor : ConMon.Command
    {
        /// <summary>
        ///     Node to hold child command menus
        /// </summary>
        private readonly CmdLevel menu;

        /// <summary>
        ///     Constructor
        /// </summary>
        internal PartitionTokenPaneEditor()
        {
            // The menu is built once in the constructor, so every child command object is created
            // here and the same menu is returned by Cmd.
            menu = new CmdLevel("SUBscriptions", "Commands that configure subscriptions");

            // Child commands are added in this order, which is the order they are registered in
            // the menu.
            menu.AddCmd(new ActionListPaneEditor().Cmd);
            menu.AddCmd(new ActivatorTokenPaneEditor().Cmd);
            menu.AddCmd(new BuilderLayoutPaneEditor().Cmd);
            menu.AddCmd(new ConditionDesignerPaneEditor().Cmd);
            menu.AddCmd(new PackageTablePaneEditor().Cmd);
            menu.AddCmd(new DockingPaneContextPaneEditor().Cmd);
        }

        /// <summary>
        ///     Command attach point
        /// </summary>
        public override CmdBase Cmd => menu;
    }
}
