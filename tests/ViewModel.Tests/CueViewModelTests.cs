using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.TimecodeLib;
using ViewModel.Tests.IOAndLicence;
using PRIRORA.ViewModel.CueAutomation;
using Xunit;

namespace ViewModel.Tests.CueAutomation
{
    public class CueViewModelTests
    {
        // The running cue shows the changes marker once while it has changes, and its own name again once they are
        // applied.
        [Fact]
        public void TheChangesMarkerIsShownOnceAndRemovedWhenTheChangesAreApplied()
        {
            TestMenu.Start();
            SettingsViewerStart.Start();
            CueViewModel cue = null;
            string pending = null;
            TestMenu.OnUi(() =>
            {
                cue = new CueViewModel("1", "Opening", 2.5, new Timecode(new CFrameRate(eFrameRate._30fps), 0, 0, 0, 0),
                    new CueGroupId(0), string.Empty, CueViewModel.CueStatus.Now, 7, false, 0, false);
                cue.HasPendingChanges = true;
                cue.HasPendingChanges = true;
                pending = cue.SceneName;
                cue.HasPendingChanges = false;
            });
            Assert.Equal(("♦ Opening", "Opening"), (pending, cue.SceneName));
        }
    }
}
