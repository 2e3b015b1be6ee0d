using System;
using System.Collections.Generic;

namespace PRIRORA.AudioEngineLib
{
	public class ProcessStore<T> where T : ProcessBlock
	{
		readonly List<T> m_processStore;
		readonly ISendsToConnections m_connections;

		internal ProcessStore(ISendsToConnections connections, int numProcesses)
		{
            m_connections = connections;
            m_processStore = new List<T>(numProcesses);
			for (int i = 0; i < numProcesses; ++i)
			{
				// T needs a public constructor that takes (ISendsToConnections, int). Otherwise
				// Activator throws while the store is being built.
				T t = (T)Activator.CreateInstance(typeof(T), new object[] { connections, i, });
                m_processStore.Add(t);
			}
		}
        internal T GetProcess(int index)
        {
            return m_processStore[index];
        }


        internal int GetTotalCount() { return m_processStore.Count; }

		/// Public interface
		///////////

		public T Allocate()
            // Used to allocate a processStore slot
            //   sets the slot to be "used"
            //   initializes to predefined values
            //   sends messages to engine with new initialization
		{
			// First fit by lowest index. Returns null when every slot is in use.
			for (int i = 0; i < m_processStore.Count; ++i)
			{
				if (!m_processStore[i].Used)
				{
					// Init runs before Used is set and before the resend, so the engine receives
					// the defaults together with the used flag.
					m_processStore[i].Init();
					m_processStore[i].Used = true;
					m_processStore[i].ResendMessages(m_connections);

					return m_processStore[i];
				}
			}
			return null;
		}

		public void Free(T process)
            // Ensures a ProcessStore slot is properly reset to defaults to be reused.
            //   Sets the slot to be "unused"
            //   initializes to predefined values
            //   sends messages to engine with new initialization
		{
			// The block is reset and resent even if it was not in use or does not belong to this
			// store.
			process.Init();
			process.Used = false;
            process.ResendMessages(m_connections);
		}

	    internal void ResendAllMessages(ISendsToConnections connections)
	    {
		    for (int i = 0; i < m_processStore.Count; ++i)
                m_processStore[i].ResendMessages(connections);
	    }

	    /// <summary>
	    /// Unused slots are skipped. Every used slot is still checked after an earlier one fails.
	    /// </summary>
	    internal bool CheckAll(Connection connection)
		{
			bool res = true;
		    for (int i = 0; i < m_processStore.Count; ++i)
		    {
		        if (m_processStore[i].Used)
				    res = m_processStore[i].Check(connection) && res;
		    }
		    return res;
		}
	}   
}
