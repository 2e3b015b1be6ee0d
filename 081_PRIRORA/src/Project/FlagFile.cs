/*
 * Creates and removes empty marker files on disk, logging and swallowing any error instead of
 * throwing. Setting opens or creates the file with no sharing and flushes it to disk. Deleting
 * opens it with DeleteOnClose, so disposing the stream removes it. One lock per instance
 * serializes both operations.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.TempestUtils;
using PRIRORA.Severity;

namespace Project
{
	/// <summary>
	/// Interface to project flag files.
	/// </summary>
	internal class FlagFile
	{
		private const int BufferSize = 4096;       // Size of the file copy buffer
		private readonly object m_lock = new object();

		public void SetFlagFile(string path)
		{
			try
			{
				lock (m_lock)
				{
					using (var stream = new FileStream(path, FileMode.OpenOrCreate,
						FileAccess.ReadWrite, FileShare.None, BufferSize, FileOptions.None))
					{
						stream.Flush(true);
					}
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "SetFlagfile {0} exception {1}", path, e);
			}
		}

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FlagFile", SourceLevels.Warning);

		public void DeleteFlagFile(string path)
		{
			try
			{
				lock (m_lock)
				{
					// A missing flag is not an error; the method just returns.
					if (!File.Exists(path))
					{
						return;
					}

					using
						(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None, BufferSize,
							FileOptions.DeleteOnClose))
					{
					}
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "DeleteFlagfile exception {0}", e);
			}
		}
	}
}
