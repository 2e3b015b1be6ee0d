/*
 * Builds one KvmControl for every regular of the KvmSwitching regularity and one for every regular
 * of the Networked regularity. It keeps the controls in two lists and registers console commands
 * that print each control's status.
 */
using System;
using System.Collections.Generic;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.KvmCardProxy.KvmControl
{
    /// <summary>
    /// The KvmControlManager is responsible for keeping track of and supervising your KVM controls.
    /// This includes tracking of the internal screen settings and external AMX control inputs.
    /// 
    /// This class creates a KVM control for every local and remote regular.
    /// </summary>
    public class  KvmControlManager
    {
        /// <summary>
        /// Each KvmControl registers its own functions when it is constructed. These lists only
        /// give the console commands something to enumerate. The global:: prefix is needed because
        /// inside this namespace KvmCardProxy resolves to PRIRORA.KvmCardProxy.
        /// </summary>
        private readonly List<global::KvmCardProxy.KvmControl> localKvms = new List<global::KvmCardProxy.KvmControl>();
        private readonly List<global::KvmCardProxy.KvmControl> remoteKvms = new List<global::KvmCardProxy.KvmControl>();

        public KvmControlManager()
        {
            // Both Min and Max are inclusive. For example, Min 1 and Max 4 give four controls,
            // with regulars 1 to 4.
            for (int i = AssignerRegularityHelper.Min(AssignerRegularity.KvmSwitching);
                     i <= AssignerRegularityHelper.Max(AssignerRegularity.KvmSwitching);
                     i++)
            {
                localKvms.Add(new global::KvmCardProxy.KvmControl(AssignerRegularity.KvmSwitching, i));
            }
            
            for (int i = AssignerRegularityHelper.Min(AssignerRegularity.Networked);
                     i <= AssignerRegularityHelper.Max(AssignerRegularity.Networked);
                     i++)
            {
                remoteKvms.Add(new global::KvmCardProxy.KvmControl(AssignerRegularity.Networked, i));
            }

            CreateCommands();
        }

        private void CreateCommands()
        {
            // Adds one command level with ShowLocal and ShowRemote to the shared interpreter. Each
            // command prints every control in its list with an indent.
            CmdLevel cmdLevel = new CmdLevel("KVMControlManager", "KVM Control Manager Commands");
            cmdLevel.AddCmd(new Cmd("ShowLocal", "Show the local (same Network Group) KVM control manager intances.", ShowLocalKvms));
            cmdLevel.AddCmd(new Cmd("ShowRemote", "Show the remote (connected via connectivity) KVM control manager intances.", ShowRemoteKvms));
            Singleton<Interp>.Instance.AddCmd(cmdLevel);
        }

        private void ShowLocalKvms()
        {
            Console.WriteLine("Local KVM Controls:");
            foreach (global::KvmCardProxy.KvmControl local in localKvms)
            {
                local.PrintStatus("    ");
            }
        }
        
        private void ShowRemoteKvms()
        {
            Console.WriteLine("Remote KVM Controls:");
            foreach (global::KvmCardProxy.KvmControl remote in remoteKvms)
            {
                remote.PrintStatus("    ");
            }
        }
    }
}
