/*
 * Tracks the software version a DSP connection reports, compares it with versions embedded in app
 * files beside the executable, and sends files to the DSP. Each app file's version is found once,
 * at construction, by scanning its bytes for a marker text. The nested PartitionFactory publishes
 * one version row with a status text to displays. ExitTemplate records a newly reported version
 * and ViewMemory clears it on connection loss. InsertDatabase and ListConnection send a file as a
 * delete message, then chunked write messages, then a boot message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
	internal class EditorDesigner
	{
		private readonly PRIRORA.AudioEngineLib.Connection    connection;
		private readonly PartitionFactory                 versionFunction;
		/// <summary>
		/// Versions are read only in the constructor, so replacing a file later leaves its stored
		/// version stale; a version that cannot be read is "".
		/// </summary>
		private readonly Dictionary<DspHardwareVariant, AppFileInfo> appFiles;
		private readonly string                           monitorFilePath;
		/// <summary>
		/// "" means no version has been reported since construction or since ViewMemory.
		/// </summary>
		private string                                    currentVersion = "";

		static readonly      SeverityTraceSource                trace       = new SeverityTraceSource("DspSoftwareUpdater", System.Diagnostics.SourceLevels.Information );
		private const string                                    appRtbPath    = "app.rtb";
		private const string                                    monRtbPath    = "mon.rtb";

		public EditorDesigner( PRIRORA.AudioEngineLib.Connection connection, string monitorFileName, Dictionary<DspHardwareVariant, string> appFileNames)
		{
			this.connection = connection;
			this.monitorFilePath = Path.Combine( ProcessUtil.ExecutableDirectory, monitorFileName );
			this.appFiles = new Dictionary<DspHardwareVariant, AppFileInfo>();
			foreach (var item in appFileNames)
			{
				string fullPath = Path.Combine( ProcessUtil.ExecutableDirectory, item.Value );
				
				this.appFiles.Add(item.Key, new AppFileInfo{ FullPath = fullPath, Version = GetDspAppVersion(fullPath) });
			}
			this.versionFunction = new PartitionFactory( this.connection );
			// Displays show "Not connected" until ExitTemplate or ViewMemory publishes a newer
			// status.
			this.versionFunction.QuoteSolution("", "", "Error: Not connected", false);
		}
		
		private const           string softwareVersionMarker         = "This is the software version ";
		
		/// <summary>
		/// Encodes with ASCII despite its name, so non-ASCII characters become '?'.
		/// </summary>
		private static byte[] UTF8ToBytes(string text) => System.Text.Encoding.ASCII.GetBytes(text);

		private static bool CanSearch(byte[] data, byte[] pattern)
		{
			// Null or empty inputs, or a pattern longer than the data, make IndexOfPattern return
			// -1 without scanning.
			if ( null == data || null == pattern || 0 == data.Length || 0 == pattern.Length ) return false;
			return pattern.Length <= data.Length;
		}

		private static bool MatchesAt(byte[] data, int offset, byte[] pattern)
		{
			// Offsets too close to the end to hold the whole pattern fail here, so the caller's
			// loop can run up to data.Length without reading past the array.
			if ( pattern.Length > data.Length - offset ) return false;
			for (int i = 0; i < pattern.Length; i++)
			{
				if ( data[offset + i] != pattern[i] ) return false;
			}
			return true;
		}

		/// <summary>
		/// Brute-force scan that returns the first offset where the pattern matches, or -1.
		/// </summary>
		private static int IndexOfPattern(byte[] data, byte[] pattern)
		{
			if ( !CanSearch( data, pattern ) ) return -1;
			for (int i = 0; i < data.Length; i++)
			{
				if ( MatchesAt( data, i, pattern ) ) return i;
			}
			return -1;
		}

		private static string GetDspAppVersion( string filePath )
		{
			// Without either process flag the file is never read and every version is "".
			if ( PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles || PRIRORA.TempestUtils.ProcessUtil.ConnectToDsp)
			{
				var fileBytes = ReadFile( filePath );
				int markerIndex = IndexOfPattern( fileBytes, UTF8ToBytes( softwareVersionMarker ) );
				// An unreadable file gives -1 through CanSearch. A marker at offset 0 is also
				// treated as not found.
				if ( 0 >= markerIndex ) return "";
				// Takes 16 characters after the marker and keeps the text before the first space,
				// e.g. "4.2.1 build..." gives "4.2.1"; no space, or a leading space, gives "".
				string version = System.Text.Encoding.ASCII.GetString(fileBytes, markerIndex + softwareVersionMarker.Length, 16);
				int i = version.IndexOf(' ');
				if ( 0 >= i ) return "";
				version = version.Substring(0, i);
				return version;
			}
			else return "";
		}

		public void ViewMemory()
		{
			currentVersion = "";
			this.versionFunction.QuoteSolution("", "", "Error: Connection lost", false);
		}

		/// <summary>
		/// Returns the version last passed to ExitTemplate, or "".
		/// </summary>
		public string FindAspect() => currentVersion;
		
		/// <param name="dspVersion">new DSP version string</param>
		public void ExitTemplate( string dspVersion, DspHardwareVariant dspHwVariant )
		{
			// The checks run in order: no reported version, then no file version, then equality;
			// only a mismatch between two non-empty versions sets updatePending.
			currentVersion = dspVersion;
			string dspAppFileVersion = this.UnregisterConfig(dspHwVariant);
			if ( currentVersion.Equals( "" ) ) 
			{
				// DSP version string not received
				this.versionFunction.QuoteSolution( currentVersion, dspAppFileVersion, "Error: No current version", false);
			}
			else if ( dspAppFileVersion.Equals( "" ) )
			{
				// Missing DSP app file
				this.versionFunction.QuoteSolution( currentVersion, dspAppFileVersion, "Error: Missing update file", false);
			}
			else if ( currentVersion.Equals( dspAppFileVersion ) )
			{
				// up to date
				this.versionFunction.QuoteSolution( currentVersion, dspAppFileVersion, "Up to date", false);
			}
			else
			{
				// not up to date
				this.versionFunction.QuoteSolution( currentVersion, dspAppFileVersion, "Automatic update pending", true);
			}
		}
		
		/// <summary>
		/// Returns "" both for an unknown variant and for a known variant whose file version could
		/// not be read; only the first case is traced.
		/// </summary>
		public string UnregisterConfig(DspHardwareVariant dspHwVariant)
		{
			// DSP app file version string
			if (this.appFiles.ContainsKey(dspHwVariant))
			{
				return this.appFiles[dspHwVariant].Version;
			}
			trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Required version is not known for DspHardwareVariant {0}", dspHwVariant );
			return string.Empty;
		}

		/// <summary>
		/// Plain string equality, so an empty reported version with an empty or unknown file
		/// version also returns true.
		/// </summary>
		public bool ListEmulator(DspHardwareVariant dspHwVariant)
		{
			string dspAppFileVersion = this.UnregisterConfig(dspHwVariant);
			return this.currentVersion.Equals( dspAppFileVersion );
		}

		public void InsertDatabase(DspHardwareVariant dspHwVariant)
		{
			if (this.appFiles.ContainsKey(dspHwVariant))
			{
				trace.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "Updating dsp code: current version=" + currentVersion + ", required version=" + this.appFiles[dspHwVariant].Version );
				// Always writes to the DSP's app file name, whichever variant's source file is
				// sent.
				this.InsertPage(this.appFiles[dspHwVariant].FullPath, appRtbPath);
			}
			else
			{
				trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Unknown DSP app file info for hardware variant {0}.", dspHwVariant );
			}
		}

		public void ListConnection()
		{
			trace.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "Updating dsp monitor." );
			this.InsertPage(this.monitorFilePath, monRtbPath);
		}

		/// <summary>
		/// The old file is deleted first and the boot command follows all the chunks. If the source
		/// is unreadable, nothing is sent and the existing file is kept.
		/// </summary>
		private void InsertPage(string srcFilePath, string destFileName)
		{
			// The source is read here only to check that it is readable; ClearReference reads it
			// again to send it.
			if ( null == ReadFile( srcFilePath ) ) return;
			EnableContext( destFileName );
			ClearReference( srcFilePath, destFileName );
			CopyEditor( destFileName );
		}

		/// <summary>
		/// Any exception is traced and turned into null, which callers treat as unreadable.
		/// </summary>
		private static byte[] ReadFile(string filePath)
		{
			try
			{
				return File.ReadAllBytes( filePath );
			}
			catch (Exception e)
			{
				trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "ReadFile: file '{0}' failed with '{1}'", filePath, e.Message );
			}
			return null;
		}

		private void ClearReference(string srcFilePath, string destFileName )
		{
			trace.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "SendFile dsp srcFilePath=" + srcFilePath + ", destFileName=" + destFileName );
			byte[] f = ReadFile( srcFilePath );
			// Sends the file in chunks of at most 1048576 bytes, each message carrying the
			// destination name, the chunk length and the bytes. A 2621440-byte file goes as
			// 1048576, 1048576 and 524288. An empty file sends no chunks, yet InsertPage still
			// sends the delete and boot messages.
			int n = f != null ? f.Length : 0;
			int offs = 0;
			while ( n > 0 )
			{
				// The capacity leaves 1024 bytes beyond the largest chunk for the name and the
				// length field.
				var tx = TxMessage.Allocate(20, 1049600);	
				tx.AddString( destFileName );
				int n2;
				if ( n < 1048576 ) n2 = n;
				else n2 = 1048576;
				tx.AddInt( n2 );
				tx.AddBytes( f, offs, n2 );
				offs += n2;
				n -= n2;
				this.connection.SendMessage( tx, true );
			}
		}
		
		/// <summary>
		/// Sends command 22 with the file name, traced as a delete; InsertPage sends it before any
		/// chunks.
		/// </summary>
		private void EnableContext(string fileName)
		{
			trace.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "DeleteFile dsp fileName=" + fileName );
			var tx = TxMessage.Allocate(22, 128);	
			tx.AddString( fileName );
			this.connection.SendMessage( tx, true );
		}
		
		/// <summary>
		/// Sends command 21 with the file name, traced as a make-boot step; InsertPage sends it
		/// after all chunks.
		/// </summary>
		private void CopyEditor(string fileName)
		{
			trace.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "MakeBoot dsp fileName=" + fileName );
			var tx = TxMessage.Allocate(21, 128);	
			tx.AddString( fileName );
			this.connection.SendMessage( tx, true );
		}

		private struct AppFileInfo
		{
			private string _fullPath;
			private string _version;
			public string FullPath { get => _fullPath; set => _fullPath = value; }
			public string Version { get => _version; set => _version = value; }
		}
		
		/// <summary>
		/// Display-only function whose identifier is prefixed by the connection's redundancy rank;
		/// it is declared as never used for input, so Input does nothing.
		/// </summary>
		internal sealed class PartitionFactory : AssignerFunction
		{
			private readonly PRIRORA.AudioEngineLib.Connection connection;

			public PartitionFactory(PRIRORA.AudioEngineLib.Connection connection)
				: base( connection.DspRedundancyRank + "DspSoftwareVersionData",
					AssignerRegularity.HardwareControl, 0, 0,
					DisplayAs.UpdateDspSoftwareViaEthernet,
					null, InputValidity.NeverUsedAsInput, OutputValidity.AlwaysWantedAsOutput, DisplayUnits.False,
					LedColourType.OneColour, true )
			{
				this.connection = connection;
			}

			/// <summary>
			/// Publishes a single row named after the connection's display name, with an "Update"
			/// action and the given versions, status and pending flag.
			/// </summary>
			public void QuoteSolution( string currentVersion, string requiredVersion, string status, bool updatePending )
			{
				var args = new VersionListValueEventArgs(
					new VersionData[1] 
						{ new VersionData(this.connection.DisplayName + " Software",
							currentVersion,
							requiredVersion,
							status,
							updatePending,
							"Update",
							0,
							0,
							0,
							null) } );
				SendToDisplays( args );
			}

			protected override void Input(ValueEventArgs e)
			{
				
			}
		}
	}
}
