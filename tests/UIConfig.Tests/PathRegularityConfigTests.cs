using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using Xunit;

namespace UIConfig.Tests
{
    /// <summary>Which path kinds route to which buses, what they may move, and strip numbering.</summary>
    public class PathRegularityConfigTests
    {
        [Fact]
        public void SourcesRouteOnlyToTheirBusKind()
        {
            Assert.True(AssignerRegularity.MonoAuxLvl.RoutesToBusRegularity(AssignerRegularity.Aux));
            Assert.False(AssignerRegularity.MonoAuxLvl.RoutesToBusRegularity(AssignerRegularity.Stem));
            Assert.True(AssignerRegularity.StereoStemLvl.RoutesToBusRegularity(AssignerRegularity.Stem));
            Assert.True(AssignerRegularity.SpacemapMaster.RoutesToBusRegularity(AssignerRegularity.Master));
            Assert.True(AssignerRegularity.TrackBusCrosspointLevel.RoutesToBusRegularity(AssignerRegularity.TrackBus));
            Assert.True(AssignerRegularity.MixMinusCrosspointLevel.RoutesToBusRegularity(AssignerRegularity.MixMinus));
            // A kind that is no bus routing destination routes from nothing.
            Assert.False(AssignerRegularity.MonoAuxLvl.RoutesToBusRegularity(AssignerRegularity.Chan));
            Assert.True(AssignerRegularity.MonoAuxLvl.HasCrosspointControlToBusRegularity(AssignerRegularity.Aux));
        }

        [Fact]
        public void PathCapabilitiesFollowTheirKind()
        {
            // Only kinds with dynamics may move their fader; every path may move its pan.
            Assert.True(AssignerRegularity.StereoBusLvl.HasMovableProcessingElement(ProcessingOrderElement.Fader));
            Assert.False(AssignerRegularity.Chan.HasMovableProcessingElement(ProcessingOrderElement.Fader));
            Assert.True(AssignerRegularity.Chan.HasMovableProcessingElement(ProcessingOrderElement.Pan));

            // Stems and masters share the Block's activate control.
            Assert.True(AssignerRegularity.Block.HasBlockActivate());
            Assert.False(AssignerRegularity.Stem.HasBlockActivate());
            Assert.False(AssignerRegularity.BasicPortGroupSlave.IsPath());
            Assert.False(AssignerRegularity.EyeconixWireless.IsAudioPath());
        }

        [Fact]
        public void ScreenStripsNumberAcrossScreens()
        {
            Assert.Equal(19, UISizes.ScreenStripToSurfaceStrip(3, 2));
            Assert.Equal(16, UISizes.SurfaceStripToScreenStrip(16, out var screen));
            Assert.Equal(1, screen);
            Assert.Equal(1, UISizes.SurfaceStripToScreenStrip(17, out screen));
            Assert.Equal(2, screen);
        }
    }
}
