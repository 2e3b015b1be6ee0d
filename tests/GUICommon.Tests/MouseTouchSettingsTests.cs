using PRIRORA.AssignerLib;
using PRIRORA.GUICommon;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace GUICommon.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    public class MouseTouchSettingsTests
    {
        [Fact]
        public void TurningThePressHoldDurationKnobSetsTheProcessPressHoldDurationWithinItsRange()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            Singleton<MouseTouchSettingsStorage>.Instance.CreateAssignerFunctions();
            var knob = new EventAssignerControl("PressHoldDurationKnob", AssignerRegularity.Engine, 0, 0);
            TestAssigner.Instance.AssignByName(knob, "PressHoldDuration", AssignerRegularity.Engine, 0, 0, AssignerFunctionLocation.Local);

            knob.Send(new RealValueEventArgs(750));
            Assert.Equal(750, MouseTouchSettings.PressHoldDuration);

            knob.Send(new RealValueEventArgs(5000));
            Assert.Equal(1000, MouseTouchSettings.PressHoldDuration);
        }
    }
}
