/*
 * Keeps a list of device detectors and polls them all on one background thread. Each pass compares
 * what a detector reports now with the set it last stored, closing and dropping devices that
 * vanished and adding new ones. It then hands every non-null reported device to two kinds of
 * subscriber: callbacks for all devices, and callbacks keyed by the device's Description.
 * Registration creates the per-DetectionType set that the polling loop looks up. PromptRedetection
 * and the start of shutdown both signal one shared event so the loop wakes before its one-second
 * wait ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.CmdInterp;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

//---------------------------------------------------------------------------
namespace PRIRORA.ValdaRio
{
	//-----------------------------------------------------------------------
	public static class PriroraDeviceDetector
	{
		/// <summary>
		/// Runs on a thread-pool task, once per polling pass for each device still reported, not
		/// only when a device first appears.
		/// </summary>
		public delegate void HandleDeviceInfoCallback(PriroraDeviceCommunication info);

		private static readonly SeverityTraceSource ClassTraceSource =
			new SeverityTraceSource("PriroraDeviceDetector", SourceLevels.Information);

		/// <summary>
		/// Auto-reset, so one Set releases a single wait: a pending one-second wait, or the next
		/// wait if none is pending.
		/// </summary>
		private static readonly EventWaitHandle DeviceDetected = new AutoResetEvent(false);
		/// <summary>
		/// Set by PromptRedetection and cleared by the polling thread; while it is set, the next
		/// wait is zero so a pass runs at once.
		/// </summary>
		private static bool promptRedetection;

		/// <summary>
		/// Guards DeviceDetectors and DetectedDevices; the polling thread holds it for a whole
		/// pass, callbacks included, so registration waits until a pass finishes.
		/// </summary>
		private static readonly object DeviceDetectorsLocker = new object();
		private static readonly List<IDetectsDevices> DeviceDetectors = new List<IDetectsDevices>();

		/// <summary>
		/// Guards both callback collections; the polling thread takes it inside
		/// DeviceDetectorsLocker, so the lock order is detectors first, then callbacks.
		/// </summary>
		[SuppressMessage("Microsoft.Design", "CA1003:UseGenericEventHandlerInstances", Justification = "OK")]
		//-----------------------------------------------------------------------
		private static readonly object LockOnlyCallbackLocker = new object();

		/// <summary>
		/// Callbacks that receive every detected device, whatever its Description.
		/// </summary>
		private static readonly List<HandleDeviceInfoCallback> OnlyCallbacks = new List<HandleDeviceInfoCallback>();

		/// <summary>
		/// Callbacks keyed by the exact device Description, compared with the dictionary's default
		/// case-sensitive string comparer.
		/// </summary>
		private static readonly Dictionary<string, List<HandleDeviceInfoCallback>> RegisteredDeviceCallbacks =
			new Dictionary<string, List<HandleDeviceInfoCallback>>();

		/// <summary>
		/// Devices seen on the last successful pass, one set per DetectionType; these sets are what
		/// the removed/new diff compares against.
		/// </summary>
		private static readonly Dictionary<string, HashSet<PriroraDeviceCommunication>> DetectedDevices =
			new Dictionary<string, HashSet<PriroraDeviceCommunication>>();

		/// <summary>
		/// Null until StartDetection runs; it is never cleared, so later calls only log a warning.
		/// </summary>
		private static Thread pollingThread;

		//-----------------------------------------------------------------------
		static PriroraDeviceDetector()
		{
			// Wakes the polling thread when shutdown begins, so it sees the shutdown flag without
			// waiting out its one-second timeout.
			LifetimeManagement.OnBeginShutDown += UpdateDeviceDetectorList;

			RegisterDiagnosticCommands();
		}

		//-----------------------------------------------------------------------
		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Console.WriteLine(System.String)", Justification = "Diagnostic only")]
		private static void RegisterDiagnosticCommands()
		{
			Singleton<Interp>.Instance.FindOrAddLevel("DeviceDetector", "Device detector diagnostics").
				AddCmd(new Cmd("ShowDetected", "Show all detected devices", ShowDetectedDevices));
		}

		//-----------------------------------------------------------------------
		[SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Console.WriteLine(System.String)", Justification = "Diagnostic only")]
		private static void ShowDetectedDevices()
		{
			Console.WriteLine("Detected Devices:");
			foreach (KeyValuePair<string, HashSet<PriroraDeviceCommunication>> detector in DetectedDevices)
			{
				Console.WriteLine("    "+detector.Key + " Detected Devices:");
				foreach (var device in detector.Value)
				{
					device.Show("        ");
				}
			}
		}

		//-----------------------------------------------------------------------
		private static void UpdateDeviceDetectorList(object sender, EventArgs e)
		{
			// Only wakes the polling loop; the loop itself checks the shutdown flag and exits.
			DeviceDetected.Set();
		}

		public static void RegisterDeviceDetector(IDetectsDevices deviceDetector)
		{
			// A detector without its library is not added at all, so it is never polled and gets
			// no DetectedDevices entry.
			if (!deviceDetector.LibraryIsPresent())
			{
				ClassTraceSource.TraceEvent(TraceEventType.Information, 0,$"{deviceDetector.DetectionType} No library detected. Prirora devices will not be discovered.");
				return;
			}
			if (deviceDetector.GetLibraryVersion(out string version))
				ClassTraceSource.TraceEvent(TraceEventType.Information, 0, $"{deviceDetector.DetectionType} Using library version {version}");
			else
				ClassTraceSource.TraceEvent(TraceEventType.Information, 0, $"{deviceDetector.DetectionType} Unable to determine library version");

			lock (DeviceDetectorsLocker)
			{
				// Registering a second detector with the same DetectionType replaces that set with
				// an empty one, while both detectors stay in the list.
				DetectedDevices[deviceDetector.DetectionType] = new HashSet<PriroraDeviceCommunication>();
				DeviceDetectors.Add(deviceDetector);
			}
		}

		//-----------------------------------------------------------------------
		public static void StartDetection()
		{
			if (pollingThread != null)
			{
				ClassTraceSource.TraceEvent(TraceEventType.Warning, 0, "Detection thread is already running.");
				return;
			}

			lock (DeviceDetectorsLocker)
			{
				// Zero detectors only triggers a warning; the thread still starts, and detectors
				// registered later are polled on following passes.
				if (DeviceDetectors.Count == 0)
					ClassTraceSource.TraceEvent(TraceEventType.Warning, 0, "No device detectors registered.");
			}

			// A background thread, so it does not keep the process alive on exit.
			pollingThread = new Thread(DeviceDetectionThread){IsBackground = true, Name = "PriroraDeviceDetector"};
			ThreadManager.Add(pollingThread);
			pollingThread.Start();
		}

		/// <summary>
		/// Returns true only if at least one detector is registered and each one still reports its
		/// library at the time of the call.
		/// </summary>
		public static bool DeviceDetectorsRegisteredAndHasLibrary()
		{
			lock (DeviceDetectorsLocker)
			{
				if (DeviceDetectors.Count == 0)
				{
					ClassTraceSource.TraceEvent(TraceEventType.Warning, 0, "No device detectors registered.");
					return false;
				}

				foreach (var detector in DeviceDetectors)
				{
					if (!detector.LibraryIsPresent())
					{
						ClassTraceSource.TraceEvent(TraceEventType.Warning, 0, $"{detector.DetectionType} Detector library wasn't present.");
						return false;
					}
				}
			}

			return true;
		}

		//-----------------------------------------------------------------------
		public static void PromptRedetection()
		{
			ClassTraceSource.TraceEvent(TraceEventType.Verbose, 0, "Prirora device detector prompted for redetection");
			promptRedetection = true;
			DeviceDetected.Set();
		}

		//-----------------------------------------------------------------------
		public static void RegisterForAllDeviceInfo(HandleDeviceInfoCallback deviceInfoCallback)
		{
			lock (LockOnlyCallbackLocker)
			{
				OnlyCallbacks.Add(deviceInfoCallback);
			}
		}

		//-----------------------------------------------------------------------
		public static void RegisterForDeviceInfo(string deviceDescription, HandleDeviceInfoCallback deviceInfoCallback)
		{
			PriroraAssert.Assert(!string.IsNullOrEmpty(deviceDescription), "Unable to register for device info without Device Description");

			lock (LockOnlyCallbackLocker)
			{
				if (!RegisteredDeviceCallbacks.TryGetValue(deviceDescription, out var callbacks))
				{
					callbacks = new List<HandleDeviceInfoCallback>();
					RegisteredDeviceCallbacks.Add(deviceDescription, callbacks);
				}

				callbacks.Add(deviceInfoCallback);
			}
		}

		//-----------------------------------------------------------------------
		private static void InvokeCallbacks(PriroraDeviceCommunication deviceInfo, List<HandleDeviceInfoCallback> callbacks)
		{
			var tasks = new List<Task>();
			foreach (var item in callbacks)
			{
				// Each callback gets its own task, so one slow callback does not delay the others
				// from starting.
				tasks.Add(Task.Run(() => item(deviceInfo)));
			}

			try
			{
				// WaitAll waits for every task even when some fail; the failures arrive together
				// as one AggregateException, and each is logged, so one failing callback does not
				// end the pass.
				Task.WaitAll(tasks.ToArray());
			}
			catch (AggregateException exception)
			{
				foreach (var innerException in exception.InnerExceptions)
				{
					ClassTraceSource.TraceEvent(TraceEventType.Error, 0, $"Exception processing deviceCallback for {deviceInfo.Identifier}. Exception: {innerException}");
				}
			}

		}

		private static void DeviceDetectionThread()
		{
			ThreadManager.Add((string)null);

			// Counts waits since the last prompt; only whether it is zero matters.
			int timeout = 0;
			ClassTraceSource.TraceEvent(TraceEventType.Information, 0, $"Prirora devices detection thread started.");
			while (!LifetimeManagement.ApplicationHasBegunShuttingDown)
			{
				if (promptRedetection)
				{
					promptRedetection = false;
					timeout = 0;
				}
				else
				{
					timeout++;
				}

				// Example: a prompt sets the flag and the event; the pending one-second wait
				// returns and a pass runs; the next iteration sees the flag, resets timeout to 0,
				// and waits zero, so a second pass follows at once before one-second waits resume.
				var waitTime = (timeout == 0) ? 0 : 1000;
				DeviceDetected.WaitOne(waitTime);

				// The continue jumps to the while test, which now fails and ends the thread.
				if (LifetimeManagement.ApplicationHasBegunShuttingDown)
					continue;

				lock (DeviceDetectorsLocker)
				{
					try
					{
						foreach (var detector in DeviceDetectors)
						{
							// When detection fails, this detector's stored set is left unchanged
							// for this pass, so its devices are not treated as removed.
							if (!detector.DetectDevices(out List<PriroraDeviceCommunication> currDevices))
							{
								ClassTraceSource.TraceEvent(TraceEventType.Error, 0, "DeviceDetectionThread: Failed to detect devices");
								continue;
							}

							if (!DetectedDevices.TryGetValue(detector.DetectionType, out HashSet<PriroraDeviceCommunication> detectedDevices))
							{
								// Every detector in the list got its set in
								// RegisterDeviceDetector, so a missing entry breaks that pairing.
								PriroraAssert.Fail($"No entry found for {detector.DetectionType}");
							}

							// Find devices that are no longer connected - remove from the detected list and close them
							var removedDevices = detectedDevices.Where(dev => !currDevices.Contains(dev)).ToArray();
							// The removed devices were collected into an array first, because
							// removing from a HashSet while enumerating it throws; membership uses
							// PriroraDeviceCommunication's own equality.
							foreach (var dev in removedDevices)
							{
								ClassTraceSource.TraceEvent(TraceEventType.Information, $"DeviceDetectionThread device removed: {dev.Identifier} - {dev.Description}");
								dev.CloseDevice();
								detectedDevices.Remove(dev);
							}

							// Find newly connected devices - add to detected list
							var newDevices = currDevices.Where(dev => !detectedDevices.Contains(dev)).ToArray();
							// New devices only join the stored set here; callbacks below get all
							// current devices, not just new ones.
							foreach (var dev in newDevices)
							{
								ClassTraceSource.TraceEvent(TraceEventType.Information, $"DeviceDetectionThread device connected: {dev.Identifier} - {dev.Description}");
								detectedDevices.Add(dev);
							}

							// With the usual one-second wait, each connected device is passed to
							// its callbacks about once a second.
							foreach (var currDevice in currDevices)
							{
								if (currDevice == null)
								{
									ClassTraceSource.TraceEvent(TraceEventType.Warning, 0, "DeviceDetectionThread: deviceInfo node was null.");
									continue;
								}

								ClassTraceSource.TraceEvent(TraceEventType.Verbose, 0, "DeviceDetectionThread: Detected device {0} - {1}",
									currDevice.Identifier, currDevice.Description);

								lock (LockOnlyCallbackLocker)
								{
									// Update callbacks registered to receive all of the device info
									InvokeCallbacks(currDevice, OnlyCallbacks);

									// Update callbacks registered for individual devices
									if (RegisteredDeviceCallbacks.TryGetValue(
										    currDevice.Description,
										    out List<HandleDeviceInfoCallback> callbacks))
									{
										// Runs after the all-device callbacks, and only when the
										// Description matches a registered key exactly.
										InvokeCallbacks(currDevice, callbacks);
									}
								}
							}
						}
					}
					catch (Exception exception)
					{
						ClassTraceSource.TraceEvent(TraceEventType.Error, 0,
							$"DeviceDetectionThread: Exception: {exception}");

						// If the exception is not rethrown, the rest of this pass is skipped for
						// every remaining detector, and polling resumes on the next iteration.
						if (ProcessUtil.UnhandledExceptionsTerminateProcess)
							throw;
					}
				}
			}
			ClassTraceSource.TraceEvent(TraceEventType.Information, 0, $"Prirora devices detection thread finished.");
		}

		/// <summary>
		/// Polls the detectors on the caller's thread and returns the first device whose Identifier
		/// matches, in registration order; it does not update DetectedDevices or invoke callbacks.
		/// </summary>
		public static PriroraDeviceCommunication DetectSpecificDevice(string devIdentifier)
		{
			try
			{
				foreach (var detectedDevice in DeviceDetectors)
				{
					if (!detectedDevice.DetectDevices(out List<PriroraDeviceCommunication> devices))
					{
						ClassTraceSource.TraceEvent(TraceEventType.Error, 0, "DetectSpecificDevice: Failed to detect devices");
						continue;
					}

					foreach (var d in devices)
					{
						if (d == null)
						{
							ClassTraceSource.TraceEvent(TraceEventType.Warning, 0, "DetectSpecificDevice: deviceInfo node was null.");
							continue;
						}

						if (d.Identifier == devIdentifier)
						{
							return d;
						}
					}
				}

			}
			catch (Exception exception)
			{
				ClassTraceSource.TraceEvent(TraceEventType.Error, 0, $"DetectSpecificDevice: Exception: {exception}");
				if (ProcessUtil.UnhandledExceptionsTerminateProcess)
					throw;
			}

			// Reached when no detector reports a match, when every detection fails, or after a
			// logged exception that is not rethrown.
			return null;
		}
	}
}
