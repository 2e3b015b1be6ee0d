/*
 * Registers the DDR diagnostic commands with the shared interpreter during server bootstrap. MEF
 * exports the class as a shared IServerBootstrapComponent and passes the two aggregated usage
 * reporters into the importing constructor. The constructor creates a "DualDomainRouting" command
 * level and adds it to the Interp singleton. It then attaches the device-listing command and the
 * resources command, which keeps the reporters, to that level.
 */
using System.ComponentModel.Composition;
using DualDomainRouting;
using PRIRORA.CmdInterp;
using PRIRORA.DualDomainRouting.Reporting;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace PRIRORA.DualDomainRouting.Diagnostics
{
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    // ReSharper disable once UnusedMember.Global - Dependency-injected
    public sealed class Init : ServerBootstrapComponent
    {
        [ImportingConstructor]
        // ReSharper disable once UnusedMember.Local - Dependency-injected
        private Init(
            AggregatedProjectedResourcesUsageReporter aggregatedProjectedResourcesUsageReporter,
            AggregatedAllocatedResourcesUsageReporter aggregatedAllocatedResourcesUsageReporter)
        {
            CmdLevel cmdLevel = new CmdLevel("DualDomainRouting",
                "Commands relating to dual-domain routing (DDR).");
            Singleton<Interp>.Instance.AddCmd(cmdLevel);
            ListDdrCmd listDdrCmd = new ListDdrCmd();
            cmdLevel.AddCmd(listDdrCmd.Command);
            ListResourcesCmd listResourcesCmd =
                new ListResourcesCmd(aggregatedProjectedResourcesUsageReporter,
                    aggregatedAllocatedResourcesUsageReporter);
            cmdLevel.AddCmd(listResourcesCmd.Command);
        }
    }
}
