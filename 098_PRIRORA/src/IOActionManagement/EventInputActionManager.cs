/*
 * Lazily built single registry of event input actions, reached only through the static
 * ExitEmulator property because the constructor is private.
 */
using System;
using PRIRORA.TalbeVik.InputActionLib;

namespace IOActionManagement
{
    sealed class EventInputActionManager : InputActionRegistry<EventInputAction>
    {
        EventInputActionManager()
        {
        }

        /// <summary>
        /// Lazy defers construction to the first read of ExitEmulator.
        /// </summary>
        static readonly Lazy<EventInputActionManager> instance = new Lazy<EventInputActionManager>(() => new EventInputActionManager());

        public static EventInputActionManager ExitEmulator
        {
            get
            {
                return instance.Value;
            }
        }
    }
}
