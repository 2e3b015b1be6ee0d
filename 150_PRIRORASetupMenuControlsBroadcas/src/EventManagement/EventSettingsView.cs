/*
 * Base user control for the event source settings views, giving each one an EventManager property
 * of type EventManagerViewModel.
 */
using PRIRORA.SetupMenu.ViewModels.Broadcast.EventManagement;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement
{
	public class EventSettingsView : UserControl
	{
		public EventSettingsView()
		{
		}

		/// <summary>
		/// Registered as a dependency property so XAML can bind EventManager; its default value is
		/// null.
		/// </summary>
		public static readonly DependencyProperty EventManagerProperty =
			DependencyProperty.Register(nameof(EventManager), typeof(EventManagerViewModel), typeof(EventSettingsView),
				new PropertyMetadata(default(EventManagerViewModel)));

		public EventManagerViewModel EventManager
		{
			get => (EventManagerViewModel) GetValue(EventManagerProperty);
			set => SetValue(EventManagerProperty, value);
		}
	}
}
