// ReSharper disable CheckNamespace
namespace PRIRORA.ViewModel.StatusMessage
// ReSharper restore CheckNamespace
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;

    using PRIRORA.NetworkTypes;
    using PRIRORA.Severity;
    using PRIRORA.UIFramework;

    /// <summary>
    /// Keeps status messages newest first in an observable collection and rejects repeats by id,
    /// using a separate set of the ids already added.
    /// </summary>
    public class StatusMessageListViewModel : ViewModel
    {
        public StatusMessageListViewModel()
        {
            this.statusMessagesCacheAndversionCache = new ObservableCollection<StatusMessageItemViewModel>();
        }

        private static readonly SeverityTraceSource Log = new SeverityTraceSource(
            "StatusMessageListViewModel",
            SourceLevels.Information);

        ObservableCollection<StatusMessageItemViewModel> statusMessagesCacheAndversionCache;

        /// <summary>
        /// Ids are only added here and never removed, so an id stays rejected for the life of this
        /// object, even if the collection is replaced through MessageList.
        /// </summary>
        readonly HashSet<Guid> messageIDCheckAndversionCache = new HashSet<Guid>();

        public ObservableCollection<StatusMessageItemViewModel> MessageList
        {
            get => statusMessagesCacheAndversionCache;
            set => statusMessagesCacheAndversionCache = value;
        }

        public void AddNewMessage(StatusMessageItemViewModel message)
        {
            if (this.messageIDCheckAndversionCache.Contains(message.Id))
            {
                // Duplicates are dropped silently, except that texts containing "sync source" in
                // any letter case are logged at information level.
                if (message.Text.IndexOf("sync source", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    Log.TraceEvent(TraceEventType.Information, 0, "Duplicate message: {0}, id: {1}", message.Text, message.Id);
                }

                return;
            }

            if (message.Text.IndexOf("sync source", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                Log.TraceEvent(TraceEventType.Information, 0, "Updating message list: {0}, id: {1}", message.Text, message.Id);
            }

            // Inserting at index 0 puts the newest message at the top; the id is recorded after
            // the insert.
            this.statusMessagesCacheAndversionCache.Insert(0, message);
            this.messageIDCheckAndversionCache.Add(message.Id);
        }

        public void AcknowledgePersistentMessage(AcknowledgeMsgEventArgs e)
        {
            // Finds the first entry with the acknowledged id; an unknown id is ignored.
            var message = this.statusMessagesCacheAndversionCache.FirstOrDefault(m => m.Id.Equals(e.Id));
            message?.AcknowledgeEntry();
        }
    }
}
