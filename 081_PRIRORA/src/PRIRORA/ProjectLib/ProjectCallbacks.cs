using System;
using System.Collections.Generic;

namespace PRIRORA.ProjectLib
{
    /// <summary> Holds the registered project callbacks, grouped by operation type. </summary>
    public class ProjectCallbacks
    {
        private readonly object callbackLock = new object();
        private readonly Dictionary<CallbackOpType, List<IProjectCallback>> callbacks = new Dictionary<CallbackOpType, List<IProjectCallback>>();

        /// <summary> Creates an empty callback list for every operation type. </summary>
        public ProjectCallbacks()
        {
            // Every enum value gets a list up front, so lookups for any defined operation type
            // always succeed.
            foreach (object opType in Enum.GetValues(typeof(CallbackOpType)))
                callbacks.Add((CallbackOpType)opType, new List<IProjectCallback>());
        }

        /// <summary> Registers a callback for the given operation type, unless already registered. </summary>
        /// <param name="type"> The operation type. </param>
        /// <param name="newCallback"> The callback to add. </param>
        public void AddCallback(CallbackOpType type, IProjectCallback newCallback)
        {
            lock (callbackLock)
            {
                List<IProjectCallback> typeCallbacks;
                // A callback that is already registered is not added twice, and types missing from
                // the dictionary are ignored.
                if (callbacks.TryGetValue(type, out typeCallbacks) && !typeCallbacks.Contains(newCallback))
                    typeCallbacks.Add(newCallback);
            }
        }

        /// <summary> Gets a copy of the callbacks registered for the given operation type. </summary>
        /// <param name="type"> The operation type. </param>
        /// <returns> A new list of callbacks, or null if the type is unknown. </returns>
        internal List<IProjectCallback> GetCallbacks(CallbackOpType type)
        {
            lock (callbackLock)
            {
                List<IProjectCallback> typeCallbacks;
                // Returns a copy so callers can iterate outside the lock while others register
                // callbacks.
                return callbacks.TryGetValue(type, out typeCallbacks) ? new List<IProjectCallback>(typeCallbacks) : null;
            }
        }
    }
}
