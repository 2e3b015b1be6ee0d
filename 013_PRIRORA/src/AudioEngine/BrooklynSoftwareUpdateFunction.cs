/*
 * Copies a firmware file chosen by sound card hardware variant from a folder beside the executable
 * onto the first removable drive. SetHardwareVariant picks the file name, or clears it for an
 * unsupported or unmapped variant. ClearFileToExport also clears it. Any input to the function
 * starts the export, and progress popups report each outcome to displays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ConsoleHardwareConfiguration = PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;

namespace AudioEngine
{
	internal class BrooklynSoftwareUpdateFunction : AssignerFunction 
	{
		/// <summary>
		/// Source folder under the executable directory; the same name is reused for the
		/// destination subfolder.
		/// </summary>
		private const           string sourceDirName        = "BrooklynSoftware";
		private const           string exportDirName     = "BrooklynSoftware";
		static readonly         SeverityTraceSource          trace    = new SeverityTraceSource("BrooklynSoftwareUpdateFunction", System.Diagnostics.SourceLevels.Information );

		/// <summary>
		/// A variant that passes the 020 check but is missing here is rejected by the TryGetValue
		/// below.
		/// </summary>
		private static readonly Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string> _brooklynFileToExportFileLookup = new Dictionary<ConsoleHardwareConfiguration.DspSoundCardHardwareVariant, string>()
		{
			{ ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.Mezz020, @"DanteBrooklynSoftware_020_Mezzanine.dnt" },
			{ ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.D020X1, @"DanteBrooklynSoftware_D020X1.dnt" },
			{ ConsoleHardwareConfiguration.DspSoundCardHardwareVariant.D020X3, @"DanteBrooklynSoftware_D020X3.dnt" }
		};

		/// <summary>
		/// Comes from the constructor's second argument and appears only in trace text; the first
		/// argument prefixes the function identifier instead.
		/// </summary>
		private readonly string _dspDisplayName;
		/// <summary>
		/// Empty when no variant has been set, the variant was rejected, or ClearFileToExport ran;
		/// Input then refuses to export.
		/// </summary>
		private string _fileToExport;

		private string DspDisplayName => _dspDisplayName;

		private string FileToExport
		{
			get => _fileToExport;
			set => _fileToExport = value;
		}

		public BrooklynSoftwareUpdateFunction(string dspDisplayName, string displayName)  
			: base( dspDisplayName + "DspBrooklynSoftwareExport", AssignerRegularity.HardwareControl,
				0, 0, DisplayAs.PmciSoftwareUpdate, null,
				InputValidity.AlwaysUsedAsInput, OutputValidity.AlwaysWantedAsOutput, DisplayUnits.False,
				LedColourType.OneColour, true )
		{
			_dspDisplayName = displayName;
		}
		
		/// <summary>
		/// An unsupported variant and a variant missing from the lookup both clear the file name,
		/// so a file picked earlier never remains selected.
		/// </summary>
		public void SetHardwareVariant( ConsoleHardwareConfiguration.DspSoundCardHardwareVariant hwVariant )
		{
			if (!ConsoleHardwareConfiguration.DspSoundCardHardwareVariantHelpers.Is020HardwareVariant(hwVariant))
			{
				trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, this.DspDisplayName + " unsupported 020 card hardware variant: " + hwVariant.ToDescription() );
				this.FileToExport = System.String.Empty;
				return;
			}

			string fileName;
			if (!_brooklynFileToExportFileLookup.TryGetValue(hwVariant, out fileName))
			{
				trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, this.DspDisplayName + " unknown programmer file for hardware variant: " + hwVariant.ToDescription());
				this.FileToExport = System.String.Empty;
				return;
			}

			this.FileToExport = fileName;
		}

		public void ClearFileToExport()
		{
			this.FileToExport = System.String.Empty;
		}
		
		/// <summary>
		/// The event contents are ignored. Every path sends exactly one progress message with
		/// isRunning false: a missing file name, no drive, success or an exception.
		/// </summary>
		protected override void Input(ValueEventArgs e)
		{
			trace.TraceEvent( System.Diagnostics.TraceEventType.Information, 0, "User requested Local Dante Expander software export.");
			
			if (System.String.IsNullOrEmpty(this.FileToExport))
			{
				SendProgress(false, "No Local Dante Expander software to export", 0);
				trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Could not export Local Dante Expander software as FileToExport is missing");
				return;			
			}

			// Takes the first removable drive in enumeration order; any further removable drives
			// are ignored.
			DriveInfo tgtDrive = DriveInfo.GetDrives().FirstOrDefault(IsRemovableDrive);
			if (tgtDrive == null)
			{
				SendProgress(false, "Could not find a removable drive to export to", 0);
				return;				
			}


			SendProgress(true, "Beginning Local Dante Expander software export", 0);

			try
			{
				string srcFilePath = Path.Combine(PRIRORA.UtilsLib.ProcessUtil.ExecutableDirectory, sourceDirName, this.FileToExport);
				// pick up existing sub-dir if possible
				string dstDirPath = Path.Combine(tgtDrive.Name, SystemFilePaths.ProductExportRootDirName, exportDirName);
				// CreateDirectory also creates the export root folder if it is missing.
				if (!Directory.Exists(dstDirPath)) Directory.CreateDirectory(dstDirPath);
				string dstFilePath = Path.Combine(dstDirPath, this.FileToExport);
				
				// Deleting first lets File.Copy, which does not overwrite, replace a file left by
				// an earlier export.
				if (File.Exists(dstFilePath)) File.Delete(dstFilePath);
				File.Copy(srcFilePath, dstFilePath);
				// isRunning false with value 100 ends the popup as completed.
				SendProgress(false, "Local Dante Expander software export finished", 100);
			}
			catch (System.Exception ex)
			{
				// Catches any failure, such as a missing source file or an unwritable drive, so an
				// export error never propagates out of Input.
				SendProgress(false, "Local Dante Expander software export failed", 0);
				trace.TraceEvent( System.Diagnostics.TraceEventType.Error, 0, "Could not export Local Dante Expander software with {0}", ex );
				return;	
			}
		}

		private void SendProgress( bool isRunning, string message, int value )
		{
			this.SendToDisplays( new ProgressPopupValueEventArgs( isRunning, message, value, null) );
		}

		private static bool IsRemovableDrive(DriveInfo x)
		{
			// Check if type is Removable
			return x.DriveType == System.IO.DriveType.Removable;
		}
	}
}
