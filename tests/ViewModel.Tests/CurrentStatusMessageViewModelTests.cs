using System.Collections.Generic;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.StatusMessage;
using DraneNo.IODevice.ViewModels.Tests;
using Xunit;

namespace ViewModel.Tests.StatusMessage
{
    public class CurrentStatusMessageViewModelTests
    {
        // While a persistent message waits to be acknowledged, a message that replaces it on the status bar stays up
        // for its time when another one arrives, and the persistent message's acknowledgement takes it away without
        // cutting short the message on the bar.
        [Fact]
        public void AMessageOnTheBarStaysWhileAPersistentOneIsWaitingAndIsAcknowledged()
        {
            TestMenu.Start();
            var combined = new ServerFunction(new FunctionId("Combined Status", AssignerRegularity.Continuous, 0, 0));
            CurrentStatusMessageViewModel current = null;
            var queued = new List<StatusMessageItemViewModel>();
            TestMenu.OnUi(() =>
            {
                current = new CurrentStatusMessageViewModel();
                current.MessageQueued += (s, e) => queued.Add(e.MessageItem);
                current.BuildAssignerControl(new AssignerScope { Regularity = AssignerRegularity.Continuous }, "StatusBarMessage");
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(current.ControlId, AssignerControlLocation.Local, combined.Id, AssignerFunctionLocation.Local);
            });
            Assert.True(TestMenu.Eventually(() => combined.JoinsEnded == 1));

            var persistent = new StatusMsgEventArgs("Show file not saved", StatusMessageDuration.Persistent);
            TestMenu.OnUi(() => combined.AllSendMessage(persistent));
            Assert.True(TestMenu.Eventually(() => current.StatusBarText.EndsWith("Show file not saved")));

            TestMenu.OnUi(() => combined.AllSendMessage(new StatusMsgEventArgs("Sync source lost")));
            Assert.True(TestMenu.Eventually(() => current.StatusBarText.EndsWith("Sync source lost")));
            TestMenu.OnUi(() => combined.AllSendMessage(new StatusMsgEventArgs("Scene stored")));
            Assert.True(TestMenu.Eventually(() => queued.Count == 3));
            string shown = null;
            TestMenu.OnUi(() => shown = current.StatusBarText);
            Assert.EndsWith("Sync source lost", shown);

            // The bar takes a message in a dispatcher call of its own, which runs before the next one queued.
            TestMenu.OnUi(() => combined.AllSendMessage(new AcknowledgeMsgEventArgs(persistent.Id)));
            TestMenu.OnUi(() => shown = current.StatusBarText);
            Assert.EndsWith("Sync source lost", shown);
            Assert.False(queued[0].IsPersistent);
        }

        // A debug error message is shown as a debug error, not as a plain debug message.
        [Fact]
        public void ADebugErrorMessageShowsAsADebugError()
        {
            TestMenu.Start();
            StatusMessageItemViewModel item = null;
            TestMenu.OnUi(() => item = new StatusMessageItemViewModel(new DebugErrorMsgEventArgs("USB RX slow")));
            Assert.Equal(MsgDisplayType.DebugError, item.DisplayType);
        }
    }
}
