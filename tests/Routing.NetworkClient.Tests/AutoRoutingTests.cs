using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.NetworkClient;
using PRIRORA.Routing.Remote;
using Xunit;

namespace Routing.NetworkClient.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    internal sealed class RecordingControl : EventAssignerControl
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();

        public RecordingControl(string name) : base(name, AssignerRegularity.Always, 0, 0)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
        }
    }

    public class AutoRoutingTests
    {
        // As the routing views (196) do: a provider per stem, and a context control sending the selected subjects.
        private static readonly RecordingControl Context = MakeContext();

        private static RecordingControl MakeContext()
        {
            new AutoRoutingProvider("PathRouting");
            var context = new RecordingControl("Context");
            TestAssigner.Instance.AssignByName(context, "PathRouting.AutoRoutingContext", AssignerRegularity.Always, 0, 0,
                                               AssignerFunctionLocation.Local);
            return context;
        }

        [Fact]
        public void RoutingConfigFunctionTakesTheSubjectsAndShowsACopyOfThem()
        {
            var subjects = new SubjectCollection(new Subject(IoStyle.Source), IoStyle.Source);
            Context.Displays.Clear();

            Context.Send(new RoutingConfigValueEventArgs { Subjects = subjects });
            Context.Send(new RoutingConfigValueEventArgs());

            var shown = Context.Displays.Cast<RoutingConfigValueEventArgs>().ToArray();
            Assert.Equal(2, shown.Length);
            Assert.NotSame(subjects, shown[0].Subjects);
            Assert.Equal(subjects.Single(), shown[0].Subjects.Single());
            Assert.Null(shown[1].Subjects);
        }

        [Fact]
        public void RoutingConfigFunctionRefusesOtherValues()
        {
            Assert.Throws<ArgumentException>(() => Context.Send(SwitchValueEventArgs.Press));
        }

        [Fact]
        public void LegendShortensOnlyTheFirstInsert()
        {
            Assert.Equal("Ins A Insert B", new AutoRoutingLegendCompactor("Insert A Insert B").ToString());
            Assert.Equal("insert", new AutoRoutingLegendCompactor("insert").ToString());
        }
    }
}
