/*
 * Detects the attached displays through the Windows display configuration API, merges each
 * detected path with settings from a user and a main screen configuration file, and keeps the
 * result as the shared screen list. The constructor registers itself as the single instance, runs
 * a first detection and subscribes to display change events. Each later change reruns
 * DetectScreens on a pool thread, swaps the list under _configuredScreensLock and raises Add,
 * Change or Remove by comparing the old and new lists. Detection may also rotate, reorder or
 * resize screens through Win32 display calls. Console commands under the SCReenConfig level expose
 * listing, detection and topology tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using ScreenConfigurationLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.ScreenConfigurationLib
{
	/// <summary>
	/// Reached through Instance; constructing a second one trips the assertion in the constructor.
	/// </summary>
	public class ScreenConfiguration
	{
		#region Members

		/// <summary>
		/// Assigned only at the very end of the constructor, so Instance asserts if it is read
		/// before the first construction finishes, including from code run by that first detection.
		/// </summary>
		private static ScreenConfiguration _instance;
		/// <summary>
		/// DetectScreens temporarily changes this source's switch level and restores it in its
		/// finally block.
		/// </summary>
		private static readonly SeverityTraceSource logger = new SeverityTraceSource("ScreenConfigurationLib", SourceLevels.Information);
		/// <summary>
		/// Maps a monitor device interface path to the monitor's position under its adapter (0, 1,
		/// ...). CacheDeviceIndices fills it, and DetectScreens reads it as DeviceIndex, using 0
		/// for paths it does not hold.
		/// </summary>
		private readonly Dictionary<string, uint> _adapterToDevice = new Dictionary<string, uint>();
		/// <summary>
		/// Maps the same monitor path to its adapter's DeviceString, which DetectScreens uses to
		/// pick adapter-specific hibernation settings.
		/// </summary>
		private readonly Dictionary<string, string> _deviceToAdapter = new Dictionary<string, string>();
		/// <summary>
		/// A named mutex, so detection is serialized across every process that opens the same name
		/// and not only across threads here; it is held for the whole body of DetectScreens.
		/// </summary>
		private readonly Mutex _configurationMutex = new Mutex(false, "ScreenConfigResMutex");
		/// <summary>
		/// Replaced as a whole by the display change handler and never edited in place; readers
		/// query or copy it inside _configuredScreensLock.
		/// </summary>
		private List<ScreenSettings> _configuredScreens;
		private readonly object _configuredScreensLock;
		/// <summary>
		/// Always loaded; the constructor fails if this file cannot be read.
		/// </summary>
		private readonly ScreenConfigFileManager _configFile;
		/// <summary>
		/// Null unless the user file exists; when present it is consulted before _configFile for
		/// both screen and digitizer settings.
		/// </summary>
		private readonly ScreenConfigFileManager _userConfigFile;
		/// <summary>
		/// Backing delegate for OnScreenChanged; it is changed only through the compare-exchange
		/// loops in the event accessors.
		/// </summary>
		private ScreenChangedDelegate _event;

		#endregion

		#region Public methods

		/// <summary>
		/// Order matters here: the first detection runs before the change events are hooked and
		/// before _instance is set, so nothing in detection can reach this object through Instance.
		/// </summary>
		public ScreenConfiguration(string xmlFileName = null)
		{
			PriroraAssert.Assert(_instance == null, "Only one ScreenConfiguration may be created");

			_configuredScreensLock = new object();
			// A null name makes the file manager load its default path, and its constructor throws
			// when the file cannot be loaded, so construction fails without a main configuration
			// file.
			_configFile = new ScreenConfigFileManager(xmlFileName);

			// Use most specific user config file name
			string defaultUserConfig = Path.Combine(TalbeVik.SystemFilePaths.ConfigFileDir, "UserScreensConfig.xml");
			// The user file is optional; when it is absent, _userConfigFile stays null and only
			// _configFile supplies settings.
			if (File.Exists(defaultUserConfig))
			{
				logger.TraceEvent(TraceEventType.Information, 0, "Loading user screen configuration");
				_userConfigFile = new ScreenConfigFileManager(defaultUserConfig);
			}

			// Only this first detection logs at Verbose level; later detections log at
			// Information.
			_configuredScreens = DetectScreens(true);

			// SystemEvents is static, so these subscriptions keep a reference to this instance
			// until they are removed.
			SystemEvents.DisplaySettingsChanging += SystemEvents_DisplaySettingsChanging;
			SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

			InitializeWindowsShowHandler();

			_instance = this;
		}

		/// <summary>
		/// Custom accessors update _event without a lock: each pass reads the delegate, builds the
		/// combined or reduced delegate and swaps it in only if _event is still the value that was
		/// read. If another thread changed it meanwhile, CompareExchange returns a different value
		/// and the loop retries, so no concurrent add or remove is lost.
		/// </summary>
		public event ScreenChangedDelegate OnScreenChanged
		{
			add
			{
				ScreenChangedDelegate originalValue;
				ScreenChangedDelegate updatedValue;
				do
				{
					originalValue = _event;
					updatedValue = (ScreenChangedDelegate)Delegate.Combine(originalValue, value);
				}
				while (Interlocked.CompareExchange(ref _event, updatedValue, originalValue) != originalValue);
			}
			remove
			{
				ScreenChangedDelegate originalValue;
				ScreenChangedDelegate updatedValue;
				do
				{
					originalValue = _event;
					updatedValue = (ScreenChangedDelegate)Delegate.Remove(originalValue, value);
				}
				while (Interlocked.CompareExchange(ref _event, updatedValue, originalValue) != originalValue);
			}
		}

		/// <summary>
		/// Placeholder DeviceId given to a configured Internal2 screen whose device path came back
		/// empty, so lookups and matching by DeviceId can still find it.
		/// </summary>
		public static string Internal2MissingDeviceId {get { return "Internal2MissingDeviceId"; }}

		/// <summary>
		/// Removes the handlers from the static SystemEvents events so they no longer point at this
		/// instance.
		/// </summary>
		~ScreenConfiguration()
		{
			logger.TraceEvent(TraceEventType.Information, 0, "~ScreenConfiguration()");
			SystemEvents.DisplaySettingsChanging -= SystemEvents_DisplaySettingsChanging;
			SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
		}

		public static ScreenConfiguration Instance
		{
			get
			{
				PriroraAssert.Assert(_instance != null, "Trying to access ScreenConfiguration before it has been created");
				return _instance;
			}
		}

		/// <summary>
		/// Only logs; all the work happens after the change in SystemEvents_DisplaySettingsChanged.
		/// </summary>
		private void SystemEvents_DisplaySettingsChanging(object sender, EventArgs e)
		{
			logger.TraceEvent(TraceEventType.Verbose, 0, "SystemEvents_DisplaySettingsChanging()");
		}

		private void RaiseScreenChanged(ScreenSettings screen, ScreenOperation op)
		{
			// Copying the delegate to a local first means the null check and the invocation use
			// the same value even if a handler is removed on another thread in between.
			ScreenChangedDelegate handler = _event;
			handler?.Invoke(screen, op);
		}

		/// <summary>
		/// The settings have changed.  Redetect the screens.  This sometimes leaves the screens on different displays
		/// otherwise we have to call applychanges after every single screen rotation.
		/// </summary>
		private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
		{
			logger.TraceEvent(TraceEventType.Information, 0, "SystemEvents_DisplaySettingsChanged()");
			// Detection is moved off the event thread because it waits on the named mutex and can
			// sleep for several seconds between retries.
			Task.Run(() => DoDetectOnDisplaySettingsChanged());
		}

		private void DoDetectOnDisplaySettingsChanged()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("DoDetectOnDisplaySettingsChanged");
				// Detection runs outside the lock; only the swap of the list below is done inside
				// it, so readers are blocked just for the assignment.
				List<ScreenSettings> newScreens = DetectScreens();
				List<ScreenSettings> oldScreens;

				lock (_configuredScreensLock)
				{
					oldScreens = _configuredScreens;
					_configuredScreens = newScreens;
				}

				logger.TraceEvent(TraceEventType.Information, 0,
				                  $"DoDetectOnDisplaySettingsChanged Detected {_configuredScreens.Count} screens");
				LogScreens(_configuredScreens);

				logger.TraceEvent(TraceEventType.Information, 0,
				                  $"DoDetectOnDisplaySettingsChanged previously had {oldScreens.Count} screens");
				LogScreens(oldScreens);

				// Each new screen is matched to the old list by DeviceId. No match raises Add, a
				// match whose Bounds or Rotation differ raises Change, and an unchanged match
				// raises nothing.
				foreach (ScreenSettings screen in newScreens)
				{
					ScreenSettings originalScreen = FindOldScreen(oldScreens, screen);

					if (originalScreen == null) // new screen!
					{
						logger.TraceEvent(TraceEventType.Information, 0, "Screen {0} added at {1}.", screen.Name, screen.Bounds);
						RaiseScreenChanged(screen, ScreenOperation.Add);
					}
					else if (originalScreen.IsDifferent(screen)) // different!
					{
						logger.TraceEvent(TraceEventType.Information, 0, "Screen {0} changed at {1}.", screen.Name, screen.Bounds);
						RaiseScreenChanged(screen, ScreenOperation.Change);
					}
				}

				// Second pass in the other direction: any old screen with no match in the new list
				// raises Remove.
				foreach (ScreenSettings originalScreen in oldScreens) // no longer exists
				{
					if (FindOldScreen(newScreens, originalScreen) == null)
					{
						logger.TraceEvent(TraceEventType.Information, 0, "Screen {0} removed.", originalScreen.Name);
						RaiseScreenChanged(originalScreen, ScreenOperation.Remove);
					}
				}
			}
			catch (Exception ex)
			{
				// Errors are only logged, so _configuredScreens keeps whatever value it had when
				// the failure happened and no further notifications are raised.
				logger.TraceEvent(TraceEventType.Error, 0, $"DoDetectOnDisplaySettingsChanged: Failed with {ex}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		/// <summary>
		/// Finds target in list by DeviceId. When that fails and the target is Internal2, it pairs
		/// the placeholder id with a real Internal2 entry in either direction: a placeholder target
		/// matches any Internal2 in the list, and a real target matches a list entry carrying the
		/// placeholder. Example: the old list holds Internal2 with Internal2MissingDeviceId and the
		/// new detection finds it with a real path; the direct lookup fails, the second branch
		/// returns the old placeholder entry, and the screen is treated as existing rather than
		/// added.
		/// </summary>
		private static ScreenSettings FindOldScreen(IEnumerable<ScreenSettings> list, ScreenSettings target)
		{
			var screenSettings = list.FirstOrDefault(item => item.DeviceId == target.DeviceId);
			if (screenSettings == null && target.Id == ScreenID.Internal2)
			{
				if (target.DeviceId == Internal2MissingDeviceId)
				{
					logger.TraceEvent(TraceEventType.Verbose, 0,
					                  "FindScreenByScreenId provided InvalidId, so checking for Internal2 screen.");
					screenSettings = list.FirstOrDefault(item => item.Id == ScreenID.Internal2);
				}
				else
				{
					logger.TraceEvent(TraceEventType.Verbose, 0,
					                  "FindScreenByScreenId Unable to find " + target.DeviceId +
					                  ", Checking if previous detection had an invalid Id");
					screenSettings = list.FirstOrDefault(item => item.DeviceId == Internal2MissingDeviceId);
					if (screenSettings == null)
					{
						logger.TraceEvent(TraceEventType.Warning, 0,
						                  "FindScreenByScreenId expected an invalid device Id in the list of all screens.");
					}
				}
			}

			if (screenSettings != null)
			{
				logger.TraceEvent(TraceEventType.Verbose, 0,
				                  "FindScreenByScreenId looking for " + target.DeviceId + " found " + screenSettings.Name + " " +
				                  screenSettings.DeviceName);
			}

			return screenSettings;
		}

		#endregion

		#region Detection

		/// <summary>
		/// Determines whether or not a screen should be rotated or not.
		/// Windows considers screens with 0/180 to be in landscape aspect and 
		/// screens with 90/270 to be in portrait.
		/// </summary>
		/// <param name="rotation">The rotation of a screen.</param>
		/// <returns>True if the screen should be landscape, otherwise false.</returns>
		private static bool IsScreenLandscape(Win32API.DisplayConfigRotation rotation)
		{
			// Only Identity and Rotate180 count as landscape; every other value, including Zero,
			// is treated as portrait.
			return rotation == Win32API.DisplayConfigRotation.Identity || rotation == Win32API.DisplayConfigRotation.Rotate180;
		}

		/// <summary>
		/// This takes the Target DisplayConfigRotation and converts it to a DevModeDisplayOrientation.
		/// NOTE: DO NOT convert RotateIdentity or RotateZero to DevModeDisplayOrientation.DMDO_180.
		/// Doing so will result in Windows adding a registry key and really aren't necessary. In some cases,
		/// this key will prevent the computer from displaying properly.
		/// </summary>
		/// <param name="desiredRotation">The Target Display rotation</param>
		/// <returns>The DMDO_ equivalent DisplayConfigRotation. </returns>
		private Win32API.DevModeDisplayOrientation ConvertDisplayConfigRotationToDevModeOrientation(Win32API.DisplayConfigRotation desiredRotation)
		{
			// Zero and Identity both map to DMDO_DEFAULT; any value outside the five listed throws
			// ArgumentOutOfRangeException.
			switch (desiredRotation)
			{
				case Win32API.DisplayConfigRotation.Zero:
				case Win32API.DisplayConfigRotation.Identity:
					return Win32API.DevModeDisplayOrientation.DMDO_DEFAULT;
				case Win32API.DisplayConfigRotation.Rotate90:
					return Win32API.DevModeDisplayOrientation.DMDO_90;
				case Win32API.DisplayConfigRotation.Rotate180:
					return Win32API.DevModeDisplayOrientation.DMDO_180;
				case Win32API.DisplayConfigRotation.Rotate270:
					return Win32API.DevModeDisplayOrientation.DMDO_270;
				default:
					throw new ArgumentOutOfRangeException("rotation", desiredRotation, null);
			}
		}

		/// <summary>
		/// Detect the screens attached to the system.
		/// </summary>
		/// <param name="showFullLogging">true to show detailed logging of the settings</param>
		public List<ScreenSettings> DetectScreens(bool showFullLogging = false)
		{
			// Builds and returns a new list on every call and does not assign _configuredScreens.
			// It does not throw: exceptions are logged as Critical and the screens gathered so far
			// are returned.
			List<ScreenSettings> foundScreens = new List<ScreenSettings>();
			// The switch level is saved here and restored in finally, so showFullLogging affects
			// only this call.
			SourceLevels level = logger.Switch.Level;

			logger.Switch.Level = showFullLogging ? SourceLevels.Verbose : SourceLevels.Information;

			logger.TraceEvent(TraceEventType.Information, 0, "Detecting screens...");

			try
			{
				// Blocks until the named mutex is free; the finally block releases it.
				_configurationMutex.WaitOne();

				bool retry;
				int attempts = 0;
				// Up to three attempts. A failed step sets retry, and continue jumps straight to
				// the loop condition; the next attempt starts with a fresh list. If the third
				// attempt still fails, the partial list from that attempt is kept.
				do
				{
					retry = false;
					attempts++;
					logger.TraceEvent(TraceEventType.Information, 0, "DetectScreens attempt {0}", attempts);

					foundScreens = new List<ScreenSettings>();
					// Refreshes the monitor-path dictionaries before the paths are matched; their
					// entries are overwritten but never removed.
					CacheDeviceIndices();

					var error = Win32API.GetDisplayConfigBufferSizes(Win32API.QueryDisplayFlags.OnlyActivePaths, out
						                                                                                              uint pathCount,
					                                                 out uint modeCount);
					if (error != Win32API.ERROR_SUCCESS)
					{
						logger.TraceEvent(TraceEventType.Error, 0, "GetDisplayConfigBufferSizes failed. ErrorCode = {0}", error);
						retry = true;
						continue;
					}

					// Zero paths or zero modes for active paths is treated like an API failure and
					// retried.
					if (pathCount == 0 || modeCount == 0)
					{
						logger.TraceEvent(TraceEventType.Warning, 0, "DetectScreens: num paths {0} num modes {1}", pathCount,
						                  modeCount);
						retry = true;
						continue;
					}

					var allPaths = new Win32API.DisplayConfigPathInfo[pathCount];
					var allModes = new Win32API.DisplayConfigModeInfo[modeCount];
					// QueryDisplayConfig fills the arrays and can lower pathCount and modeCount to
					// the number of entries it actually wrote.
					error = Win32API.QueryDisplayConfig(Win32API.QueryDisplayFlags.OnlyActivePaths, ref pathCount, allPaths,
					                                    ref modeCount, allModes, IntPtr.Zero);
					if (error != Win32API.ERROR_SUCCESS) // getting an error code of 87 on occasional startups when running from windows startup
					{
						logger.TraceEvent(TraceEventType.Error, 0, "QueryDisplayConfig failed. ErrorCode = {0}.", error);
						retry = true;
						continue;
					}

					logger.TraceEvent(TraceEventType.Verbose, 0, "QueryDisplayConfig found {0} paths, and {1} modes.", pathCount,
					                  modeCount);

					uint pathIndex = 0;
					foreach (Win32API.DisplayConfigPathInfo pathInfo in allPaths)
					{
						logger.TraceEvent(TraceEventType.Verbose, 0, "----- Checking Path {0} ----", pathIndex);
						var sourceInfo = pathInfo.sourceInfo;
						var targetInfo = pathInfo.targetInfo;

						// A path with no valid source mode is skipped. The thread first sleeps 5 s
						// times the attempt number (5 s, then 10 s, then 15 s), and the attempt is
						// then marked for retry once the other paths are done.
						if (sourceInfo.modeInfoIdx == Win32API.DISPLAYCONFIG_PATH_MODE_IDX_INVALID)
						{
							Thread.Sleep(5000 * attempts);
							retry = true;
							logger.TraceEvent(TraceEventType.Error, 0, "Invalid mode index for display path source info.");
							continue;
						}

						logger.TraceEvent(TraceEventType.Verbose, 0,
						                  $"Path {pathIndex} is looking at mode index {sourceInfo.modeInfoIdx}.");
						// The source mode supplies the desktop position and current size of this
						// path.
						var sourceMode = allModes[sourceInfo.modeInfoIdx];
						PriroraAssert.Assert(sourceMode.infoType == Win32API.DisplayConfigModeInfoType.Source,
						                 $"Expected DisplayConfigModeInfoType.Source. Received {sourceMode.infoType}");
						var sSourceMode = sourceMode.sourceMode;

						// These helpers throw Win32Exception when the query fails, which ends the
						// whole detection through the outer catch.
						var viewerSourceName = DisplayConfigInfo.GetSourceDeviceName(sourceInfo.adapterId, sourceInfo.id);
						var viewerTargetName = DisplayConfigInfo.GetTargetDeviceName(targetInfo.adapterId, targetInfo.id);
						// monitorDevicePath is in the same form as the DeviceID keys cached by
						// CacheDeviceIndices, which is what lets the two lookups below match.
						string devicePath = viewerTargetName.monitorDevicePath;
						// This returns the size of the Target. RT-1276 rotation bug where rotated screens weren't calculated correctly.
						var videoSignalInfo = DisplayConfigInfo.GetTargetPreferredMode(targetInfo.adapterId, targetInfo.id);

						// An unknown path falls back to device index 0.
						if (!_adapterToDevice.TryGetValue(devicePath, out uint deviceIndex))
						{
							logger.TraceEvent(TraceEventType.Error, 0, "Unable to determine the deviceIndex for deviceId {0}.",
							                  devicePath);
							deviceIndex = 0;
						}

						// An unknown path gets an empty adapter string, so no adapter-specific
						// hibernation entry can match it later.
						if (!_deviceToAdapter.TryGetValue(devicePath, out string adapterDeviceId))
						{
							logger.TraceEvent(TraceEventType.Error, 0,
							                  "Unable to determine the display adaptor device id for deviceId {0}.", devicePath);
							adapterDeviceId = string.Empty;
						}

						var targetRotation = targetInfo.rotation;

						bool isLandscape = IsScreenLandscape(targetRotation);
						// Primary is inferred from the source sitting at (0,0). For portrait
						// rotations width and height are swapped: a Rotate90 source mode of
						// 1920x1080 gives Bounds 1080 wide and 1920 high, and the preferred mode
						// is swapped the same way. Index is 1-based and counts only screens
						// already added, because pathIndex advances only after an Add.
						ScreenSettings screen = new ScreenSettings
							                        {
								                        DeviceId = devicePath,
								                        DeviceIndex = deviceIndex,
								                        DisplayAdaptorDevice = adapterDeviceId,
								                        Primary = (sSourceMode.position.x == 0) && (sSourceMode.position.y == 0),
								                        DeviceName = viewerSourceName.viewGdiDeviceName,
								                        DeviceString = viewerTargetName.monitorFriendlyDeviceName,
								                        ConnectionType = viewerTargetName.outputTechnology,
								                        ConnectionIndex = viewerTargetName.connectorInstance,
								                        Rotation = targetRotation,
								                        // Check video signal info which tells us the native size of the Target. RT-1276 Rotation bug fix
								                        // IsScreenLandscape was added to rotate the screen positional data as well.
								                        NativeWidth = isLandscape ? videoSignalInfo.width : videoSignalInfo.height,
								                        NativeHeight = isLandscape ? videoSignalInfo.height : videoSignalInfo.width,
								                        Bounds = new Rectangle(
									                        sSourceMode.position.x,
									                        sSourceMode.position.y,
									                        isLandscape ? sSourceMode.width : sSourceMode.height,
									                        isLandscape ? sSourceMode.height : sSourceMode.width),
								                        Index = (int)(pathIndex + 1)
							                        };
						// User file settings win; the main file is asked only when there is no
						// user file or it returns null for this screen.
						ScreenSettings configuredSettings = null;
						if (_userConfigFile != null)
						{
							configuredSettings = _userConfigFile.GetConfiguredSettings(screen);
						}

						if (configuredSettings == null)
						{
							configuredSettings = _configFile.GetConfiguredSettings(screen);
						}

						if (configuredSettings != null)
						{
							screen.Id = configuredSettings.Id;
							screen.Name = configuredSettings.Name;
							screen.IsPhysicallyInternal = configuredSettings.IsPhysicallyInternal;

							screen.TouchEnabled = configuredSettings.TouchEnabled;
							screen.DigitizerFilters = configuredSettings.DigitizerFilters;

							screen.BrightnessEnabled = configuredSettings.BrightnessEnabled;
							screen.BrightnessDelay = configuredSettings.BrightnessDelay;
							screen.UpperBrightnessLimit = configuredSettings.UpperBrightnessLimit;
							screen.LowerBrightnessLimit = configuredSettings.LowerBrightnessLimit;

							// A hibernation entry whose DisplayAdaptor equals this monitor's
							// adapter DeviceString overrides the screen-wide power settings;
							// without one, the screen-wide values are used.
							var specificConfiguration = configuredSettings.HibernationConfiguration?
							                                              .FirstOrDefault(item => item.DisplayAdaptor ==
							                                                                      adapterDeviceId);
							if (specificConfiguration != null)
							{
								logger.TraceEvent(TraceEventType.Verbose, 0,
								                  $"Loading specific hibernation configuration for display adaptor device for deviceId {devicePath}.");
								screen.StandbyPowerState = specificConfiguration.StandbyPowerState;
								screen.TurnOffOnHibernate = specificConfiguration.TurnOffOnHibernate;
								screen.TurnOffOnStandby = specificConfiguration.TurnOffOnStandby;
							}
							else
							{
								screen.StandbyPowerState = configuredSettings.StandbyPowerState;
								screen.TurnOffOnHibernate = configuredSettings.TurnOffOnHibernate;
								screen.TurnOffOnStandby = configuredSettings.TurnOffOnStandby;
							}
							// Zero in the file means do not rotate and is stored as Identity; any
							// other value marks the screen for RotateScreen after the loop.
							if (configuredSettings.DesiredRotation == Win32API.DisplayConfigRotation.Zero)
							{
								screen.ShouldRotate = false;
								screen.DesiredRotation = Win32API.DisplayConfigRotation.Identity;
							}
							else
							{
								screen.ShouldRotate = true;
								screen.DesiredRotation = configuredSettings.DesiredRotation;
							}

							if (screen.TouchEnabled)
							{
								// Touch ids are spaced per screen: the screen added second
								// (pathIndex 1) starts at 2000, the third at 3000.
								screen.StartTouchId = (int)(pathIndex + 1) * 1000;
							}

							if (string.IsNullOrEmpty(screen.DeviceId) && screen.Id == ScreenID.Internal2)
							{
								// Set the DeviceId so that when we perform a lookup by device Id, we can find the Internal2 screen.
								// This case will occur if there is a screen set in the config, but it wasn't detected.
								screen.DeviceId = Internal2MissingDeviceId;
							}
						}
						else
						{
							// An unconfigured screen with no device path is dropped and forces a
							// retry after a sleep; one with a path is kept with only its detected
							// values and default settings.
							if (string.IsNullOrEmpty(screen.DeviceId))
							{
								Thread.Sleep(5000 * attempts);
								retry = true;
								logger.TraceEvent(TraceEventType.Error, 0,
								                  "Unable to get the device Id for {0} ({1} {2})",
								                  screen.DeviceName, screen.Bounds.X, screen.Bounds.Y);
								continue;
							}

							logger.TraceEvent(TraceEventType.Warning, 0,
							                  "Screen " + screen.DeviceString + " " + screen.DeviceId + " not configured.");
						}

						foundScreens.Add(screen);
						pathIndex++;
					}
				} while (retry && attempts < 3);

				// Put a screen at the same offset as the primary one IFF a console is one
				if (ProcessUtil.PretendOnAConsole)
				{
					// Relabels the primary screen as Internal1 when no Internal1 was configured.
					FakeInternalScreen(ref foundScreens);
				}

				// If there are linked screens, rotate the settings in the dictionary to match the screens otherwise the
				// next time the screen updates, they rotate back
				foreach (var rotateScreen in foundScreens.Where(item => item.ShouldRotate && !(item.Rotation == item.DesiredRotation)))
				{
					// RotateScreen changes the Windows setting only; Rotation in the returned list
					// still holds the value detected before the change.
					RotateScreen(rotateScreen);
				}

				// Checked after faking and rotation, so the decision and the sort see the final
				// ids.
				bool reorderNeeded = IsReorderNeeded(foundScreens);

				// After detecting the screens and adding the emulated screens to the list, we can reorder the screens to make sure they are in the correct positions for the user/client
				if (reorderNeeded)
				{
					ReorderScreens(foundScreens);
				}

				if (ProcessUtil.DisplayFullScreen)
				{
					// This is where the aspect ratio magic happens.
					foreach (var enforceNative in foundScreens.Where(item => item.Id == ScreenID.Main))
					{
						// The EDID is read only for logging and as a gate: when it cannot be read,
						// native resolution is not enforced for that screen.
						var edidData = GetEdid(enforceNative.DeviceName);
						if (edidData == null)
						{
							logger.TraceEvent(TraceEventType.Error, 0, "Unable to detect native resolution for {0}",
							                  enforceNative.DeviceName);
						}
						else
						{
							logger.TraceEvent(TraceEventType.Information, 0, "Edid native resolution:{0}, Settings native resolution:({1}x{2})",
							                  edidData.GetNativeResolution(), enforceNative.NativeWidth, enforceNative.NativeHeight);
							EnforceNativeResolution(enforceNative);
						}
					}
				}
			}
			catch (Exception ex)
			{
				logger.TraceEvent(TraceEventType.Critical, 0, "GetScreens failed with: {0}", ex);
			}
			finally
			{
				// Runs on success and on failure, so the final list is always logged before the
				// mutex is released.
				logger.TraceEvent(TraceEventType.Information, 0, $"---Detected {foundScreens.Count} Screens---");
				foreach (var screen in foundScreens)
				{
					logger.TraceEvent(TraceEventType.Information, 0,
					                  $"Id={screen.Id}, Name={screen.Name}, DisplayString={screen.DeviceString}, DeviceName={screen.DeviceName}," +
					                  $" Primary={screen.Primary}, Position=({screen.Bounds.X},{screen.Bounds.Y}) Size=({screen.Bounds.Width},{screen.Bounds.Height})");
				}

				_configurationMutex.ReleaseMutex();
				logger.Switch.Level = level;
			}

			return foundScreens;
		}

		private static ScreenSettings[] SortScreens(IEnumerable<ScreenSettings> screens)
		{
			// Order for a left-to-right layout: physically internal screens first, then wider
			// screens, then DVI connections ahead of others, then higher connection index.
			// Example: two external screens of equal width, one DVI and one HDMI, give the DVI
			// screen first.
			return screens.OrderByDescending(item => item.IsPhysicallyInternal)
			              .ThenByDescending(item => item.Bounds.Width)
			              .ThenByDescending(item => item.ConnectionType == Win32API.DisplayConfigVideoOutputTechnology.DVI)
			              .ThenByDescending(item => item.ConnectionIndex).ToArray();
		}

		/// <summary>
		/// Determines whether the detected screens need to be reordered. If <see cref="ProcessUtil.IsOnAConsole"/>
		/// is false, no reorder is required. Otherwise a reorder is needed when a small screen is the primary
		/// or when there is more than one external screen.
		/// </summary>
		/// <param name="foundScreens">The list of detected screens.</param>
		/// <returns>true the screens need to be reordered otherwise false.</returns>
		private bool IsReorderNeeded(List<ScreenSettings> foundScreens)
		{
			// Reordering is considered only when running on a console.
			if (!ProcessUtil.IsOnAConsole)
			{
				logger.TraceEvent(TraceEventType.Information, 0, "No screen layout reorder is required");
				return false;
			}

			// A reorder is needed when a Small screen is primary or when more than one External
			// screen was found.
			bool lostInternalScreen = foundScreens.Any(item => item.Primary && item.Id == ScreenID.Small);

			bool expectedSecondaryScreen = foundScreens.Count(item => item.Id == ScreenID.External) > 1;

			logger.TraceEvent(TraceEventType.Information, 0,
			                  $"Checking if layout reorder is required: Primary small screen: {lostInternalScreen}, multiple secondary screens: {expectedSecondaryScreen}");
			return (lostInternalScreen || expectedSecondaryScreen);
		}

		/// <summary>
		/// Sorts the screens and sets their positions in that order.
		/// </summary>
		/// <param name="foundScreen">The list of detected screens.</param>
		private void ReorderScreens(List<ScreenSettings> foundScreen)
		{
			logger.TraceEvent(TraceEventType.Information, 0, $"Reordering layout for {foundScreen.Count} screens");
			// SetScreenPositionsInOrder places the sorted screens left to right and commits all
			// positions in one call.
			ScreenUtils.SetScreenPositionsInOrder(SortScreens(foundScreen));
		}

		/// <summary>
		/// Takes a Windows display enumeration number. It moves that display to (0,0) as primary
		/// and shifts every other active display by the same offset, so the layout keeps its shape:
		/// with the chosen display at (1920,0) and another at (0,0), the other becomes (-1920,0).
		/// Changes are staged with CDS_NORESET and applied by the final call with null arguments;
		/// any failed step returns false before that apply.
		/// </summary>
		private unsafe bool SetPrimaryDisplay(uint primary)
		{
			Win32API.DisplayDevice display = new Win32API.DisplayDevice();
			display.cb = Marshal.SizeOf(display);

			// Find the correct device.
			Win32API.DEVMODE mode = new Win32API.DEVMODE();
			Win32API.EnumDisplayDevices(null, primary, ref display, 0);
			Win32API.EnumDisplaySettings(display.DeviceName, Win32API.ENUM_CURRENT_SETTINGS, ref mode);

			// The chosen display's old position is the offset that every other display is shifted
			// by.
			int offset_x = mode.dmPosition.x;
			int offset_y = mode.dmPosition.y;

			// Set the top left coordinate of the primary display to be (0,0)
			mode.dmPosition.x = 0;
			mode.dmPosition.y = 0;
			var result = Win32API.ChangeDisplaySettingsEx(display.DeviceName, ref mode, IntPtr.Zero,
			                                              Win32API.ChangeDisplaySettingsFlags.CDS_UPDATEREGISTRY |
			                                              Win32API.ChangeDisplaySettingsFlags.CDS_SET_PRIMARY |
			                                              Win32API.ChangeDisplaySettingsFlags.CDS_NORESET,
			                                              IntPtr.Zero);
			logger.TraceEvent(TraceEventType.Information, 0,
			                  $"Finished attempting to set primary monitor. Result code: {result}");
			if (result != Win32API.DisplayModeChange.SUCCESSFUL)
				return false;

			uint id = 0;
			// Walks every enumerated device, skipping inactive ones and the new primary.
			while (Win32API.EnumDisplayDevices(null, id, ref display, 0))
			{
				// If this is the desired display and is active, set the position.
				if ((display.StateFlags.HasFlag(Win32API.DisplayDeviceFlags.Active)) && id != primary)
				{
					// Get the mode for a specified display device.
					Win32API.DEVMODE cur_mode = new Win32API.DEVMODE();
					Win32API.EnumDisplaySettings(display.DeviceName, Win32API.ENUM_CURRENT_SETTINGS, ref cur_mode);

					// Figure out where we should move the rest of the screens so that they remain where they were in relation to the primary display.
					cur_mode.dmPosition.x -= offset_x;
					cur_mode.dmPosition.y -= offset_y;

					// Update the position for this display device to be a bit further away from the primary display.
					result = Win32API.ChangeDisplaySettingsEx(display.DeviceName, ref cur_mode, IntPtr.Zero,
					                                          Win32API.ChangeDisplaySettingsFlags.CDS_UPDATEREGISTRY |
					                                          Win32API.ChangeDisplaySettingsFlags.CDS_NORESET,
					                                          IntPtr.Zero);
					logger.TraceEvent(TraceEventType.Information, 0,
					                  $"Finished attempting to update monitor id {id}. Result code: {result}");
					if (result != Win32API.DisplayModeChange.SUCCESSFUL)
						return false;
				}

				id++;
			}

			// Finally, now that we have updated all the display devices to match their new positions, apply all the changes to the current settings.
			result = Win32API.ChangeDisplaySettingsEx(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero);
			logger.TraceEvent(TraceEventType.Information, 0,
			                  $"Finished attempting to apply all changes. Result code: {result}");
			if (result != Win32API.DisplayModeChange.SUCCESSFUL)
				return false;

			return true;
		}

		/// <summary>
		/// Takes the list by ref but only edits the primary entry in place; nothing is added or
		/// removed.
		/// </summary>
		private void FakeInternalScreen(ref List<ScreenSettings> foundScreens)
		{
			// Find the id of the primary small screen which should be on the far left
			if (foundScreens.Any(item => item.Id == ScreenID.Internal1))
			{
				logger.TraceEvent(TraceEventType.Verbose, 0, "Internal1 screen already found, no need to fake one");
				return;
			}

			// With no primary screen in the list, nothing is relabelled.
			var primaryScreen = foundScreens.FirstOrDefault(item => item.Primary);
			if (primaryScreen != null)
			{
				logger.TraceEvent(TraceEventType.Information, 0, "Faking internal screen");
				primaryScreen.Id = ScreenID.Internal1;
				primaryScreen.Name = "Fake Internal1";
			}
		}

		/// <summary>
		/// With shouldDebugShowScreens set, each screen's details are also printed to the console.
		/// </summary>
		private void LogScreens(IEnumerable<ScreenSettings> screens, bool shouldDebugShowScreens = false)
		{
			foreach (ScreenSettings screen in screens)
			{
				string verboseString = "Screen name:'" + screen.Name + "', Device:'" + screen.DeviceName + "' ('" + screen.DeviceString + "'), " +
				                       $"Touch Enabled: {screen.TouchEnabled}, DeviceId: {screen.DeviceId}";
				logger.TraceEvent(TraceEventType.Information, 0, verboseString);
				logger.TraceEvent(TraceEventType.Verbose, 0, screen.GetVerboseDebugString());
				if (shouldDebugShowScreens)
				{
					screen.Show();
				}
			}
		}

		#endregion

		#region Accessors

		/// <summary>
		/// Get the current list of screens.
		/// Since the list of screens may be dynamically changing, a new one is built and returned.
		/// </summary>
		/// <returns></returns>
		public List<ScreenSettings> GetScreens()
		{
			lock (_configuredScreensLock)
			{
				// The list is a copy, but the ScreenSettings objects in it are shared with
				// _configuredScreens.
				return new List<ScreenSettings>(_configuredScreens);
			}
		}

		public int GetScreenCount()
		{
			return _configuredScreens.Count;
		}

		/// <summary>
		/// Matching entries from the user file come first, followed by those from the main file;
		/// neither source replaces the other.
		/// </summary>
		public DigitizerSettings[] GetDigitizerSettingsForScreenId(ScreenID screenId)
		{
			List<DigitizerSettings> settings = new List<DigitizerSettings>();
			DigitizerSettings[] digSettings;
			if (_userConfigFile != null)
			{
				digSettings = _userConfigFile.GetDigitizerSettings();
				if (digSettings != null)
				{
					settings.AddRange(digSettings.Where(item => item.Id == screenId));
				}
			}

			digSettings = _configFile.GetDigitizerSettings();
			if (digSettings != null)
			{
				settings.AddRange(digSettings.Where(item => item.Id == screenId));
			}

			return settings.ToArray();
		}

		public ScreenSettings GetScreenByName(string screenName)
		{
			lock (_configuredScreensLock)
			{
				return _configuredScreens.FirstOrDefault(item => item.Name == screenName);
			}
		}

		public ScreenSettings GetScreenByDeviceId(string deviceId)
		{
			lock (_configuredScreensLock)
			{
				return _configuredScreens.FirstOrDefault(item => item.DeviceId == deviceId);
			}
		}

		public bool HasScreenType(ScreenID screenId)
		{
			lock (_configuredScreensLock)
			{
				return _configuredScreens.Any(item => item.Id == screenId);
			}
		}

		public bool HasTouchEnabled(ScreenID screenId)
		{
			lock (_configuredScreensLock)
			{
				// HasScreenType takes the same lock again, which Monitor allows on the same
				// thread; the result is the TouchEnabled of the first screen with this id.
				return (HasScreenType(screenId) && _configuredScreens.Find(item => item.Id == screenId).TouchEnabled);
			}
		}

		/// <summary>
		/// Returns the screenData for the specified range from 1..number of detected screens.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public ScreenSettings GetScreenSettingsByIndex(int index)
		{
			lock (_configuredScreensLock)
			{
				// The index is 1-based; 0, negative or too-large values return null.
				if (index >= 1 && index <= _configuredScreens.Count)
				{
					return _configuredScreens[index - 1];
				}
			}

			return null;
		}

		public Rectangle GetBoundsForScreenId(ScreenID screenId)
		{
			List<Rectangle> bounds = new List<Rectangle>();

			lock (_configuredScreensLock)
			{
				foreach (var screen in _configuredScreens.Where(item => item.Id == screenId))
				{
					bounds.Add(screen.Bounds);
				}
			}

			// Throws InvalidOperationException from First when no screen has this id; with several
			// matching screens, the first distinct bound is returned.
			return bounds.Distinct().ToArray().First();
		}

		#endregion

		#region Rotation

		/// <summary>
		/// Rotate the screen to the configured value.
		/// </summary>
		/// <param name="screen"></param>
		private void RotateScreen(ScreenSettings screen)
		{
			if (screen.Rotation == screen.DesiredRotation)
			{
				logger.TraceEvent(TraceEventType.Verbose, 0, "No need to rotate {0}.", screen.Name);
				return;
			}

			var devMode = new Win32API.DEVMODE();
			// EnumDisplaySettings returns 0 when the current mode cannot be read, and the screen
			// is then left as it is.
			if (Win32API.EnumDisplaySettings(screen.DeviceName, Win32API.ENUM_CURRENT_SETTINGS, ref devMode) == 0)
			{
				logger.TraceEvent(TraceEventType.Warning, 0, "Screen {0} unable to ");
				return;
			}

			bool isScreenCurrentlyLandscape = IsScreenLandscape(screen.Rotation);
			bool shouldScreenBeLandscape = IsScreenLandscape(screen.DesiredRotation);
			// If we're converting from landscape to portrait or portrait to landscape, it's necessary to switch the height and width of the display.
			// Do not rotate displays from/to 180 degree differences.
			if (isScreenCurrentlyLandscape != shouldScreenBeLandscape)
			{
				// Crossing between landscape and portrait swaps the pixel size: 1920x1080 rotated
				// to Rotate90 is requested as 1080x1920; a 180 degree change keeps the size.
				int temp = devMode.dmPelsHeight;
				devMode.dmPelsHeight = devMode.dmPelsWidth;
				devMode.dmPelsWidth = temp;
			}

			devMode.dmDisplayOrientation = ConvertDisplayConfigRotationToDevModeOrientation(screen.DesiredRotation);

			// The mode is tried with CDS_TEST first and written with CDS_UPDATEREGISTRY only when
			// the test succeeds.
			var rotationResult =
				Win32API.ChangeDisplaySettingsEx(screen.DeviceName, ref devMode, IntPtr.Zero, Win32API.ChangeDisplaySettingsFlags.CDS_TEST,
				                                 IntPtr.Zero);
			if (rotationResult == Win32API.DisplayModeChange.SUCCESSFUL)
			{
				rotationResult = Win32API.ChangeDisplaySettingsEx(screen.DeviceName, ref devMode, IntPtr.Zero,
				                                                  Win32API.ChangeDisplaySettingsFlags.CDS_UPDATEREGISTRY, IntPtr.Zero);
			}

			if (rotationResult == Win32API.DisplayModeChange.SUCCESSFUL)
			{
				logger.TraceEvent(TraceEventType.Verbose, 0, "Screen {0} was rotated successfully ", screen.DeviceId);
			}
			else
			{
				logger.TraceEvent(TraceEventType.Warning, 0, "Unable to rotate {0}. Error code {1}",
				                  screen.DeviceId, rotationResult);
			}
		}

		/// <summary>
		/// Switches a screen to a display mode matching its NativeWidth and NativeHeight. It scans
		/// mode indices until EnumDisplaySettings returns 0, keeps the best matching mode, tests it
		/// with CDS_TEST and only then writes it with CDS_UPDATEREGISTRY. It does nothing when
		/// SkipForceNativeResolution is set, when Bounds already equal the native size, or when no
		/// mode matches.
		/// </summary>
		private void EnforceNativeResolution(ScreenSettings screen)
		{
			string deviceName = screen.DeviceName;

			int modeIndex = 0;
			int highestColorDepth = 0;
			int highestFrequency = 0;

			Win32API.DEVMODE bestMode = new Win32API.DEVMODE();
			Win32API.DEVMODE currentMode = new Win32API.DEVMODE();

			bool validModeFound = false;
			if (screen.SkipForceNativeResolution)
			{
				logger.TraceEvent(TraceEventType.Verbose, 0, "Not Enforcing Native Resolution for " + screen.DeviceId);
				return;
			}

			// If the native resolution is already set, don't change it.
			if (screen.NativeWidth == (ulong) screen.Bounds.Width && screen.NativeHeight == (ulong) screen.Bounds.Height)
			{
				logger.TraceEvent(TraceEventType.Verbose, 0, "Resolution is already Native. Nothing to do.");
				return;
			}

			int status;
			do
			{
				status = Win32API.EnumDisplaySettings(deviceName, modeIndex, ref currentMode);
				if ((status != 0) &&
				    (screen.NativeHeight == (ulong) currentMode.dmPelsHeight) &&
				    (screen.NativeWidth == (ulong) currentMode.dmPelsWidth))
				{
					// Identify best color depth
					if (currentMode.dmBitsPerPel > highestColorDepth)
					{
						// A mode with a higher color depth resets highestFrequency, so it is taken
						// whenever its frequency is above zero; otherwise a mode replaces the best
						// only with a higher frequency. Example: 32-bit 60 Hz followed by 32-bit
						// 75 Hz keeps the 75 Hz mode.
						highestFrequency = 0;
					}

					// Identify the best resolution
					if (currentMode.dmDisplayFrequency > highestFrequency)
					{
						highestFrequency = currentMode.dmDisplayFrequency;
						highestColorDepth = currentMode.dmBitsPerPel;
						bestMode = currentMode;
						validModeFound = true;
					}
				}

				modeIndex++;
			} while (status != 0);

			if (validModeFound)
			{
				logger.TraceEvent(TraceEventType.Verbose, 0, "Best Resolution {0}. {1}x{2} {3} bits {4}Hz",
				                  modeIndex, bestMode.dmPelsWidth, bestMode.dmPelsHeight, bestMode.dmBitsPerPel, bestMode.dmDisplayFrequency);
				var rotationResult =
					Win32API.ChangeDisplaySettingsEx(deviceName, ref bestMode, IntPtr.Zero, Win32API.ChangeDisplaySettingsFlags.CDS_TEST,
					                                 IntPtr.Zero);
				if (rotationResult == Win32API.DisplayModeChange.SUCCESSFUL)
				{
					rotationResult = Win32API.ChangeDisplaySettingsEx(deviceName, ref bestMode, IntPtr.Zero,
					                                                  Win32API.ChangeDisplaySettingsFlags.CDS_UPDATEREGISTRY, IntPtr.Zero);
				}

				if (rotationResult == Win32API.DisplayModeChange.SUCCESSFUL)
				{
					logger.TraceEvent(TraceEventType.Information, 0, "Changed to {0} '{1}' to {2}x{3} {4} bits {5}Hz",
					                  screen.Name, screen.DeviceString,
					                  bestMode.dmPelsWidth, bestMode.dmPelsHeight, bestMode.dmBitsPerPel, bestMode.dmDisplayFrequency);
				}
				else
				{
					logger.TraceEvent(TraceEventType.Warning, 0, "Unable to set {0} '{1}' to {2}x{3} {4} bits {5}Hz",
					                  screen.Name, screen.DeviceString,
					                  bestMode.dmPelsWidth, bestMode.dmPelsHeight, bestMode.dmBitsPerPel, bestMode.dmDisplayFrequency);
				}
			}
		}

		/// <summary>
		/// Returns the EDID of the first active, non-mirroring monitor under the given display
		/// name, or null when there is none. The last argument 1 asks EnumDisplayDevices for the
		/// device interface name in DeviceID, which is what the EDID lookup takes.
		/// </summary>
		private static Edid GetEdid(string deviceName)
		{
			Win32API.DisplayDevice display = new Win32API.DisplayDevice();
			display.cb = Marshal.SizeOf(display);

			uint id = 0;
			while (Win32API.EnumDisplayDevices(deviceName, id, ref display, 1))
			{
				if ((display.StateFlags.HasFlag(Win32API.DisplayDeviceFlags.Active)) &&
				    !(display.StateFlags.HasFlag(Win32API.DisplayDeviceFlags.MirroringDriver)))
				{
					return EdidFromDeviceID.GetEdidFromDeviceInstance(display.DeviceID);
				}

				id++;
			}

			return null;
		}

		#endregion

		#region Test interface

		/// <summary>
		/// A method that registers all of the test commands and the hidden commands that shouldn't show up.
		/// </summary>
		private void InitializeWindowsShowHandler()
		{
			// Registers once per instance; FindOrAddLevel reuses the level if it already exists.
			CmdLevel level = Singleton<Interp>.Instance.FindOrAddLevel("SCReenConfig", "Screen configuration test commands");

			level.AddCmd(new Cmd("List", "List all the detected screens", ListScreensCmd));
			level.AddCmd(new Cmd("ListWin", "List all screens as enumerated by Windows", ListWindowsDisplays));
			level.AddCmd(new Cmd("Detect", "Detect the currently connected screens", DetectCmd));
			level.AddCmd(new Cmd("Clone", "Clone the displays", CloneCmd));
			level.AddCmd(new Cmd("Extend", "Extend the displays", ExtendCmd));
			level.AddCmd(new Cmd("Internal", "Only use the primary display", InternalCmd));
			level.AddCmd(new Cmd("External", "Only use the external display", ExternalCmd));
			level.AddCmd(new Cmd("GetCapabilities", "Get the display capabilities", GetCapabilitiesCmd));
			level.AddCmd(new Cmd("TcrTest", "Temporary Tcr testing", TcrTestCmd));
			level.AddCmd(new Cmd("Reorder", "Reorder the screen positions", ReorderCmd));

			// ShowConfigCmd adds the file editing commands under the PRIRORA level each time it is
			// called, so running this command twice registers them twice.
			level.AddCmd(new Cmd("PriroraConfig", "Show the user screen configuration loaded from file", ShowPriroraConfigCmd));
			level.AddCmd(new Cmd("UserConfig", "Show the user screen configuration loaded from file", ShowUserConfigCmd));

			level.AddCmd(new Cmd("PrimaryDisplay", "Show/Set the primary display. <Display number> or no args to list data",
			                     PrimaryDisplayCmd, new OptionalArgument("DisplayNumber",
			                                                             "<0..N> The display number, as enumerated by Windows, to set as primary display. Omit to show details of the displays. Look for PrimaryDevice in state flags.")));
		}

		private void ShowPriroraConfigCmd(UserArgumentValues obj)
		{
			if (_configFile == null)
			{
				Console.WriteLine("No prirora screen configuration file loaded");
			}
			else
			{
				_configFile.ShowConfigCmd();
			}
		}

		private void ShowUserConfigCmd(UserArgumentValues obj)
		{
			if (_userConfigFile == null)
			{
				Console.WriteLine("No user screen configuration file loaded");
			}
			else
			{
				_userConfigFile.ShowConfigCmd();
			}
		}

		private void PrimaryDisplayCmd(UserArgumentValues obj)
		{
			// The argument is a Windows enumeration number (0..N) passed to SetPrimaryDisplay;
			// without it the Windows display list is printed instead.
			int displayNumber = 0;
			if (obj.ArgumentIsPresent("DisplayNumber"))
			{
				if (!obj.GetInt32ValueForArgument("DisplayNumber", out displayNumber))
				{
					Console.WriteLine("There was a problem with the supplied display number.");
				}
				else if (SetPrimaryDisplay((uint) displayNumber))
				{
					Console.WriteLine($"Set display number [{displayNumber}] to be the primary display.");
				}
				else
				{
					Console.WriteLine($"Failed to set display number [{displayNumber}] to be the primary display.");
				}
			}
			else
			{
				ListWindowsDisplays();
			}
		}

		private void ReorderCmd()
		{
			// Reorders the current list whether or not IsReorderNeeded would ask for it.
			ReorderScreens(_configuredScreens);
		}

		private void TcrTestCmd()
		{
			// Prints the monitor path to device index map built by CacheDeviceIndices.
			Console.WriteLine("TcrTest: Dictionary");

			foreach (var entry in _adapterToDevice)
			{
				Console.WriteLine("  TcrTest dev {0} is on {1}", entry.Key, entry.Value);
			}

			Console.WriteLine("TcrTest: end");
		}

		/// <summary>
		/// Walks every adapter, then every monitor under it, with flag 1 so DeviceID holds the
		/// interface path, the same form as monitorDevicePath in DetectScreens. Each monitor gets
		/// its position under its adapter and the adapter's DeviceString; two monitors on one
		/// adapter map to 0 and 1.
		/// </summary>
		private void CacheDeviceIndices()
		{
			Win32API.DisplayDevice adapter = new Win32API.DisplayDevice();
			adapter.cb = Marshal.SizeOf(adapter);

			uint adapterId = 0;
			while (Win32API.EnumDisplayDevices(null, adapterId, ref adapter, 1))
			{
				Win32API.DisplayDevice device = new Win32API.DisplayDevice();
				device.cb = Marshal.SizeOf(device);

				uint deviceId = 0;
				while (Win32API.EnumDisplayDevices(adapter.DeviceName, deviceId, ref device, 1))
				{
					_deviceToAdapter[device.DeviceID] = adapter.DeviceString;
					_adapterToDevice[device.DeviceID] = deviceId;
					deviceId++;

					logger.TraceEvent(TraceEventType.Verbose, 0,
					                  $"Display {adapter.DeviceName} ({adapter.DeviceString}) had {deviceId} monitors");
				}

				adapterId++;
			}

			logger.TraceEvent(TraceEventType.Verbose, 0,
			                  $"Cached {_adapterToDevice.Count} monitors to device index");
		}

		/// <summary>
		/// This was a simple example test function that use utility functions in the <see cref="ScreenUtils"/> library.
		/// </summary>
		private void ExtendCmd()
		{
			// This is also true when screen mirroring is disabled, because SetDisplayTopology then
			// skips the change and reports success.
			bool result = ScreenUtils.ExtendScreens();
			Console.WriteLine("Result of extending screens {0}", result);
		}

		/// <summary>
		/// This was a simple example test function that use utility functions in the <see cref="ScreenUtils"/> library.
		/// </summary>
		private void CloneCmd()
		{
			bool result = ScreenUtils.CloneScreens();
			Console.WriteLine("Result of cloning screens {0}", result);
		}

		/// <summary>
		/// This was a simple example test function that use utility functions in the <see cref="ScreenUtils"/> library.
		/// </summary>
		private void InternalCmd()
		{
			bool result = ScreenUtils.InternalScreenOnly();
			Console.WriteLine("Result of setting internal screen only {0}", result);
		}

		/// <summary>
		/// This was a simple example test function that use utility functions in the <see cref="ScreenUtils"/> library.
		/// </summary>
		private void ExternalCmd()
		{
			bool result = ScreenUtils.ExternalScreenOnly();
			Console.WriteLine("Result of setting external screen only {0}", result);
		}

		/// <summary>
		/// Detect the currently connected screens.
		/// </summary>
		private void DetectCmd()
		{
			// The returned list is discarded, so _configuredScreens is not updated by this
			// command; only detection side effects such as rotation take place.
			DetectScreens();
		}

		private void ListWindowsDisplays()
		{
			Win32API.DisplayDevice display = new Win32API.DisplayDevice();
			display.cb = Marshal.SizeOf(display);

			uint id = 0;
			// Flag 0 and a null device name enumerate display adapters, numbered as used by the
			// PrimaryDisplay command.
			while (Win32API.EnumDisplayDevices(null, id, ref display, 0))
			{
				Console.WriteLine($"======== Windows enumerated display number [{id}] ============");
				Console.WriteLine("Device ID          [" + display.DeviceID + "]");
				Console.WriteLine("Device Key         [" + display.DeviceKey + "]");
				Console.WriteLine("Device Name        [" + display.DeviceName + "]");
				Console.WriteLine("Device String      [" + display.DeviceString + "]");
				Console.WriteLine($"Device State Flags [{display.StateFlags}]");
				Console.WriteLine($"Device cb          [{display.cb}]");
				id++;
			}
		}

		private void ListScreensCmd()
		{
			LogScreens(_configuredScreens, true);
		}

		private void GetCapabilitiesCmd()
		{
			foreach (ScreenSettings screen in _configuredScreens)
			{
				// The capabilities length is read first and then the string itself; a failure at
				// either step prints the failure line.
				if (ScreenUtils.GetCapabilitiesString(screen.DeviceName, screen.DeviceIndex, screen.DeviceId, out string capabilities))
				{
					Console.WriteLine("Screen {0} ({1}) Capabilites : {2}",
					                  screen.DeviceName, screen.Name, capabilities);
				}
				else
				{
					Console.WriteLine("Screen {0} ({1}) failed to get capabilities.",
					                  screen.DeviceName, screen.Name);
				}
			}
		}

		#endregion
	}
}
