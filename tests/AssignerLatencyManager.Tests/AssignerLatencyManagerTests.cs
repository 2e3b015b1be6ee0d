using System;
using System.IO;
using PRIRORA.AssignerLatencyManagerLib;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;
using Xunit;

namespace AssignerLatencyManager.Tests
{
    /// <summary>The latency manager as the assigner calls it: low latency requests, the mode and its Show.</summary>
    public class AssignerLatencyManagerTests
    {
        static string Show(IAssignerLatencyManager manager)
        {
            var output = new StringWriter();
            TextWriter oldOut = Console.Out;
            Console.SetOut(output);
            try { manager.Show("  "); }
            finally { Console.SetOut(oldOut); }
            return output.ToString();
        }

        [Fact]
        public void A_request_is_recorded_only_in_a_switchable_mode_and_outside_initialisation()
        {
            IAssignerLatencyManager manager = new PRIRORA.AssignerLatencyManagerLib.AssignerLatencyManager(AssignerLatencyMode.SustainedLowWhenThingsChange);
            manager.LowLatency("fader 3");
            Assert.Contains("ago from \"fader 3\"", Show(manager));

            LifetimeManagement.InformBeginInit();
            try { manager.LowLatency("during init"); }
            finally { LifetimeManagement.InformEndInit(); }
            Assert.Contains("\"fader 3\"", Show(manager));

            manager.SetAssignerLatencyMode(AssignerLatencyMode.Normal);
            manager.LowLatency("ignored");
            Assert.Equal(AssignerLatencyMode.Normal, manager.GetAssignerLatencyMode());
            Assert.Contains("Latency Mode Not Switchable", Show(manager));
        }
    }
}
