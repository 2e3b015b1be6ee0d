using System;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace BroadcastFrontPanel.Tests
{
    /// <summary>The front panel program, started once for the class through its Main (Program) and its telnet prompt.</summary>
    public sealed class RunningFrontPanel : IDisposable
    {
        private readonly TcpClient client;

        /// <summary>Set when the program's console shows its start's last line, "Startup complete".</summary>
        private readonly ManualResetEventSlim startupComplete = new ManualResetEventSlim();

        /// <summary>Set when the console shows an assignment whose control group was not built ("ControlGroup not found").</summary>
        private readonly ManualResetEventSlim controlGroupNotFound = new ManualResetEventSlim();

        public RunningFrontPanel()
        {
            // The program's console is the one it finds at its start (its trace lines go there).
            Console.SetOut(new ConsoleWatch(startupComplete, controlGroupNotFound));
            var main = Type.GetType("BroadcastFrontPanel.Program, BroadcastFrontPanel", true)
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try { main.Invoke(null, new object[] { new string[0] }); }
                catch (Exception e) { failure = e; }
            }) { IsBackground = true };
            thread.Start();
            // Every init section runs; the last waits are for the servers that do not run here (90 s for the assigner
            // servers, 2 minutes for the project server's restore). Telnet after that: its client gets the trace lines too.
            Assert.True(startupComplete.Wait(TimeSpan.FromMinutes(5)), "the start did not reach \"Startup complete\": " + failure);
            Assert.False(controlGroupNotFound.IsSet, "the start assigned a control group that its groups step did not build");

            var until = DateTime.Now.AddSeconds(60);
            while (client == null && DateTime.Now < until && thread.IsAlive)
            {
                try { client = new TcpClient("127.0.0.1", 23); }
                catch (SocketException) { Thread.Sleep(200); }
            }
            Assert.True(client != null, "no telnet prompt on 23: " + failure);
        }

        /// <summary>Types the line until the answer holds the text.</summary>
        public string TypeLine(string line, string awaited)
        {
            var stream = client.GetStream();
            string answer = "";
            var until = DateTime.Now.AddSeconds(90);
            while (!answer.Contains(awaited) && DateTime.Now < until)
            {
                var bytes = Encoding.ASCII.GetBytes(line + "\r\n");
                stream.Write(bytes, 0, bytes.Length);
                answer = ReadFor(stream, TimeSpan.FromSeconds(2));
            }
            return answer;
        }

        /// <summary>A console that notes "Startup complete" and "ControlGroup not found" and drops the rest.</summary>
        private sealed class ConsoleWatch : System.IO.TextWriter
        {
            private readonly ManualResetEventSlim startupComplete;
            private readonly ManualResetEventSlim controlGroupNotFound;
            private string tail = "";

            public ConsoleWatch(ManualResetEventSlim startupComplete, ManualResetEventSlim controlGroupNotFound)
            {
                this.startupComplete = startupComplete;
                this.controlGroupNotFound = controlGroupNotFound;
            }

            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value) => Write(value.ToString());

            public override void Write(string value)
            {
                tail += value;
                if (tail.Contains("Startup complete")) startupComplete.Set();
                if (tail.Contains("ControlGroup not found")) controlGroupNotFound.Set();
                if (tail.Length > 64) tail = tail.Substring(tail.Length - 64);
            }
        }

        private static string ReadFor(NetworkStream stream, TimeSpan time)
        {
            var text = new StringBuilder();
            var buffer = new byte[65536];
            var until = DateTime.Now + time;
            stream.ReadTimeout = 500;
            while (DateTime.Now < until)
            {
                try
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n <= 0) break;
                    text.Append(Encoding.ASCII.GetString(buffer, 0, n));
                }
                catch (System.IO.IOException)
                {
                    // Nothing more for now.
                }
            }
            return text.ToString();
        }

        public void Dispose()
        {
            client?.Dispose();
            // As the start sequencer's close request ends the program. Its disk manager's WMI watcher cannot be stopped under
            // Mono (System.Management has no ManagementEventWatcher.Stop there); the process end stops the rest.
            try { LifetimeManagement.InformShuttingDown(ShutdownSource.Sss); }
            catch (NotImplementedException) { }
        }
    }

    public class ProgramTests : IClassFixture<RunningFrontPanel>
    {
        private readonly RunningFrontPanel panel;

        public ProgramTests(RunningFrontPanel panel)
        {
            this.panel = panel;
        }

        [Fact]
        public void RunsItsInitSectionsAndListsWhatTheyMadeOnItsTelnetPrompt()
        {
            // A command of two levels: the layer manager's layers, with the overview layer its init step makes (which the
            // master selected, master fader and focus fader path steps after it follow).
            string answer = panel.TypeLine("Layer List", "\"Overview\"");

            Assert.Contains("FrontPanel>", answer);
            Assert.Contains("Available layers:", answer);
            Assert.Contains("\"Overview\" PRIRORA.GraphicsAssignerLib.OverviewLayer", answer);
            Assert.Contains("Unknown command 'NoSuchCommand'", panel.TypeLine("NoSuchCommand", "Unknown command"));
        }

        /// <summary>
        /// The function panels' section selections, as the start built them: the strip's and the bay's Aux selections
        /// swap the path's Aux section into its function panel, bus navigation's upper panel Aux selection its Aux
        /// navigation panel into the bus navigation functions the start puts on the panel's controls.
        /// </summary>
        [Theory]
        [InlineData("StripFP.SelectAux", "StripFPFunctions.Path", AssignerRegularity.Input, 3, "StripFPSection.Aux")]
        [InlineData("Bay.SelectAux", BayFunctionPanelFunctionsGroups.TopLevelGroupName, AssignerRegularity.Input, 3, "BayFPSection.Routing.Aux")]
        [InlineData("SelectUpperPanelAux", "BusNavigationFunctions", AssignerRegularity.PerControlSurface | AssignerRegularity.Shared, 0,
            "NavPanelFunctions.Aux")]
        public void ASectionSelectionSwapsInTheSectionBuiltForIt(string selection, string parent, AssignerRegularity regularity, int regular,
            string section)
        {
            var button = new AutoEventAssignerControl(selection + "TestButton", AssignerRegularity.Control, 0, 0);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(button, new FunctionId(selection, AssignerRegularity.Control, 0, 0));

            button.Send(SwitchValueEventArgs.On);

            // The program's assigner swaps on its own thread.
            FunctionGroup parentGroup = Singleton<GroupManager>.Instance.FindFunctionGroup(new FunctionGroupId(parent, regularity, regular));
            var sectionId = new FunctionGroupId(section, regularity, regular);
            SpinWait.SpinUntil(() => parentGroup.GetContainedFunctionGroupIds().Contains(sectionId), TimeSpan.FromSeconds(10));
            Assert.Contains(sectionId, parentGroup.GetContainedFunctionGroupIds());
        }
    }
}
