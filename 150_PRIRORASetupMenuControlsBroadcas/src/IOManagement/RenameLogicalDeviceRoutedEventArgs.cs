using System.Windows;
using PRIRORA.IONet.ViewModels.Logicals;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	/// <summary>
	/// Contains the routed event arguments needed to rename the specified logical device.
	/// </summary>
	public class RenameLogicalDeviceRoutedEventArgs : RoutedEventArgs
	{
		#region Fields

		/// <summary>
		/// The new name is passed through unvalidated; an empty or null name reaches the handler as
		/// it is.
		/// </summary>
		private readonly string _name;
		private readonly LogicalDeviceViewModel _deviceVm;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="RenameLogicalDeviceRoutedEventArgs"/> class.
		/// </summary>
		public RenameLogicalDeviceRoutedEventArgs(RoutedEvent routedEvent, string name, LogicalDeviceViewModel deviceVm)
			: base(routedEvent)
		{
			_name = name;
			_deviceVm = deviceVm;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the new name of the device.
		/// </summary>
		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets the device which should be renamed.
		/// </summary>
		public LogicalDeviceViewModel Device
		{
			get { return _deviceVm; }
		}

		#endregion
	}
}
