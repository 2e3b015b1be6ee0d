/*
 * Lazily created single manager for event output actions; the private constructor leaves the
 * static ExitEmulator property as the only way to reach it.
 */
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using System;

namespace IOActionManagement
{
    class EventOutputActionManager : OutputActionManagerBase<EventOutputAction>
    {
        EventOutputActionManager()
        {
        }

        static readonly Lazy<EventOutputActionManager> instance = new Lazy<EventOutputActionManager>(() => new EventOutputActionManager());

        public static EventOutputActionManager ExitEmulator
        {
            get
            {
                return instance.Value;
            }
        }
    }
}
