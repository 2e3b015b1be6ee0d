/*
 * Carries one status message item view model as event data, in a settable property with no
 * validation or change notification.
 */
namespace PRIRORA.ViewModel.StatusMessage
{
    using System;

    public class StatusMessageItemEventArgs : EventArgs
    {
        StatusMessageItemViewModel messageItemCacheAndversionCache;

        public StatusMessageItemViewModel MessageItem
        {
            get => messageItemCacheAndversionCache;
            set => messageItemCacheAndversionCache = value;
        }
    }
}
