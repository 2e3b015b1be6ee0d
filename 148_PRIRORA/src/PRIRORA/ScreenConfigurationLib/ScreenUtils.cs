/*
 * Static helpers that drive Windows display settings and monitor controls for the screen
 * configuration code. Brightness, power state and capabilities go through Win32Calls with a VCP
 * feature code. Topology changes go through SetDisplayConfig. Screen placement is staged per
 * device with CDS_NORESET and then committed in one call, so SetScreenPositionAndPrimarySetting
 * has no visible effect until CommitScreenPositionChanges runs. The window size helpers add frame
 * borders and caption height to a client size.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;
using Win32Calls = ScreenConfigurationLib.Win32Calls;
using ProcessUtil = PRIRORA.TempestUtils.ProcessUtil;

namespace PRIRORA.ScreenConfigurationLib
{
    public static class ScreenUtils
    {
        /// <summary>
        /// VCP feature codes passed to Win32Calls to select the monitor control being read or
        /// written.
        /// </summary>
        const UInt32 VcpBrightnessCode = 0x10;
		const UInt32 VcpPowerModeCode = 0xd6;
        static readonly SeverityTraceSource traceSource = new SeverityTraceSource(nameof(ScreenUtils), SourceLevels.Information);

        public static double GetWidthWithBorders(double width)
        {
			// The border used is a fixed 8 whenever the system reports a positive value, so a
			// width of 800 becomes 816.
			double verticalBorderWidth = System.Windows.SystemParameters.ResizeFrameVerticalBorderWidth > 0 ? 8 : System.Windows.SystemParameters.ResizeFrameVerticalBorderWidth;
			
			double widthPlusBorders = 
				verticalBorderWidth * 2 + 
				width;
				
			return widthPlusBorders;
        }
        public static double GetHeightWithBorders(double height)
        {
			// Both borders and the caption are added: a height of 600 becomes 616 plus
			// WindowCaptionHeight.
			double horizontalBorderHeight = System.Windows.SystemParameters.ResizeFrameHorizontalBorderHeight > 0 ? 8 : System.Windows.SystemParameters.ResizeFrameHorizontalBorderHeight;
			
			double finalHeight = 
				horizontalBorderHeight * 2 + 
				System.Windows.SystemParameters.WindowCaptionHeight +
				height;
				
			return finalHeight;
        }

        /// <summary>
        /// lParam must point to a WINDOWPOS structure; its position and size are overwritten with
        /// bounds and written back in place, so Windows uses the forced rectangle when the message
        /// returns.
        /// </summary>
        public static void EnforceWindowPosition(Rectangle bounds, IntPtr lParam, TraceSource trace = null)
        {
            //Enforce window size & position
            // (We need to do some interop stuff to get the position target right)
            Win32API.WindowPos windowPos = (Win32API.WindowPos )Marshal.PtrToStructure(lParam, typeof(Win32API.WindowPos));
            Win32API.RECT windowRect = new Win32API.RECT();
            Win32API.GetWindowRect(windowPos.hwnd, out windowRect);
            windowPos.x = bounds.X;
            windowPos.y = bounds.Y;
            windowPos.cx = bounds.Width;
            windowPos.cy = bounds.Height;
            if (trace != null)
            {
                trace.TraceEvent(TraceEventType.Verbose, 0, "EnforceWindowPosition set to ({0},{1}) ({2},{3})", windowPos.x, windowPos.y, windowPos.cx, windowPos.cy);
            }
            Marshal.StructureToPtr(windowPos, lParam, false);
        }

        /// <summary>
        /// Passes the brightness code to Win32Calls.SaveLine, returning the current and maximum
        /// values through the out parameters.
        /// </summary>
        public static bool GetScreenBrightnessLimitAndValue(string deviceName, UInt32 deviceIndex, out UInt32 currentValue, out UInt32 maxValue)
        {
			return Win32Calls.SaveLine(deviceName, 
                                                deviceIndex, 
                                                VcpBrightnessCode, 
                                                out currentValue, 
                                                out maxValue);
        }

        public static bool SetScreenBrightness(string deviceName, UInt32 deviceIndex, UInt32 value)
        {
			return Win32Calls.ReplaceOptions(deviceName, 
                                                    deviceIndex, 
                                                    VcpBrightnessCode, 
                                                    value);
		}
		
		static bool GetScreenPower(
			string deviceName,
			UInt32 deviceIndex,
			out UInt32 currentValue,
			out UInt32 maxValue)
		{
			return Win32Calls.SaveLine(
				deviceName,
				deviceIndex,
				VcpPowerModeCode,
				out currentValue,
				out maxValue
			);
		}

		public static bool SetScreenPower(string deviceName, UInt32 deviceIndex, PowerState powerState)
		{
			// NotDefined is rejected before the call; any other state is sent as its numeric enum
			// value converted to UInt16.
			PriroraAssert.Assert(powerState != PowerState.NotDefined, "NotDefined is an invalid power state for Win32Api functions");
			return Win32Calls.ReplaceOptions(deviceName, 
												deviceIndex, 
												VcpPowerModeCode, 
												Convert.ToUInt16(powerState));
		}
		
		static bool GetCapabilitiesStringLength(string deviceName, UInt32 deviceIndex, 
									string deviceId, 
									out UInt32 capabilitiesLength)
		{
			return Win32Calls.FindSolution(deviceName, deviceIndex, deviceId, out capabilitiesLength);
		}

        /// <summary>
        /// Two steps: the capabilities length is read first and then passed to
        /// Win32Calls.UpdateGroup to read the string. If the first step fails, capabilities is
        /// empty and false is returned.
        /// </summary>
        public static bool GetCapabilitiesString(string deviceName, UInt32 deviceIndex, string deviceId, out string capabilities)
        {
			UInt32 capabilitiesLength;
            bool result = GetCapabilitiesStringLength(deviceName, 
												deviceIndex, 
												deviceId, 
												out capabilitiesLength);
			
			if (result)
			{
				result = Win32Calls.UpdateGroup(deviceName, deviceIndex, capabilitiesLength, out capabilities);
			}
			else
			{
				capabilities = string.Empty;
				Console.WriteLine("Unable to get the display capabilities string length for {0}", deviceName);
			}
			return result;
        }

		static bool SetDisplayTopology(Win32API.DisplayConfigSDC topology)
		{
			// With screen mirroring disabled the topology is left unchanged and true is returned,
			// so callers cannot tell a skip from a success.
			if (ProcessUtil.EnableScreenMirroring)
			{
				((TraceSource)traceSource).TraceEvent(TraceEventType.Information, 0, "Attempting to set display topology to {0}", topology);
				// Null path and mode arrays with a topology flag plus Apply ask Windows to switch
				// to that preset topology.
				int result = Win32API.SetDisplayConfig(0, IntPtr.Zero, 0, IntPtr.Zero, topology | Win32API.DisplayConfigSDC.Apply);
				if(result != Win32API.ERROR_SUCCESS)
                {
					((TraceSource)traceSource).TraceEvent(TraceEventType.Warning, 0, "Failed to set display topology to {0}. Reason {1}", topology, result);
				}
				return result == Win32API.ERROR_SUCCESS;
			}
			else
			{
				((TraceSource)traceSource).TraceEvent(TraceEventType.Information, 0, "Skipping setting display topology to {0}", topology);
				return true;
			}
		}

		public static bool CloneScreens()
		{
			return SetDisplayTopology(Win32API.DisplayConfigSDC.TopologyClone);
		}

		public static bool ExtendScreens()
		{
			return SetDisplayTopology(Win32API.DisplayConfigSDC.TopologyExtend);
		}

		public static bool InternalScreenOnly()
        {
			return SetDisplayTopology(Win32API.DisplayConfigSDC.TopologyInternal);
		}

		public static bool ExternalScreenOnly()
		{
			return SetDisplayTopology(Win32API.DisplayConfigSDC.TopologyExternal);
		}

		/// <summary>
		/// Lays screens left to right from x = 0, each starting where the previous one ends: widths
		/// 1920 and 1280 give x = 0 and x = 1920. With more than one screen, Tool screens are moved
		/// down to y = 170 and Procedure screens to y = 110.
		/// </summary>
		public static void SetScreenPositionsInOrder(ScreenSettings[] screenOrder)
		{
			int newScreenX = 0, newScreenY = 0;

			bool moreThanOneScreen = screenOrder.Length > 1;
            foreach (ScreenSettings s in screenOrder)
			{
				// *** Two Screen Hard Code ***
				newScreenY = 0;
				if (moreThanOneScreen == true)
				{
					if(s.Id == ScreenID.Tool) { newScreenY = 170; }
					else if(s.Id == ScreenID.Procedure) { newScreenY = 110; }
				}
				((TraceSource)traceSource).TraceEvent(TraceEventType.Information, 0, string.Format("Setting screen {0} to {1},{2} id {3}, width {4}, connection type {5}, connection index {6}.", s.DeviceName, newScreenX, newScreenY, s.Id, s.Bounds.Width, s.ConnectionType, s.ConnectionIndex));
				// A screen is made primary only when it lands at (0,0), so if the first screen in
				// a multi-screen order is Tool or Procedure, none is set as primary.
				SetScreenPositionAndPrimarySetting(s.DeviceName, newScreenX, newScreenY, (newScreenX == 0)&&(newScreenY==0));
				newScreenX += s.Bounds.Width;
			}

			// A single commit applies all the positions staged above.
			Win32API.DisplayModeChange commitResult = CommitScreenPositionChanges();

            ((TraceSource)traceSource).TraceEvent(TraceEventType.Information, 0, string.Format("Finished committing screen changes. Result code: {0}", commitResult));
		}

		public static unsafe void SetScreenPositionAndPrimarySetting(string devicename, int newX, int newY, bool primary)
        {
			// Only the Position field is marked, so the resolution and orientation of the device
			// stay as they are.
			Win32API.DEVMODE dm = new Win32API.DEVMODE()
			{
				dmSize = (short)Marshal.SizeOf<Win32API.DEVMODE>(),
				dmFields = Win32API.DevModeFields.Position,
				dmPosition =
				{
					x = newX,
					y = newY
				}
			};

			// CDS_NORESET writes the change to the registry without applying it;
			// CommitScreenPositionChanges applies it.
			Win32API.ChangeDisplaySettingsFlags flags = Win32API.ChangeDisplaySettingsFlags.CDS_UPDATEREGISTRY | Win32API.ChangeDisplaySettingsFlags.CDS_NORESET;

            if (primary)
            {
				flags |= Win32API.ChangeDisplaySettingsFlags.CDS_SET_PRIMARY;
            }

			Win32API.DisplayModeChange setResult = Win32API.ChangeDisplaySettingsEx(devicename, ref dm, IntPtr.Zero, flags, IntPtr.Zero);

			((TraceSource)traceSource).TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, string.Format("Setting device {0} to position {1},{2}. Primary: {3}. Result: {4}", devicename, newX, newY, primary, setResult));
        }

		public static Win32API.DisplayModeChange CommitScreenPositionChanges()
        {
			// A call with null device and mode applies every change staged with CDS_NORESET.
			Win32API.DisplayModeChange commitResult = Win32API.ChangeDisplaySettingsEx(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero);
			((TraceSource)traceSource).TraceEvent(System.Diagnostics.TraceEventType.Information, 0, string.Format("Finished attempting to update screen positions. Result code: {0}", commitResult));

			return commitResult;
        }
    }
}
