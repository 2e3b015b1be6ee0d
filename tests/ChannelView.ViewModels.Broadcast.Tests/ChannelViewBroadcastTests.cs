using System.Collections.Generic;
using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips;
using PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Events;
using PRIRORA.ViewModel.Presets;
using InputViewModel = PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow.InputViewModel;
using Xunit;

namespace ChannelView.ViewModels.Broadcast.Tests
{
    /// <summary>Stands in for a function of the console (a path's input, its fader remote control): what the channel view's controls send it.</summary>
    internal sealed class RecordingFunction : AssignerFunction, IEndsJoins
    {
        private readonly List<ValueEventArgs> received = new List<ValueEventArgs>();

        public RecordingFunction(string name, AssignerRegularity regularity, int regular, OutputValidity outputValid = OutputValidity.Valid)
            : base(new FunctionId(name, regularity, regular, 0), DisplayAs.TextBox, outputValid: outputValid) { }

        public bool Joined { get; private set; }

        public List<ValueEventArgs> Received { get { lock (received) return received.ToList(); } }

        public void JoinEnded() => Joined = true;

        protected override void Input(ValueEventArgs e) { lock (received) received.Add(e); }

        /// <summary>Joins the channel view's control of that name to this function, as the channel view's groups do.</summary>
        public RecordingFunction JoinedTo(string control, AssignerRegularity regularity, int regular)
        {
            TestMenu.OnUi(() => PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(new ControlId(control, regularity, regular, 0),
                AssignerControlLocation.Local, Id, AssignerFunctionLocation.Local));
            Assert.True(TestMenu.Eventually(() => Joined));
            return this;
        }

        public void Show(ValueEventArgs value) => TestMenu.OnUi(() => SendToDisplays(value));
    }

    public class ChannelViewBroadcastTests
    {
        static ChannelViewBroadcastTests()
        {
            // As the channel view's start sets them: its presets browser keeps its settings in the product's folders.
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.SystemFilePaths.SetProductFileStructure(PRIRORA.TalbeVik.SystemFilePaths.ProductFileStructure.TempestBroadcast);
            // The path numbering the strips' routing overview shows buses by, as the channel view's settings init makes it.
            TestMenu.OnUi(() => new PathNumMapViewer());
            // The details window's input panel, loaded once: the assigner takes each control once.
            PathPresetsViewModel presets = null;
            InputViewModel input = null;
            TestMenu.OnUi(() =>
            {
                input = new InputViewModel(presets = new PathPresetsViewModel());
                input.Load();
            });
            Presets = presets;
            Input = input;
        }

        private static readonly PathPresetsViewModel Presets;

        private static readonly InputViewModel Input;

        private const AssignerRegularity Path = AssignerRegularity.PartRegular;

        // The channel details' input panel, loaded as the details window loads it (its controls under "ChannelInput." in
        // the bay's path scope), shows its functions' values and sends its presses to them: a lit follow group LED
        // names the record return's source, and a source switch lights from its function.
        [Fact]
        public void AChannelsInputFollowsItsAssignerValues()
        {
            var input = Input;
            new RecordingFunction("InputRecordReturnActive", Path, 1).JoinedTo("ChannelInput.RecordReturnActive", Path, 1);
            var group3 = new RecordingFunction("InputFollowGroup3", Path, 1).JoinedTo("ChannelInput.FollowGroup3RecordReturn", Path, 1);
            var sourceA = new RecordingFunction("InputSourceA", Path, 1).JoinedTo("ChannelInput.SourceAIn", Path, 1);

            group3.Show(LedValueEventArgs.On);
            sourceA.Show(LedValueEventArgs.On);
            Assert.True(TestMenu.Eventually(() => input.RecordReturnSourceString == "Follow 3" && input.SourceAIn.BoolLedState));

            input.SourceAIn.SendPress();
            Assert.True(TestMenu.Eventually(() => sourceA.Received.OfType<SwitchValueEventArgs>().Any(e => e.SwitchValue == SwitchEventType.Press)));
            // The input is shared by the tests: its follow group is left unlit.
            group3.Show(LedValueEventArgs.Off);
            Assert.True(TestMenu.Eventually(() => input.RecordReturnSourceString == "Local"));
        }

