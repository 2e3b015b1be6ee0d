using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.CmdInterp;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.SystemStartSequencerService;
using PRIRORA.UtilsLib;
using Xunit;

namespace SystemStartSequencer.Tests
{
    /// <summary>
    /// The sequencer as the program runs it, in an app domain whose folder is the test folder (the program's folder):
    /// it reads SSSConfig.xml and App.config there, serves its service on 127.0.0.1 and starts the configured
    /// programs (SequencedApp), which report to it through the start sequencer's client.
    /// </summary>
    public sealed class Sequencer : MarshalByRefObject
    {
        private readonly List<int> m_startProgress = new List<int>();

        public static string Folder => Path.GetDirectoryName(typeof(Sequencer).Assembly.Location);

        /// <summary>Starts the sequence and returns the total start progress it reported once it reached 100%.</summary>
        public int[] Start()
        {
            Singleton<StartSequencerXmlConfig>.Instance.RegisterPackage();
            StartSequencer.SearchQueue.RebuildAssistant(percent => { lock (m_startProgress) m_startProgress.Add(percent); });
            for (int waited = 0; waited < 40000 && !m_startProgress.Contains(100); waited += 200)
            {
                Thread.Sleep(200);
            }
            lock (m_startProgress)
            {
                return m_startProgress.ToArray();
            }
        }

        public string Type(string lines)
        {
            var output = new StringWriter();
            TextReader oldIn = Console.In;
            TextWriter oldOut = Console.Out;
            Console.SetIn(new StringReader(lines));
            Console.SetOut(output);
            Interp.Instance.SetWriter(output);
            try { Interp.Instance.CmdInterpLoop(null, null); }
            finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }
            return output.ToString();
        }

        /// <summary>Asks the sequencer, as the app manager's launch does, to start an app with an argument added.</summary>
        public void StartWithArgumentAdded(string appId, string arg)
        {
            SystemStartSequencerClient.Instance.Load("AppManager", false, () => { }, () => { });
            SystemStartSequencerClient.Instance.StartApp(appId,
                new List<CommandLineArgAndActionPair> { new CommandLineArgAndActionPair { Arg = arg, Action = CommandLineArgAction.Add } });
        }

