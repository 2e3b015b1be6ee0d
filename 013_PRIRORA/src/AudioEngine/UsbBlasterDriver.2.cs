using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioEngineLib.UsbBlaster;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

// ReSharper disable StringLiteralTypo

namespace AudioEngine
{
	/// <summary>
	/// Various static tools to update programmable firmware on SUD flashers and DSP SoundCards.
	/// </summary>
	internal sealed class UsbBlasterDriver
	{
		#region Private Members

		private enum ParseState
		{
			Header,
			CableName,
			DeviceName
		}

		private static readonly SeverityTraceSource Tracer =
			new SeverityTraceSource("UsbBlasterDriver");

		private const string QuartusProgrammerPath = "C:\\altera\\qprogrammer\\bin\\quartus_pgm.exe";

		// ReSharper disable once InconsistentNaming
		private const int MaxUSBBlasters = 8;

		#endregion

		#region Public Methods

		/// <summary>
		/// Access all devices and device types connected to all available USB-Blasters.
		/// </summary>
		public static bool ReadUsbBlasterInfo(
			out Dictionary<string, List<string>> devicesByCable)
		{
			try
			{
				// Capacity is only a sizing hint; more than MaxUSBBlasters cables still fit, the
				// dictionary just grows.
				devicesByCable =
					new Dictionary<string, List<string>>(MaxUSBBlasters);

				if (!ReadCableNames(out var cableNames))
				{
					return false;
				}

				// Any one cable failing aborts the whole scan and returns false, so a partial
				// dictionary may have been built before the failure.
				foreach (var cableName in cableNames)
				{
					if (!ReadDevicesOnCable(cableName, out var deviceNames))
					{
						return false;
					}

					// Add throws on a duplicate cable name, which the catch below turns into a
					// false result with devicesByCable set to null.
					devicesByCable.Add(cableName, deviceNames);
				}

				return true;
			}
			catch (System.Exception ex)
			{
				devicesByCable = null;

				Tracer.TraceEvent(TraceEventType.Error,
					0, "Could not read USB Blaster info with: {0}", ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Program the given firmware file on to the device found on the given cable.
		/// </summary>
		public static bool UpdateFirmware(string cableName, string programmerFile)
		{
			try
			{
				if (!File.Exists(QuartusProgrammerPath))
				{
					Tracer.TraceEvent(TraceEventType.Error,
						0, "Altera programmer exe missing");

					return false;
				}

				// The programmer is started in the firmware file's folder and given only the bare
				// file name, so the file name must not need quoting.
				var workingDirectory =
					Path.GetDirectoryName(programmerFile);

				var fileName =
					Path.GetFileName(programmerFile);

				int exitCode;

				using (var process = new Process())
				{
					process.StartInfo.FileName = QuartusProgrammerPath;
					// -c - Program/configuration cable (Default: USB-BlasterII on USB-0)
					process.StartInfo.Arguments = "-c " + QuoteArgument(cableName) +
					                              " " +
					                              fileName;

					process.StartInfo.WorkingDirectory = workingDirectory;
					process.StartInfo.UseShellExecute = false;
					process.StartInfo.RedirectStandardOutput = false;
					process.StartInfo.RedirectStandardError = false;

					process.Start();
					// Waits with no timeout, so a hung programmer blocks the caller indefinitely.
					process.WaitForExit();

					exitCode = process.ExitCode;
				}

				// The fixed five second pause runs after every programming attempt, whether it
				// succeeded or not, before the result is returned.
				Thread.Sleep(5000);

				// Quartus reports success with exit code zero; any other code counts as a failed
				// update.
				return exitCode == 0;
			}
			catch (System.Exception ex)
			{
				Tracer.TraceEvent(TraceEventType.Error,
					0, "Update firmware failed with: {0}", ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Put the clock board in 'firmware update' mode
		/// </summary>
		public static void SetClockBoardUpdateMode(
			Connection connection, bool enable)
		{
			var message = TxMessage.Allocate(
				Network.Command.PutBoardInUpdateMode,
				128);

			// The flag is the only payload, so the receiver must read exactly one bool.
			message.AddBool(enable);

			connection.SendMessage(message, false);

			// Each mode change blocks the calling thread for two seconds after sending, without
			// waiting for any reply.
			Thread.Sleep(2000);
		}

		/// <summary>
		/// Put the DSP in 'firmware update' mode
		/// </summary>
		public static void SetDspUpdateMode(
			Connection connection, bool enable, bool debug)
		{
			var message = TxMessage.Allocate(
				Network.Command.EnableDebugUpdateMode,
				128);

			// Order matters: enable is written before debug and must be read back in that order.
			message.AddBool(enable);
			message.AddBool(debug);

			connection.SendMessage(message, false);

			Thread.Sleep(2000);
		}

		/// <summary>
		/// Set the visual state of the power press
		/// </summary>
		public static void SetPowerPressVisualState(
			Connection connection, bool enable, bool option)
		{
			var message = TxMessage.Allocate(
				Network.Command.SetPowerPressVisualState, 128);

			message.AddBool(enable);
			message.AddBool(option);

			connection.SendMessage(message, false);

			Thread.Sleep(2000);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Query the number of USB-Blasters attached to the system.
		/// </summary>
		private static bool ReadCableNames(out List<string> cableNames)
		{
			try
			{
				cableNames =
					new List<string>(MaxUSBBlasters);

				if (!File.Exists(QuartusProgrammerPath))
				{
					Tracer.TraceEvent(TraceEventType.Error,
						0, "Altera programmer exe missing");

					return false;
				}

				string output;

				using (var process = new Process())
				{
					process.StartInfo.FileName =
						QuartusProgrammerPath;

					// -l is list cables
					process.StartInfo.Arguments = "-l";

					process.StartInfo.WorkingDirectory =
						ProcessUtil.ExecutableDirectory;

					process.StartInfo.UseShellExecute = false;
					process.StartInfo.RedirectStandardOutput = true;
					process.StartInfo.RedirectStandardError = true;

					process.ErrorDataReceived +=
						IgnoreErrorData;

					process.Start();
					// Stderr must be drained asynchronously while stdout is read to the end,
					// otherwise a full stderr pipe could stall the child and ReadToEnd would never
					// return.
					process.BeginErrorReadLine();

					output =
						process.StandardOutput.ReadToEnd();

					// ReadToEnd has already returned at end of stream, so this bounded wait only
					// lets the process finish exiting; its result is ignored.
					process.WaitForExit(5000);
				}

				using (var reader =
					new StringReader(output))
				{
					while (true)
					{
						var line =
							reader.ReadLine();

						if (line == null)
						{
							break;
						}

						ParseCableNameLine(line, cableNames);
					}
				}

				// Returns true even when no cable lines were found, giving an empty list.
				return true;
			}
			catch (System.Exception ex)
			{
				cableNames = null;

				Tracer.TraceEvent(TraceEventType.Error,
					0, "Could not read cable names with: {0}", ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Query the devices found on a particular USB-Blaster interface
		/// </summary>
		private static bool ReadDevicesOnCable(string cableName, out List<string> deviceNames)
		{
			try
			{
				deviceNames =
					new List<string>(2);

				if (!File.Exists(QuartusProgrammerPath))
				{
					Tracer.TraceEvent(TraceEventType.Error,
						0, "Altera programmer exe missing");

					return false;
				}

				string output;

				using (var process = new Process())
				{
					process.StartInfo.FileName =
						QuartusProgrammerPath;

					// -c is cable .. -a is automatic detect
					process.StartInfo.Arguments =
						"-c " + QuoteArgument(cableName) + " -a";

					process.StartInfo.WorkingDirectory =
						ProcessUtil.ExecutableDirectory;

					process.StartInfo.UseShellExecute = false;
					process.StartInfo.RedirectStandardOutput = true;
					process.StartInfo.RedirectStandardError = true;

					process.ErrorDataReceived +=
						IgnoreErrorData;

					process.Start();
					process.BeginErrorReadLine();

					output =
						process.StandardOutput.ReadToEnd();

					process.WaitForExit(5000);
				}

				using (var reader =
					new StringReader(output))
				{
					// Parsing is a small state machine: skip lines until the cable name appears,
					// then collect indented device lines until any other line is seen.
					var state = ParseState.Header;

					while (true)
					{
						var line =
							reader.ReadLine();

						if (line == null)
						{
							break;
						}

						ParseDeviceLine(
							cableName, ref state, line, deviceNames);

						// Reaching DeviceName means the device block has ended, so the remaining
						// output is not read.
						if (state == ParseState.DeviceName)
						{
							break;
						}
					}
				}

				return true;
			}
			catch (System.Exception ex)
			{
				deviceNames = null;

				Tracer.TraceEvent(TraceEventType.Error,
					0, "Could not read devices on cable with: {0}", ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Test incoming command line output and parse what we are interested in for cable names
		/// </summary>
		private static void ParseCableNameLine(string line, List<string> cableNames)
		{
			// Only lines naming a USB-Blaster count; everything else in the listing is ignored.
			if (!line.Contains("USB-Blaster"))
			{
				return;
			}

			var cableName =
				line.Substring(3); // skip 1) or 2) etc

			Tracer.TraceEvent(TraceEventType.Information,
				0, "Found cable '{0}'", cableName);

			cableNames.Add(cableName);
		}

		/// <summary>
		/// Test incoming command line output and parse what we are interested in for cable and device names
		/// </summary>
		private static void ParseDeviceLine(
			string cableName, ref ParseState state, string line, List<string> deviceNames)
		{
			if (string.IsNullOrEmpty(line))
			{
				return;
			}

			switch (state)
			{
				case ParseState.Header:

					// The first line containing the cable name starts the device block; anything
					// before it is header text.
					if (!line.Contains(cableName))
					{
						break;
					}

					state = ParseState.CableName;
					break;

				case ParseState.CableName:

					// An Info line or an unreadable chain ends the block without error, leaving
					// whatever devices were collected, possibly none.
					if (line.Contains("Info") ||
					    line.Contains("Unable to read device chain"))
					{
						state = ParseState.DeviceName;
						break;
					}

					if (line.Contains("Error") ||
					    line.Contains("Unable to lock chain"))
					{
						// Thrown so that the caller's catch reports failure instead of returning
						// an empty device list.
						throw new CableException(
							"Error while parsing device names.");
					}

					// Device entries are indented; the first unindented line ends the block.
					if (!line.StartsWith(" "))
					{
						state = ParseState.DeviceName;
						break;
					}

					// found a device - interpret
					var parts = line.Split(
						(char[])null, System.StringSplitOptions.RemoveEmptyEntries);

					// A device line is expected to split into exactly two whitespace separated
					// fields, the second being the device name, for example "  020F30DD
					// 10M50DA(.|ES)" gives "10M50DA(.|ES)"; any other shape ends the block.
					if (parts.Length != 2)
					{
						state = ParseState.DeviceName;
						break;
					}

					var deviceName = parts[1];

					Tracer.TraceEvent(TraceEventType.Information,
						0, "Found device '{0}'", deviceName);

					deviceNames.Add(deviceName);

					break;
			}
		}

		/// <summary>
		/// Quote a value for use as a single command line argument.
		/// </summary>
		private static string QuoteArgument(string value)
		{
			// Null becomes an empty quoted argument, and inner double quotes are backslash
			// escaped, so a cable name with spaces stays one argument.
			return "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";
		}

		/// <summary>
		/// Empty DataReceived event handler that discards stderr output.
		/// </summary>
		private static void IgnoreErrorData(object sender, System.Diagnostics.DataReceivedEventArgs e)
		{
		}
		#endregion
	}
}
