/*
 * Code-behind for the fader destination settings view, linking a FaderEventDestinationSettings
 * model to its controls in both directions. Option-button clicks and typed gain values go to the
 * model's SendNewSettings methods, and the model's PropertyChanged events refresh the regularity
 * control and the gain text box. The view attaches to the model on Loaded and whenever its data
 * context changes, and detaches on Unloaded and before each reattach. It also listens to the
 * shared path-number map viewer, so regularity state is redrawn when the map changes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.CommonSettings;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;
using static System.Double;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.DestinationSettings
{
    /// <summary>
    /// Represents the way to configure the <see cref="EventDestinationSettings"/> component.
    /// </summary>
    public partial class FaderEventDestinationSettingsView
    {
        /// <summary>
        /// Model the view is currently subscribed to. When it is non-null, the PropertyChanged and
        /// MapChanged handlers are attached, so AttachDataContext will not subscribe a second time
        /// until DetachDataContext clears it.
        /// </summary>
        private FaderEventDestinationSettings _dataContext;

        /// <summary>
        /// True only while RefreshGainValueFromDataContext writes the text box, so the TextChanged
        /// handler ignores that edit and does not send the model's own value back to it as new
        /// input.
        /// </summary>
        private bool _isUpdatingGain;

        /// <summary>
        /// Creates a new instance of FaderEventDestinationSettingsView class.
        /// </summary>
        public FaderEventDestinationSettingsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Updates the UI with the current data context.
        /// </summary>
        /// <param name="gainValue">Current gain value</param>
        public void RefreshGainValueFromDataContext(double gainValue)
        {
            _isUpdatingGain = true;
            // Formats with the invariant culture, the same culture the change handler parses with,
            // so 0.5 appears as "0.5" on any system locale.
            GainTextBox.Text = gainValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            _isUpdatingGain = false;
        }

        private void OptionButton_OnClick(object sender, RoutedEventArgs e)
        {
            FaderEventDestinationSettings settings = DataContext as FaderEventDestinationSettings;
            PriroraButton button = sender as PriroraButton;
            if (settings != null && button != null)
            {
                // Each option button carries its FaderDestinationOption as its DataContext, and
                // that value is passed to the model unchanged.
                settings.SendNewSettingsFromNewOption((FaderDestinationOption) button.DataContext);
            }
        }

        private void AttachDataContext()
        {
            FaderEventDestinationSettings settings = DataContext as FaderEventDestinationSettings;
            if (settings != null)
            {
                // Prevents a second subscription when both Loaded and a data-context change attach
                // the same model.
                if (_dataContext == null)
                {
                    settings.PropertyChanged += DataContext_OnPropertyChanged;
                    PathNumMapViewer.TheViewer.MapChanged += OnPathNumMapChanged;

                    _dataContext = settings;

                    // Copies the model's current values into the controls once, because later
                    // updates arrive only through change notifications.
                    RegularityControl.RefreshRegularFromDataContext(settings.Regularity, settings.Regular);
                    RefreshGainValueFromDataContext(settings.GainValue);
                }
            }
        }

        private void DetachDataContext()
        {
            // Runs even when no model is attached, so every unload drops the map subscription.
            PathNumMapViewer.TheViewer.MapChanged -= OnPathNumMapChanged;

            if (_dataContext != null)
            {
                _dataContext.PropertyChanged -= DataContext_OnPropertyChanged;
                _dataContext = null;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaches before attaching, so the old model's handler is removed and _dataContext is
            // null again; without this, AttachDataContext would see a non-null field and never
            // subscribe to the new model.
            DetachDataContext();
            AttachDataContext();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            AttachDataContext();
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            DetachDataContext();
        }

        private void DataContext_OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName.Equals("Regularity") || propertyChangedEventArgs.PropertyName.Equals("Regular"))
            {
                RegularityControl.RefreshRegularFromDataContext(_dataContext.Regularity, _dataContext.Regular);
            }

            if (propertyChangedEventArgs.PropertyName.Equals("GainValue"))
            {
                RefreshGainValueFromDataContext(_dataContext.GainValue);
            }
        }

        private void OnPathNumMapChanged(object sender, AssignerRegularityEventArgs e)
        {
            // Dispatcher.Invoke runs the refresh synchronously on the view's UI thread, whichever
            // thread raised MapChanged. The refresh reads DataContext again and redraws only when
            // the changed regularity is the model's own.
            Dispatcher.Invoke(RefreshRegularity);

            void RefreshRegularity()
            {
                FaderEventDestinationSettings settings = DataContext as FaderEventDestinationSettings;

                if (settings != null)
                {
                    if (settings.Regularity == e.Regularity)
                    {
                        RegularityControl.RefreshRegularFromDataContext(settings.Regularity, settings.Regular);
                    }
                }
            }
        }

        private void GainTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Ignores the change that RefreshGainValueFromDataContext makes itself.
            if (_isUpdatingGain)
            {
                return;
            }

            FaderEventDestinationSettings settings = DataContext as FaderEventDestinationSettings;
            PriroraTextBox textBox = sender as PriroraTextBox;
            double gain = -1;
            // Invariant Float parsing accepts values such as "-3.5" or "1e1". Text such as "1,5"
            // or an empty box fails to parse and is dropped, so the model keeps its previous gain.
            if (textBox != null && !double.TryParse(textBox.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out gain))
            {
                return;
            }

            if (settings != null)
            {
                settings.SendNewSettingsFromNewGain(gain);
            }
        }
    }
}
