using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.ConsoleIO;
using PRIRORA.ConsoleRouting.Lockdown;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;

namespace ConsoleRouting
{
 //
 // Adds the lock-down command to the "ConsoleRouting" level of the command interpreter. The command
 // works by calling methods on the PRIRORA.ConsoleRouting.Lockdown.LockdownRegistry singleton.
 //
 [Export(typeof(IServerBootstrapComponent))]
 internal sealed class LockdownCommandsBootstrap : ServerBootstrapComponent
  {
   /// <summary>
   /// Runs through MEF composition of the bootstrap export, which registers the command level with
   /// the interpreter.
   /// </summary>
   private LockdownCommandsBootstrap()
    {
     CmdLevel cmdRoot = new CmdLevel("ConsoleRouting", "Commands related to ConsoleRouting.");
     Interp.Instance.AddCmd(cmdRoot);
     cmdRoot.AddCmd(new LockdownCommand(NetManager.Instance).Command);
    }
  }

 /// <summary>
 /// Every change made here uses a single shared diagnostic token, so the command touches only its
 /// own lock and leaves other holders alone.
 /// </summary>
 internal sealed class DiagnosticLockdownController
  {
   private readonly NetManager m_netManager;

   internal DiagnosticLockdownController(NetManager netManager)
    {
     m_netManager = netManager;
    }

   /// <summary>
   /// The domain must be known to the net manager, since the lookup result is converted to a
   /// string.
   /// </summary>
   private string GetDomainName(Address address) { PriroraAssert.Assert(address != Address.FullyMasked, "address != Address.FullyMasked"); return m_netManager.Domains.Lookup(address).ToString(); }

   // Add the specified address to lockdown.
   public void AddLockdown(Address address)
    {
     PriroraAssert.Assert(address != Address.FullyMasked, "address != Address.FullyMasked");
     // The message format is chosen from the registry's result; {0} is filled with the domain
     // name.
     Console.WriteLine(Singleton<LockdownRegistry>.Instance.RegisterTokenAgainstAddress(DiagnosticLockdownToken.Instance, address) ? "Locked-down {0}." : "{0} is already locked-down.", GetDomainName(address));
    }

   // Remove the given address from lockdown.
   public void RemoveLockdown(Address address)
    {
     PriroraAssert.Assert(address != Address.FullyMasked, "address != Address.FullyMasked");
     Console.WriteLine(Singleton<LockdownRegistry>.Instance.DeregisterTokenFromAddress(DiagnosticLockdownToken.Instance, address) ? "Removed {0} from lock-down." : "{0} is not already locked-down.", GetDomainName(address));
    }

   // Toggle the given address from lockdown.
   public void ToggleLockdown(Address address)
    {
     PriroraAssert.Assert(address != Address.FullyMasked, "address != Address.FullyMasked");
     HashSet<RoutingLockdownToken> rlt = Singleton<LockdownRegistry>.Instance.GetActiveLockdownTokens(address);
     // Only the diagnostic token decides the toggle; a domain locked by some other holder still
     // gets the diagnostic lock added.
     if (rlt?.Contains(DiagnosticLockdownToken.Instance) == true) RemoveLockdown(address);
     else AddLockdown(address);
    }

   /// <summary>
   /// Diagnostic locks are never suspended during project load or clear.
   /// </summary>
   sealed class DiagnosticLockdownToken : RoutingLockdownToken
    {
     public DiagnosticLockdownToken() : base(shouldSuspendLockdownOnProjectLoadAndClear: false) { }
     public static readonly DiagnosticLockdownToken Instance = new DiagnosticLockdownToken();

     public override string DisplayName => "DiagnosticLockdown";
    }
  }

 //
 // Here we provide a command for managing the lock-down on and off state of domains.
 // The lockdown means that routes admitting input to that domain or output from it can be
 // neither made nor unmade.
 // 
 internal sealed class LockdownCommand
  {
   const string DomainArg = "domain";
   const string AddArg = "add";
   const string RemoveArg = "remove";
   const string ToggleArg = "toggle";

   private readonly NetManager m_parentNet;
   private readonly DiagnosticLockdownController m_lockdownController;
   private readonly LockdownCommands m_lockdownCmd;

   public LockdownCommand(NetManager netManager)
    {
     m_parentNet = netManager;
     m_lockdownController = new DiagnosticLockdownController(netManager);
     m_lockdownCmd = new LockdownCommands(netManager);
    }

   public CmdBase Command => new Cmd(
     "LOCKDOWN",
     "Puts domains under routing lockdown (NB: other causes of lockdown may apply).",
     Execute,
     new OptionalArgument(DomainArg, "Identifies the domain to be queried or manipulated."),
     new SwitchArgument('a', AddArg, "Adds the specified domain to lockdown."),
     new SwitchArgument('r', RemoveArg, "Removes the specified domain from lockdown."),
     new SwitchArgument('t', ToggleArg, "Toggles the lockdown status of the specified domain.")
    );

   //
   //  A listing of lockdown status when no domain has been explicitly specified, or
   //  else a domain-specific addition, removal, toggle or query when it has. 
   //
   private void Execute(UserArgumentValues args)
    {
     // With no domain given, the command lists lockdown status instead of changing it.
     if (!args.GetValueForArgument(DomainArg, out string path))
      {
       m_lockdownCmd.PublishQueue();
       return;
      }

     Address add = m_parentNet.Domains.Resolve(path);
     // A FullyMasked address means the path did not resolve; the controller asserts against that
     // value.
     if (add == Address.FullyMasked)
      {
       Console.WriteLine($"Failed to resolve \"{path}\" to a valid domain.");
       return;
      }

     // Switches are checked in order, so add wins over remove, and remove wins over toggle.
     if (args.ArgumentIsPresent(AddArg))
      {
       m_lockdownController.AddLockdown(add);
       return;
      }

     if (args.ArgumentIsPresent(RemoveArg))
      {
       m_lockdownController.RemoveLockdown(add);
       return;
      }

     if (args.ArgumentIsPresent(ToggleArg))
      {
       m_lockdownController.ToggleLockdown(add);
       return;
      }

     // With only a domain and no switch, the command reports on that domain.
     m_lockdownCmd.FormatPciture(add);
    }
  }
}
