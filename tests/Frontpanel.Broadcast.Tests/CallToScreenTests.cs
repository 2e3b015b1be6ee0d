using System.Collections.Generic;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.Frontpanel.Broadcast;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UtilsLib;
using Xunit;

namespace Frontpanel.Broadcast.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        public TestAssigner() : base(64, 64) { }
    }

    internal sealed class RecordingControl : EventAssignerControl
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();

        public RecordingControl(string name, AssignerRegularity regularity, int regular) : base(name, regularity, regular, 0)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
        }
    }

    public class CallToScreenTests
    {
        /// <summary>
        /// The job: a bay's "Call To Screen" switch sends the channel view to the screen on that bay's side; the
        /// follow detail screen control's LED is on for the left screen (the lowest-column one) and off for the right.
        /// Console: channel tiles in bays 1 (column 3) and 2 (column 8), each under a screen.
        /// </summary>
        [Fact]
        public void CallToScreenLightsTheFollowLedForTheLeftScreenAndDimsItForTheRight()
        {
            new TestAssigner();
            var config = Path.GetTempFileName();
            FileSerializableObject<ConsoleHardwareConfig>.SerializeViaXmlSerializer(new ConsoleHardwareConfig(
                new[]
                {
                    new TileConfig(TileType.Fader500, "2014", 0, 3, AssignerRegularity.Channel, 1, "Fader Tile 1"),
                    new TileConfig(TileType.Fader500, "2015", 0, 8, AssignerRegularity.Channel, 2, "Fader Tile 2"),
                },
                new[] { new ScreenConfig(ScreenType.Main, 1, 3), new ScreenConfig(ScreenType.Overview, 1, 8) }, null), config);
            ConsoleHardwareConfigStore.LoadHardwareConfigFile(config);
            File.Delete(config);

            var follow = new RecordingControl("ConsoleHardwareConfigStoreFollowDetailScreenCtrl", AssignerRegularity.All, 0);
            var bay1 = new RecordingControl("Bay1CallToScreen", AssignerRegularity.Channel, 1);
            var bay2 = new RecordingControl("Bay2CallToScreen", AssignerRegularity.Channel, 2);
            new CallToScreenManager();
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(bay1, new FunctionId("Call To Screen", AssignerRegularity.Channel, 1, 0));
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(bay2, new FunctionId("Call To Screen", AssignerRegularity.Channel, 2, 0));
            follow.Displays.Clear();

            bay2.Send(SwitchValueEventArgs.Press);
            bay1.Send(SwitchValueEventArgs.Press);

            Assert.Equal(new[] { LedStatus.Off, LedStatus.On },
                follow.Displays.ConvertAll(e => ((LedValueEventArgs)e).LedStatus).ToArray());
        }
    }
}
