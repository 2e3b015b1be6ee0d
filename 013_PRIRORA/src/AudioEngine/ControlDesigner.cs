/*
 * An on/off assigner function that lets the user choose between the alternative and the original
 * 023 card firmware. The choice is stored only as whether a request file exists in the config
 * directory. A switch press flips the property, which creates or deletes that file and updates the
 * LED. On construction the request state is read back from that file, and ApplyFirmwareSelection
 * copies either the .alt or the .org firmware and version files over the active ones, using a
 * marker file to record that the alternative set is installed. Because ApplyFirmwareSelection is
 * called only from the constructor, a switch press changes the installed files only when the class
 * is next constructed.
 */
using System;
using System.Diagnostics;
using System.IO;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioEngineLib.IO;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;

namespace AudioEngine
{
	internal sealed class ControlDesigner : AssignerFunction
	{
		private static readonly SeverityTraceSource Log = new SeverityTraceSource("ToggleInternal023CardFirmwareFunction", SourceLevels.Information);

		private static string RequestFilePath => Path.Combine(SystemFilePaths.ConfigFileDir, "UseAlt023CardInternalFirmware.txt");

		private static string InUseMarkerFilePath => UpdateFileAccess.BuildFilePath("\\Firmware023\\UsingAlt023CardInternalFirmware.txt");

		/// <summary>
		/// Backing field; LoadRequestState writes it directly so that loading never touches the
		/// request file.
		/// </summary>
		private bool useAlternativeFirmware;

		private bool UseAlternativeFirmware
		{
			get
			{
				return useAlternativeFirmware;
			}
			set
			{
				try
				{
					// Setting the current value again does no file I/O and no display refresh.
					if (value != useAlternativeFirmware)
					{
						if (value)
						{
							Log.TraceInformation("User is requesting to use alternative 023 card firmware.");
							if (!System.IO.File.Exists(RequestFilePath))
							{
								// Create returns an open stream; disposing it at once leaves an
								// empty file whose existence alone records the request.
								System.IO.File.Create(RequestFilePath).Dispose();
							}
						}
						else
						{
							Log.TraceInformation("User is cancelling request to use alternative 023 card firmware.");
							if (System.IO.File.Exists(RequestFilePath))
							{
								System.IO.File.Delete(RequestFilePath);
							}
						}
						// Reached only if the file change did not throw; on failure the catch logs
						// and both the field and the LED keep the old value.
						useAlternativeFirmware = value;
						UpdateDisplays();
					}
				}
				catch (Exception ex)
				{
					Log.TraceEvent(TraceEventType.Error, 0, "Failed to set to update request with {0}", ex);
				}
			}
		}

		public ControlDesigner()
			: base("ToggleInternal023CardFirmware", AssignerRegularity.Once, 0, 0, DisplayAs.OnOff, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.OnOff, LedColourType.False, doNotRequireMonitoring: true)
		{
			LoadRequestState();
			ApplyFirmwareSelection();
		}

		private void LoadRequestState()
		{
			// Assigns the field rather than the property, so the request file is not created or
			// deleted while loading.
			useAlternativeFirmware = System.IO.File.Exists(RequestFilePath);
			UpdateDisplays();
		}

		private static void ApplyFirmwareSelection()
		{
			try
			{
				if (System.IO.File.Exists(RequestFilePath))
				{
					// If the marker already exists, the alternative set is treated as installed
					// and nothing is copied again.
					if (!System.IO.File.Exists(InUseMarkerFilePath))
					{
						Log.TraceInformation("User has requested to use alternative 023 card firmware. Toggling files.");
						string firmwarePath = UpdateFileAccess.BuildFilePath("\\Firmware023\\Firmware023Local.hex") ?? string.Empty;
						if (string.IsNullOrEmpty(firmwarePath))
						{
							throw new ArgumentException("Cannot build target firmware file path.");
						}
						string versionPath = UpdateFileAccess.BuildFilePath("\\Firmware023\\Firmware023Local_version.txt") ?? string.Empty;
						if (string.IsNullOrEmpty(versionPath))
						{
							throw new ArgumentException("Cannot build target version file path.");
						}
						// ChangeExtension swaps only the extension, e.g. Firmware023Local.hex
						// becomes Firmware023Local.alt and Firmware023Local_version.txt becomes
						// Firmware023Local_version.alt.
						string altFirmwarePath = Path.ChangeExtension(firmwarePath, ".alt");
						string altVersionPath = Path.ChangeExtension(versionPath, ".alt");
						System.IO.File.Copy(altFirmwarePath, firmwarePath, overwrite: true);
						System.IO.File.Copy(altVersionPath, versionPath, overwrite: true);
						// The marker is written only after both copies succeed; if either copy
						// throws, no marker is written and the next construction tries the swap
						// again.
						System.IO.File.Create(InUseMarkerFilePath).Dispose();
					}
				}
				else if (System.IO.File.Exists(InUseMarkerFilePath))
				{
					Log.TraceInformation("User has requested to use original 023 card firmware. Toggling files.");
					string firmwarePath = UpdateFileAccess.BuildFilePath("\\Firmware023\\Firmware023Local.hex") ?? string.Empty;
					if (string.IsNullOrEmpty(firmwarePath))
					{
						throw new ArgumentException("Cannot build target firmware file path.");
					}
					string versionPath = UpdateFileAccess.BuildFilePath("\\Firmware023\\Firmware023Local_version.txt") ?? string.Empty;
					if (string.IsNullOrEmpty(versionPath))
					{
						throw new ArgumentException("Cannot build target version file path.");
					}
					string originalFirmwarePath = Path.ChangeExtension(firmwarePath, ".org");
					string originalVersionPath = Path.ChangeExtension(versionPath, ".org");
					System.IO.File.Copy(originalFirmwarePath, firmwarePath, overwrite: true);
					System.IO.File.Copy(originalVersionPath, versionPath, overwrite: true);
					// The marker is deleted last, so a failed restore leaves it in place and the
					// restore is retried at the next construction.
					System.IO.File.Delete(InUseMarkerFilePath);
				}
			}
			catch (Exception ex)
			{
				Log.TraceEvent(TraceEventType.Error, 0, "Failed to toggle 023 card firmware with {0}", ex);
			}
		}

		private void UpdateDisplays()
		{
			SendToDisplays(UseAlternativeFirmware ? ((ValueEventArgs)LedValueEventArgs.On) : ((ValueEventArgs)LedValueEventArgs.Off));
		}

		protected override void Input(ValueEventArgs e)
		{
			// Only Up events toggle, so one press and release flips the choice once; every other
			// input is ignored.
			if (e is SwitchValueEventArgs switchValueEventArgs && switchValueEventArgs.SwitchValue == SwitchEventType.Up)
			{
				UseAlternativeFirmware = !UseAlternativeFirmware;
			}
		}
	}
}
