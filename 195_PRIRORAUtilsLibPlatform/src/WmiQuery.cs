using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;

namespace PRIRORA.UtilsLib.Platform
{
	/// <summary>
	/// This class manages WMI Query interactions: the query is set up with WmiQuery(), 
	/// run by calling Run() and then, after calling Run(), the number of results 
	/// returned is given by NumResults. Each individual result can then be obtained 
	/// from the ResultsList property.
	/// </summary>
	public class WmiQuery : IDisposable
	{
		#region Private fields

		private readonly TraceSource m_TraceSource;
		private readonly ObjectQuery m_ObjectQuery;
		private ManagementObjectSearcher m_ObjectSearcher;
		private ManagementObjectCollection m_MOCollection;
        private readonly List<ManagementObject> m_ResultsList;
        private bool mdisposed;
		#endregion

		#region Constructor

		public WmiQuery(string queryString, TraceSource trace)
		{
			m_TraceSource = trace;
			m_ObjectQuery = new ObjectQuery(queryString);
            m_ResultsList = new List<ManagementObject>(); 
		}

		#endregion

		#region Properties

		public int NumResults { get; private set; }

		public ManagementObjectCollection Objects
		{
			get
			{
				// Null rather than an empty collection when nothing matched or Run failed.
				return (NumResults == 0) ? null : m_MOCollection;
			}
		}

        public List<ManagementObject> ResultsList
		{
            get { return m_ResultsList; }
		}

		#endregion

		#region Methods

		public void Run()
		{
			try
			{
                // This is the local machine path 
				ManagementScope scope = new ManagementScope(@"\\.\ROOT\cimv2");

				m_ObjectSearcher = new ManagementObjectSearcher(scope, m_ObjectQuery);
				m_MOCollection = m_ObjectSearcher.Get();
				// Count enumerates the collection; the semicolon check below then avoids a second
				// enumeration when nothing matched.
				NumResults = m_MOCollection.Count;
				if (NumResults != 0)
				{
					foreach (ManagementBaseObject worker in m_MOCollection)
					{
                        // Results are appended, so calling Run twice duplicates entries and
                        // replaces the earlier collection and searcher without disposing them.
                        ResultsList.Add(worker as ManagementObject);
					}
				}
			}
			catch (Exception e)
			{
				// Failures are only traced, leaving NumResults at its previous value, which is 0
				// on the first run.
				m_TraceSource.TraceEvent(TraceEventType.Error, 0, "WmiQuery.Run() threw {0}", new object[] { e });
			}
		}

		public void ShowResultsToConsole()
		{
			Console.WriteLine("***********************************");
			if (NumResults != 0)
			{
				foreach (ManagementBaseObject worker in m_MOCollection)
				{
					Console.WriteLine(worker.GetText(TextFormat.Mof));
				}
			}
			Console.WriteLine("***********************************");
		}

		public override string ToString()
		{
			return m_ObjectQuery.QueryString + " with " + NumResults.ToString() + " results";
		}

        /// <summary>
        /// Ensures all WMI objects are disposed.
        /// </summary>
        /// <param name="canDisposeOfManagedObjects">whether to dispose of the WmiObject</param>
        protected virtual void Dispose(bool canDisposeOfManagedObjects)
        {
            if (!mdisposed)
            {
                if (canDisposeOfManagedObjects)
                {
                    if (ResultsList != null)
                    {
                        // Each result object is disposed before its collection.
                        ResultsList.ForEach((ManagementObject c) => c.Dispose());
                    }

                    if (m_MOCollection != null)
                    {
                        m_MOCollection.Dispose();
                    }
                    if (m_ObjectSearcher != null)
                    {
                        m_ObjectSearcher.Dispose();
                    }
                }
            }

            // The flag is set whatever the argument, so a later Dispose(true) after Dispose(false)
            // releases nothing.
            mdisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }


		#endregion
	}
}
