using System.Windows;
using PRIRORA.IONet.ViewModels.Logicals;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	/// <summary>
	/// The class defines a <see cref="RemoveAllTagsRoutedEventArgs" />
	/// which contains the routed event arguments which specify which device's tags will be removed.
	/// </summary>
	public class RemoveAllTagsRoutedEventArgs : RoutedEventArgs
	{
		#region Fields

		/// <summary>
		/// Stored as given and never checked for null; handlers must decide for themselves what a
		/// null device means.
		/// </summary>
		private readonly LogicalDeviceViewModel _deviceVm;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoveAllTagsRoutedEventArgs"/> class.
		/// </summary>
		public RemoveAllTagsRoutedEventArgs(RoutedEvent routedEvent, LogicalDeviceViewModel deviceVm)
			: base(routedEvent)
		{
			_deviceVm = deviceVm;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the device from which all tags will be removed.
		/// </summary>
		public LogicalDeviceViewModel Device
		{
			get { return _deviceVm; }
		}

		#endregion
	}
}
