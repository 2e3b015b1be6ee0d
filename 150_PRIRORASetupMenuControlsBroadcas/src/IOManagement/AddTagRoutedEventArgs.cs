/*
 * Carries a tag view model and a logical device view model with a routed event, so a handler
 * higher in the element tree can tell which tag and which device the event concerns.
 */
using System.Windows;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.IONet.ViewModels.Tagging;

namespace PRIRORA.SetupMenu.Controls.Broadcast.IOManagement
{
	public class AddTagRoutedEventArgs : RoutedEventArgs
	{
		#region Private Properties

		private readonly TagViewModel _tag;
		private readonly LogicalDeviceViewModel _device;

		#endregion

		#region Constructor

		/// <summary>
		/// Both values are stored exactly as passed, with no null check.
		/// </summary>
		public AddTagRoutedEventArgs(RoutedEvent routedEvent, TagViewModel tagVm, LogicalDeviceViewModel deviceVm)
			: base(routedEvent)
		{
			_tag = tagVm;
			_device = deviceVm;
		}

		#endregion

		#region Public Properties

		public TagViewModel Tag
		{
			get { return _tag; }
		}

		public LogicalDeviceViewModel Device
		{
			get { return _device; }
		}

		#endregion
	}
}
