/*
 * Shows one version row for a sound card's Local Dante Expander software, with the required
 * version read from a text file next to the executable. SetHardwareVariant checks that the variant
 * is a supported 020 card, reads the version through ReadRequiredVersion, and sends the row
 * through UpdateDisplay. The export button is enabled only when a version was found. Reset and
 * every error path send the same row with empty versions, an error status and the button disabled.
 * Input ignores button presses.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UtilsLib;

namespace AudioEngine
{
	/// <summary>
	/// 	DSP Brooklyn Software Version List Assigner.
	/// </summary>
	internal sealed class BrooklynSoftwareVersionListFunction
		: AssignerFunction
	{
		#region Private Members

		private static readonly SeverityTraceSource Tracer =
			new SeverityTraceSource(
				"BrooklynSoftwareVersionListFunction", SourceLevels.Information);

		/// <summary>
		/// Used as the start of the row label and as the prefix of trace messages.
		/// </summary>
		private readonly string dspDisplayName;
		private const string SoftwareDirectoryName = "BrooklynSoftware";

		/// <summary>
		/// One version text file per supported variant; ReadRequiredVersion looks up the variant
		/// here before opening any file.
		/// </summary>
		private static readonly
			Dictionary<DspSoundCardHardwareVariant, string>
				VersionFiles = new Dictionary<DspSoundCardHardwareVariant, string>
				{
					{
						DspSoundCardHardwareVariant.pdmn020,
						"DanteBrooklynSoftware_020_Mezzanine_version.txt"
					},
					{
						DspSoundCardHardwareVariant.pdcnhh020x1,
						"DanteBrooklynSoftware_D020X1_version.txt"
					},
					{
						DspSoundCardHardwareVariant.pdcnhh020x3,
						"DanteBrooklynSoftware_D020X3_version.txt"
					}
				};

		private string DspDisplayName =>
			dspDisplayName;

		#endregion

		#region Construction

		/// <summary>
		/// The assigner name is the prefix followed by "DspBrooklynSoftwareVersionData".
		/// </summary>
		public BrooklynSoftwareVersionListFunction(string namePrefix, string displayName)
			: base(
				namePrefix +
				"Dsp" +
				SoftwareDirectoryName +
				"VersionData",
				AssignerRegularity.ButtonVariable,
				0, 0,
				DisplayAs.VersionList,
				null,
				InputValidity.ValidWithTimedChange,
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
		/// Pass a sound card hardware variant into this function to update its internal state.
		/// </summary>
		public void SetHardwareVariant(
			DspSoundCardHardwareVariant hardwareVariant)
		{
			// only pdmns have dnt files for version checking and upgrades, no upgrade software delivered for Grape or Fibreplex
			if (!DspSoundCardHardwareVariantHelpers.Is020HardwareVariant(hardwareVariant))
			{
				Tracer.TraceEvent(TraceEventType.Error,
					0, DspDisplayName + " unsupported 020 card hardware variant: " + hardwareVariant.ToDescription());
				UpdateDisplay(string.Empty, string.Empty, "Error: No current version", false);
				return;
			}

			// An empty result covers an unlisted variant, update-file access being turned off, a
			// missing or unreadable file, and a file with fewer than two lines.
			var requiredVersion = ReadRequiredVersion(hardwareVariant);
			if (string.IsNullOrEmpty(requiredVersion))
			{
				UpdateDisplay(string.Empty, string.Empty, "Error: Missing update file", false);
				return;
			}

			// The current-version column is left empty in every call from this class; only the
			// required version is filled in.
			UpdateDisplay(string.Empty, requiredVersion, "Press and hold button to export update file", true);
		}

		/// <summary>
		/// Clear internal state upon losing console connection so any provisioned boards etc. do not survive.
		/// </summary>
		public void Reset()
		{
			// Replaces any version shown earlier, so that no stale data remains after the
			// connection drops.
			UpdateDisplay(string.Empty, string.Empty, "Error: Connection lost", false);
		}

		/// <summary>
		/// Update UI
		/// </summary>
		private void UpdateDisplay(string currentVersion, string requiredVersion, string status, bool buttonEnabled)
		{
			// Always builds a single-entry list. The label is the display name plus " Local Dante
			// Expander", and the action text is "Export".
			var args =
				new VersionListValueEventArgs(
					new[]
					{
						new VersionData(
							DspDisplayName + " Local Dante Expander",
							currentVersion, requiredVersion, status,
							buttonEnabled,
							"Export",
							0, 0, 0, null)
					});

			SendToDisplays(args);
		}

		/// <summary>
		/// Intentionally empty: presses on this assigner's button start no action from here.
		/// </summary>
		protected override void Input(
			ValueEventArgs e)
		{
		}

		/// <summary>
		/// Returns the second line of the variant's version file; the first line is read and thrown
		/// away.
		/// </summary>
		private string ReadRequiredVersion(DspSoundCardHardwareVariant hardwareVariant)
		{
			// When update-file access is turned off, no file is opened and the empty result
			// reaches SetHardwareVariant as "Missing update file".
			if (PRIRORA.TempestUtils.ProcessUtil.AccessUpdateFiles)
			{
				if (!VersionFiles.TryGetValue(hardwareVariant,
					out var versionFile))
				{
					Tracer.TraceEvent(TraceEventType.Error,
						0, DspDisplayName + " unsupported sound card hardware variant: " +
						hardwareVariant.ToDescription());

					return string.Empty;
				}

				var versionPath = Path.Combine(
					ProcessUtil.ExecutableDirectory, SoftwareDirectoryName, versionFile);

				try
				{
					using (var reader =
						new StreamReader(versionPath))
					{
						_ = reader.ReadLine();
						// If the file has only one line, ReadLine returns null here, and
						// SetHardwareVariant's IsNullOrEmpty check treats that like an empty
						// result.
						return reader.ReadLine();
					}
				}
				catch (Exception ex)
				{
					// Only the exception message is logged; control falls through to the empty
					// return below.
					Tracer.TraceEvent(TraceEventType.Error,
						0, "ReadRequiredVersion: file '{0}' failed with '{1}'",
						versionPath, ex.Message);
				}
			}

			return string.Empty;
		}
		#endregion
	}
}
