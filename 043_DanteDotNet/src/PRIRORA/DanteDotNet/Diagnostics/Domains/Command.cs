/*
 * Abstract base for Domains command plugins: each subclass supplies its Cmd and may print a
 * domain's details with the shared helper.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Domains;

namespace PRIRORA.DanteDotNet.Diagnostics.Domains
{
    /// <summary>
    /// Base class for command plugins
    /// </summary>
    public abstract class Command
    {
        public abstract Cmd Cmd { get; }

        /// <summary>
        /// Writes five labelled console lines, one per domain field; the name goes through
        /// GetCheckedName instead of being read directly.
        /// </summary>
        protected void OutputDanteDomainInfoToConsole(DanteFacade.Domains.DanteDomainInfo danteDomainInfo)
        {
            System.Console.WriteLine("UUID: {0}", danteDomainInfo.Uuid);
            System.Console.WriteLine("AccessControlPolicySummary: {0}", danteDomainInfo.AccessControlPolicySummary);
            System.Console.WriteLine("Name: {0}", danteDomainInfo.GetCheckedName());
            System.Console.WriteLine("ClockSubdomainName: {0}", danteDomainInfo.ClockSubdomainName);
            System.Console.WriteLine("Role: {0}", danteDomainInfo.Role);
        }
    }
}
