using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ScreenConfigurationLib
{
	/// <summary>
	/// A collection of utility methods for manipulating screens.
	/// <example>
	/// For example, use the <see cref="ScreenUtils.ExtendScreens">ExtendScreens</see> to extend a configuration which requires that
	/// changes need to be applied.
	/// <code>
	/// ScreenUtils.ExtendScreens();
	/// ScreenUtils.ApplyChanges();
	/// </code>
	/// </example>
	/// </summary>
	public class ScreenUtils
	{
		#region Check and balance

		/// <summary>
		/// This method sets up the display for the STP/Sanitizer. This method extends the screens and arranges the internal screen to have a place holder,
		/// then places a CLIENT screen on the remaining screen to fill it out.
		/// </summary>
		/// <returns></returns>
		public static bool ExtendScreens()
		{
			List<ScreenSettings> screens = ScreenConfiguration.Instance.DetectScreens();
			Console.WriteLine($"Detected {screens.Count} screens. Checking for the Internal2 screen.");

			if (screens.Count < 2 || !DetermineScreens(screens))
			{
				// Return failure since the configuration is not correct.
				Console.WriteLine("The system does not have enough screens or the Internal2 screen was not found");
			}
			else
			{
				// Apply changes to extend the display.
				Console.Write("The system has enough screens to proceed and an internal2 screen was discoved. Arranging the screens now\n");
				SetScreenPositionsInOrder(screens.ToArray());
				return true;
			}
			// Return failure since we could not extend the screens
			return false;
		}

		/// <summary>
		/// This method has the screen proceed in a left to right format.
		/// </summary>
		/// <param name="screens">The list of all aggregated screens.</param>
		public static void SetScreenPositionsInOrder(ScreenSettings[] screens)
		{
			// Find the native heights and then take the smallest one to be what each screen is scaled to.
			IOrderedEnumerable<ulong> minHeight = screens.Select(item => item.NativeHeight).OrderBy(item => item);
			// An empty array gives 0, and the loop then does nothing.
			ulong minNativeHeight = minHeight.FirstOrDefault();

			int offsetX = 0;
			foreach (var screen in screens)
			{
				uint width;
				uint height;

				bool shouldBeLandscape =
					screen.Rotation == Win32API.DisplayConfigRotation.Identity ||
					screen.Rotation == Win32API.DisplayConfigRotation.Rotate180;
				// Since landscape is a zero or 180 rotation, we want to check to see if the screen should be scaled. Similarly if it's a 90 or 270 we just do the inverse. 
				if (shouldBeLandscape)
				{
					// Example: a 3840x2160 screen with a smallest height of 1080 scales by 0.5.
					// OrderDimensions then yields 1080 and 1920, and offsetX advances by 1920. The
					// larger value becomes the advance.
					OrderDimensions(
						(uint)(screen.ConvertScreenBoundsToCurrentScreenSize().Height * (double)(minNativeHeight / (float)screen.NativeHeight)),
						(uint)(screen.ConvertScreenBoundsToCurrentScreenSize().Width * (double)(minNativeHeight / (float)screen.NativeHeight)),
						out height, out width);
				}
				else
				{
					OrderDimensions(
						(uint)(screen.ConvertScreenBoundsToCurrentScreenSize().Width *
						       (double)(minNativeHeight / (float)screen.NativeHeight)),
						(uint)(screen.ConvertScreenBoundsToCurrentScreenSize().Height *
						       (double)(minNativeHeight / (float)screen.NativeHeight)), out width, out height);
				}

				var threadId = AppDomain.GetCurrentThreadId();
				
				Console.WriteLine(
					$"{string.Empty.PadLeft(2, '\t')}Thread {threadId} Set {screen.Name} and {screen.DeviceName} to be " +
					$"({offsetX}, {0}) " +
					$"({(int) width}, {(int) height})");

				offsetX += (int) width;
			}
		}

		/// <summary>
		/// Changes the position and size of a display device without applying the change.
		/// </summary>
		/// <param name="deviceName"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <returns></returns>
		private static Win32API.DisplayModeChange ChangeDeviceSettings(string deviceName, int x, int y, uint width,
		                                                               uint height)
		{
			Win32API.DEVMODE deviceMode = new Win32API.DEVMODE {dmSize = (short) Marshal.SizeOf(typeof(Win32API.DEVMODE))};

			bool ret = Win32API.EnumDisplaySettings(deviceName, Win32API.ENUM_CURRENT_SETTINGS, ref deviceMode) != 0;
			if (!ret)
			{
				int i = Marshal.GetLastWin32Error();
				throw new Win32Exception(
					$"Unable to get device settings for {deviceName} error={i}");
			}

			deviceMode.dmFields = Win32API.DM_POSITION | Win32API.DM_PELSWIDTH | Win32API.DM_PELSHEIGHT;
			deviceMode.dmPosition.x = x;
			deviceMode.dmPosition.y = y;
			deviceMode.dmPelsWidth = (int) width;
			deviceMode.dmPelsHeight = (int) height;

			var result = Win32API.ChangeDisplaySettingsEx(deviceName, ref deviceMode, IntPtr.Zero,
			                                              Win32API.ChangeDisplaySettingsFlags.CDS_NORESET |
			                                              Win32API.ChangeDisplaySettingsFlags.CDS_UPDATEREGISTRY,
			                                              IntPtr.Zero);
			return result;
		}

		/// <summary>
		/// When there are multiple screens of exactly the same resolution, windows likes to mirror them.
		/// Since the ProxD wants a stacked view, we need to rebuild the settings using ChangeDisplaySettingsEx
		/// that will sometimes cause windows to smoothly change the rendering into a stacked mode.
		/// </summary>
		/// <returns></returns>
		public static bool CloneScreens()
		{
			var screens = ScreenConfiguration.Instance.DetectScreens();
			// Apply the settings for all the screens;
			foreach (var screen in screens)
			{
				Console.Write("Cloning {0}, distance:({1},{2}) resolution:({3},{4}) number:", screen.Rotation.ToString(), 
					screen.ConvertScreenBoundsToCurrentScreenSize().X, screen.ConvertScreenBoundsToCurrentScreenSize().Y,
					screen.NativeWidth, screen.NativeHeight);

				var result = ChangeDeviceSettings(screen.DeviceName, screen.ConvertScreenBoundsToCurrentScreenSize().X,
				                                  screen.ConvertScreenBoundsToCurrentScreenSize().Y,
				                                  (uint)screen.NativeWidth, (uint)screen.NativeHeight);

				Console.WriteLine("{0}", result);
			}

			// Apply all the changes.
			return ApplyChanges();
		}

		/// <summary>
		/// Calls ChangeDisplaySettingsEx with all IntPtr.Zero so that the previously batched operations take.
		/// IE if you call multiple ChangeDisplaySettingsEx operations with <see cref="Win32API.ChangeDisplaySettingsFlags.CDS_NORESET"/>,
		/// you need to send once with then with flags = CDS_TEST, and then without flags = 0.
		/// </summary>
		private static bool ApplyChanges()
		{
			// The result of the test pass is ignored. Only the final apply decides the return
			// value.
			Win32API.ChangeDisplaySettingsEx(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, Win32API.ChangeDisplaySettingsFlags.CDS_TEST, IntPtr.Zero);
			var result = Win32API.ChangeDisplaySettingsEx(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero);
			return (result == Win32API.DisplayModeChange.SUCCESSFUL);
		}

		/// <summary>
		/// Use only the internal primary screen and detach all other screens.
		/// </summary>
		/// <returns></returns>
		public static bool InternalScreenOnly()
		{
			var screens = ScreenConfiguration.Instance.DetectScreens();
			// Apply the settings for all the screens;
			bool internalScreen = false;
			bool success = false;
			foreach (var screen in screens)
			{
				if (screen.IsPhysicallyInternal && screen.Primary)
				{
					Console.Write("Internal {0}, distance:({1},{2}) resolution:({3},{4}) number:",
					              screen.Rotation.ToString(), screen.Bounds.X, screen.Bounds.Y, screen.NativeWidth,
					              screen.NativeHeight);

					var result = ChangeDeviceSettings(screen.DeviceName, 0,
					                                  0,
					                                  (uint) screen.NativeWidth, (uint) screen.NativeHeight);

					Console.WriteLine("{0}", result);
					internalScreen = true;
				}
				else
				{
					// Disable all other screens;
					Win32API.DisplayDevice display = new Win32API.DisplayDevice {cb = Marshal.SizeOf(typeof(Win32API.DisplayDevice))};
					if (!Win32API.EnumDisplayDevices(screen.DeviceName, screen.DeviceIndex, ref display, 0))
						throw new Win32Exception(Marshal.GetLastWin32Error());
					bool detachSuccessful = Win32API.ChangeDisplaySettingsEx(display.DeviceName, IntPtr.Zero, IntPtr.Zero,
					                                                         (Win32API.ChangeDisplaySettingsFlags) 0x80000000,
					                                                         IntPtr.Zero) == 0;
					if (!detachSuccessful)
					{
						throw new Exception($"Detach display failed for display device '{display.DeviceName}'.");
					}
				}
			}

			if (!internalScreen)
			{
				int i = 0;
				// Enable all other screens;
				while (i < screens.Count)
				{
					Win32API.DisplayDevice display1 = new Win32API.DisplayDevice();
					display1.cb = Marshal.SizeOf(typeof(Win32API.DisplayDevice));
					if (!Win32API.EnumDisplayDevices(screens[i].DeviceName, screens[i].DeviceIndex, ref display1, 0))
						throw new Win32Exception(Marshal.GetLastWin32Error());
					bool attachSucessful = Win32API.ChangeDisplaySettingsEx(display1.DeviceName, IntPtr.Zero, IntPtr.Zero, 0,
					                                                        IntPtr.Zero) == 0;
					if (!attachSucessful)
					{
						throw new Exception($"Attach display failed for display device '{display1.DeviceName}'.");
					}

					// Put this screen in it's rightful place;
					{
						var result = ChangeDeviceSettings(screens[i].DeviceName, screens[i].Bounds.X, screens[i].Bounds.Y,
						                                  (uint) screens[i].NativeWidth, (uint) screens[i].NativeHeight);
						Console.WriteLine($"Change device {screens[i].DeviceName} settings, result {result}.");
					}
					i++;
				}
			}

			// Apply all the changes.
			success = ApplyChanges();
			return success;
		}

		/// <summary>
		/// Use only the external primary screen and detach all other screens.
		/// </summary>
		/// <returns></returns>
		public static bool ExternalScreenOnly()
		{
			var screens = ScreenConfiguration.Instance.DetectScreens();
			// Apply the settings for all the screens;
			bool externalScreen = false;
			bool success = false;
			foreach (var screen in screens)
			{
				if (screen.IsPhysicallyInternal == false && screen.Primary)
				{
					Console.Write("External {0}, distance:({1},{2}) resolution:({3},{4}) number:",
					              screen.Rotation.ToString(), screen.Bounds.X, screen.Bounds.Y, screen.NativeWidth,
					              screen.NativeHeight);

					var result = ChangeDeviceSettings(screen.DeviceName, 0,
					                                  0,
					                                  (uint) screen.NativeWidth, (uint) screen.NativeHeight);

					Console.WriteLine("{0}", result);
					externalScreen = true;
				}
				else
				{
					// Disable all other screens;
					Win32API.DisplayDevice display = new Win32API.DisplayDevice();
					display.cb = Marshal.SizeOf(typeof(Win32API.DisplayDevice));
					if (!Win32API.EnumDisplayDevices(screen.DeviceName, screen.DeviceIndex, ref display, 0))
						throw new Win32Exception(Marshal.GetLastWin32Error());
					bool detachSuccessful =
						Win32API.ChangeDisplaySettingsEx(display.DeviceName, IntPtr.Zero, IntPtr.Zero,
						                                 (Win32API.ChangeDisplaySettingsFlags) 0x80000000, IntPtr.Zero) == 0;
					if (!detachSuccessful)
					{
						throw new Exception($"Detach display failed for display device '{display.DeviceName}'.");
					}
				}
			}

			if (!externalScreen)
			{
				int i = 0;
				// Enable all other screens;
				while (i < screens.Count)
				{
					Win32API.DisplayDevice display1 = new Win32API.DisplayDevice();
					display1.cb = Marshal.SizeOf(typeof(Win32API.DisplayDevice));
					if (!Win32API.EnumDisplayDevices(screens[i].DeviceName, screens[i].DeviceIndex, ref display1, 0))
						throw new Win32Exception(Marshal.GetLastWin32Error());
					bool attachSucessful = Win32API.ChangeDisplaySettingsEx(display1.DeviceName, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero) == 0;
					if (!attachSucessful)
					{
						throw new Exception($"Attach display failed for display device '{display1.DeviceName}'.");
					}

					// Put this screen in it's rightful place;
					var result = ChangeDeviceSettings(screens[i].DeviceName, screens[i].Bounds.X, screens[i].Bounds.Y, (uint)screens[i].NativeWidth, (uint)screens[i].NativeHeight);

					Console.WriteLine($"Change device {screens[i].DeviceName} settings, result {result}.");

					i++;
				}
			}

			// Apply all the changes.
			success = ApplyChanges();
			return success;
		}

		#endregion

		#region Helper utilities

		/// <summary>
		/// Simple API for ordering two dimensions so that the smaller one comes first.
		/// </summary>
		/// <param name="lowRes"></param>
		/// <param name="high"></param>
		/// <param name="adjustedLowRes"></param>
		/// <param name="adjustedHigh"></param>
		/// <returns></returns>
		private static void OrderDimensions(uint lowRes, uint high, out uint adjustedLowRes, out uint adjustedHigh)
		{
			if (lowRes > high)
			{
				Debug.Assert((lowRes == high));
				adjustedLowRes = high;
				adjustedHigh = lowRes;
			}
			else
			{
				adjustedLowRes = lowRes;
				adjustedHigh = high;
			}
		}

		/// <summary>
		/// This method searches through the list of discovered screens to look for an InternalScreen2.
		/// </summary>
		/// <param name="foundScreens">The list of all discovered screens</param>
		/// <returns>Whether an internal 2 screen was detected.</returns>
		private static bool DetermineScreens(IEnumerable<ScreenSettings> foundScreens)
		{
			return foundScreens.Any(item => item.Id == ScreenID.Internal2);
		}

		#endregion

		#region Extra Miracast Methods

		/// <summary>
		/// Reads the capability packet with a 20-byte buffer first. When more data is reported, it
		/// retries with a buffer the size of DisplayConfigWireDisplayCapabilities. Success also
		/// requires the TxSessionOpen flag, and the packet bytes are then decoded as UTF-8.
		/// </summary>
		public static bool GetCapabilitiesString(string deviceName, uint deviceIndex, string deviceId, out string capabilities)
		{
			bool success = false;
			capabilities = string.Empty;
			const int PACKET_BUFFSIZE = 20;

			Win32API.DisplayDevice adapter = new Win32API.DisplayDevice();
			adapter.cb = Marshal.SizeOf(adapter);
			if (Win32API.EnumDisplayDevices(deviceName, deviceIndex, ref adapter, Win32API.EDD_GET_DEVICE_INTERFACE_NAME))
			{
				var supportInfo = new Win32API.DisplayConfigSupportWireDisplay {header = new Win32API.DisplayConfigDeviceInfoHeader
				{
					size = (uint) Marshal.SizeOf(typeof(Win32API.DisplayConfigSupportWireDisplay)),
					infoType = Win32API.DisplayConfigDeviceInfoType.IsMiracastSupported
				} };
	
				int ret = Win32API.DisplayConfigGetDeviceInfo(ref supportInfo);
				if (ret != Win32API.ERROR_SUCCESS)
					throw new Win32Exception(Marshal.GetLastWin32Error());

				var capabilitiesPacket = new byte[PACKET_BUFFSIZE];
				var capabilitiesPacketCount = PACKET_BUFFSIZE;

				int result = Win32API.MIRACASTGetCapabilities(deviceId, capabilitiesPacket, ref capabilitiesPacketCount);

				if (result == Win32API.MIRACAST_MORE_DATA)
				{
					Console.WriteLine("Retrying miracast get capabilities with larger buffer");
					uint newPacketSize = (uint)Marshal.SizeOf(new Win32API.DisplayConfigWireDisplayCapabilities());
					capabilitiesPacket = new byte[newPacketSize];
					capabilitiesPacketCount = (int) newPacketSize;

					result = Win32API.MIRACASTGetCapabilities(deviceId, capabilitiesPacket, ref capabilitiesPacketCount);
				}

				success = capabilitiesPacketCount > 0 && result == Win32API.MIRACAST_SUCCESS &&
				          Win32API.IS_FLAG_SET(supportInfo.value, Win32API.MONITORCAPS_TxSessionOpen);
				if (success)
				{
					//Get the capabilities of the Miracast receiver device as advertised in the Wi-Fi Display IE
					capabilities = new string(System.Text.Encoding.UTF8.GetChars(capabilitiesPacket, 0,
					                                                             Math.Min(capabilitiesPacketCount, capabilitiesPacket.Length)));
				}
			}

			return success;
		}
		#endregion
	}
}
