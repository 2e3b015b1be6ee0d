/*
 * Lets a subscriber report whether it is subscribed and announce when that changes.
 */
using System;

namespace PRIRORA.RemotingFramework
{
    public interface ISubscribesToService
    {
        event EventHandler SubscriptionStateChanged;
        bool IsSubscribed { get; }
    }
}
