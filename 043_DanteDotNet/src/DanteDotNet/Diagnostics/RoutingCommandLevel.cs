/*
 * Groups the routing diagnostic commands into one "Routing" command level and exports it through
 * MEF as an ICommand. The constructor reads the Cmd property of nineteen command objects once each
 * and adds the results to the level. When the host calls AddToLevel, the whole level is nested
 * under the host's level, so these commands are reached through "Routing" rather than added one by
 * one.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// The MEF Export attribute lets a composition container discover this class as an ICommand.
    /// </summary>
    [Export(typeof(ICommand))]
    internal sealed class RoutingCommandLevel : ICommand
    {
        private readonly CmdLevel routingLevel;

        public RoutingCommandLevel()
        {
            routingLevel = new CmdLevel("Routing", "Routing commands");
            // Each Cmd getter builds a new Cmd, so the level keeps the instances created here. The
            // command objects themselves are not kept.
            routingLevel.AddCmd(new DriveServicePluginEventArgs().Cmd);
            routingLevel.AddCmd(new ContextTablePluginEventArgs().Cmd);
            routingLevel.AddCmd(new AssemblyStreamPluginEventArgs().Cmd);
            routingLevel.AddCmd(new ConditionProviderPluginEventArgs().Cmd);
            routingLevel.AddCmd(new DeviceSystemResetCommand().Cmd);
            routingLevel.AddCmd(new ImageResolverPluginEventArgs().Cmd);
            routingLevel.AddCmd(new OpenRemoteCommand().Cmd);
            routingLevel.AddCmd(new PingCommand().Cmd);
            routingLevel.AddCmd(new DialogDictionaryPluginEventArgs().Cmd);
            routingLevel.AddCmd(new DriveInvokerPluginEventArgs().Cmd);
            routingLevel.AddCmd(new ResetStatsCommand().Cmd);
            routingLevel.AddCmd(new RxFlowsCommand().Cmd);
            routingLevel.AddCmd(new OptionsAttributePluginEventArgs().Cmd);
            routingLevel.AddCmd(new MethodSerializerPluginEventArgs().Cmd);
            routingLevel.AddCmd(new SelectionDictionaryPluginEventArgs().Cmd);
            routingLevel.AddCmd(new PaneEventArgsPluginEventArgs().Cmd);
            routingLevel.AddCmd(new ActivityListPluginEventArgs().Cmd);
            routingLevel.AddCmd(new CommandResolverPluginEventArgs().Cmd);
            routingLevel.AddCmd(new OutlineProviderPluginEventArgs().Cmd);
        }

        /// <summary>
        /// This is an explicit interface implementation, so it can be called only through an
        /// ICommand reference.
        /// </summary>
        void ICommand.AddToLevel(CmdLevel l)
        {
            // Adds the level itself as a sub-level, rather than its individual commands.
            l.AddCmd(routingLevel);
        }
    }
}
