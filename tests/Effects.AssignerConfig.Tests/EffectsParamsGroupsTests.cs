using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.Effects.AssignerConfig.GroupBuilders;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace Effects.AssignerConfig.Tests
{
    /// <summary>
    /// The effects parameter groups (the effects menu, 024, and the front panel, 025, build them): each effect slot's
    /// top-level group starts on the no-type group at its Type swap point, each effects container host has its
    /// parameter display control group id, and the effects rack's group is built.
    /// </summary>
    // One collection: the builders fill the one group manager and the effect function groups' shared slot tables.
    [Collection("Effects groups")]
    public class EffectsParamsGroupsTests
    {
        private static readonly object BuildLock = new object();
        private static bool built;

        public EffectsParamsGroupsTests()
        {
            lock (BuildLock)
            {
                if (!built)
                {
                    Assert.NotNull(TestAssigner.Instance);
                    new EffectsParamsGroups().BuildGroups();
                    built = true;
                }
            }
        }

        [Fact]
        public void EachEffectSlotStartsWithNoEffectTypeSwappedIn()
        {
            var slot = Singleton<GroupManager>.Instance.FindFunctionGroup(new FunctionGroupId(EffectsParamsGroups.TopLevelFunctionGroupName, AssignerRegularity.EffectSlot, 96, 0));

            Assert.Equal(new[] { EffectsParamsGroups.NoTypeFunctionGroup.Id }, slot.GetContainedFunctionGroupIds());
            Assert.Equal("Type", slot.GetSwapPointKeyForIndex(0));
        }

        [Fact]
        public void EachContainerHostHasItsOwnParameterDisplayGroup()
        {
            Assert.Equal("EffectsSettingsWindow.EffectsParams", EffectsParamsGroups.GetTopLevelControlGroupId(AssignerControlLocation.EffectsSettingsWindow).Name);
            Assert.Equal("ChannelView2.EffectsParams", EffectsParamsGroups.GetTopLevelControlGroupId(AssignerControlLocation.ChannelView2).Name);
            // Only the effects rack's display control group is built (the front panel's rack assigner follows it).
            Assert.NotNull(Singleton<GroupManager>.Instance.FindControlGroup(EffectsParamsGroups.GetTopLevelControlGroupId(AssignerControlLocation.EffectsSettingsWindow)));
            Assert.Null(Singleton<GroupManager>.Instance.FindControlGroup(EffectsParamsGroups.GetTopLevelControlGroupId(AssignerControlLocation.ChannelView2)));
        }
    }
}
