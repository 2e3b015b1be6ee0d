using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.StatusStrip.Data;
using Xunit;

namespace StatusStrip.Tests
{
    public class StatusStripTests
    {
        // A message that reaches the strip's message control is shown and kept in the history; acknowledging it, as
        // a click on the message area does, clears the strip.
        [Fact]
        public void TheStripShowsAStatusMessageAndAcknowledgingItClearsIt()
        {
            TestMenu.Start();
            var combined = new ServerFunction(new FunctionId("Combined Status", AssignerRegularity.Config, 0, 0));
            StatusStripViewModel strip = null;
            TestMenu.OnUi(() =>
            {
                // The menu's start makes the settings viewers the strip's licence view follows.
                if (SystemSettingsViewer.TheSettingsViewer == null)
                    new SystemSettingsViewer();
                strip = new StatusStripViewModel();
                strip.Load();
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(new ControlId("CurrentStatusMessageDisplay", AssignerRegularity.Config, 0, 0),
                    AssignerControlLocation.Local, combined);
            });
            Assert.True(TestMenu.Eventually(() => combined.JoinsEnded == 1));

            TestMenu.OnUi(() => combined.AllSendMessage(new StatusMsgEventArgs("Show file saved", StatusMessageDuration.Persistent)));
            Assert.True(TestMenu.Eventually(() => strip.CurrentStatusMessage.StatusBarText.EndsWith("Show file saved")));
            Assert.Single(strip.AllStatusMessages.MessageList);

            TestMenu.OnUi(() => strip.CurrentStatusMessage.AcknowledgeMessage());
            Assert.Equal("", strip.CurrentStatusMessage.StatusBarText);
            Assert.False(strip.AllStatusMessages.MessageList[0].IsPersistent);
        }
    }
}
