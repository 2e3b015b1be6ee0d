/*
 * Holds one screen's detected hardware values and configured behavior, filled in by detection and
 * read by the rest of the program and by XML serialization. Properties marked XmlIgnore come only
 * from detection and are left out of serialized output, while the others are written by
 * XmlSerializer. The methods only log, format or compare values; IsDifferent is what the display
 * change handler uses to decide whether a screen has changed.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using PRIRORA.NetworkTypes; // ID
using PRIRORA.UtilsLib;
using PRIRORA.Severity;

//ScreenSettings is used by both local and remote code, so put it in this DLL. 
//It is basically a holder for properties. It is used by both client and server code. 
//It must be XmlSerializable.
	//Functions should be put into Utilities, to mitigate issues with code triggered by 
	//xml serialization as well as setting xml values. 

namespace PRIRORA.ScreenConfigurationLib
{
	/// <summary>
	/// No constructor is declared, so the implicit public parameterless one is what XmlSerializer
	/// uses.
	/// </summary>
	public class ScreenSettings
	{
		/// <summary>
		/// Defaults to 25 unless set; detection copies the configured value over it.
		/// </summary>
		public int BrightnessDelay { get; set; } = 25;
		public ScreenID Id { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// Key used to match screens between detections; it may hold
		/// ScreenConfiguration.Internal2MissingDeviceId for a configured Internal2 screen without a
		/// detected path.
		/// </summary>
		public string DeviceId { get; set; }
		public string DisplayAdaptorDevice { get; set; }
		public bool IsPhysicallyInternal { get; set; }
		[XmlIgnore]
		public string DeviceName { get; set; }
		/// <summary>
		/// The monitor's position under its adapter, 0 when unknown; passed to the brightness,
		/// power and capabilities calls.
		/// </summary>
		[XmlIgnore]
		public UInt32 DeviceIndex { get; set; }
		/// <summary>
		/// Set by detection when the screen's top-left corner is at (0,0).
		/// </summary>
		public bool Primary { get; set; }
		
		/// <summary>
		/// Native size already swapped for portrait rotations, so it compares directly with Bounds.
		/// </summary>
		[XmlIgnore]
		public UInt32 NativeWidth { get; set; }
		[XmlIgnore]
		public UInt32 NativeHeight { get; set; }
		public bool TouchEnabled { get; set; }
		/// <summary>
		/// First touch id for this screen, a multiple of 1000 set only for touch-enabled configured
		/// screens.
		/// </summary>
		[XmlIgnore]
		public int StartTouchId { get; set; }
		public bool BrightnessEnabled { get; set; }
		public UInt32 UpperBrightnessLimit { get; set; }
		public UInt32 LowerBrightnessLimit { get; set; }

		/// <summary>
		/// 1-based position in the detected list.
		/// </summary>
		[XmlIgnore]
		public int Index { get; set; }
		[XmlIgnore]
		public string DeviceString { get; set; }
		/// <summary>
		/// Desktop rectangle, with width and height swapped for portrait rotations.
		/// </summary>
		[XmlIgnore]
		public Rectangle Bounds { get; set; }
		[XmlIgnore]
		public Win32API.DisplayConfigRotation Rotation { get; set; }
        /// <summary>
        /// Identity when the configuration asked for no rotation.
        /// </summary>
        public Win32API.DisplayConfigRotation DesiredRotation { get; set; }
		/// <summary>
		/// True only when the configured DesiredRotation was something other than Zero.
		/// </summary>
		[XmlIgnore]
		public bool ShouldRotate { get; set; }
		public PowerState StandbyPowerState { get; set; }
		/// <summary>
		/// Computed from StandbyPowerState and get-only: true for any state except NotDefined.
		/// </summary>
		[XmlIgnore]
		public bool SupportsVCPPowerStates { get => (StandbyPowerState != PowerState.NotDefined); }
		public bool TurnOffOnStandby { get; set; }
		/// <summary>
		/// Detection overwrites this with either an adapter-specific hibernation entry or the
		/// screen-wide configured value.
		/// </summary>
		public bool TurnOffOnHibernate { get; set; } = false;
		public Win32API.DisplayConfigVideoOutputTechnology ConnectionType { get; set; } // what type of interface, i.e., DVI
		public UInt32 ConnectionIndex { get; set; } // Via the display config api, used for 2 things: 
													//1. differentiate between two displays with the same connection type (2 DVIs, 2 HDMI)
													//2. Differentiate between two Display devices on the same DisplayAdapter, which have no
													//		display config connection type, like DisplayPort configurations ("Virtual" connection type)
		public DigitizerSettings[] DigitizerFilters { get; set; } = null;

        /// <summary>
        /// Adapter-specific overrides for the power settings; detection picks the entry whose
        /// DisplayAdaptor equals the monitor's adapter DeviceString.
        /// </summary>
        public HibernationSettings[] HibernationConfiguration { get; set; } = null;
		/// <summary>
		/// When true, native resolution is never enforced for this screen.
		/// </summary>
		public bool SkipForceNativeResolution { get; set; }
		/// <summary>
		/// Writes only detected values, one event per field.
		/// </summary>
		public void TraceDetectedSettings(TraceSource traceSource)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  Index                :{0}", Index));
            traceSource.TraceEvent(TraceEventType.Information, 0, "  DeviceName           :" + DeviceName);
            traceSource.TraceEvent(TraceEventType.Information, 0, "  DeviceId             :" + DeviceId);
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  IsPhysicallyExternal :{0}", IsPhysicallyInternal));
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  DeviceIndex          :{0}", DeviceIndex));
            traceSource.TraceEvent(TraceEventType.Information, 0, "  DeviceString         :" + DeviceString);
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  Rotation             :{0}", Rotation));
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  Connection Type      :{0}, {1}", ConnectionType, ConnectionIndex));
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  Position             :{0},{1}", Bounds.X, Bounds.Y));
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  Resolution           :{0}x{1}", Bounds.Width, Bounds.Height));
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  Native               :{0}x{1}", NativeWidth, NativeHeight));
		}

        /// <summary>
        /// Writes the configured values, including PowerState support derived from
        /// StandbyPowerState.
        /// </summary>
        public void TraceConfigurationSettings(TraceSource traceSource)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "  DeviceId          :" + DeviceId);
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  Id                :{0}", Id));
            traceSource.TraceEvent(TraceEventType.Information, 0, "  Name              :" + Name);
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  Primary           :{0}", Primary));
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  DesiredRotation   :{0} ", DesiredRotation));
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  TouchEnabled      :{0}", TouchEnabled));
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  StartTouchId      :{0}", StartTouchId));
            traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  Brightness        :Enabled:{0} LowerLim:{1} UpperLim:{2}", BrightnessEnabled, LowerBrightnessLimit, UpperBrightnessLimit));
			traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  PowerState        :Enabled:{0} ", SupportsVCPPowerStates));
			traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  TurnOffOnStandby  :{0} ", TurnOffOnStandby));
			traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  TurnOffOnHibernate:{0} ", TurnOffOnHibernate));
			traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("  StandbyPowerState :{0} ", StandbyPowerState));
		}

		/// <summary>
		/// Each line starts with preamble and ends with CRLF; a null preamble adds nothing, because
		/// interpolation and concatenation treat null as empty.
		/// </summary>
		public string GetVerboseDebugString(string preamble = null)
        {
			StringBuilder sb = new StringBuilder();
			sb.Append($"{preamble}Index                :{Index}\r\n");
			sb.Append($"{preamble}Id                   :{Id}\r\n");
			sb.Append(preamble + "Name                 :" + Name + "\r\n");
			sb.Append(preamble + "DeviceString         :" + DeviceString + "\r\n");
			sb.Append(preamble + "DeviceName           :" + DeviceName + "\r\n");
			sb.Append(preamble + "DeviceId             :" + DeviceId + "\r\n");
			sb.Append($"{preamble}IsPhysicallyExternal :{IsPhysicallyInternal}\r\n");
			sb.Append($"{preamble}DesiredRotation      :{DesiredRotation} \r\n");
			sb.Append($"{preamble}Position             :{Bounds.X},{Bounds.Y}\r\n");
			sb.Append($"{preamble}Size                 :{Bounds.Width},{Bounds.Height}\r\n");
			sb.Append(preamble + "DeviceId             :" + DeviceId + "\r\n");
			sb.Append($"{preamble}Primary              :{Primary}\r\n");
			sb.Append($"{preamble}TouchEnabled         :{TouchEnabled}\r\n");
			sb.Append($"{preamble}StartTouchId         :{StartTouchId}\r\n");
			sb.Append($"{preamble}Brightness           :Enabled:{BrightnessEnabled} LowerLim:{LowerBrightnessLimit} UpperLim:{UpperBrightnessLimit}\r\n");
			sb.Append($"{preamble}PowerState           :Enabled:{SupportsVCPPowerStates} \r\n");
			sb.Append($"{preamble}TurnOffOnStandby     :{TurnOffOnStandby} \r\n");
			sb.Append($"{preamble}TurnOffOnHibernate   :{TurnOffOnHibernate} \r\n");
			sb.Append($"{preamble}StandbyPowerState    :{StandbyPowerState} \r\n");
			sb.Append($"{preamble}SkipForceNativeRes   :{SkipForceNativeResolution} \r\n");
            return sb.ToString();
        }

		public void Show(string preamble = null)
        {
			Console.WriteLine(GetVerboseDebugString(preamble));
		}

		/// <summary>
		/// Only Bounds and Rotation are compared: a screen that moved from (0,0) to (1920,0) counts
		/// as different, while a change in touch or brightness settings alone does not.
		/// </summary>
		public bool IsDifferent(ScreenSettings newSettings)
        {
			if ((newSettings.Bounds != Bounds) ||
				(newSettings.Rotation != Rotation))
				return true;
			else
				return false;
        }
    }
}
