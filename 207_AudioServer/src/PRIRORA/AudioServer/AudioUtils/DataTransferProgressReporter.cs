using System.Globalization;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.Backup;
using PRIRORA.StatusBarLib;

namespace PRIRORA.AudioServer.AudioUtils
{
    /// <summary>
    /// Shows a data transfer's (backup's, 160) progress and status on the status bar, as "what: step (NN%)".
    /// </summary>
    public sealed class DataTransferProgressReporter : IReportsDataTransferProgress
    {
        public object ObtainProgressReporter(string message)
        {
            StatusBar.SendMessage(new StatusMsgEventArgs(message));
            return new Transfer(message);
        }

        public void ReportProgress(object progressReporterHandle, float progressFraction, string message)
        {
            string title = (progressReporterHandle as Transfer)?.Title;
            string percent = (progressFraction * 100).ToString("0", CultureInfo.InvariantCulture);
            StatusBar.SendMessage(new StatusMsgEventArgs(string.IsNullOrEmpty(title) ? $"{message} ({percent}%)" : $"{title}: {message} ({percent}%)"));
        }

        public void ReleaseProgressReporter(object progressReporterHandle)
        {
        }

        public void ReportStatus(string message)
        {
            StatusBar.SendMessage(new StatusMsgEventArgs(message));
        }

        /// <summary>What a progress reporter handle reports on.</summary>
        private sealed class Transfer
        {
            public Transfer(string title)
            {
                Title = title;
            }

            public string Title { get; }
        }
    }
}
