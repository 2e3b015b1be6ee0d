using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.QuickControlLabels.AssignerConfig;
using PRIRORA.UtilsLib;
using Xunit;

namespace QuickControlLabels.Tests
{
    /// <summary>
    /// The quick control label strips' groups (the part's only rules without WPF: its view models, which merge the
    /// labels into the strip texts, take the WPF dispatcher, which does not run under Mono).
    /// </summary>
    public class QuickControlLabelGroupsTests
    {
        [Fact]
        public void EachLocationGetsSixteenStripsOfEightLabelControlsAndEachBankSixteenStripsOfFunctions()
        {
            new QuickControlLabelGroups().BuildGroups();
            var groups = Singleton<GroupManager>.Instance;

            // With separate channel views (this product's options) every selected strip surface and the wave tile
            // has its label controls.
            Assert.Equal(5, QuickControlLabelGroups.DefaultControlLocation.Count);
            var labels = groups.FindControlGroup(new ControlGroupId("WaveChanTile.QuickControlLabelControls"));
            Assert.NotNull(labels);

            // Strip n's controls are those QuickControlLabelViewModel n builds: scope ChannelIndependent, regular n.
            var strips = labels.GetContainedControlGroupIds().Select(groups.FindControlGroup).ToList();
            Assert.Equal(Enumerable.Range(1, 16), strips.Select(strip => strip.Id.Regular));
            var strip5 = strips[4].GetControlIds().ToList();
            Assert.Equal(8, strip5.Count);
            Assert.All(strip5, control => Assert.Equal(
                (AssignerRegularity.ChannelIndependent, 5, 0, AssignerControlLocation.WaveChanTile),
                (control.Regularity, control.Regular, control.Index, control.Location)));
            Assert.Equal("QuickControlLabelControls.TitleLabel", strip5[0].Name);

            // Bank 2 (the bay the strip encoder label assigners look up) holds strips 17 to 32.
            var bank2 = groups.FindFunctionGroup(new FunctionGroupId("QuickControlLabelFunctions", AssignerRegularity.PartiallyRegular, 2));
            Assert.Equal(Enumerable.Range(17, 16), bank2.GetContainedFunctionGroupIds().Select(strip => strip.Regular));
            Assert.Equal(16, groups.FindFunctionGroup(new FunctionGroupId("BlankQuickControlLabelFunctions")).NumFunctionGroups);
        }
    }
}
