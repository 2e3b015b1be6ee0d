/*
 * Receives callbacks when a ValueStorage is sent to the server and when its reply arrives, plus
 * the NeedToNotifyReply query.
 */
namespace PRIRORA.UIFramework.Assigner
{
    public interface IValueStorageSendStatusFeedback
    {
        void NotifySendToServer<T>(ValueStorage<T> vs);

        void NotifyReplyFromServer<T>(ValueStorage<T> vs);

        bool NeedToNotifyReply();
    }
}
