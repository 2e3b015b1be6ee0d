/*
 * Creates one DockingPaneService for each RedundancyRank value when the MEF container builds this
 * shared bootstrap component. Each service is paired with the status reporter that
 * GlobalBlacklightStatusReporter returns for that core rank.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.BroadcastAudioServer.IO;
using PRIRORA.Blacklight.GenericControl.Reporting;
using PRIRORA.UtilsLib.Platform.Composition;

namespace BroadcastAudioServer
{
   [Export(typeof(IServerBootstrapComponent))]
   [PartCreationPolicy(CreationPolicy.Shared)]
   public class LineLayout : ServerBootstrapComponent
   {
      [ImportingConstructor]
      LineLayout(GlobalBlacklightStatusReporter statusReporter)
      {
         // Enum.GetValues yields boxed values, hence the casts below.
         foreach (var rank in Enum.GetValues(typeof(PRIRORA.NetworkTypes.Redundancy.RedundancyRank)))
         {
            new DockingPaneService
            (
               (PRIRORA.NetworkTypes.Redundancy.RedundancyRank)rank,
               statusReporter.GetReporterByCoreRank((PRIRORA.NetworkTypes.Redundancy.RedundancyRank)rank)
            );
         }
      }
   }
}
