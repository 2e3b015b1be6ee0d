/*
 * Gives the single IoCommandLevel command level to both bulk IO and Blacklight diagnostics,
 * through one shared instance exported under both interfaces.
 */
using PRIRORA.CmdInterp;
using PRIRORA.ConsoleIO.Diagnostics;
using PRIRORA.BroadcastAudioServer.IO;
using PRIRORA.BulkIO.Diagnostics;
using PRIRORA.Blacklight.GenericControl.Diagnostics;
using PRIRORA.UtilsLib;
using System.ComponentModel.Composition;

namespace BroadcastAudioServer
{
   [Export(typeof(IProvidesBulkIoCmdLevel))]
   [PartCreationPolicy(CreationPolicy.Shared)]
   [Export(typeof(IProvidesBlacklightCmdLevel))]
   sealed class IoCmdLevelProvider : IProvidesBulkIoCmdLevel, IProvidesBlacklightCmdLevel
   {
      /// <summary>
      /// Explicit implementations are needed because both interfaces declare CmdLevel. The
      /// singleton is read on every access.
      /// </summary>
      CmdLevel IProvidesBulkIoCmdLevel.CmdLevel { get { return Singleton<IoCommandLevel>.Instance.CmdLevel; } }
      CmdLevel IProvidesBlacklightCmdLevel.CmdLevel { get { return Singleton<IoCommandLevel>.Instance.CmdLevel; } }
   }
}
