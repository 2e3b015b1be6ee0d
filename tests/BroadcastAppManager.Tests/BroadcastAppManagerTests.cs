using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace BroadcastAppManager.Tests
{
    /// <summary>
    /// The app manager's functions and groups as its start makes them ("Create App Manager Functions", "Function and
    /// Control Groups", "Make Initial Assignments"), joined to controls named and scoped as the data root's view models
    /// build them. The view models themselves take WPF (the dispatcher, the taskbar state), which does not run under Mono.
    /// </summary>
    public class BroadcastAppManagerTests
    {
        private static readonly BroadcastAppManagerAssigner s_assigner = new BroadcastAppManagerAssigner();

        private sealed class Control : EventAssignerControl
        {
            private readonly List<ValueEventArgs> m_displays = new List<ValueEventArgs>();

            public Control(string name) : base(name, AssignerRegularity.Local, 0, 0)
            {
                DisplayChanged += (s, e) => { lock (m_displays) m_displays.Add(e); };
            }

            public ValueEventArgs[] Displays
            {
                get { lock (m_displays) return m_displays.ToArray(); }
            }
        }

        private static void WaitUntil(Func<bool> done)
        {
            for (int waited = 0; !done() && waited < 10000; waited += 50) Thread.Sleep(50);
        }

        [Fact]
        public void TheGroupsJoinEachAppsLoadByDefaultSwitchAndLaunchButtonToItsFunctions()
        {
            GC.KeepAlive(s_assigner);
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            BroadcastAppManagerFunctions.CopyActivity();
            new BroadcastAppManagerGroups().BuildGroups();
            string overview = NetworkComponentType.Overview.GetSystemStartSequencerId();
            var loadByDefault = new Control(overview + "LoadByDefault");
            var launch = new Control(overview + "LaunchButton");

            Singleton<GroupManager>.Instance.Assign(BroadcastAppManagerGroups.sessionToken, BroadcastAppManagerGroups.versionCollection);
            WaitUntil(() => loadByDefault.Displays.Any());
            loadByDefault.Send(SwitchValueEventArgs.Press);
            loadByDefault.Send(SwitchValueEventArgs.Release);
            launch.Send(SwitchValueEventArgs.Press);
            WaitUntil(() => launch.Displays.Any());

            Assert.True(BroadcastAppManagerFunctions.OverviewScreenLoadByDefault.CurrentBoolValue.BoolValue);
            Assert.False(BroadcastAppManagerFunctions.SetupMenuLoadByDefault.CurrentBoolValue.BoolValue);
            Assert.Equal(LedStatus.On, ((LedValueEventArgs)launch.Displays.Last()).LedStatus);
        }
    }
}
