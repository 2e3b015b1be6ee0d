/*
 * Shows and edits the FaderEventSourceSettings in the DataContext, pushing user edits to it
 * through its SendNewSettings methods. EditXmlFile attaches to the current source and to the path
 * number map, and DisposeTemplate detaches from both. Data context changes, Loaded and Unloaded
 * call these in pairs so that only one source is followed at a time. Property changes from the
 * source, and map changes for its regularity, refresh the regular picker and the gain text box,
 * while _updateInProgress keeps those refreshes from being sent back.
 */
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.SourceSettings
{
	public partial class FaderEventSourceSettingsView : EventSettingsView
	{
		public FaderEventSourceSettingsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// True while the gain text is being set from code, so GainTextBox_OnTextChanged ignores
		/// that change instead of sending it back to the view model.
		/// </summary>
		private bool _updateInProgress;

		public void RefreshGainValueFromDataContext(double gainValue)
		{
			_updateInProgress = true;

			// Invariant culture formatting matches the invariant parse in
			// GainTextBox_OnTextChanged, so 2.5 shows as "2.5" whatever the locale.
			GainTextBox.Text = gainValue.ToString(CultureInfo.InvariantCulture);

			_updateInProgress = false;
		}

		private FaderEventSourceSettings _fader;

		private void EditXmlFile()
		{
			FaderEventSourceSettings faderEventSource = DataContext as FaderEventSourceSettings;

			// The _fader check stops a second subscription when both Loaded and a data context
			// change call this for the same source.
			if (faderEventSource != null && _fader == null)
			{
				faderEventSource.PropertyChanged += DataContext_OnPropertyChanged;
				PathNumMapViewer.TheViewer.MapChanged += OnPathNumMapChanged;

				_fader = faderEventSource;

				FaderSettings.RefreshRegularFromDataContext(faderEventSource.Regularity, faderEventSource.Regular);
				RefreshGainValueFromDataContext(faderEventSource.TriggerGainValue);
			}
		}

		private void DisposeTemplate()
		{
			PathNumMapViewer.TheViewer.MapChanged -= OnPathNumMapChanged;

			if (_fader != null)
			{
				_fader.PropertyChanged -= DataContext_OnPropertyChanged;
				_fader = null;
			}
		}

		private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Detaches from the old source first, because EditXmlFile only attaches while _fader
			// is null.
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
			if (propertyChangedEventArgs.PropertyName.Equals(nameof(FaderEventSourceSettings.Regularity)) || propertyChangedEventArgs.PropertyName.Equals(nameof(FaderEventSourceSettings.Regular)))
			{
				// Reads from _fader, the source this view subscribed to, rather than from the
				// sender.
				FaderSettings.RefreshRegularFromDataContext(_fader.Regularity, _fader.Regular);
			}

			if (propertyChangedEventArgs.PropertyName.Equals(nameof(FaderEventSourceSettings.TriggerGainValue)))
			{
				RefreshGainValueFromDataContext(_fader.TriggerGainValue);
			}
		}

		private void OnPathNumMapChanged(object sender, AssignerRegularityEventArgs e)
		{
			// Runs the refresh synchronously on the control's dispatcher so it can touch the
			// picker whichever thread raises MapChanged; only a map change for the fader's own
			// regularity refreshes it.
			Dispatcher.Invoke(() =>
			{
				FaderEventSourceSettings faderEventSource = DataContext as FaderEventSourceSettings;
				if (faderEventSource != null && faderEventSource.Regularity == e.Regularity)
				{
					FaderSettings.RefreshRegularFromDataContext(faderEventSource.Regularity, faderEventSource.Regular);
				}
			});
		}

		private void GainTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			if (_updateInProgress)
			{
				return;
			}

			FaderEventSourceSettings levelEvent = DataContext as FaderEventSourceSettings;
			PriroraTextBox textBox = sender as PriroraTextBox;

			double gainValue = -1;
			// A failed parse returns without sending, so partial input such as "-" leaves the
			// settings unchanged.
			if (textBox != null && !double.TryParse(textBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out gainValue))
			{
				return;
			}

			levelEvent?.SendNewSettingsFromNewTriggerGain(gainValue);
		}

		private void TriggerAboveButton_OnClick(object sender, RoutedEventArgs e)
		{
			FaderEventSourceSettings levelEvent = DataContext as FaderEventSourceSettings;
			// Sends only when the direction actually changes, so clicking the trigger button that
			// is already active does nothing.
			if (levelEvent != null && !levelEvent.TriggerGainAbove)
			{
				levelEvent.SendNewSettingsFromNewTriggerAbove(true);
			}
		}

		private void TriggerBelowButton_OnClick(object sender, RoutedEventArgs e)
		{
			FaderEventSourceSettings levelEvent = DataContext as FaderEventSourceSettings;
			if (levelEvent != null && levelEvent.TriggerGainAbove)
			{
				levelEvent.SendNewSettingsFromNewTriggerAbove(false);
			}
		}

		private void IgnoreMuteButton_OnClick(object sender, RoutedEventArgs e)
		{
			FaderEventSourceSettings levelEvent = DataContext as FaderEventSourceSettings;
			if (levelEvent != null)
			{
				levelEvent.SendNewSettingsFromTogglingIgnoreMute();
			}
		}
	}
}
