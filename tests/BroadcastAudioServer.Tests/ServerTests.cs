using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PRIRORA.BroadcastOfflineConfig;
using PRIRORA.DspEngine;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.TalbeVik;
using Xunit;

namespace BroadcastAudioServer.Tests
{
    /// <summary>
    /// The audio server as a user starts it (mono on its exe, which creates its app class and runs its init sections),
    /// once for the tests, with the DSP engine's main node a stand-in on a loopback address of its own (013's and 207's
    /// tests hold 127.0.0.1 to 127.0.0.3), the SNMP agent and network discovery on ports of their own; its telnet prompt
    /// on 2324.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private static readonly string Folder = Path.GetDirectoryName(typeof(Server).Assembly.Location);
        public readonly DspEngineNode Node = new DspEngineNode(IPAddress.Parse("127.0.0.5"), 50000);
        public readonly DateTime Started = DateTime.Now;
        private readonly Process process;
        private readonly ManualResetEventSlim startupComplete = new ManualResetEventSlim();

        public Server()
        {
            string config = Path.Combine(Folder, "BroadcastAudioServer.exe.config");
            string settings = File.ReadAllText(config)
                .Replace("key=\"DspEngine.Main.PrimaryAddress\" value=\"127.0.0.1\"", "key=\"DspEngine.Main.PrimaryAddress\" value=\"127.0.0.5\"");
            if (!settings.Contains("Snmp.Port"))
            {
                settings = settings.Replace("</appSettings>", "<add key=\"Snmp.Port\" value=\"11161\" /><add key=\"NetworkDatabase.Port\" value=\"47774\" /></appSettings>");
            }
            File.WriteAllText(config, settings);
            var start = new ProcessStartInfo("mono", "BroadcastAudioServer.exe")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            process = Process.Start(start);
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null && e.Data.Contains("Startup complete")) startupComplete.Set();
            };
            process.ErrorDataReceived += (sender, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            Assert.True(startupComplete.Wait(TimeSpan.FromSeconds(120)), "the server did not start");
        }

        /// <summary>What the prompt answers to a line typed over telnet (within the seconds given).</summary>
        public string TypeLine(string line, int seconds = 3)
        {
            using (var client = new TcpClient("127.0.0.1", 2324))
            {
                var stream = client.GetStream();
                Read(stream);
                var bytes = Encoding.ASCII.GetBytes(line + "\r\n");
                stream.Write(bytes, 0, bytes.Length);
                return Read(stream, seconds);
            }
        }

        private static string Read(NetworkStream stream, int seconds = 3)
        {
            var text = new StringBuilder();
            var buffer = new byte[8192];
            stream.ReadTimeout = 1000;
            var until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                try
                {
                    int n = stream.Read(buffer, 0, buffer.Length);
                    if (n <= 0) break;
                    text.Append(Encoding.ASCII.GetString(buffer, 0, n));
                }
                catch (IOException)
                {
                    // Nothing more for now.
                }
            }
            return text.ToString();
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit(10000);
            Node.Dispose();
        }
    }

    /// <summary>The control surface's offline config element, as the surface's start makes it, in a domain of its own.</summary>
    public sealed class SurfaceOfflineConfig : MarshalByRefObject
    {
        private static SurfaceConfigElement element;

        public void Start()
        {
            NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.BroadcastControlSurface);
            element = new SurfaceConfigElement();
        }
    }

    [CollectionDefinition("Server")]
    public sealed class ServerCollection : ICollectionFixture<Server>
    {
    }

    [Collection("Server")]
    public class ServerTests
    {
        private readonly Server server;

        public ServerTests(Server server)
        {
            this.server = server;
        }

        // Every init section ran (to "Startup complete"), and the prompt answers over telnet: a two-level command (the IO
        // level lists the Blacklight ports that the server's composition made: six, each with its backup, on both DSP
        // cores) and an unknown one.
        [Fact]
        public void StartsAndListsTheBlacklightPortsOverTelnet()
        {
            string answer = server.TypeLine("IO LiStPorts");
            Assert.Contains("BroadcastAudioServer>", answer);
            Assert.Contains("Main port 6 (GID 5, Main Processor Core)", answer);
            Assert.Contains("Backup port 6 (GID 11, Backup Processor Core)", answer);
            Assert.Contains("Unknown command 'NoSuchCommand'", server.TypeLine("NoSuchCommand"));
        }

        // The DSP engine step links to the node its setting names (DspEngine.Main.PrimaryAddress): the link opens with
        // the handshake (command 10), and once the node has answered it the server sets the engine's time (command 16).
        [Fact]
        public void LinksToTheDspEngineNodeOfItsSetting()
        {
            Assert.NotNull(server.Node.WaitForMessage(16, TimeSpan.FromSeconds(30)));
        }

        // Once started, the server keeps the IO network's configuration in its file (the specifier 020 registers with
        // IONet), written within a sync period of 5 s.
        [Fact]
        public void KeepsTheIoNetworkInItsFile()
        {
            // The server's file paths are those of its platform (a PC's, here).
            ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Windows);
            string file = Path.Combine(SystemFilePaths.ConfigFileDir, "BroadcastAudioServer.IONet.xml");
            var until = DateTime.Now.AddSeconds(20);
            while (!(File.Exists(file) && File.GetLastWriteTime(file) > server.Started) && DateTime.Now < until)
            {
                Thread.Sleep(200);
            }
            Assert.Contains("SnapshottedHostEntry", File.ReadAllText(file));
        }

        // The control surface's offline config subscriber (028's element, in a domain read under the surface's App.config,
        // 023, on the server's discovery port) finds the server, whose offline config service (130) takes it from the
        // network group, rank and index the surface stands in: the server lists it among its offline config clients.
        [Fact]
        public void TakesTheControlSurfacesOfflineConfigSubscriber()
        {
            string folder = Path.GetDirectoryName(typeof(ServerTests).Assembly.Location);
            string config = Path.Combine(folder, "ControlSurface.config");
            File.WriteAllText(config, File.ReadAllText(Path.Combine(folder, "BroadcastControlSurface.App.config"))
                .Replace("</appSettings>", "<add key=\"NetworkDatabase.Port\" value=\"47774\" /></appSettings>"));
            // The domain stays loaded (unloading one crashes Mono's test host now and then).
            var surface = AppDomain.CreateDomain("ControlSurface", null, new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = config });
            ((SurfaceOfflineConfig)surface.CreateInstanceAndUnwrap(typeof(SurfaceOfflineConfig).Assembly.FullName, typeof(SurfaceOfflineConfig).FullName)).Start();

            string answer = "";
            var until = DateTime.Now.AddSeconds(60);
            while (!answer.Contains("Client: \"ControlSurface\"") && DateTime.Now < until)
            {
                answer = server.TypeLine("OLC Clients", 15);
            }
            Assert.Contains("Client: \"ControlSurface\"", answer);
        }

        // Split mode joins a pair of Blacklight ports whose first is odd and whose second follows it, and no other pair.
        [Fact]
        public void SplitModeTakesOnlyAnOddPortAndTheNextOne()
        {
            Assert.Contains("Attempt to Un-set split mode for ports 4 and 5 was not successful", server.TypeLine("EngineConfiguration SplitMode 4 5 f"));
            Assert.Contains("Attempt to Set split mode for ports 3 and 5 was not successful", server.TypeLine("EngineConfiguration SplitMode 3 5 t"));
            Assert.Contains("Attempt to Un-set split mode for ports 3 and 4 was successful", server.TypeLine("EngineConfiguration SplitMode 3 4 f"));
        }
    }
}
