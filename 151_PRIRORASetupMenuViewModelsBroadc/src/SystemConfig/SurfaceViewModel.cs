/*
 * Tracks which of a fixed set of applications are running and offers a command that kills one by
 * its ApplicationId. A static table maps each id to a process name, used for the running check,
 * and an id passed with that name to ProcessKiller. RebuildApplicationList syncs the bound
 * collection with which processes exist. The command's parameter is cast to ApplicationId and
 * looked up in the same table. On a Broadcast screen configuration, the constructor adds a second
 * channel view entry to the table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using PRIRORA.FrontPanel.Shared;
using PRIRORA.NetworkTypes;
using PRIRORA.ScreenConfigurationLib;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    public class SurfaceViewModel : ContainerViewModel
    {
        /// <summary>
        /// An immutable pair: the process name checked by RebuildApplicationList and the id passed
        /// to ProcessKiller.
        /// </summary>
        private class RebootableAppInfo
        {
            private readonly string processName;
            private readonly string sssId;
            
            public RebootableAppInfo(string processName, string sssId)
            {
                this.processName = processName;
                this.sssId = sssId;
            }

            
            public string ProcessName { get { return processName; } }
            
            public string SssId { get { return sssId; } }
        }


        
        /// <summary>
        /// Static, so the entry added by the constructor is shared by every instance and stays for
        /// the life of the process. ChannelView and an added ChannelView2 share the process name
        /// BroadcastChannelView, so either process makes both appear running.
        /// </summary>
        private static readonly Dictionary<ApplicationId, RebootableAppInfo> rebootableApps =
            new Dictionary<ApplicationId, RebootableAppInfo>
            {
               {ApplicationId.AudioServer, new RebootableAppInfo("BroadcastAudioServer", "TempestBroadcast.BroadcastAudioServer")},
               {ApplicationId.FrontPanel, new RebootableAppInfo("BroadcastFrontPanel", "TempestBroadcast.BroadcastFrontPanel")},
               {ApplicationId.ControlSurface, new RebootableAppInfo("BroadcastControlSurface", "TempestBroadcast.BroadcastControlSurface")},
               {ApplicationId.MeterDataManager, new RebootableAppInfo("BroadcastMeterDataManager", "TempestBroadcast.BroadcastMeterDataManager")},
               {ApplicationId.ChannelView, new RebootableAppInfo("BroadcastChannelView", "TempestBroadcast.BroadcastChannelView1")}, 
               {ApplicationId.AutomationMenu, new RebootableAppInfo("BroadcastAutomationMenu", "TempestBroadcast.BroadcastAutomationMenu")},
               {ApplicationId.EffectsMenu, new RebootableAppInfo("BroadcastEffectsMenu", "TempestBroadcast.BroadcastEffectsMenu")},
               {ApplicationId.SetupMenu, new RebootableAppInfo("BroadcastSetupMenu", "TempestBroadcast.BroadcastSetupMenu")},
               {ApplicationId.OverviewScreen, new RebootableAppInfo("BroadcastOverviewScreen", "TempestBroadcast.BroadcastOverviewScreen")},
               {ApplicationId.SmallScreen, new RebootableAppInfo("BroadcastSmallScreen", "TempestBroadcast.BroadcastSmallScreen")},
               {ApplicationId.TinyScreen, new RebootableAppInfo("BroadcastTinyScreen", "TempestBroadcast.BroadcastTinyScreen")}
            };

        private ICommand refreshProcessCommand;
        private ObservableCollection<ApplicationId> runningRebootableApps;

        
        public SurfaceViewModel()
        {
            RunningRebootableApps = new ObservableCollection<ApplicationId>();
            // In design mode the screen configuration lookup is skipped entirely.
            if (!UtilsLib.Platform.ProcessUtil.IsInDesignMode)
            {
                if (ScreenConfiguration.Instance.HasScreenType(ScreenID.Broadcast))
                {
                    // The table is static, so without this check a second instance would add a
                    // duplicate key and Add would throw ArgumentException.
                    if (!rebootableApps.ContainsKey(ApplicationId.ChannelView2))
                    {
                        rebootableApps.Add(ApplicationId.ChannelView2,
                            new RebootableAppInfo("BroadcastChannelView", "TempestBroadcast.BroadcastChannelView2"));
                    }
                }
            }
            CreateCommands();
        }

        
        public ICommand RefreshProcessCommand
        {
            get { return refreshProcessCommand; }
            private set { refreshProcessCommand = value; }
        }

        
        public ObservableCollection<ApplicationId> RunningRebootableApps
        {
            get { return runningRebootableApps; }
            private set { runningRebootableApps = value; }
        }
        
        /// <summary>
        /// Each call re-checks every table entry. It adds ids whose process exists and that are not
        /// listed yet, and removes ids whose process is gone. Remove on an id that is not listed
        /// does nothing.
        /// </summary>
        public void RebuildApplicationList()
        {
            foreach (var entry in rebootableApps)
            {
                if (UtilsLib.ProcessUtil.ProcessExists(entry.Value.ProcessName))
                {
                    if (!RunningRebootableApps.Contains(entry.Key))
                    {
                        RunningRebootableApps.Add(entry.Key);
                    }
                }
                else
                {
                    RunningRebootableApps.Remove(entry.Key);
                }
            }
        }


        
        private void CreateCommands()
        {
            RefreshProcessCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = applicationId => KillApplication((ApplicationId)applicationId)
            };
        }

        
        internal static void KillApplication(ApplicationId applicationId)
        {
            // If the assertion does not stop execution, an unknown id makes the indexer throw
            // KeyNotFoundException.
            PriroraAssert.Assert(rebootableApps.ContainsKey(applicationId));
            var appInfo = rebootableApps[applicationId];
            ProcessKiller.KillProcess(appInfo.SssId, appInfo.ProcessName);
        }
    }
}
