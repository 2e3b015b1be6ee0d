using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.AudioServer.CentreSectionLib;
using PRIRORA.AudioServer.CentreSectionLib.DspRedundancy;
using PRIRORA.AudioServer.Initialisation;
using PRIRORA.AudioServer.SystemCapabilities;
using PRIRORA.DspEngine;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;
using Xunit;

namespace AudioServer.Tests
{
    /// <summary>The one assigner of the process, made by the first test that needs it.</summary>
    internal sealed class DspTestAssigner : LocalAssigner
    {
        private static readonly object s_lock = new object();

        private DspTestAssigner() : base(256, 1024) { }

        public static PRIRORA.AssignerLib.Assigner Ensure()
        {
            lock (s_lock)
            {
                if (PRIRORA.AssignerLib.Assigner.TheAssigner == null)
                    new DspTestAssigner();
                return PRIRORA.AssignerLib.Assigner.TheAssigner;
            }
        }
    }

    internal sealed class LedControl : EventAssignerControl
    {
        public LedControl(string functionName) : base("Test." + functionName)
        {
            DisplayChanged += (sender, e) => Led = (e as LedValueEventArgs)?.LedStatus;
            DspTestAssigner.Ensure().AssignById(this, new FunctionId(functionName), AssignerFunctionLocation.Local);
        }

        public LedStatus? Led { get; private set; }
    }

    internal sealed class ErrorStateReporter : IReportDspErrorState
    {
        private bool hasErrorState;

        public bool HasErrorState
        {
            get { return hasErrorState; }
            set { hasErrorState = value; HasErrorStateChanged?.Invoke(this, EventArgs.Empty); }
        }

        public event EventHandler HasErrorStateChanged;
    }

    /// <summary>The DSP side of the audio server: its DSP engine on the node stand-in, the DSP state monitors, the centre section.</summary>
    public class DspEngineTests
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        private static bool WaitUntil(Func<bool> condition)
        {
            DateTime end = DateTime.UtcNow + Timeout;
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(50);
            return condition();
        }

        [Fact]
        public void TheEngineLinksToTheNodeTheSettingNamesAndTheConnectionPermittedFunctionHoldsTheLink()
        {
            DspTestAssigner.Ensure();
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            using (var node = new DspEngineNode(IPAddress.Parse("127.0.0.3"), 50000))
            {
                // As the server's "DSP Engine" step: no boot code images here, no default addresses.
                DspEngine.Init(true, Model.T500A, Singleton<SystemSampleRate>.Instance, "DspBootCode\\Monitor.rtb",
                               new Dictionary<DspHardwareVariant, string> { { DspHardwareVariant.HardwareVariant6, "DspBootCode\\HardwareVariant6\\DspEngineBoot_HwVar6.rtb" } },
                               "", "", "", "");

                // The link comes up and opens with the handshake (command 10).
                Assert.NotNull(node.WaitForMessage(10, Timeout));

                var permitted = new LedControl("DspConnectionPermitted");
                Assert.Equal(LedStatus.On, permitted.Led);

                // "Release Active Control": the link is dropped and stays down.
                new LedControl("SwitchOff.DspConnectionPermitted").Send(SwitchValueEventArgs.On);
                Assert.Equal(LedStatus.Off, permitted.Led);
                Assert.False(PRIRORA.AudioEngineLib.AudioEngine.Instance.ConnectionPermitted);
                Assert.True(WaitUntil(() => node.OpenLinks == 0));

                // "Take Active Control": the link comes back.
                new LedControl("SwitchOn.DspConnectionPermitted").Send(SwitchValueEventArgs.On);
                Assert.Equal(LedStatus.On, permitted.Led);
                Assert.True(WaitUntil(() => node.OpenLinks > 0));
            }
        }

        [Fact]
        public void ADspHasErrorsWhileAnyOfItsReportersIsInError()
        {
            DspTestAssigner.Ensure();
            var first = new ErrorStateReporter();
            var second = new ErrorStateReporter();
            DspStateMonitor main = Singleton<GlobalDspStateMonitor>.Instance.GetMonitorByRank(RedundancyRank.Main);
            main.AddDspErrorStateReporter(first);
            main.AddDspErrorStateReporter(second);
            var mainHasErrors = new LedControl("MainDspHasErrors");
            var backupHasErrors = new LedControl("BackupDspHasErrors");

            first.HasErrorState = true;
            second.HasErrorState = true;
            first.HasErrorState = false;
            Assert.Equal(LedStatus.On, mainHasErrors.Led);

            second.HasErrorState = false;
            Assert.Equal(LedStatus.Off, mainHasErrors.Led);
            Assert.Equal(LedStatus.Off, backupHasErrors.Led);
        }

        [Fact]
        public void WhatWaitsForTheCentreSectionRunsOnceTheStartUpHasEnded()
        {
            var calls = new List<string>();
            LifetimeManagement.InformBeginInit();
            CentreSection.CallWhenCentreSectionFullyCreated((sender, e) => calls.Add("during start-up"));
            Assert.Empty(calls);

            LifetimeManagement.InformEndInit();
            CentreSection.CallWhenCentreSectionFullyCreated((sender, e) => calls.Add("after"));
            Assert.Equal(new[] { "during start-up", "after" }, calls);
        }
    }
}
