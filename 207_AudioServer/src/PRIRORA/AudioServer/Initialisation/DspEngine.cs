using System;
using System.Collections.Generic;
using System.Configuration;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioServer.CentreSectionLib;
using PRIRORA.AudioServer.SystemCapabilities;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Project.Commands;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.ProjectLib;

namespace PRIRORA.AudioServer.Initialisation
{
    // 013 also declares a namespace AudioEngine.
    using AudioEngine = PRIRORA.AudioEngineLib.AudioEngine;

    /// <summary>
    /// The audio server's DSP engine: the audio engine (013) and its links to the DSP engine's nodes.
    /// </summary>
    public static class DspEngine
    {
        /// <summary>
        /// Creates the audio engine for the model and sample rate, with the boot code images it loads into the DSPs (a
        /// missing image is logged and the start goes on) and the nodes' default addresses; then the addresses the
        /// settings name (<c>DspEngine.&lt;rank&gt;.PrimaryAddress</c> and <c>.SecondaryAddress</c>) replace the stored
        /// ones, the centre section's DSP connection permission is granted to the engine, and the links start.
        /// </summary>
        public static void Init(bool connectToDsp, Model modelForInit, SystemSampleRate systemSampleRate, string monitorFile,
                                Dictionary<DspHardwareVariant, string> hwVarToAppFile,
                                string defaultMainDspPrimaryIpAddr, string defaultMainDspSecondaryIpAddr,
                                string defaultBackupDspPrimaryIpAddr, string defaultBackupDspSecondaryIpAddr)
        {
            AudioEngine.Init(connectToDsp, modelForInit, systemSampleRate, monitorFile, hwVarToAppFile,
                             defaultMainDspPrimaryIpAddr, defaultMainDspSecondaryIpAddr, defaultBackupDspPrimaryIpAddr, defaultBackupDspSecondaryIpAddr);
            AudioEngine engine = AudioEngine.Instance;

            foreach (RedundancyRank rank in Enum.GetValues(typeof(RedundancyRank)))
            {
                string primaryIpAddr = ConfigurationManager.AppSettings["DspEngine." + rank + ".PrimaryAddress"];
                string secondaryIpAddr = ConfigurationManager.AppSettings["DspEngine." + rank + ".SecondaryAddress"];
                if (primaryIpAddr != null || secondaryIpAddr != null)
                {
                    engine.SetIpAddrStrings(rank, primaryIpAddr, secondaryIpAddr);
                }
            }

            engine.RegisterDspConnectionPermissionGranter(new DspConnectionPermission());
            engine.StartReconnectionThreads();
        }

        /// <summary>
        /// Follows the project server's commands: once a show load, restore or clear has run, a level interpolator
        /// barrier goes to the DSP engines, so the levels it set are taken from there on.
        /// </summary>
        public static void DspConnectionHandler(object sender, ServerCommandDataEventArgs e)
        {
            ServerCommandData command = e.Data;
            if (command.State == CommandState.CommandFinished &&
                (command.CmdType == CommandType.LoadAllClientsConfiguration ||
                 command.CmdType == CommandType.RestoreClientsConfiguration ||
                 command.CmdType == CommandType.ClearAllClientsConfiguration))
            {
                AudioEngine.Instance.InsertLevelInterpolatorBarrier();
            }
        }
    }
}