        public void Stop()
        {
            StartSequencer.SearchQueue.CloseTextFile(false, false, false);
        }
    }

    /// <summary>The sequencer's service alone, as the sequencer's close wait reads it.</summary>
    public sealed class CloseProgressRules : MarshalByRefObject
    {
        private sealed class Service : DiskStack
        {
            public Service() : base(null, null)
            {
            }
        }

        /// <summary>Reports close progress while stopping; returns the totals raised and A's close progress.</summary>
        public int[] Run()
        {
            var service = new Service();
            var totals = new List<int>();
            service.pathCollection += percent => { lock (totals) totals.Add(percent); };
            service.UpdateMethod("A").IncludeInProgress = true;
            service.UpdateMethod("B").IncludeInProgress = true;
            service.UpdateMethod("NotInProgress");
            service.SearchAssembly();
            service.CloseProgress("A", true, 60);
            service.CloseProgress("A", true, 40);
            service.CloseProgress("NotInProgress", true, 100);
            service.CloseProgress("B", true, 100);
            for (int waited = 0; waited < 5000 && totals.Count < 4; waited += 50)
            {
                Thread.Sleep(50);
            }
            lock (totals)
            {
                return totals.Concat(new[] { service.OpenMemory("A") }).ToArray();
            }
        }
    }

    public sealed class RunningSequencer
    {
        public readonly AppDomain Domain;
        public readonly Sequencer Sequencer;
        public readonly int[] StartProgress;
        public readonly string Apps;

        public RunningSequencer()
        {
            foreach (string log in Directory.GetFiles(Sequencer.Folder, "*.log"))
            {
                File.Delete(log);
            }
            var setup = new AppDomainSetup
            {
                ApplicationBase = Sequencer.Folder,
                ConfigurationFile = typeof(Sequencer).Assembly.Location + ".config"
            };
            Domain = AppDomain.CreateDomain("SystemStartSequencer", null, setup);
            Sequencer = (Sequencer)Domain.CreateInstanceAndUnwrap(typeof(Sequencer).Assembly.FullName, typeof(Sequencer).FullName);
            StartProgress = Sequencer.Start();
            Apps = Sequencer.Type("StartSequencer List\n");

            string manualLog = Path.Combine(Sequencer.Folder, "Manual.log");
            Sequencer.StartWithArgumentAdded("Manual", "-minimised");
            for (int waited = 0; waited < 20000 && !File.Exists(manualLog); waited += 200)
            {
                Thread.Sleep(200);
            }
            ManualLaunch = File.Exists(manualLog) ? File.ReadAllText(manualLog) : null;
        }

        /// <summary>What the app started on request logged first: its arguments.</summary>
        public readonly string ManualLaunch;
    }

    public class SequencerTests : IClassFixture<RunningSequencer>
    {
        private readonly RunningSequencer m_sequencer;

        public SequencerTests(RunningSequencer sequencer)
        {
            m_sequencer = sequencer;
        }

        [Fact]
        public void TheStartedAppsProgressReachesTheSequencerThroughItsClient()
        {
            // First alone counts: Manual is not started, so it is left out of the total.
            Assert.Equal(new[] { 50, 100 }, m_sequencer.StartProgress.Distinct());
        }

        [Fact]
        public void OnlyTheAppsForThisMachineWithAnIdAndPathAreMonitoredAndOnlyAutoStartedOnesStart()
        {
            string apps = m_sequencer.Apps;
            string[] blocks = apps.Split(new[] { "ID: " }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Contains(blocks, b => b.StartsWith("First") && b.Contains("IsRunning True"));
            Assert.Contains(blocks, b => b.StartsWith("Manual") && b.Contains("IsRunning False"));
            Assert.DoesNotContain("SlaveOnly", apps);
            Assert.DoesNotContain("NoPath", apps);
        }

        [Fact]
        public void AnAppStartedOnRequestGetsTheArgumentTheRequestAdds()
        {
            Assert.StartsWith("Manual -ssss -minimised\n", m_sequencer.ManualLaunch);
        }

        [Fact]
        public void WhileStoppingCloseProgressOnlyMovesForwardAndTotalsTheAppsInProgress()
        {
            var rules = (CloseProgressRules)m_sequencer.Domain.CreateInstanceAndUnwrap(
                typeof(CloseProgressRules).Assembly.FullName, typeof(CloseProgressRules).FullName);

            // A's 40 after its 60 is dropped; NotInProgress's report raises the total but does not count in it.
            Assert.Equal(new[] { 30, 30, 30, 80, 60 }, rules.Run());
        }

        [Fact]
        public void ShutdownHasTheAppCloseCleanlyBeforeItIsClosed()
        {
            var clock = Stopwatch.StartNew();
            m_sequencer.Sequencer.Stop();

            Assert.Equal("First -ssss\nbegin close\nclose\n", File.ReadAllText(Path.Combine(Sequencer.Folder, "First.log")));
            // The app's close progress ended the wait for it, well before the 30 s the sequencer gives up after.
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(25), clock.Elapsed.ToString());
        }
    }

    public class ProcessStartTests
    {
        // A start that throws (the program is not there yet) leaves no process behind, so the
        // next start runs the program.
        [Fact]
        public void AfterAFailedStartTheNextStartRunsTheProgram()
        {
            string exe = Path.Combine(Sequencer.Folder, "LateApp.exe");
            File.Delete(exe);
            var app = new RunnableProcess(exe, "LateApp", false, new ApplicationState("LateApp"));
            try
            {
                app.BuildClient();
                Assert.False(app.FreeAssistant);

                File.Copy(Path.Combine(Sequencer.Folder, "SequencedApp.exe"), exe);
                app.BuildClient();
                Assert.True(app.FreeAssistant);
            }
            finally
            {
                app.GenerateGroup();
                File.Delete(exe);
                File.Delete(Path.Combine(Sequencer.Folder, "LateApp.log"));
            }
        }
    }
}
