/*
 * Copies one hardware-variant-specific software file from the BrooklynSoftware folder next to the
 * executable onto the first removable drive, when the Export button is pressed. SetHardwareVariant
 * must run first, because it picks the file name from ProgrammerFiles. Reset, or an unsupported
 * variant, clears that name, and Input then refuses to export. Input reports every outcome to the
 * displays through ShowProgress and traces failures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
	/// <summary>
	/// 	DSP Brooklyn Software Export Assigner.
	/// </summary>
	internal class BrooklynSoftwareExportFunction
		: AssignerFunction
	{
		#region Private Members

		/// <summary>
		/// Shared by all instances; every trace from SetHardwareVariant and Input goes through this
		/// source.
		/// </summary>
		private static readonly SeverityTraceSource Tracer =
			new SeverityTraceSource(
				"BrooklynSoftwareUpdateFunction", SourceLevels.Information);

		/// <summary>
		/// Prefixed to the trace messages in SetHardwareVariant so the log shows which DSP reported
		/// the problem.
		/// </summary>
		private readonly string dspDisplayName;
		/// <summary>
		/// A bare file name, not a path; Input joins it to both the source and destination folders.
		/// It stays null until SetHardwareVariant or Reset runs, and Input treats null the same as
		/// empty.
		/// </summary>
		private string fileToExport;
		private const string FunctionNameStem = "BrooklynSoftware";
		private const string SoftwareDirectoryName = "BrooklynSoftware";

		/// <summary>
		/// Maps each variant to the name of its .dnt file. A variant that passes
		/// Is020HardwareVariant but is not listed here falls into the second error branch of
		/// SetHardwareVariant.
		/// </summary>
		private static readonly
			Dictionary<DspSoundCardHardwareVariant, string>
				ProgrammerFiles = new Dictionary<DspSoundCardHardwareVariant, string>
				{
					{
						DspSoundCardHardwareVariant.pdmn020,
						"DanteBrooklynSoftware_020_Mezzanine.dnt"
					},
					{
						DspSoundCardHardwareVariant.pdcnhh020x1,
						"DanteBrooklynSoftware_D020X1.dnt"
					},
					{
						DspSoundCardHardwareVariant.pdcnhh020x3,
						"DanteBrooklynSoftware_D020X3.dnt"
					}
				};

		private string DspDisplayName =>
			dspDisplayName;

		private string FileToExport
		{
			get => fileToExport;
			set => fileToExport = value;
		}

		#endregion

		#region Construction

		/// <summary>
		/// The assigner name is the prefix followed by "DspBrooklynSoftwareExport"; for example,
		/// the prefix "Left" gives "LeftDspBrooklynSoftwareExport".
		/// </summary>
		public BrooklynSoftwareExportFunction(
			string namePrefix, string displayName)
			: base(
				namePrefix +
				"Dsp" +
				FunctionNameStem +
				"Export",
				AssignerRegularity.ButtonVariable,
				0, 0,
				DisplayAs.Export,
				null,
				InputValidity.PotentialInputDetected,
				OutputValidity.ValidWithTimedChange,
				DisplayUnits.Millisecond,
				LedColourType.Green,
				true)
		{
			dspDisplayName = displayName;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Pass a sound card hardware variant in to update internal state
		/// </summary>
		public void SetHardwareVariant(
			DspSoundCardHardwareVariant hardwareVariant)
		{
			// only pdmns have dnt files for version checking and upgrades, no upgrade software delivered for Grape or Fibreplex
			if (!DspSoundCardHardwareVariantHelpers.Is020HardwareVariant(hardwareVariant))
			{
				Tracer.TraceEvent(TraceEventType.Error,
					0, DspDisplayName + " unsupported 020 card hardware variant: " + hardwareVariant.ToDescription());
				// Clearing the name stops a file chosen for an earlier, valid variant from still
				// being exported after a switch to an unsupported one.
				FileToExport = string.Empty;
				return;
			}

			if (!ProgrammerFiles.TryGetValue(hardwareVariant, out var programmerFile))
			{
				Tracer.TraceEvent(TraceEventType.Error,
					0, DspDisplayName + " unknown programmer file for hardware variant: " + hardwareVariant.ToDescription());
				// Same clearing as above, for a supported variant that has no file listed in
				// ProgrammerFiles.
				FileToExport = string.Empty;
				return;
			}

			FileToExport = programmerFile;
		}

		/// <summary>
		/// Clear internal state
		/// </summary>
		public void Reset()
		{
			FileToExport = string.Empty;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Receive notification that User has pressed the Export button whilst connected.
		/// </summary>
		protected override void Input(
			ValueEventArgs e)
		{
			Tracer.TraceEvent(TraceEventType.Information,
				0, "User requested Local Dante Expander software export.");

			// Guard for no variant set yet, an unsupported variant, or a Reset; the popup is sent
			// closed, with 0 percent.
			if (string.IsNullOrEmpty(FileToExport))
			{
				ShowProgress(false, "No Local Dante Expander software to export", 0);

				Tracer.TraceEvent(TraceEventType.Error,
					0, "Could not export Local Dante Expander software as FileToExport is missing");

				return;
			}

			// Takes the first removable drive in the order GetDrives returns them; when several
			// are attached, only that one is used.
			var removableDrive = DriveInfo.GetDrives()
				.FirstOrDefault(
					drive =>
						drive.DriveType == DriveType.Removable);

			if (removableDrive == null)
			{
				ShowProgress(false, "Could not find a removable drive to export to", 0);
				return;
			}

			// --------------------
			// beginning export
			// --------------------
			ShowProgress(true, "Beginning Local Dante Expander software export", 0);

			try
			{
				// For drive "E:\" this gives E:\ followed by the product export root folder and
				// then BrooklynSoftware.
				var exportDirectory = Path.Combine(
					removableDrive.Name, SystemFilePaths.ProductExportRootDirName, SoftwareDirectoryName);
				// CreateDirectory also creates any missing parent folders, such as the export
				// root.
				if (!Directory.Exists(exportDirectory))
				{
					Directory.CreateDirectory(exportDirectory);
				}

				var sourcePath = Path.Combine(
					ProcessUtil.ExecutableDirectory, SoftwareDirectoryName, FileToExport);

				var destinationPath = Path.Combine(exportDirectory, FileToExport);
				// File.Copy with two arguments throws if the destination already exists, so an
				// earlier export is deleted first so it can be replaced.
				if (File.Exists(destinationPath))
				{
					File.Delete(destinationPath);
				}

				// A missing source file or a full or removed drive throws here, and the catch
				// below reports it.
				File.Copy(sourcePath, destinationPath);

				ShowProgress(false, "Local Dante Expander software export finished", 100);
			}
			catch (Exception ex)
			{
				// Covers failures from creating the folder, deleting the old copy and copying; the
				// popup is closed and reset to 0 percent.
				ShowProgress(false, "Local Dante Expander software export failed", 0);

				Tracer.TraceEvent(TraceEventType.Error,
					0, "Could not export Local Dante Expander software with {0}", ex);
			}
		}

		/// <summary>
		/// Sends a progress popup event to every display. The show flag is true only for the start
		/// message and false for each finishing state.
		/// </summary>
		private void ShowProgress(bool show, string message, int percent)
		{
			this.SendToDisplays(
				new ProgressPopupValueEventArgs(
					show,
					message,
					percent,
					null));
		}

		#endregion
	}
}
