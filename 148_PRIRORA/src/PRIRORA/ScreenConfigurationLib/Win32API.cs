using System;
using System.Runtime.InteropServices;
using System.Text;
using ScreenConfigurationLib;

namespace PRIRORA.ScreenConfigurationLib
{
	/// <summary>
	/// The Windows display calls the screen configuration makes: the display configuration paths and
	/// modes (user32), display devices and their modes, monitor control over DDC/CI (dxva2), the
	/// monitor's EDID in the registry (setupapi, advapi32), and the few GDI calls that draw a screen's
	/// details. DisplayConfigInfo derives from it.
	/// </summary>
	public class Win32API
	{
		public const int ERROR_SUCCESS = 0;
		public const uint DISPLAYCONFIG_PATH_MODE_IDX_INVALID = 0xffffffff;
		public const int ENUM_CURRENT_SETTINGS = -1;

		#region Display configuration

		[Flags]
		public enum QueryDisplayFlags : uint
		{
			AllPaths = 0x1,
			OnlyActivePaths = 0x2,
			DatabaseCurrent = 0x4,
		}

		[Flags]
		public enum DisplayConfigSDC : uint
		{
			TopologyInternal = 0x1,
			TopologyClone = 0x2,
			TopologyExtend = 0x4,
			TopologyExternal = 0x8,
			Apply = 0x80,
		}

		/// <summary>
		/// Zero is no Windows value: in the screen configuration it means "leave the screen as it is".
		/// </summary>
		public enum DisplayConfigRotation : uint
		{
			Zero = 0,
			Identity = 1,
			Rotate90 = 2,
			Rotate180 = 3,
			Rotate270 = 4,
		}

		public enum DisplayConfigVideoOutputTechnology : uint
		{
			HD15 = 0,
			SVideo = 1,
			CompositeVideo = 2,
			ComponentVideo = 3,
			DVI = 4,
			HDMI = 5,
			LVDS = 6,
			DJPN = 8,
			SDI = 9,
			DisplayPortExternal = 10,
			DisplayPortEmbedded = 11,
			UDIExternal = 12,
			UDIEmbedded = 13,
			SDTVDongle = 14,
			Miracast = 15,
			IndirectWired = 16,
			IndirectVirtual = 17,
			Internal = 0x80000000,
			Other = 0xFFFFFFFF,
		}

		public enum DisplayConfigModeInfoType : uint
		{
			Source = 1,
			Target = 2,
			DesktopImage = 3,
		}