        // The record return's source: the last lit follow group (the groups counted up), "Local" with none lit, and
        // nothing while the record return's function is not valid.
        [Fact]
        public void TheRecordReturnSourceIsTheLastLitGroupAndBlankWhileInvalid()
        {
            var input = Input;
            var active = new RecordingFunction("RecordReturnActive2", Path, 1).JoinedTo("ChannelInput.RecordReturnActive", Path, 1);
            var group2 = new RecordingFunction("FollowGroup2", Path, 1).JoinedTo("ChannelInput.FollowGroup2RecordReturn", Path, 1);
            var group4 = new RecordingFunction("FollowGroup4", Path, 1).JoinedTo("ChannelInput.FollowGroup4RecordReturn", Path, 1);

            group2.Show(LedValueEventArgs.On);
            group4.Show(LedValueEventArgs.On);
            Assert.True(TestMenu.Eventually(() => input.RecordReturnSourceString == "Follow 4"));
            group4.Show(LedValueEventArgs.Off);
            Assert.True(TestMenu.Eventually(() => input.RecordReturnSourceString == "Follow 2"));
            group2.Show(LedValueEventArgs.Off);
            Assert.True(TestMenu.Eventually(() => input.RecordReturnSourceString == "Local"));

            new RecordingFunction("RecordReturnInactive", Path, 1, OutputValidity.Invalid).JoinedTo("ChannelInput.RecordReturnActive", Path, 1);
            Assert.True(TestMenu.Eventually(() => input.RecordReturnSourceString == string.Empty));
            group2.Show(LedValueEventArgs.On);
            Assert.True(TestMenu.Eventually(() => input.FollowRehearsalModeDictionary[2].BoolLedState));
            Assert.Equal(string.Empty, input.RecordReturnSourceString);
            group2.Show(LedValueEventArgs.Off);
        }

        // Selecting the input panel in the bay (its "BayButtons.InputSelected" switch lighting) offers its output metering
        // presets, which become available once a path that has presets is chosen; deselecting it leaves them offered.
        [Fact]
        public void SelectingTheInputPanelOffersItsPresets()
        {
            TestMenu.Start();
            var presets = Presets;
            var input = Input;
            TestMenu.OnUi(() => input.LoadSelectionComponents(new AssignerScope { Regularity = AssignerRegularity.Regularity2, Regular = 1 }.Extend("BayButtons.")));
            var selected = new RecordingFunction("BayInputSelected", AssignerRegularity.Regularity2, 1).JoinedTo("BayButtons.InputSelected", AssignerRegularity.Regularity2, 1);
            Assert.Null(presets.CurrentPresetsName);

            selected.Show(LedValueEventArgs.On);
            Assert.True(TestMenu.Eventually(() => presets.CurrentPresetsName == "OutputMetering Presets"));
            Assert.False(presets.PresetsAvailableForSectionAndRegularity);
            // An input channel path is an OSC control path (the path kinds' capability table), which has no presets.
            TestMenu.OnUi(() => presets.SetCurrentRegularityAndRegular(new RegularityRegularValueEventArgs(AssignerRegularity.InputChannel, 3)));
            Assert.False(presets.PresetsAvailableForSectionAndRegularity);
            TestMenu.OnUi(() => presets.SetCurrentRegularityAndRegular(new RegularityRegularValueEventArgs(AssignerRegularity.Stem, 2)));
            Assert.True(presets.PresetsAvailableForSectionAndRegularity);

            selected.Show(LedValueEventArgs.Off);
            Assert.True(TestMenu.Eventually(() => !input.Selected.BoolLedState));
            Assert.Equal("OutputMetering Presets", presets.CurrentPresetsName);
        }

