/*
 * Keeps a function regular picker in step with the FunctionEventSourceSettings in the DataContext.
 * EditXmlFile subscribes to the source's property changes and to path number map changes, and
 * DisposeTemplate removes both. Data context changes, Loaded and Unloaded call these in pairs so
 * that only one source is followed at a time. A FunctionId change, or a map change for the
 * function's regularity, refreshes the picker.
 */
using System.ComponentModel;
using System.Windows;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Events;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.SourceSettings
{
	public partial class FunctionEventSourceSettingsView : EventSettingsView
	{
		public FunctionEventSourceSettingsView()
		{
			InitializeComponent();
		}

		private FunctionEventSourceSettings _functionEvent;

		private void EditXmlFile()
		{
			FunctionEventSourceSettings functionSource = DataContext as FunctionEventSourceSettings;

			// The _functionEvent check means Loaded after a data context change does not subscribe
			// to the same source twice.
			if (functionSource != null && _functionEvent == null)
			{
				functionSource.PropertyChanged += DataContext_OnPropertyChanged;
				PathNumMapViewer.TheViewer.MapChanged += OnPathNumMapChanged;

				_functionEvent = functionSource;

				FunctionRegularPicker.RefreshRegularFromDataContext(functionSource.FunctionId);
			}
		}

		private void DisposeTemplate()
		{
			PathNumMapViewer.TheViewer.MapChanged -= OnPathNumMapChanged;

			if (_functionEvent != null)
			{
				_functionEvent.PropertyChanged -= DataContext_OnPropertyChanged;
				_functionEvent = null;
			}
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			DisposeTemplate();
			EditXmlFile();
		}

		private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
		{
			EditXmlFile();
		}

		private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
		{
			DisposeTemplate();
		}

		private void DataContext_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (propertyChangedEventArgs.PropertyName.Equals(nameof(FunctionEventSourceSettings.FunctionId)))
			{
				FunctionRegularPicker.RefreshRegularFromDataContext(_functionEvent?.FunctionId);
			}
		}

		private void OnPathNumMapChanged(object sender, AssignerRegularityEventArgs e)
		{
			Dispatcher.Invoke(() =>
			{
				FunctionEventSourceSettings functionSource = DataContext as FunctionEventSourceSettings;
				// The FunctionId value is cast to FunctionId to read its Regularity, and the
				// picker refreshes on the dispatcher only when that matches the changed map.
				if (functionSource != null && ((FunctionId) functionSource.FunctionId).Regularity == e.Regularity)
				{
					FunctionRegularPicker.RefreshRegularFromDataContext(functionSource.FunctionId);
				}
			});
		}
	}
}