		public enum DisplayConfigDeviceInfoType : uint
		{
			GetSourceName = 1,
			GetTargetName = 2,
			GetTargetPreferredMode = 3,
			GetAdapterName = 4,
			GetTargetBaseType = 6,
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct LUID
		{
			public uint LowPart;
			public int HighPart;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINTL
		{
			public int x;
			public int y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DisplayConfigRational
		{
			public uint Numerator;
			public uint Denominator;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DisplayConfigPathSourceInfo
		{
			public LUID adapterId;
			public uint id;
			public uint modeInfoIdx;
			public uint statusFlags;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DisplayConfigPathTargetInfo
		{
			public LUID adapterId;
			public uint id;
			public uint modeInfoIdx;
			public DisplayConfigVideoOutputTechnology outputTechnology;
			public DisplayConfigRotation rotation;
			public uint scaling;
			public DisplayConfigRational refreshRate;
			public uint scanLineOrdering;
			public int targetAvailable;
			public uint statusFlags;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DisplayConfigPathInfo
		{
			public DisplayConfigPathSourceInfo sourceInfo;
			public DisplayConfigPathTargetInfo targetInfo;
			public uint flags;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DisplayConfigVideoSignalInfo
		{
			public ulong pixelRate;
			public DisplayConfigRational hSyncFreq;
			public DisplayConfigRational vSyncFreq;
			public uint activeWidth;
			public uint activeHeight;
			public uint totalWidth;
			public uint totalHeight;
			public uint videoStandard;
			public uint scanLineOrdering;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DisplayConfigSourceMode
		{
			public int width;
			public int height;
			public uint pixelFormat;
			public POINTL position;
		}

		/// <summary>One mode: a source mode or a target mode (a union in Windows).</summary>
		[StructLayout(LayoutKind.Explicit)]
		public struct DisplayConfigModeInfo
		{
			[FieldOffset(0)] public DisplayConfigModeInfoType infoType;
			[FieldOffset(4)] public uint id;
			[FieldOffset(8)] public LUID adapterId;
			[FieldOffset(16)] public DisplayConfigVideoSignalInfo targetMode;
			[FieldOffset(16)] public DisplayConfigSourceMode sourceMode;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DisplayConfigDeviceInfoHeader
		{
			public DisplayConfigDeviceInfoType infoType;
			public uint size;
			public LUID adapterId;
			public uint id;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct DisplayConfigSourceDeviceName
		{
			public DisplayConfigDeviceInfoHeader header;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string viewGdiDeviceName;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct DisplayConfigTargetDeviceName
		{
			public DisplayConfigDeviceInfoHeader header;
			public uint flags;
			public DisplayConfigVideoOutputTechnology outputTechnology;
			public ushort edidManufactureId;
			public ushort edidProductCodeId;
			public uint connectorInstance;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
			public string monitorFriendlyDeviceName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string monitorDevicePath;

			public override string ToString()
			{
				return $"{monitorFriendlyDeviceName} ({outputTechnology} {connectorInstance}) {monitorDevicePath}";
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DisplayConfigTargetPreferredMode
		{
			public DisplayConfigDeviceInfoHeader header;
			public uint width;
			public uint height;
			public DisplayConfigVideoSignalInfo targetMode;

			public override string ToString()
			{
				return $"{width}x{height}";
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct DisplayConfigAdapterName
		{
			public DisplayConfigDeviceInfoHeader header;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string adapterDevicePath;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct DisplayConfigTargetBaseType
		{
			public DisplayConfigDeviceInfoHeader header;
			public DisplayConfigVideoOutputTechnology baseOutputTechnology;
		}

		[DllImport("user32.dll")]
		public static extern int GetDisplayConfigBufferSizes(QueryDisplayFlags flags, out uint numPathArrayElements,
		                                                     out uint numModeInfoArrayElements);

		[DllImport("user32.dll")]
		public static extern int QueryDisplayConfig(QueryDisplayFlags flags, ref uint numPathArrayElements,
		                                            [Out] DisplayConfigPathInfo[] pathArray, ref uint numModeInfoArrayElements,
		                                            [Out] DisplayConfigModeInfo[] modeInfoArray, IntPtr currentTopologyId);

		[DllImport("user32.dll")]
		public static extern int SetDisplayConfig(uint numPathArrayElements, IntPtr pathArray, uint numModeInfoArrayElements,
		                                          IntPtr modeInfoArray, DisplayConfigSDC flags);

		[DllImport("user32.dll")]
		public static extern int DisplayConfigGetDeviceInfo(ref DisplayConfigSourceDeviceName requestPacket);

		[DllImport("user32.dll")]
		public static extern int DisplayConfigGetDeviceInfo(ref DisplayConfigTargetDeviceName requestPacket);

		[DllImport("user32.dll")]
		public static extern int DisplayConfigGetDeviceInfo(ref DisplayConfigTargetPreferredMode requestPacket);

		[DllImport("user32.dll")]
		public static extern int DisplayConfigGetDeviceInfo(ref DisplayConfigAdapterName requestPacket);

		[DllImport("user32.dll")]
		public static extern int DisplayConfigGetDeviceInfo(ref DisplayConfigTargetBaseType requestPacket);

		#endregion

		#region Display devices and modes

		[Flags]
		public enum DisplayDeviceFlags : uint
		{
			Active = 0x1,
			PrimaryDevice = 0x4,
			MirroringDriver = 0x8,
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct DisplayDevice
		{
			public int cb;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string DeviceName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string DeviceString;
			public DisplayDeviceFlags StateFlags;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string DeviceID;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string DeviceKey;
		}

		[Flags]
		public enum DevModeFields : int
		{
			Position = 0x20,
		}

		public enum DevModeDisplayOrientation : int
		{
			DMDO_DEFAULT = 0,
			DMDO_90 = 1,
			DMDO_180 = 2,
			DMDO_270 = 3,
		}

		/// <summary>The display form of DEVMODE.</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct DEVMODE
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmDeviceName;
			public short dmSpecVersion;
			public short dmDriverVersion;
			public short dmSize;
			public short dmDriverExtra;
			public DevModeFields dmFields;
			public POINTL dmPosition;
			public DevModeDisplayOrientation dmDisplayOrientation;
			public int dmDisplayFixedOutput;
			public short dmColor;
			public short dmDuplex;
			public short dmYResolution;
			public short dmTTOption;
			public short dmCollate;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmFormName;
			public short dmLogPixels;
			public int dmBitsPerPel;
			public int dmPelsWidth;
			public int dmPelsHeight;
			public int dmDisplayFlags;
			public int dmDisplayFrequency;
			public int dmICMMethod;
			public int dmICMIntent;
			public int dmMediaType;
			public int dmDitherType;
			public int dmReserved1;
			public int dmReserved2;
			public int dmPanningWidth;
			public int dmPanningHeight;
		}

		[Flags]
		public enum ChangeDisplaySettingsFlags : uint
		{
			CDS_UPDATEREGISTRY = 0x00000001,
			CDS_TEST = 0x00000002,
			CDS_SET_PRIMARY = 0x00000010,
			CDS_NORESET = 0x10000000,
		}

		/// <summary>The DISP_CHANGE_ results.</summary>
		public enum DisplayModeChange : int
		{
			SUCCESSFUL = 0,
			RESTART = 1,
			FAILED = -1,
			BADMODE = -2,
			NOTUPDATED = -3,
			BADFLAGS = -4,
			BADPARAM = -5,
			BADDUALVIEW = -6,
		}

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool EnumDisplayDevices(string lpDevice, uint iDevNum, ref DisplayDevice lpDisplayDevice, uint dwFlags);

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern DisplayModeChange ChangeDisplaySettingsEx(string lpszDeviceName, ref DEVMODE lpDevMode, IntPtr hwnd,
		                                                               ChangeDisplaySettingsFlags dwflags, IntPtr lParam);

		/// <summary>With null device and mode: applies the changes stored with CDS_NORESET.</summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern DisplayModeChange ChangeDisplaySettingsEx(IntPtr lpszDeviceName, IntPtr lpDevMode, IntPtr hwnd,
		                                                               ChangeDisplaySettingsFlags dwflags, IntPtr lParam);

		#endregion

		#region Monitors and monitor control (DDC/CI)

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;

			public RECT(int left, int top, int right, int bottom)
			{
				this.left = left;
				this.top = top;
				this.right = right;
				this.bottom = bottom;
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct MonitorInfoEx
		{
			public uint size;
			public RECT monitor;
			public RECT workArea;
			public uint flags;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szDevice;
		}

		/// <summary>What EnumDisplayMonitors looks for (a GDI device name) and the monitor handle found.</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct MonitorFindStruct
		{
			public string deviceName;
			public IntPtr hMonitor;
		}

		public delegate bool MonitorEnumFindProc(IntPtr hMonitor, IntPtr hdcMonitor, ref RECT monitorRect,
		                                         ref MonitorFindStruct findStruct);

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct PhysicalMonitor
		{
			public IntPtr hPhysicalMonitor;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string szPhysicalMonitorDescription;
		}

		public enum VirtualControlPanelType
		{
			Momentary = 0,
			SetParameter = 1,
		}

		[DllImport("user32.dll")]
		public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumFindProc lpfnEnum,
		                                              ref MonitorFindStruct dwData);

		[DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfoEx lpmi);

		[DllImport("dxva2.dll", SetLastError = true)]
		public static extern bool GetNumberOfPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, out uint numberOfPhysicalMonitors);

		[DllImport("dxva2.dll", SetLastError = true)]
		public static extern bool GetPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, uint physicalMonitorArraySize,
		                                                          [Out] PhysicalMonitor[] physicalMonitorArray);

		[DllImport("dxva2.dll", SetLastError = true)]
		public static extern bool DestroyPhysicalMonitors(uint physicalMonitorArraySize, PhysicalMonitor[] physicalMonitorArray);

		[DllImport("dxva2.dll", SetLastError = true)]
		public static extern bool GetVCPFeatureAndVCPFeatureReply(IntPtr hMonitor, byte vcpCode, out VirtualControlPanelType codeType,
		                                                          out uint currentValue, out uint maximumValue);

		[DllImport("dxva2.dll", SetLastError = true)]
		public static extern bool SetVCPFeature(IntPtr hMonitor, byte vcpCode, uint newValue);

		[DllImport("dxva2.dll", SetLastError = true)]
		public static extern bool GetCapabilitiesStringLength(IntPtr hMonitor, out uint capabilitiesStringLengthInCharacters);

		[DllImport("dxva2.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		public static extern bool CapabilitiesRequestAndCapabilitiesReply(IntPtr hMonitor, StringBuilder asciiCapabilitiesString,
		                                                                  uint capabilitiesStringLengthInCharacters);

		#endregion

		#region Windows and drawing

		[StructLayout(LayoutKind.Sequential)]
		public struct WindowPos
		{
			public IntPtr hwnd;
			public IntPtr hwndInsertAfter;
			public int x;
			public int y;
			public int cx;
			public int cy;
			public uint flags;
		}

		[Flags]
		public enum DrawTextFlags
		{
			DT_WORDBREAK = 0x00000010,
			DT_NOCLIP = 0x00000100,
		}

		[DllImport("user32.dll", SetLastError = true)]
		public static extern bool GetWindowRect(IntPtr hwnd, out RECT lpRect);

		[DllImport("user32.dll")]
		public static extern bool SetCursorPos(int x, int y);

		[DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
		internal static extern DisplayConfigInfo.SafeDeviceContextHandle CreateDC(string lpszDriver, string lpszDevice,
		                                                                           string lpszOutput, IntPtr lpInitData);

		[DllImport("gdi32.dll")]
		internal static extern bool DeleteDC(IntPtr hdc);

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateSolidBrush(uint color);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		[DllImport("user32.dll")]
		public static extern unsafe int FillRect(IntPtr hdc, RECT* lprc, IntPtr hbr);

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern unsafe int DrawTextEx(IntPtr hdc, string lpchText, int cchText, RECT* lprc, int format, IntPtr lpdtp);

		#endregion

		#region Device setup and registry (the monitor's EDID)

		[Flags]
		public enum DeviceInterfaceGetClassDevFlags : uint
		{
			Default = 0x1,
			Present = 0x2,
			AllClasses = 0x4,
			Profile = 0x8,
			DeviceInterface = 0x10,
		}

		public enum DeviceInterfaceConfigurationScopeFlags : uint
		{
			Global = 0x1,
			ConfigSpecific = 0x2,
		}

		public enum DIREGFlags : uint
		{
			DIREG_DEV = 0x1,
			DIREG_DRV = 0x2,
		}

		public enum RegSAM : uint
		{
			Read = 0x20019,
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SP_DEVICE_INTERFACE_DATA
		{
			public int cbSize;
			public Guid InterfaceClassGuid;
			public int Flags;
			public IntPtr Reserved;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SP_DEVINFO_DATA
		{
			public int cbSize;
			public Guid ClassGuid;
			public uint DevInst;
			public IntPtr Reserved;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct SP_DEVICE_INTERFACE_DETAIL_DATA
		{
			public int cbSize;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
			public string DevicePath;
		}

		[DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, string enumerator, IntPtr hwndParent,
		                                                DeviceInterfaceGetClassDevFlags flags);

		[DllImport("setupapi.dll", SetLastError = true)]
		public static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData, ref Guid interfaceClassGuid,
		                                                      uint memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

		[DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData,
		                                                          ref SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData,
		                                                          uint deviceInterfaceDetailDataSize, out uint requiredSize,
		                                                          ref SP_DEVINFO_DATA deviceInfoData);

		[DllImport("setupapi.dll", SetLastError = true)]
		public static extern bool SetupDiEnumDeviceInfo(IntPtr deviceInfoSet, uint memberIndex, ref SP_DEVINFO_DATA deviceInfoData);

		[DllImport("setupapi.dll", SetLastError = true)]
		public static extern IntPtr SetupDiOpenDevRegKey(IntPtr deviceInfoSet, ref SP_DEVINFO_DATA deviceInfoData,
		                                                 DeviceInterfaceConfigurationScopeFlags scope, int hwProfile,
		                                                 DIREGFlags keyType, RegSAM samDesired);

		[DllImport("setupapi.dll", SetLastError = true)]
		public static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
		public static extern uint RegEnumValue(IntPtr hKey, uint dwIndex, StringBuilder lpValueName, ref int lpcValueName,
		                                       IntPtr lpReserved, IntPtr lpType, byte[] lpData, ref int lpcbData);

		[DllImport("advapi32.dll")]
		public static extern int RegCloseKey(IntPtr hKey);

		#endregion
	}
}
