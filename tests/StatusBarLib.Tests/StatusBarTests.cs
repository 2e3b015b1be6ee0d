using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.StatusBarLib;
using Xunit;

namespace StatusBarLib.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>The screen's message list: what reaches a control's message display.</summary>
    internal sealed class MessageList : IUserMessageDisplay
    {
        public readonly List<string> Messages = new List<string>();

        public void DisplayUserMessage(MsgEventArgs m) => Messages.Add(m.Message);
    }

    public class StatusBarTests
    {
        [Fact]
        public void MessagesBeforeTheDisplayIsReadyAreReplayedThroughTheCombinerAndLaterOnesAreNot()
        {
            var assigner = TestAssigner.Instance;
            var barId = new FunctionId("Test Status Bar", AssignerRegularity.Global, 0, 0);
            var combinedId = new FunctionId("Combined Status", AssignerRegularity.Global, 0, 0);
            StatusBar.Instance.Initialise(barId.Name, barId.Regularity, barId.Regular);
            for (int i = 0; i <= 100; i++)
                StatusBar.SendMessage(new StatusMsgEventArgs("m" + i));

            // As the front panel joins them: the combiner's proxy on the bar is its ready signal.
            new StatusBarCombiner(combinedId, new NetworkFunctionId(barId, AssignerFunctionLocation.Local));
            var screen = new MessageList();
            var control = new EventAssignerControl("Status Line", AssignerRegularity.Global, 0, 0);
            control.SetDefaultMessageDisplay(screen);
            assigner.AssignById(control, combinedId, AssignerFunctionLocation.Local);

            control.Send(BoolValueEventArgs.True);
            StatusBar.SendMessage(new ErrorMsgEventArgs("after"));
            control.Send(BoolValueEventArgs.True);

            var queued = Enumerable.Range(1, 100).Select(i => "m" + i).ToList();
            Assert.Equal(queued.Concat(new[] { "after" }).Concat(queued), screen.Messages);
        }
    }
}
