using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UIFramework.Assignment;
using PRIRORA.UtilsLib;
using Xunit;

namespace UIFramework.Assignment.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    internal sealed class RecordingFunction : AssignerFunction
    {
        public int Inputs;

        public RecordingFunction(string name, int regular = 0)
            : base(name, AssignerRegularity.Global, regular, 0, DisplayAs.Switch) { }

        protected override void Input(ValueEventArgs e) => Interlocked.Increment(ref Inputs);
    }

    /// <summary>
    /// An assigner control view model. Its base (UIFramework's ViewModel) takes the WPF application's dispatcher when
    /// constructed, and WPF does not run under Mono, so it is made without running constructors; the prepare and
    /// display handlers, which go through that dispatcher, are left unused.
    /// </summary>
    internal class ButtonViewModel : AssignerControlViewModel
    {
        public static ButtonViewModel Make() => (ButtonViewModel)FormatterServices.GetUninitializedObject(typeof(ButtonViewModel));

        public void Press() => EventAssignerControl.Send(SwitchValueEventArgs.Press);

        protected override void AssignerControl_PrepareChanged(object sender, PrepareEventArgs e) { }

        protected override void AssignerControl_DisplayChanged(object sender, ValueEventArgs e) { }
    }

    [ScopeRegularity(AssignerRegularity.Global)]
    [ScopeNamePrefix("Strip.")]
    internal class StripViewModel
    {
        [AssignableControl("Mute", "StripMute")] public ButtonViewModel Mute { get; } = ButtonViewModel.Make();
        [AssignableComponent("Eq")] public EqViewModel Eq { get; } = new EqViewModel();
    }

    [ScopeNamePrefix("Eq.")]
    internal class EqViewModel
    {
        [AssignableControl("In", "EqIn")] public ButtonViewModel In { get; } = ButtonViewModel.Make();
    }

    [ScopeRegularity(AssignerRegularity.Global)]
    [ScopeNamePrefix("Bus.")]
    internal class BusViewModel
    {
        [AssignableControl("Spare")] public ButtonViewModel Spare { get; } = ButtonViewModel.Make();
        [AssignableControl("Solo", "BusSolo")] public ButtonViewModel Solo { get; } = ButtonViewModel.Make();
        [AssignableComponent("Sends")] public List<SendViewModel> Sends { get; } = new List<SendViewModel> { new SendViewModel(1), new SendViewModel(2) };
    }

    internal class SendViewModel
    {
        public SendViewModel(int regular) { Regular = regular; }

        [ScopeRegularSpecifierProperty] public int Regular { get; }
        [AssignableControl("On", "SendOn")] public ButtonViewModel On { get; } = ButtonViewModel.Make();
    }

    [ScopeRegularity(AssignerRegularity.Global)]
    [ScopeNamePrefix("Desk.")]
    internal class DeskViewModel
    {
        [AssignableControl("Talk", "DeskTalk")] public ButtonViewModel Talk { get; } = ButtonViewModel.Make();
    }

    /// <summary>
    /// Assignments reach the assigner on the group content assigner's own thread, so each check waits (bounded) for a
    /// press on the control to reach the function.
    /// </summary>
    public class UIFrameworkAssignmentTests
    {
        // Functions and controls register with the process's assigner: the first one created.
        public UIFrameworkAssignmentTests() => GC.KeepAlive(TestAssigner.Instance);

        private static bool Reaches(ButtonViewModel control, RecordingFunction function)
        {
            var deadline = DateTime.UtcNow.AddSeconds(30);
            do
            {
                Interlocked.Exchange(ref function.Inputs, 0);
                control.Press();
                if (Volatile.Read(ref function.Inputs) > 0)
                    return true;
                Thread.Sleep(20);
            } while (DateTime.UtcNow < deadline);
            return false;
        }

        private static void Assign(object viewModel, bool allowReuse = false)
        {
            using (var loader = new Loader(viewModel))
            using (var assigner = new ComponentAssigner(loader, allowReuse))
                assigner.AssignComponents();
        }

        [Fact]
        public void AnAnnotatedViewModelsControlsAreBuiltInItsScopeGroupedAndJoinedToTheirFunctions()
        {
            var mute = new RecordingFunction("StripMute");
            var eqIn = new RecordingFunction("EqIn");
            var strip = new StripViewModel();

            Assign(strip);

            Assert.Equal(new ControlId("Strip.Eq.In", AssignerRegularity.Global, 0, 0), strip.Eq.In.ControlId);
            Assert.True(Reaches(strip.Mute, mute));
            Assert.True(Reaches(strip.Eq.In, eqIn));
        }

        [Fact]
        public void AControlWithoutAFunctionKeepsItsPlaceAndListItemsJoinTheParentGroupsEachInItsOwnScope()
        {
            var solo = new RecordingFunction("BusSolo");
            var sendOn = new[] { new RecordingFunction("SendOn", 1), new RecordingFunction("SendOn", 2) };
            var bus = new BusViewModel();

            Assign(bus);

            Assert.Equal(new ControlId("Bus.On", AssignerRegularity.Global, 2, 0), bus.Sends[1].On.ControlId);
            Assert.True(Reaches(bus.Solo, solo));
            Assert.True(Reaches(bus.Sends[0].On, sendOn[0]));
            Assert.True(Reaches(bus.Sends[1].On, sendOn[1]));
        }

        [Fact]
        public void WithReuseTheRegisteredGroupsAreAssignedAgainAndADisposedAssignerRefuses()
        {
            var talk = new RecordingFunction("DeskTalk");
            var desk = new DeskViewModel();
            Assign(desk);
            var groups = Singleton<GroupManager>.Instance;
            var controlGroup = groups.FindControlGroup(new ControlGroupId("Desk.", AssignerRegularity.Global, 0, 0));
            groups.AssignNoFunctions(controlGroup);
            Assert.Null(controlGroup.GetAssignedFunctionGroup());

            Assign(desk, allowReuse: true);

            Assert.NotNull(controlGroup.GetAssignedFunctionGroup());
            Assert.True(Reaches(desk.Talk, talk));
            var assigner = new ComponentAssigner(new Loader(desk), true);
            assigner.Dispose();
            Assert.Throws<ObjectDisposedException>(() => assigner.AssignComponents());
        }
    }
}
