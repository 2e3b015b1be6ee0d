using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MsgAssignerArgs;
using PRIRORA.RalneRen.Platform;
using PRIRORA.StatusStrip.AssignerConfig;
using PRIRORA.StatusStrip.Data;
using PRIRORA.UtilsLib;
using Xunit;

namespace StatusStrip.Tests
{
    public class StatusStripTests
    {
        // A message from the function that the strip's groups join to its message control is shown and kept in the
        // history; acknowledging it, as a click on the message area does, clears the strip.
        [Fact]
        public void TheStripShowsAStatusMessageAndAcknowledgingItClearsIt()
        {
            TestMenu.Start();
            var combined = new ServerFunction(new FunctionId("Combined Status", AssignerRegularity.Continuous, 0, 0));
            StatusStripViewModel strip = null;
            TestMenu.OnUi(() =>
            {
                // As a menu's start: the settings viewers the strip's licence view and its groups follow, the strip's
                // groups, the strip loaded, and its control group joined to its function group.
                RalneRenInit.Init(RalneRenInitFlags.SettingsViewer | RalneRenInitFlags.ConnectivityModeViewer);
                new BroadcastStatusStripGroups().BuildGroups();
                strip = new StatusStripViewModel();
                strip.Load();
                Singleton<GroupManager>.Instance.Assign(new ControlGroupId("StatusBarControls", AssignerRegularity.Continuous, 0, 0),
                    new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Monitoring, 0, 0));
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
