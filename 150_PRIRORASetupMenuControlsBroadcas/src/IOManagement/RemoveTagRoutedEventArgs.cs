using System.Windows;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.IONet.ViewModels.Tagging;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	/// <summary>
	/// The class defines a <see cref="RemoveTagRoutedEventArgs" />
	/// which contains the routed event arguments needed to remove the specified tag from the device.
	/// </summary>
	public class RemoveTagRoutedEventArgs : RoutedEventArgs
	{
		#region Fields

		/// <summary>
		/// Both values are stored as given, without any null check, and cannot change after
		/// construction.
		/// </summary>
		private readonly TagViewModel _tagVm;
		private readonly LogicalDeviceViewModel _deviceVm;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="RemoveTagRoutedEventArgs"/> class.
		/// </summary>
		public RemoveTagRoutedEventArgs(RoutedEvent routedEvent, TagViewModel tagVm, LogicalDeviceViewModel deviceVm)
			: base(routedEvent)
		{
			_tagVm = tagVm;
			_deviceVm = deviceVm;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the view model of the tag which should be removed from the device.
		/// </summary>
		public TagViewModel Tag
		{
			get { return _tagVm; }
		}

		/// <summary>
		/// Gets the device from which the tag should be removed.
		/// </summary>
		public LogicalDeviceViewModel Device
		{
			get { return _deviceVm; }
		}

		#endregion
	}
}
