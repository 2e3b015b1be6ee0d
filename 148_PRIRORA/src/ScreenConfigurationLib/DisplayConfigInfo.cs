/*
 * Wraps DisplayConfigGetDeviceInfo queries for one display path's source and target, plus a handle
 * type for device contexts. Each query fills a request whose header carries the structure's own
 * size, the adapter LUID, the source or target id and the info type. A result other than
 * ERROR_SUCCESS throws Win32Exception, so callers get an exception rather than a partly filled
 * structure.
 */
using System;
using System.ComponentModel;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;
using PRIRORA.ScreenConfigurationLib;

namespace ScreenConfigurationLib
{
	internal class DisplayConfigInfo : Win32API
	{
		#region SafeDeviceContextHandle

		/// <summary>SafeHandleMinusOneIsInvalid for DeviceContextHandle</summary>
		[SecurityCritical(SecurityCriticalScope.Everything)]
		[ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
		[SuppressUnmanagedCodeSecurity]
		internal sealed class SafeDeviceContextHandle : SafeHandleZeroOrMinusOneIsInvalid
		{
			/// <summary>
			/// true makes the handle owned, so ReleaseHandle runs when it is disposed or finalized.
			/// </summary>
			internal SafeDeviceContextHandle() : base(true)
			{
			}

			/// <summary>
			/// Throws ArgumentException when CreateDC returns an invalid handle, so a returned
			/// handle is always usable.
			/// </summary>
			internal static SafeDeviceContextHandle CreateDCWithString(string driver, string device, string output,
			                                                           IntPtr devmode)
			{
				var handle = CreateDC(driver, device, output, devmode);
				if (handle.IsInvalid)
					throw new ArgumentException($"Unable to create Device Context Handle for Device named {device}");

				return handle;
			}

			/// <summary>Release the DC.</summary>
			/// <returns></returns>
			[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
			protected override bool ReleaseHandle()
			{
				// DeleteDC's result becomes the release result.
				return DeleteDC(handle);
			}
		}

		#endregion

		#region AdapterName 

		internal static DisplayConfigSourceDeviceName GetSourceDeviceName(LUID adapterId, uint id)
		{
			// The header size must be the full request structure's size, because the API reads it
			// to know which request type it got.
			var deviceName = new DisplayConfigSourceDeviceName
				                 {
					                 header =
					                 {
						                 size = (uint) Marshal.SizeOf(typeof(DisplayConfigSourceDeviceName)), adapterId = adapterId,
						                 id = id, infoType = DisplayConfigDeviceInfoType.GetSourceName
					                 }
				                 };
			var ret = DisplayConfigGetDeviceInfo(ref deviceName);
			if (ret != ERROR_SUCCESS)
				throw new Win32Exception(Marshal.GetLastWin32Error());

			return deviceName;
		}

		internal static DisplayConfigTargetDeviceName GetTargetDeviceName(LUID adapterId, uint id)
		{
			// The result carries monitorDevicePath, the friendly name, the output technology and
			// the connector instance that detection copies into ScreenSettings.
			var deviceName = new DisplayConfigTargetDeviceName
				                 {
					                 header =
					                 {
						                 size = (uint) Marshal.SizeOf(typeof(DisplayConfigTargetDeviceName)), adapterId = adapterId,
						                 id = id, infoType = DisplayConfigDeviceInfoType.GetTargetName
					                 }
				                 };
			var ret = DisplayConfigGetDeviceInfo(ref deviceName);
			if (ret != ERROR_SUCCESS)
				throw new Win32Exception(Marshal.GetLastWin32Error());

			return deviceName;
		}

		#endregion

		#region TargetModeName

		/// <summary>
		/// Returns the target's preferred mode, which detection uses as the screen's native width
		/// and height.
		/// </summary>
		internal static DisplayConfigTargetPreferredMode GetTargetPreferredMode(LUID adapterId, uint id)
		{
			//=============================================================================
			// Get the prefered mode - unless EDID fails, when there is only one mode
			//=============================================================================

			var prefName = new DisplayConfigTargetPreferredMode
				               {
					               header =
					               {
						               size = (uint) Marshal.SizeOf(typeof(DisplayConfigTargetPreferredMode)),
						               adapterId = adapterId, id = id, infoType = DisplayConfigDeviceInfoType.GetTargetPreferredMode
					               }
				               };

			int ret = DisplayConfigGetDeviceInfo(ref prefName);
			if (ret != ERROR_SUCCESS)
				throw new Win32Exception(Marshal.GetLastWin32Error());

			//===========================================================================
			// Return the interesting results
			return prefName;
		}

		#endregion

		#region TargetBaseType

		/// <summary>
		/// A zero LUID is rejected with ArgumentException before any call is made.
		/// </summary>
		internal static DisplayConfigTargetBaseType GetTargetBaseType(LUID adapterId, uint id)
		{
			//=============================================================================
			if (adapterId.LowPart == 0 && adapterId.HighPart == 0)
				throw new ArgumentException("LUID must be non-zero");

			var dct = new DisplayConfigTargetBaseType
				          {
					          header =
					          {
						          size = (uint) Marshal.SizeOf(typeof(DisplayConfigTargetBaseType)),
						          adapterId = adapterId,
						          id = id,
						          infoType = DisplayConfigDeviceInfoType.GetTargetBaseType
					          }
				          };

			int ret = DisplayConfigGetDeviceInfo(ref dct);
			if (ret != ERROR_SUCCESS)
				throw new Win32Exception(Marshal.GetLastWin32Error());

			//===========================================================================
			// Return the interesting results
			return dct;
		}

		#endregion
	}
}
