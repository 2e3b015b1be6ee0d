using System;
using System.Linq;
using System.Threading;

namespace PRIRORA.DraneNo.Metering
{
    /// <summary>
    /// An EventArgs subclass carrying a meter slot number.
    /// </summary>
    public sealed class MeterSlotEventArgs : EventArgs
    {
        private readonly int _meterSlot;

        public MeterSlotEventArgs(int meterSlot)
        {
            _meterSlot = meterSlot;
        }

        public int MeterSlot => _meterSlot;
    }

    /// <summary>
    /// A Singleton class that manages delivery of signal overload events to registered handlers.
    /// </summary>
    public sealed class SignalOverloadListenerRegistry
    {
        private static readonly Lazy<SignalOverloadListenerRegistry> s_Instance = new Lazy<SignalOverloadListenerRegistry>(() => { return new SignalOverloadListenerRegistry(); });
        private readonly ReaderWriterLockSlim m_Lock = new ReaderWriterLockSlim();
        private readonly System.Collections.Generic.Dictionary<int, IHandlesSignalOverload[]> m_Registry = new System.Collections.Generic.Dictionary<int, IHandlesSignalOverload[]>();

        /// <summary>
        /// Private constructor; instance is created with a call to Instance.
        /// </summary>
        private SignalOverloadListenerRegistry()
        {
        }

        /// <summary>
        /// Returns the singleton instance of the SignalOverloadListenerRegistry.
        /// </summary>
        /// <remarks>
        /// Use Instance.RegisterHandler() and Instance.DeregisterHandler() to register or
        /// de-register meter slots for overload notifications.
        /// </remarks>
        public static SignalOverloadListenerRegistry Instance => s_Instance.Value;

        /// <summary>
        /// Register a handler to be called when the handler's meter slot is signaled.
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterHandler(IHandlesSignalOverload handler)
        {
            int meterSlot = handler.MeterSlotNumber;

            // Slot numbers below zero are rejected before taking the lock; the registry keys only
            // hold zero or positive slots.
            if (meterSlot < 0)  // -1 means invalid handler slot
            {
                throw new ArgumentException();
            }

            m_Lock.EnterWriteLock();
            try
            {
                IHandlesSignalOverload[] handlers;

                if (m_Registry.TryGetValue(meterSlot, out handlers))
                {
                    // Arrays are replaced rather than mutated, so an array already returned by
                    // GetHandlers stays unchanged while readers iterate it outside the lock.
                    m_Registry[meterSlot] = handlers.Concat(new[] { handler }).ToArray();
                }
                else
                {
                    m_Registry[meterSlot] = new[] { handler };
                }
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// De-register a handler for signal overload events.
        /// </summary>
        /// <param name="handler"></param>
        public void DeregisterHandler(IHandlesSignalOverload handler)
        {
            int meterSlot = handler.MeterSlotNumber;

            if (meterSlot < 0)  // -1 means invalid handler slot
            {
                throw new ArgumentException();
            }

            m_Lock.EnterWriteLock();
            try
            {
                IHandlesSignalOverload[] handlers;

                if (m_Registry.TryGetValue(meterSlot, out handlers))
                {
                    // A single entry is removed whole only when it is this handler; a single other
                    // handler stays registered.
                    if (handlers.Length == 1 && Equals(handlers[0], handler))
                    {
                        m_Registry.Remove(meterSlot);
                    }
                    else
                    {
                        // List.Remove drops only the first match, so a handler registered twice on
                        // a slot needs two deregistrations.
                        var newList = handlers.ToList();
                        newList.Remove(handler);
                        m_Registry[meterSlot] = newList.ToArray();
                    }
                }
            }
            finally
            {
                m_Lock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Retrieves a list of handlers registered for a meter slot index.
        /// </summary>
        public IHandlesSignalOverload[] GetHandlers(int slotNumber)
        {
            m_Lock.EnterReadLock();
            try
            {
                IHandlesSignalOverload[] handlers;
                // Returns null rather than an empty array when the slot has no handlers, so
                // callers must check for null.
                return m_Registry.TryGetValue(slotNumber, out handlers) ? handlers : null;
            }
            finally
            {
                m_Lock.ExitReadLock();
            }
        }
    }
}
