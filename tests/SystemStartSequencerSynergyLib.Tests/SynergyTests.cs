using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.SystemStartSequencerSynergyLib;
using PRIRORA.TalbeVik;
using Xunit;

namespace SystemStartSequencerSynergyLib.Tests
{
    /// <summary>
    /// A console's two sequencers in one application domain, whose App.config makes this machine the Master of the
    /// network group "SynergyTest" (index 1), with discovery on 127.0.0.1: the controlled one serves the synergy
    /// service and is found as a Slave of the group; the controlling one fetches its logs and asks it to exit.
    /// </summary>
    public class SequencerPair : MarshalByRefObject
    {
        /// <summary>Logs under the product's folders, as on a PC.</summary>
        public static void SetPaths()
        {
            ProcessUtil.SetSoftwarePlatform(SoftwarePlatform.Windows);
            SystemFilePaths.SetProductFileStructure(SystemFilePaths.ProductFileStructure.TempestBroadcast);
        }

        /// <summary>The logs the controlling sequencer saved (name: content), then whether it asked for a shutdown.</summary>
        public string[] CollectLogsThenExit(string[] logNames, string alreadyHeld)
        {
            SetPaths();
            var manager = new SystemStartSequencerSynergyServiceManager();
            var shutdownRequested = new ManualResetEventSlim();
            manager.Service.ExitRequested += (sender, e) =>
            {
                if (e.Shutdown)
                {
                    shutdownRequested.Set();
                }
                manager.Service.InformSubscriberOfExitProgress(100);
            };
            string remoteFolder = Path.Combine(SystemFilePaths.BaseLogFileDir, "Remote", "2-1-" + Environment.MachineName);
            Directory.CreateDirectory(remoteFolder);
            File.WriteAllText(Path.Combine(remoteFolder, alreadyHeld), "held");
            var settings = new NetworkDatabaseSettings { InterfaceAddress = IPAddress.Loopback, Port = 47751, ReplyWait = TimeSpan.FromSeconds(1) };
            using (var controlled = new NetworkDatabase(settings, new NetworkGroupManager("SynergyTest", MachineRank.Slave, 2, false)))
            {
                controlled.StartDiscovering(NetworkComponentType.Derived_System_Start_Synergy);
                controlled.MakeDiscoverable();
                var synergy = new SystemStartSequencerSynergy();
                NetworkDatabase.Instance.StartDiscovering(NetworkComponentType.SecondaryDevice);
                string[] saved = null;
                for (int wait = 0; wait < 300 && (saved == null || saved.Length < logNames.Length); wait++)
                {
                    Thread.Sleep(100);
                    saved = logNames.Select(name => Path.Combine(remoteFolder, name)).Where(File.Exists).ToArray();
                }
                // The last file found may still be being written.
                Thread.Sleep(200);
                var results = logNames.Select(name => name + ": " + File.ReadAllText(Path.Combine(remoteFolder, name))).ToList();
                Directory.Delete(remoteFolder, true);

                synergy.ExitOtherSystemStartSequencers(true);
                synergy.WaitForOtherSystemStartSequencersToExit(3000);
                results.Add(shutdownRequested.Wait(TimeSpan.FromSeconds(5)) ? "shutdown requested" : "no shutdown request");
                return results.ToArray();
            }
        }
    }

    public class SynergyTests
    {
        private static string[] WriteLogs(params string[] contents)
        {
            SequencerPair.SetPaths();
            Directory.CreateDirectory(SystemFilePaths.BaseLogFileDir);
            string run = "Run_" + Guid.NewGuid().ToString("N");
            return contents.Select((content, i) =>
            {
                string name = run + "_" + i + ".zip";
                File.WriteAllText(Path.Combine(SystemFilePaths.BaseLogFileDir, name), content);
                return name;
            }).ToArray();
        }

        private static void DeleteLogs(IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                File.Delete(Path.Combine(SystemFilePaths.BaseLogFileDir, name));
            }
        }

        [Fact]
        public void TheMasterFetchesTheLogsItLacksFromItsGroupsSequencersAndHasThemExit()
        {
            string[] logs = WriteLogs("first run", "second run", "third run");
            try
            {
                string config = typeof(SequencerPair).Assembly.Location + ".config";
                AppDomain domain = AppDomain.CreateDomain("SequencerPair", null,
                    new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(config), ConfigurationFile = config });
                var pair = (SequencerPair)domain.CreateInstanceAndUnwrap(typeof(SequencerPair).Assembly.FullName, typeof(SequencerPair).FullName);

                string[] results = pair.CollectLogsThenExit(logs, logs[1]);

                Assert.Equal(new[] { logs[0] + ": first run", logs[1] + ": held", logs[2] + ": third run", "shutdown requested" }, results);
            }
            finally
            {
                DeleteLogs(logs);
            }
        }

        [Fact]
        public void EachLogIsOfferedOncePerRoundInSectionsAndNotAgainOnceSavedAndExitProgressReachesTheSubscriber()
        {
            var big = new string('x', 1536 * 1024);
            string[] logs = WriteLogs(big, "small", "ignored");
            try
            {
                var manager = new SystemStartSequencerSynergyServiceManager();
                string endpoint = NetworkServiceManager.Instance.Services
                    .Single(s => s.ServiceTypeName == typeof(ISystemStartSequencerSynergyService).ToString()).BaseAddresses.Single();
                var client = new SystemStartSequencerSynergyClient(new Uri(endpoint));
                Assert.Equal(0, client.RegisterWithServer());

                var first = Fetch(client, new[] { logs[2] });
                Assert.Equal(big, first[logs[0]]);
                Assert.Equal("small", first[logs[1]]);
                Assert.False(first.ContainsKey(logs[2]));
                client.ReportSavedLog(logs[0]);

                Assert.Equal(0, client.RegisterWithServer());
                var second = Fetch(client, null);
                Assert.False(second.ContainsKey(logs[0]));
                Assert.True(second.ContainsKey(logs[1]) && second.ContainsKey(logs[2]));

                var progress = new BlockingCollection<string>();
                client.Callback.ExitProgressUpdate += (sender, e) => progress.Add(e.Guid + " " + e.Progress);
                manager.Service.InformSubscriberOfExitProgress(40);
                Assert.True(progress.TryTake(out string reported, 5000));
                Assert.Equal(client.Guid + " 40", reported);
            }
            finally
            {
                DeleteLogs(logs);
            }
        }

        /// <summary>The logs of one round, by name (a log offered twice in it fails the test).</summary>
        private static Dictionary<string, string> Fetch(SystemStartSequencerSynergyClient client, IEnumerable<string> ignore)
        {
            var files = new Dictionary<string, string>();
            SynergyRemoteLogFile file;
            while ((file = client.RequestNextLog(ignore)) != null)
            {
                files.Add(file.FileName, System.Text.Encoding.ASCII.GetString(file.FileData, 0, (int)file.FileLength));
            }
            return files;
        }
    }
}