        // A fader's remote control: the controllers driving the fader show as selected; choosing None takes off it only
        // the controllers that drive it, and choosing a controller for the other fader moves that controller there.
        [Fact]
        public void AFadersRemoteControlMovesOnlyItsOwnControllers()
        {
            TestMenu.Start();
            FaderRemoteControlViewModel remote = null;
            TestMenu.OnUi(() =>
            {
                remote = new FaderRemoteControlViewModel();
                remote.LoadInScope(new AssignerScope { Regularity = Path, Regular = 1 });
            });
            var pa = new RecordingFunction("PaFader", Path, 1).JoinedTo("FaderRemoteControl.PA.Fader", Path, 1);
            var afv = new RecordingFunction("AfvFader", Path, 1).JoinedTo("FaderRemoteControl.AFV.Fader", Path, 1);
            pa.Show(new EnumValueEventArgs<PathFaderType>(PathFaderType.Default));
            afv.Show(new EnumValueEventArgs<PathFaderType>(PathFaderType.Mute));
            var primary = remote.PrimaryFaderSelector.SelectableControllers.ToDictionary(c => c.Controller);
            Assert.True(TestMenu.Eventually(() => primary[FaderRemoteControlViewModel.RemoteController.ProductionAutomation].IsSelected));
            Assert.False(primary[FaderRemoteControlViewModel.RemoteController.AudioFollowVideo].IsSelected);
            Assert.False(primary[FaderRemoteControlViewModel.RemoteController.None].IsSelected);

            TestMenu.OnUi(() => remote.PrimaryFaderSelector.RequestSelection(FaderRemoteControlViewModel.RemoteController.None));
            Assert.True(TestMenu.Eventually(() => pa.Received.OfType<EnumValueEventArgs<PathFaderType>>().Any()));
            Assert.Equal(PathFaderType.Off, pa.Received.OfType<EnumValueEventArgs<PathFaderType>>().Single().EnumValue);
            Assert.Empty(afv.Received);

            TestMenu.OnUi(() => remote.SecondaryFaderSelector.RequestSelection(FaderRemoteControlViewModel.RemoteController.ProductionAutomation));
            Assert.True(TestMenu.Eventually(() => pa.Received.Count == 2));
            Assert.Equal(PathFaderType.Mute, ((EnumValueEventArgs<PathFaderType>)pa.Received[1]).EnumValue);
        }

        // A strip's routing overview lists the masters its path routes to by their display numbers, in order, leaving
        // out the routes to masters that are not shown or not numbered.
        [Fact]
        public void TheRoutingOverviewListsRoutedBusesByDisplayNumber()
        {
            TestMenu.Start();
            RoutesOverviewViewModel overview = null;
            TestMenu.OnUi(() =>
            {
                overview = new RoutesOverviewViewModel();
                overview.LoadInScope(new AssignerScope { Regularity = AssignerRegularity.InputChannel, Regular = 2 });
            });
            var map = PathNumMapViewer.TheViewer.GetMapViewerControl(AssignerRegularity.NonDryMixMaster);
            TestMenu.OnUi(() =>
            {
                map.Prepare(new PrepareEventArgs { OutputValid = OutputValidity.Valid });
                map.Display(new PathDisplayNumMapValueEventArgs(new List<int> { 3, -1, 1, 2 }));
            });
            var masters = new RecordingFunction("PerMasterRouteInRegulars", AssignerRegularity.InputChannel, 2)
                .JoinedTo("RoutingOverview.NonDryMixMaster.InRegulars", AssignerRegularity.InputChannel, 2);

            masters.Show(new IntListValueEventArgs(new List<int> { 3, 0, 1, 7 }));
            Assert.True(TestMenu.Eventually(() => overview.MasterRoutes.RoutedFeeds.Select(feed => feed.Regular).SequenceEqual(new[] { 2, 3 })));
        }

        // The fader start events of the details window: when the path's link arrives, the selection is told of only
        // once the open events offered hold it, so a selector bound to both keeps showing it.
        [Fact]
        public void AFaderStartSelectionIsNotifiedWhenItsEntryIsOffered()
        {
            TestMenu.Start();
            FaderStartEventsViewModel starts = null;
            var offered = new List<bool>();
            TestMenu.OnUi(() =>
            {
                var events = new EventListDisplayViewModel();
                starts = new FaderStartEventsViewModel(events);
                starts.LoadInScope(new AssignerScope { Regularity = AssignerRegularity.Global });
                var go = new EventValueEventArgs(4, 40, "Go", default, default, true, false, true, true, null, null, 0);
                go.Sources.Add(new EventSourceValueEventArgs(1, EventSourceType.FaderOpen, false, null));
                events.UpdateFromEventArgs(new EventListValueEventArgs(new List<EventValueEventArgs> { go }));
                starts.SetCurrentPath(Path, 2);
                starts.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == "SelectedFaderOpenEventModule") { offered.Add(starts.SelectableFaderOpenEventModules.Contains(starts.SelectedFaderOpenEventModule)); }
                };
            });
            var opens = new RecordingFunction("FaderStartOpens", AssignerRegularity.Global, 0).JoinedTo("FaderStartOpens", AssignerRegularity.Global, 0);

            opens.Show(new EventModulePathListValueEventArgs(new List<EventModulePathValueEventArgs>
                { new EventModulePathValueEventArgs(4, 1, Path, 2) }));
            Assert.True(TestMenu.Eventually(() => starts.SelectedFaderOpenEventModule.Event != null && offered.Count > 0));
            Assert.DoesNotContain(false, offered);
        }
    }
}
