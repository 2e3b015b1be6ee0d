using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel.Shared.Query;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;
using ShowMode = PRIRORA.GraphicsAssignerLib.ShowMode;

namespace FrontPanel.Shared.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        public TestAssigner() : base(64, 64) { }
    }

    internal sealed class RecordingControl : EventAssignerControl
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();

        public RecordingControl(string name, AssignerRegularity regularity) : base(name, regularity, 0, 0)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
        }
    }

    public class QueryTests
    {
        /// <summary>
        /// The job: a press of a path's Query switch queries the path, and the query manager's show mode function
        /// holds the query's show mode, the one the flip and follow assigner (092) gives the strips their query
        /// groups by; the query manager's ClearQuery switch ends the query.
        /// </summary>
        [Fact]
        public void AQueryHoldsItsShowModeUntilClearQueryEndsIt()
        {
            new TestAssigner();
            new QueryFunction("Query", AssignerRegularity.InputChannel, 3, 0);
            var queryKey = new RecordingControl("QueryKey", AssignerRegularity.InputChannel);
            var showMode = new RecordingControl("ShowModeListener", AssignerRegularity.Global);
            var clearKey = new RecordingControl("ClearQueryKey", AssignerRegularity.Surface);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(queryKey, "Query", AssignerRegularity.InputChannel, 3, 0);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(showMode, "QueryManager.Query.CurrentShowMode", AssignerRegularity.Global, 0, 0);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(clearKey, "QueryManager.ClearQuery", AssignerRegularity.Surface, 0, 0);
            showMode.Displays.Clear();

            queryKey.Send(SwitchValueEventArgs.Press);
            Assert.Equal(ShowMode.Faders, Assert.IsType<EnumValueEventArgs<ShowMode>>(Assert.Single(showMode.Displays)).EnumValue);

            clearKey.Send(SwitchValueEventArgs.Press);
            Assert.Null(Singleton<QueryManager>.Instance.CurrentQuery);
        }
    }
}
