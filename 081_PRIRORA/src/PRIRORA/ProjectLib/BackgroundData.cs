/*
 * Keeps two alternating on-disk slots, dataA and dataB, under the project background directory, so
 * a copy that stops part way does not replace the last complete one. CopyToBackground writes into
 * the next slot while a Saving flag file is present, and then switches slots. GetLastSavedDir
 * picks the newest slot whose save finished, and CopyLatestBackgroundToTemp copies that slot into
 * the project temp directory. ClearBackgroundData empties both slots. The copy, restore and clear
 * methods share one lock, and the constructor throws unless both slots can be created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.TalbeVik.Platform.FileSystem;
using PRIRORA.TempestUtils;
using PRIRORA.Severity;
using SystemFilePaths = PRIRORA.TalbeVik.SystemFilePaths;

namespace PRIRORA.ProjectLib
{
	public class BackgroundData
	{
		private const string SavingFlagFile = "Saving";
		private const string LoadingFlagFile = "Loading";
		private enum BackgroundSlot { DataA, DataB }
		private readonly object m_lock = new object();
		private DirectoryInfo m_backgroundDir;
		private DirectoryInfo m_dataA;
		private DirectoryInfo m_dataB;
		/// <summary>
		/// Slot the next CopyToBackground writes into. Init sets it to dataA, which matches
		/// m_nextSlot's default of DataA, and the two fields are always switched together.
		/// </summary>
		private DirectoryInfo m_nextDir;
		private BackgroundSlot m_nextSlot;
		private global::Project.FlagFile m_flagFile;

		public BackgroundData()
		{
			Init();
		}

		/// <summary>
		/// Copy to a background directory.
		/// 
		/// This method always copies to background A or background B - unlike CopyLatestBackgroundToTemp
		/// which copies to temp.
		/// </summary>
		/// <param name="directoryPath">Directory to copy data from</param>
		public void CopyToBackground(string directoryPath)
		{
			try
			{
				lock (m_lock)
				{
					var srcInfo = new DirectoryInfo(directoryPath);
					IEnumerable<FileSystemInfo> fsInfoList = srcInfo.EnumerateFileSystemInfos();
					Server.CleanTempDir(m_nextDir.FullName);

					// The flag is created before copying and removed only after the copy returns.
					// If CopyFiles throws, the flag stays and SaveCompleted rejects this slot.
					m_flagFile.SetFlagFile(Path.Combine(m_nextDir.FullName, SavingFlagFile));
					FileSystemFuncs.CopyFiles(fsInfoList.Select(x => x.FullName).ToList(), m_nextDir.FullName);
					m_flagFile.DeleteFlagFile(Path.Combine(m_nextDir.FullName, SavingFlagFile));

					// Slots switch only after a successful copy. On an exception the next call
					// rewrites the same slot, so the other slot remains the latest complete data.
					if (m_nextSlot == BackgroundSlot.DataA)
					{
						m_nextDir = m_dataB;
						m_nextSlot = BackgroundSlot.DataB;
					}
					else
					{
						m_nextDir = m_dataA;
						m_nextSlot = BackgroundSlot.DataA;
					}
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "CopyToBackground failed with exception: {0}", e);

				throw;
			}
		}

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ProjectBackground", SourceLevels.Warning);

		public void CopyLatestBackgroundToTemp()
		{
			try
			{
				lock (m_lock)
				{
					DirectoryInfo latestData = GetLastSavedDir();
					bool tempDirExists = Directory.Exists(SystemFilePaths.ProjectTempDir);

					// Nothing is copied when no slot holds finished data or the temp directory is
					// missing. Both cases are only logged, not thrown.
					if (latestData != null && tempDirExists)
					{
						FileSystemFuncs.CopyFiles(
							latestData.EnumerateFileSystemInfos().Select(x => x.FullName).ToList(),
							SystemFilePaths.ProjectTempDir);
						s_trace.TraceEvent(TraceEventType.Information, 0, "CopyLatestBackgroundToTemp: copied the most recent data from " +
							latestData.Name);
					}
					else
					{
						s_trace.TraceEvent(TraceEventType.Information, 0, "CopyLatestBackgroundToTemp: there was no background data available to use, or the Temp directory was not found.");
					}
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "CopyLatestBackgroundToTemp failed with exception: {0}", e);
				throw;
			}
		}

		public void ClearBackgroundData()
		{
			lock (m_lock)
			{
				try
				{
					// Refresh makes Exists reflect the disk now, rather than when the
					// DirectoryInfo was first read.
					m_dataA.Refresh();
					m_dataB.Refresh();

					if (m_dataA.Exists)
					{
						Server.CleanTempDir(m_dataA.FullName);
					}
						

					if (m_dataB.Exists)
					{
						Server.CleanTempDir(m_dataB.FullName);
					}

					// Both slots are recreated so later copies have a target. Any failure here is
					// logged and swallowed, unlike the copy methods, which rethrow.
					m_dataA.Create();
					m_dataB.Create();
				}
				catch (Exception e)
				{
					s_trace.TraceEvent(TraceEventType.Error, 0, "ClearBackgroundData failed with {0}", e);
				}
			}
		}

		public DirectoryInfo GetLastSavedDir()
		{
			DirectoryInfo mostRecent = null;
			try
			{
				var lastSaveTime = DateTime.MinValue;

				m_dataA.Refresh();
				m_dataB.Refresh();

				if (ValidBackgroundData(m_dataA.FullName))
				{
					lastSaveTime = m_dataA.LastWriteTime;
					mostRecent = m_dataA;
				}

				// B wins only when it is strictly newer. With A written at 10:00 and B at 10:05, B
				// is returned; with equal times, A is kept. If only B is valid, lastSaveTime is
				// still MinValue, so B is returned.
				if (ValidBackgroundData(m_dataB.FullName) && m_dataB.LastWriteTime > lastSaveTime)
				{
					mostRecent = m_dataB;
				}
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, "GetLastSavedDir failed with {0}", e);
				mostRecent = null;
			}
			
			return mostRecent;
		}

		private void Init()
		{
			try
			{
				m_backgroundDir = Directory.CreateDirectory(SystemFilePaths.ProjectBackgroundDir);
				m_dataA = new DirectoryInfo(Path.Combine(m_backgroundDir.FullName, "dataA"));
				m_dataA.Create();
				m_dataB = new DirectoryInfo(Path.Combine(m_backgroundDir.FullName, "dataB"));
				m_dataB.Create();

				m_nextDir = m_dataA;

				m_flagFile = new global::Project.FlagFile();
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0, 
					"Init: Cannot create background directories. exception: {0}", e);
				throw;
			}
		}

		private bool ValidBackgroundData(string dirPath)
		{
			try
			{
				if (!Directory.Exists(dirPath))
				{
					s_trace.TraceEvent(TraceEventType.Error, 0,
						"ValidBackgroundData cannot find '{0}'", dirPath);
					return false;
				}

				// A slot that holds files but no subdirectories counts as having no data.
				if (Directory.GetDirectories(dirPath).Length == 0)
				{
					return false;
				}

				return SaveCompleted(dirPath);      // Did the background save complete?
			}
			catch (Exception e)
			{
				s_trace.TraceEvent(TraceEventType.Error, 0,
					"ValidBackgroundData exception {0}", e);
				return false;
			}
		}

		private bool SaveCompleted(string dirPath)
		{
			return !File.Exists(Path.Combine(dirPath, SavingFlagFile));         // Did the background save complete?
		}
	}
}
