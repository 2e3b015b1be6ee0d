using System.Windows;
using PRIRORA.IONet.ViewModels.Logicals;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	/// <summary>
	/// Contains the routed event arguments needed to set the TSL UMD id of the specified logical device.
	/// </summary>
	public class SetUmdIdLogicalDeviceRoutedEventArgs : RoutedEventArgs
	{
		#region Fields

		/// <summary>
		/// The id is kept as raw text, so parsing it and rejecting empty or non-numeric input is
		/// left to whoever handles the event.
		/// </summary>
		private readonly string _tslUmdIdStr;
		private readonly LogicalDeviceViewModel _deviceVm;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SetUmdIdLogicalDeviceRoutedEventArgs"/> class.
		/// </summary>
		public SetUmdIdLogicalDeviceRoutedEventArgs(RoutedEvent routedEvent, string tslUmdIdStr,
				LogicalDeviceViewModel deviceVm) : base(routedEvent)
		{
			_tslUmdIdStr = tslUmdIdStr;
			_deviceVm = deviceVm;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the TSL UMD id, as text, which should be set on the device.
		/// </summary>
		public string TslUmdIdStr
		{
			get { return _tslUmdIdStr; }
		}

		/// <summary>
		/// Gets the device whose TSL UMD id should be set.
		/// </summary>
		public LogicalDeviceViewModel Device
		{
			get { return _deviceVm; }
		}

		#endregion
	}
}
