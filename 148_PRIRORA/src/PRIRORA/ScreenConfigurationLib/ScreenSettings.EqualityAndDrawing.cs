using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.ScreenConfigurationLib
{
	public partial class ScreenSettings
	{
		/// <summary>
		/// This controls whether or not the screen should have it's resolution forced to native.
		/// </summary>
		public bool SkipForceNativeResolution = false;

		/// <summary>
		/// A list of filters that act as filtering noise from the touch digitizer.
		/// See <see cref="Filter"/>
		/// </summary>
		public Filter[] DigitizerFilters;

		/// <summary>
		/// The brightness value of this screen.
		/// </summary>
		public int BrightnessValue;

		/// <summary>
		/// The time a screen has to be aggregated from the last touch.
		/// </summary>
		public int BrightnessDelay;

		/// <summary>
		/// What is the maximum brightness you want for this screen.
		/// </summary>
		public int UpperBrightnessLimit;

		/// <summary>
		/// What is the minimum brightness you want for this screen.
		/// </summary>
		public int LowerBrightnessLimit;

		/// <summary>
		/// Whether the brightness is enabled or not.
		/// </summary>
		public bool BrightnessEnabled;


		/// <summary>
		/// The adaptor device's DisplayDevice.DeviceID e.g.
		/// \\?\PCI#VEN_XXXX&amp;DEV_XXXX&amp;SUBSYS_XXXXXXXX&amp;REV_XX#XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX#{Guid}
		/// </summary>
		public string DisplayAdaptorDevice = string.Empty;

		/// <summary>
		/// The device Id numeric that is returned in the DisplayDevice.DeviceID i.e. for \\?\DISPLAY3, the device id is 3
		/// </summary>
		public uint DeviceIndex;

		/// <summary>
		/// The human readable name for this screen.
		/// </summary>
		public string DeviceString;

		/// <summary>
		/// The native pixel width of this screen.
		/// </summary>
		public ulong NativeWidth;

		/// <summary>
		/// The native pixel height of this screen.
		/// </summary>
		public ulong NativeHeight;

		/// <summary>
		/// Should we rotate this screen or leave it alone.
		/// </summary>
		public bool ShouldRotate;

		/// <summary>
		/// The rotation that our context determines the screen should be in. 
		/// </summary>
		public Win32API.DisplayConfigRotation DesiredRotation;

		/// <summary>
		/// The 1 based index of this screen in the order it was detected.
		/// </summary>
		public uint Index;

		/// <summary>
		/// The current (as of detection) status of this screen.
		/// <see cref="DisplayConfigRotation"/>
		/// </summary>
		public Win32API.DisplayConfigRotation Rotation;

		/// <summary>
		/// Equality compares fields through IsDifferent, not object identity. Two nulls are equal,
		/// and null never equals a non-null value.
		/// </summary>
		public static bool operator ==(ScreenSettings left, ScreenSettings right)
		{
			if (ReferenceEquals(left, right))
				return true;
			if (ReferenceEquals(null, left))
				return false;
			if (ReferenceEquals(null, right))
				return false;

			return !left.IsDifferent(right);
		}

		public static bool operator !=(ScreenSettings left, ScreenSettings right)
		{
			return !(left == right);
		}

		/// <summary>
		/// Evaluates whether or not this screen configuration and another are different.
		/// </summary>
		/// <param name="compareScreenSettings"></param>
		/// <returns></returns>
		public bool IsDifferent(ScreenSettings compareScreenSettings)
		{
			bool differenceFound = false;
			string reason = "Screen ";

			if (Id != compareScreenSettings.Id)
			{
				differenceFound = true;
				reason += "Id ";
			}

			if (Name != compareScreenSettings.Name)
			{
				differenceFound = true;
				reason += "Name ";
			}

			if (IsPhysicallyInternal != compareScreenSettings.IsPhysicallyInternal)
			{
				differenceFound = true;
				reason += "IsPhysicallyInternal ";
			}

			if (TouchEnabled != compareScreenSettings.TouchEnabled)
			{
				differenceFound = true;
				reason += "TouchEnabled ";
			}

			// Non-empty arrays of different lengths are reported as different; shared positions are compared one by one.
			if (DigitizerFilters != null && DigitizerFilters.Length > 0 && compareScreenSettings.DigitizerFilters != null && compareScreenSettings.DigitizerFilters.Length > 0)
			{
					if (DigitizerFilters.Length != compareScreenSettings.DigitizerFilters.Length)
					{
						differenceFound = true;
						reason += "DigitizerFilters ";
					}

					for (int index = 0; index < Math.Min(DigitizerFilters.Length, compareScreenSettings.DigitizerFilters.Length); index++)
					{
						if (DigitizerFilters[index] != compareScreenSettings.DigitizerFilters[index])
						{
							differenceFound = true;
							reason += "DigitizerFilters[" + index + "] ";
						}
					}
			}

			if (BrightnessEnabled != compareScreenSettings.BrightnessEnabled)
			{
				differenceFound = true;
				reason += "BrightnessEnabled ";
			}

			if (BrightnessValue != compareScreenSettings.BrightnessValue)
			{
				differenceFound = true;
				reason += "BrightnessValue ";
			}

			if (BrightnessDelay != compareScreenSettings.BrightnessDelay)
			{
				differenceFound = true;
				reason += "BrightnessDelay ";
			}

			if (UpperBrightnessLimit != compareScreenSettings.UpperBrightnessLimit)
			{
				differenceFound = true;
				reason += "UpperBrightnessLimit ";
			}

			if (LowerBrightnessLimit != compareScreenSettings.LowerBrightnessLimit)
			{
				differenceFound = true;
				reason += "LowerBrightnessLimit ";
			}

			if (StandbyPowerState != compareScreenSettings.StandbyPowerState)
			{
				differenceFound = true;
				reason += "StandbyPowerState ";
			}

			if (DisplayAdaptorDevice != compareScreenSettings.DisplayAdaptorDevice)
			{
				differenceFound = true;
				reason += "DisplayAdaptorDevice ";
			}

			if (TurnOffOnHibernate != compareScreenSettings.TurnOffOnHibernate)
			{
				differenceFound = true;
				reason += "TurnOffOnHibernate ";
			}

			if (TurnOffOnStandby != compareScreenSettings.TurnOffOnStandby)
			{
				differenceFound = true;
				reason += "TurnOffOnStandby ";
			}

			if (DeviceId != compareScreenSettings.DeviceId)
			{
				differenceFound = true;
				reason += "DeviceId ";
			}

			if (DeviceIndex != compareScreenSettings.DeviceIndex)
			{
				differenceFound = true;
				reason += "DeviceIndex ";
			}

			if (DeviceName != compareScreenSettings.DeviceName)
			{
				differenceFound = true;
				reason += "DeviceName ";
			}

			if (DeviceString != compareScreenSettings.DeviceString)
			{
				differenceFound = true;
				reason += "DeviceString ";
			}

			if (ConnectionType != compareScreenSettings.ConnectionType)
			{
				differenceFound = true;
				reason += "ConnectionType ";
			}

			if (ConnectionIndex != compareScreenSettings.ConnectionIndex)
			{
				differenceFound = true;
				reason += "ConnectionIndex ";
			}

			if (Rotation != compareScreenSettings.Rotation)
			{
				differenceFound = true;
				reason += "Rotation ";
			}

			if (NativeWidth != compareScreenSettings.NativeWidth)
			{
				differenceFound = true;
				reason += "NativeWidth ";
			}

			if (NativeHeight != compareScreenSettings.NativeHeight)
			{
				differenceFound = true;
				reason += "NativeHeight ";
			}

			if (Bounds != compareScreenSettings.Bounds)
			{
				differenceFound = true;
				reason += "Bounds ";
			}

			if (Index != compareScreenSettings.Index)
			{
				differenceFound = true;
				reason += "Index ";
			}

			if (StartTouchId != compareScreenSettings.StartTouchId)
			{
				differenceFound = true;
				reason += "StartTouchId ";
			}

			if (ShouldRotate != compareScreenSettings.ShouldRotate)
			{
				differenceFound = true;
				reason += "ShouldRotate ";
			}

			if (DesiredRotation != compareScreenSettings.DesiredRotation)
			{
				differenceFound = true;
				reason += "DesiredRotation ";
			}

			return differenceFound;
		}

		/// <summary>
		/// Convert the screen bounds to a physically accurate location in the current resolution.
		/// </summary>
		/// <returns></returns>
		public Rectangle ConvertScreenBoundsToCurrentScreenSize()
		{
			return new Rectangle(Bounds.X, Bounds.Y, (int)NativeWidth, (int)NativeHeight);
		}

		/// <summary>
		/// Builds a short description of the screen.
		/// </summary>
		public string GetDebugString()
		{
			StringBuilder builder = new StringBuilder();

			builder.AppendLine(Primary
				                   ? $"On the primary display '{DeviceName}' '{DeviceString}'"
				                   : $"On the display '{DeviceName}' '{DeviceString}'");

			builder.AppendLine($"The top left is at ({Bounds.Left}, {Bounds.Top}), ({Bounds.Right}, {Bounds.Bottom})");

			return builder.ToString();
		}

		/// <summary>
		/// Meticulously generate a string of all of the "interesting" things the ScreenSettings contains.
		/// </summary>
		/// <returns>A string containing all of the "interesting" data the screen settings contains.</returns>
		public string GetVerboseDebugString()
		{
			return GetDebugString() + $"\n{ToString()}";
		}

		/// <summary>
		/// This method draws the screen data directly onto the screen.
		/// </summary>
		public unsafe void Show()
		{
			var hdc = Win32API.CreateDC(DeviceName, null, null, IntPtr.Zero);
			if (hdc.IsInvalid)
			{
				return;
			}

			var hBrush = Win32API.CreateSolidBrush((uint)ColorTranslator.ToWin32(Color.Black));
			var rect = new Win32API.RECT(0, 0, (int)NativeWidth, (int)NativeHeight);
			Win32API.FillRect(hdc.DangerousGetHandle(), &rect, hBrush);

			string info = GetDebugString();
			Win32API.DrawTextEx(hdc.DangerousGetHandle(), info, info.Length, &rect,
			                    (int)(Win32API.DrawTextFlags.DT_WORDBREAK | Win32API.DrawTextFlags.DT_NOCLIP),
			                    IntPtr.Zero);

			// The DC is closed before the brush is deleted, so the brush is never deleted while
			// still in use by the DC.
			hdc.Close();

			Win32API.DeleteObject(hBrush);
		}

		/// <summary>
		/// Converts this object to a string.
		/// </summary>
		public override string ToString()
		{
			string info = string.Empty;

			info += $"{nameof(DisplayAdaptorDevice)}: {DisplayAdaptorDevice} ";
			info += $"{nameof(DeviceIndex)}: {DeviceIndex} ";
			info += $"{nameof(NativeWidth)}: {NativeWidth} ";
			info += $"{nameof(NativeHeight)}: {NativeHeight} ";
			info += $"{nameof(DeviceString)}: {DeviceString} ";
			info += $"{nameof(Rotation)}: {Rotation} ";
			info += $"{nameof(DesiredRotation)}: {DesiredRotation} ";
			info += $"{nameof(ShouldRotate)}: {ShouldRotate} ";
			info += $"{nameof(Index)}: {Index} ";
			info += $"{nameof(SkipForceNativeResolution)}: {SkipForceNativeResolution} ";
			info += $"{nameof(DigitizerFilters)}: ";
			if (DigitizerFilters != null)
			{
				// Filters are written back to back with no separator between them.
				info += $"{string.Concat(DigitizerFilters)} ";
			}
			else
			{
				info += "Not configured ";
			}

			info += $"{nameof(BrightnessValue)}: {BrightnessValue} ";
			info += $"{nameof(BrightnessDelay)}: {BrightnessDelay} ";
			info += $"{nameof(UpperBrightnessLimit)}: {UpperBrightnessLimit} ";
			info += $"{nameof(LowerBrightnessLimit)}: {LowerBrightnessLimit} ";
			info += $"{nameof(BrightnessEnabled)}: {BrightnessEnabled} ";

			return info;
		}
	}
}
