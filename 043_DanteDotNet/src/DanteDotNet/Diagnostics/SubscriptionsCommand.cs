using PRIRORA.CmdInterp;
using ConMon = PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    ///     Top level ConMon command menu
    /// </summary>
    internal sealed class SubscriptionsCommand : ConMon.Command
    {
        /// <summary>
        ///     Node to hold child command menus
        /// </summary>
        private readonly CmdLevel menu;

        /// <summary>
        ///     Constructor
        /// </summary>
        internal SubscriptionsCommand()
        {
            // The menu is built once in the constructor, so every child command object is created
            // here and the same menu is returned by Cmd.
            menu = new CmdLevel("SUBscriptions", "Commands that configure subscriptions");

            // Child commands are added in this order, which is the order they are registered in
            // the menu.
            menu.AddCmd(new GlobalSubscribeCommand().Cmd);
            menu.AddCmd(new GlobalUnsubscribeCommand().Cmd);
            menu.AddCmd(new PrintDeviceCommand().Cmd);
            menu.AddCmd(new PrintGlobalCommand().Cmd);
            menu.AddCmd(new ConMonSubscribeCommand().Cmd);
            menu.AddCmd(new ConMonUnsubscribeCommand().Cmd);
        }

        /// <summary>
        ///     Command attach point
        /// </summary>
        public override CmdBase Cmd => menu;
    }
}
