using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.DisplayUtils.DisplayStrings;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.DisplayStrings;
using PRIRORA.RalneRen.Platform.ModelCompatibility;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using Xunit;

namespace RalneRen.Platform.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>The viewers a program's settings init creates, once per process.</summary>
    internal static class Viewers
    {
        static Viewers()
        {
            Assigner = TestAssigner.Instance;
            new SystemSettingsViewer();
            ChannelNameDisplayStringInit.Init();
            DisplayAsDelayUnitConverterHelper.RegisterWithSettingsViewerAndHelper();
            new PathNumMapViewer();
            new SystemCapabilitiesViewer();
        }

        public static readonly PRIRORA.AssignerLib.Assigner Assigner;

        /// <summary>What the assigner does when the viewed function sends a value.</summary>
        public static void Show(FunctionViewerControl control, ValueEventArgs value)
        {
            control.Prepare(new PrepareEventArgs { OutputValid = OutputValidity.Valid });
            control.Display(value);
        }
    }

    public class SettingsTests
    {
        private static SystemSettingsViewer Settings
        {
            get
            {
                Assert.NotNull(Viewers.Assigner);
                return SystemSettingsViewer.TheSettingsViewer;
            }
        }

        [Fact]
        public void ChannelNameSkipsAnOptionItsSettingSwitchesOff()
        {
            var args = new ChannelNameOptionDisplayValueEventArgs(new NameDisplayValueEventArgs(NameEditStatus.Normal, "Ch 1", NameEditStatus.Normal, "1"))
            {
                UserLabel = "Vocal",
                InheritedLabel = "Lead",
            };
            BoolSettingViewer userLabel = Settings.CurrentChannelNameOptions[ChannelNameOption.UserLabel];

            Assert.Equal("Vocal", ChannelNameOptionPriorityStack.GetChannelNameOptionDerivedString(args));
            Viewers.Show(userLabel, BoolValueEventArgs.False);
            try
            {
                Assert.Equal("Lead", ChannelNameOptionPriorityStack.GetChannelNameOptionDerivedString(args));
            }
            finally
            {
                Viewers.Show(userLabel, BoolValueEventArgs.True);
            }
        }

        [Fact]
        public void DelayDisplaysFollowTheConsoleSampleRate()
        {
            Viewers.Show(Settings.CurrentSampleRate, new EnumValueEventArgs<SampleRate>(SampleRate.Rate96KHZ));

            Assert.True(DisplayAs.EqCalibratedTime.GetDisplayValue(960, DisplayUnits.Milliseconds, out var ms));
            Assert.Equal(10, ms, 6);

            // A value of another type leaves the setting at its enum's first member, which has no rate.
            Viewers.Show(Settings.CurrentSampleRate, new TextValueEventArgs("96k"));
            Assert.Equal(SampleRate.None, Settings.CurrentSampleRate.GetValue());
        }

        [Fact]
        public void PathNumberMapTranslatesBetweenRegularsAndDisplayNumbers()
        {
            Assert.NotNull(Viewers.Assigner);
            PathNumMapViewer viewer = PathNumMapViewer.TheViewer;
            var changed = new List<AssignerRegularity>();
            viewer.MapChanged += (sender, e) => changed.Add(e.Regularity);

            // Regular 0 shows as 3, regular 1 is hidden, regular 2 shows as 1.
            Viewers.Show(viewer.GetMapViewerControl(AssignerRegularity.NonDryAux), new PathDisplayNumMapValueEventArgs(new List<int> { 3, -1, 1 }));

            Assert.Equal(AssignerRegularity.NonDryAux, Assert.Single(changed));
            Assert.Equal(3, viewer.GetDisplayNumber(AssignerRegularity.NonDryAux, 0));
            Assert.False(viewer.PathDisplayed(AssignerRegularity.NonDryAux, 1));
            Assert.False(viewer.PathDisplayed(AssignerRegularity.NonDryAux, 7));
            Assert.Equal(2, viewer.GetRegular(AssignerRegularity.NonDryAux, 1));
            Assert.Null(viewer.GetRegular(AssignerRegularity.NonDryAux, 2));
            Assert.Equal(new[] { 1, 3 }, viewer.GetVisibleDisplayNumbers(AssignerRegularity.NonDryAux));
            Assert.Equal(new[] { 0, 2 }, viewer.GetVisibleRegulars(AssignerRegularity.NonDryAux));
            Assert.False(viewer.VisibleDisplayNumbersAreContiguous(AssignerRegularity.NonDryAux));

            // A regularity without a map numbers its paths as they are.
            Assert.Equal(4, viewer.GetDisplayNumber(AssignerRegularity.Channel, 4));
        }

        [Fact]
        public void ShowfilesLoadOnlyFromModelsOfTheCurrentModelsFamily()
        {
            Assert.NotNull(Viewers.Assigner);
            Viewers.Show(SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel, new EnumValueEventArgs<Model>(Model.L2));

            HashSet<Model> models = ModelShowfileCompatibility.ModelsToLoadFrom;

            Assert.Contains(Model.L2, models);
            Assert.Contains(Model.TV_X3, models);
            Assert.DoesNotContain(Model.T500A, models);
        }
    }
}
