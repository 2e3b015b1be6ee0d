/*
 * Code-behind for the function destination settings view, linking a
 * FunctionEventDestinationSettings model to its controls. Option-button clicks are passed to the
 * model, and the model's FunctionId changes refresh the function-id regularity control. The view
 * attaches to the model on Loaded and on a data-context change, and detaches on Unloaded and
 * before each reattach; the _dataContext field prevents double subscription. It also redraws the
 * control when the shared path-number map reports a change to the FunctionId's regularity.
 */
using System.ComponentModel;
using System.Windows;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.CommonSettings;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.ViewModel.Events;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement.DestinationSettings
{
    /// <summary>
    /// Represents the way to configure the <see cref="EventDestinationSettings"/> component.
    /// </summary>
    public partial class FunctionEventDestinationSettingsView
    {
        /// <summary>
        /// Model currently subscribed to. Non-null means the handlers are attached, and
        /// AttachDataContext skips subscribing again until DetachDataContext resets it.
        /// </summary>
        private FunctionEventDestinationSettings _dataContext;

        /// <summary>
        /// Creates a new instance of FunctionEventDestinationSettingsView class.
        /// </summary>
        public FunctionEventDestinationSettingsView()
        {
            InitializeComponent();
        }

        private void OptionButton_OnClick(object sender, RoutedEventArgs e)
        {
            FunctionEventDestinationSettings settings = DataContext as FunctionEventDestinationSettings;
            PriroraButton button = sender as PriroraButton;
            if (settings != null && button != null)
            {
                // The clicked button's DataContext holds the FunctionDestinationOption that it
                // represents.
                settings.SendNewSettingsFromNewOption((FunctionDestinationOption) button.DataContext);
            }
        }

        private void AttachDataContext()
        {
            FunctionEventDestinationSettings settings = DataContext as FunctionEventDestinationSettings;
            if (settings != null)
            {
                if (_dataContext == null)
                {
                    settings.PropertyChanged += DataContext_OnPropertyChanged;
                    PathNumMapViewer.TheViewer.MapChanged += OnPathNumMapChanged;

                    _dataContext = settings;

                    // Initial sync; after this the control changes only on FunctionId
                    // notifications or map changes.
                    FunctionIdRegularityControl.RefreshRegularFromDataContext(settings.FunctionId);
                }
            }
        }

        private void DetachDataContext()
        {
            // Unsubscribes from the map even when no model was attached.
            PathNumMapViewer.TheViewer.MapChanged -= OnPathNumMapChanged;

            if (_dataContext != null)
            {
                _dataContext.PropertyChanged -= DataContext_OnPropertyChanged;
                _dataContext = null;
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The order matters: detaching first clears _dataContext so that AttachDataContext
            // subscribes to the new model.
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
            if (propertyChangedEventArgs.PropertyName.Equals("FunctionId"))
            {
                // Passes the whole FunctionId object, so the control reads both its regularity and
                // its regular value from it.
                FunctionIdRegularityControl.RefreshRegularFromDataContext(_dataContext?.FunctionId);
            }
        }

        private void OnPathNumMapChanged(object sender, AssignerRegularityEventArgs e)
        {
            // Runs synchronously on the view's UI thread. The check compares the FunctionId's
            // regularity with the regularity that changed, so unrelated map updates leave the
            // control as it is.
            Dispatcher.Invoke(RefreshRegularity);

            void RefreshRegularity()
            {
                FunctionEventDestinationSettings settings = DataContext as FunctionEventDestinationSettings;

                if (settings != null)
                {
                    if (settings.FunctionId.Regularity == e.Regularity)
                    {
                        FunctionIdRegularityControl.RefreshRegularFromDataContext(settings.FunctionId);
                    }
                }
            }
        }
    }
}
