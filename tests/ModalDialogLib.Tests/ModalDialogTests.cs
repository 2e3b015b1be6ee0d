using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ModalDialogLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace ModalDialogLib.Tests
{
    /// <summary>A display as the GUI gives one: records what it is told and answers as the user would.</summary>
    internal sealed class RecordingDisplay : IModalDialogDisplay
    {
        public readonly List<DisplayData> Shown = new List<DisplayData>();
        public readonly List<Guid> Hidden = new List<Guid>();

        public event DialogStatusChangeEventHandler DialogStatusChange;
        public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

        public void Display(DisplayData displayData) => Shown.Add(displayData);

        public void Hide(Guid id) => Hidden.Add(id);

        public void Answer(Guid id, ResponseType type) =>
            ResponseCallback?.Invoke(this, new DialogResponseDataEventArgs(new DialogResponseData(id, type, "answer")));
    }

    // One class: the tests share the process's ModalDialog, so they run one after another.
    public class ModalDialogTests
    {
        private static RecordingDisplay StandAloneClient()
        {
            var display = new RecordingDisplay();
            ModalDialog.Instance.InitStandAloneClient(display);
            return display;
        }

        [Fact]
        public void TheUsersAnswerReachesTheWaitingRequestAndClosesTheDialog()
        {
            var display = StandAloneClient();
            var request = new RequestData(DialogType.UserPrompt, "Save", "Save the show?");

            Guid id = ModalDialog.Instance.DialogManager.ShowDialog(request);
            DisplayData shown = Assert.Single(display.Shown);
            display.Answer(Guid.NewGuid(), ResponseType.No);
            display.Answer(id, ResponseType.Yes);

            Assert.Equal(id, shown.DataId);
            Assert.Equal(UserPromptButtonType.Ok, shown.ButtonType);
            Assert.True(request.WaitForResponseData(1000));
            Assert.Equal(ResponseType.Yes, request.Response.Type);
            Assert.Equal(id, Assert.Single(display.Hidden));
        }

        [Fact]
        public void TheHighestPriorityDialogIsShownAndHidingItShowsTheNextWithItsUpdates()
        {
            var display = StandAloneClient();
            ModalDialogManager manager = ModalDialog.Instance.DialogManager;

            Guid progress = manager.ShowDialog(new RequestData(DialogType.Progress, "Loading", "Starting"));
            Guid blocking = manager.ShowDialog(new RequestData(DialogType.BlockingOperation, "Busy", "Please wait"));
            manager.UpdateDialog(progress, 1.5f, "Nearly done");
            Assert.Equal(blocking, display.Shown.Last().DataId);

            manager.HideDialog(blocking);
            DisplayData back = display.Shown.Last();
            manager.HideDialog(progress);

            Assert.Equal(progress, back.DataId);
            Assert.Equal(1.0f, back.Progress);
            Assert.Equal("Nearly done", back.BodyText);
            Assert.Equal(progress, Assert.Single(display.Hidden));
        }

        [Fact]
        public void AFileCommandHoldsOneBlockingDialogOpenUntilItEnds()
        {
            var display = StandAloneClient();
            var launcher = new FileCommandBlockingDialogLauncher();

            launcher.SetCommandInProgress(FileCommand.CutViaCopy);
            launcher.SetCommandInProgress(FileCommand.PasteViaCopy);
            DisplayData shown = Assert.Single(display.Shown);
            launcher.SetCommandInProgress(null);

            Assert.Equal(DialogType.BlockingOperation, shown.Type);
            Assert.Equal("File CutViaCopy operation in progress", shown.TitleText);
            Assert.Equal(shown.DataId, Assert.Single(display.Hidden));
        }
    }
}
