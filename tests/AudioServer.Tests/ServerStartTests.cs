using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.AudioServer;
using PRIRORA.AudioServer.SystemCapabilities;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace AudioServer.Tests
{
    public static class Log
    {
        public static readonly List<string> Entries = new List<string>();
    }

    /// <summary>Made anew by each composition run, so the log counts the runs.</summary>
    [Export(typeof(IServerEarlyBootstrapComponent)), PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class EarlyComponent : ServerEarlyBootstrapComponent
    {
        public EarlyComponent() { Log.Entries.Add("early component"); }
    }

    [Export(typeof(IServerBootstrapComponent)), PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class BootstrapComponent : ServerBootstrapComponent
    {
        public BootstrapComponent() { Log.Entries.Add("bootstrap component"); }
    }

    /// <summary>A program's model monitor, exported as the audio server exports its own.</summary>
    [Export(typeof(IServerBootstrapComponent))]
    public sealed class ModelMonitor : SystemModelMonitor, IServerBootstrapComponent
    {
        public void TraceConstruction() { }

        protected override void UpdateConfigurationAccordingToModel()
        {
            Log.Entries.Add("configured for " + Singleton<SystemModel>.Instance.CurrentModel);
        }
    }

    /// <summary>The main section of an audio server program, as 020's app lays it out around the common entries.</summary>
    sealed class TestServerApp : AudioServerApp
    {
        public void RunMainSection()
        {
            var section = new InitSection("Main");
            section.AddLast(CreateInitElement("Early Static Construction", parameters => DoEarlyStaticConstruction()));
            section.AddLast(CreateInitElement("Composition Early Preparation", parameters => Log.Entries.Add("early preparation")));
            AddCommonAudioServerEntriesToInitSection(section);
            section.AddLast(CreateInitElement("Composition Late Preparation", parameters => Log.Entries.Add("late preparation")));
            section.PerformInit(new InitParameters());
        }
    }

    public class ServerStartTests
    {
        [Fact]
        public void TheCommonEntriesRunTheBootstrapComponentsOnceAndTheModelMonitorFollowsTheModel()
        {
            new TestServerApp().RunMainSection();

            var started = Log.Entries.ToList();
            Assert.Equal(new[] { "early component", "early preparation" }, started.Take(2));
            Assert.Equal("late preparation", started.Last());
            // Between the preparations: each bootstrap component made once, the monitor configuring for the model it found.
            Assert.Equal(new[] { "bootstrap component", "configured for Unspecified" },
                         started.Skip(2).Take(started.Count - 3).OrderBy(entry => entry));

            Singleton<SystemModel>.Instance.SetModel(Model.T500A);
            Singleton<SystemModel>.Instance.SetModel(Model.T500A);
            Singleton<SystemModel>.Instance.SetModel(Model.TCRAT80);

            Assert.Equal(new[] { "configured for T500A", "configured for TCRAT80" }, Log.Entries.Skip(started.Count));
            Assert.Equal(Model.TCRAT80, Singleton<SystemModel>.Instance.CurrentModel);
        }
    }
}
