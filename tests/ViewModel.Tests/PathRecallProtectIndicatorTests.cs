using System.Collections.Generic;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel;
using Xunit;

namespace ViewModel.Tests
{
    public class PathRecallProtectIndicatorTests
    {
        // A path's recall protect filter shows one flag per protectable section and the paired flags of the
        // controls that show two sections (compressor or gate, ...); each filter raises the flags that changed and
        // the pairs of those, and nothing shows while the function's output is not valid.
        [Fact]
        public void TheIndicatorShowsTheProtectedSectionsAndRaisesOnlyWhatChanged()
        {
            TestMenu.Start();
            var filter = new ServerFunction(new FunctionId("PathRecallProtectFilter", AssignerRegularity.InputChannel, 1, 0), OutputValidity.Invalid);
            PathRecallProtectIndicatorViewModel indicator = null;
            var raised = new List<string>();
            TestMenu.OnUi(() =>
            {
                indicator = new PathRecallProtectIndicatorViewModel();
                indicator.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
                indicator.BuildAutomaticControlAndAssign(new NetworkFunctionId(filter.Id, AssignerFunctionLocation.Local));
            });
            Assert.True(TestMenu.Eventually(() => filter.JoinsEnded == 1));

            var sections = new Dictionary<AutoSection, bool> { { AutoSection.Gate, true }, { AutoSection.Fader, false } };
            TestMenu.OnUi(() => filter.SendToDisplays(new RecallProtectFilterValueEventArgs(sections)));
            Assert.True(TestMenu.Eventually(() => raised.Contains("GateRecallProtected")));
            Assert.False(indicator.GateRecallProtected);

            TestMenu.OnUi(() => filter.SetOutputValidity(OutputValidity.Valid));
            Assert.True(TestMenu.Eventually(() => indicator.GateRecallProtected));
            Assert.True(indicator.CompGateRecallProtected);
            Assert.False(indicator.FaderRecallProtected);
            Assert.False(indicator.FaderPathMuteRecallProtected);

            raised.Clear();
            var faderToo = new Dictionary<AutoSection, bool> { { AutoSection.Gate, true }, { AutoSection.Fader, true } };
            TestMenu.OnUi(() => filter.SendToDisplays(new RecallProtectFilterValueEventArgs(faderToo)));
            Assert.True(TestMenu.Eventually(() => indicator.FaderRecallProtected));
            Assert.Contains("FaderPathMuteRecallProtected", raised);
            Assert.DoesNotContain("GateRecallProtected", raised);
            Assert.DoesNotContain("CompGateRecallProtected", raised);
        }
    }
}
