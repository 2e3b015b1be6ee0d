namespace PatchRouting;

using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.ConsoleIO;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MsgAssignerArgs.Types;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

/// <summary>
/// Handles rendering mappings involving MADI Devices.
/// </summary>
internal class FileLoaderPaneEditor : ToolboxLoaderPaneEditor
{
   /// <summary>
   /// The valid Console Options that this MADI Translator will recognise.
   /// <para>
   /// Only "Local" is supported.
   /// </para>
   /// </summary>
   private const string LocalOption = "Local";

   /// <summary>
   /// The valid Sub-Hosts to which MADI Console Devices may be Resolved.
   /// </summary>
   private readonly SubHostID[] madiSubHosts =
   {
      SubHostID.Madi1Input,
      SubHostID.Madi2Input
   };

   private static readonly SeverityTraceSource trace = new SeverityTraceSource("ConsoleChannelSourceTranslator");

   /// <summary>
   /// A new array is returned on every read, so callers cannot alter the accepted types.
   /// </summary>
   public string[] ExitOptions { get { return new[] { LocalOption }; } }

   public ProjectProviderPaneEditor? ResolveDevice(Address address, out string? error)
   {
      error = null;
      // MADI is local
      if (address.HostID.Equals(NetManager.Instance.LocalId) &&
          // On our valid Sub Hosts
          madiSubHosts.Contains((SubHostID)address.SubHost) &&
          // And not being redirected to the session channel.
          NetManager.Instance.Domains.Redirector.GetOriginalDomain(address).Address.Equals(address))
      {
         // The record carries only the type, with empty Id and Name, so it holds no channel.
         return new ProjectProviderPaneEditor(string.Empty, string.Empty, LocalOption);
      }

      return null;
   }

   public Address? RegisterAddin(ProjectProviderPaneEditor record, out string? error)
   {
      error = null;
      // Records of any other type are left for other translators and give no operator error.
      if (!ExitOptions.Contains(record.Type))
      {
         // Invalid device type
         trace.TraceEvent(TraceEventType.Information, 0, "Device Type not supported (Type: \"{0}\")", record.Type);
         return null;
      }

      // Even a "Local" record returns no address here, so MADI sources are never imported by this
      // translator.
      return null;
   }
}
