/*
 * Shows the icon for one event source or destination, chosen from its type and the Selected and
 * Active flags. The view subscribes to its DataContext module's SettingsChanged event and, for the
 * two typed module forms, to TypeChanged as well. The image is rebuilt whenever one of these
 * events fires, either flag changes, the view loads or DataContext changes. UpdateImage turns the
 * type into a file name stem through one of two lookup tables, adds the state suffixes and binds
 * Bitmap's Source to that name through a converter. A type with no stem, or a DataContext that is
 * neither a source nor a destination, leaves the image empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using PRIRORA.GUIUtils.Images;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Events;

namespace PRIRORA.SetupMenu.Controls.Broadcast.EventManagement
{
    public partial class EventModuleIconView
    {
        /// <summary>
        /// Module currently subscribed to; null when detached. AttachToEventModule checks it so a
        /// module is never subscribed twice.
        /// </summary>
        private EventModule _eventModule;

        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register(
                nameof(Selected),
                typeof(bool),
                typeof(EventModuleIconView),
                new PropertyMetadata(false, OnSelectedChanged));

        /// <summary>
        /// Registered as a property-changed callback, so changing Selected through a binding or in
        /// code rebuilds the image at once.
        /// </summary>
        private static void OnSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) => ((EventModuleIconView) d).UpdateImage();

        public bool Selected
        {
            get { return (bool) GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        /// <summary>
        /// Like Selected, defaults to false and rebuilds the image on change; only source icons use
        /// it.
        /// </summary>
        public static readonly DependencyProperty ActiveProperty =
            DependencyProperty.Register(
                nameof(Active),
                typeof(bool),
                typeof(EventModuleIconView),
                new PropertyMetadata(false, OnActiveChanged));

        private static void OnActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            => ((EventModuleIconView) d).UpdateImage();

        public bool Active
        {
            get { return (bool) GetValue(ActiveProperty); }
            set { SetValue(ActiveProperty, value); }
        }

        public EventModuleIconView()
        {
            InitializeComponent();
        }

        #region Event Handlers

        private void AttachToEventModule()
        {
            // Subscribes only when no module is cached; otherwise the current module stays
            // subscribed and only the image is refreshed.
            if (DataContext is EventModule eventModule && _eventModule == null)
            {
                eventModule.SettingsChanged += EventModule_PropertyChanged;

                // TypeChanged is reached through the generic forms, so each typed form is checked
                // separately; a module of neither form gets only SettingsChanged.
                if (eventModule is EventModule<EventSourceType> eventSource)
                {
                    eventSource.TypeChanged += EventModule_PropertyChanged;
                }

                if (eventModule is EventModule<EventDestinationType> eventDestination)
                {
                    eventDestination.TypeChanged += EventModule_PropertyChanged;
                }

                _eventModule = eventModule;
            }
            // Runs whether or not a module was attached, so every load or DataContext change
            // refreshes the image, even when DataContext is null.
            UpdateImage();
        }

        private void DetachFromEventModule()
        {
            if (_eventModule != null)
            {
                _eventModule.SettingsChanged -= EventModule_PropertyChanged;

                // Removes the same handlers AttachToEventModule added, checking the same two
                // generic forms.
                if (_eventModule is EventModule<EventSourceType> eventSource)
                {
                    eventSource.TypeChanged -= EventModule_PropertyChanged;
                }

                if (_eventModule is EventModule<EventDestinationType> eventDestination)
                {
                    eventDestination.TypeChanged -= EventModule_PropertyChanged;
                }
                _eventModule = null;
            }
        }

#endregion

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detach first; otherwise the null check in AttachToEventModule would keep the
            // previous module's subscriptions.
            DetachFromEventModule();
            AttachToEventModule();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            AttachToEventModule();
        }

        private void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            DetachFromEventModule();
        }

        /// <summary>
        /// Settings changes and type changes both lead to a full rebuild, since either can change
        /// the file name.
        /// </summary>
        private void EventModule_PropertyChanged(object sender, EventArgs eventArgs)
        {
            UpdateImage();
        }

        /// <summary>
        /// Source stems. A source type missing from this table maps to an empty string through
        /// TryGetValueOrDefault, and UpdateImage treats that as no image.
        /// </summary>
        private readonly Dictionary<EventSourceType, string> SourceTypeNameMap = new Dictionary<EventSourceType, string>()
                                                                            {
                                                                                {EventSourceType.AutomationOutput, "Auto"},
                                                                                {EventSourceType.GpInput, "GPIO"},
                                                                                {EventSourceType.MidiInput, "Midi"},
                                                                                {EventSourceType.ConsoleFunction, "Function"},
                                                                                {EventSourceType.UserKey, "UserKey"},
                                                                                {EventSourceType.FaderOpen, "FaderOpen"},
                                                                                {EventSourceType.FaderClose, "FaderClose"},
                                                                                {EventSourceType.PathControls, "PathControl"},
                                                                                {EventSourceType.FaderFunction, "Fader"}
                                                                            };

        /// <summary>
        /// Destination stems. FaderFunction maps to the same "Fader" stem as the FaderFunction source type,
        /// so the two share icon files.
        /// </summary>
        private readonly Dictionary<EventDestinationType, string> DestinationTypeNameMap = new Dictionary<EventDestinationType, string>()
                                                                                      {
                                                                                          {EventDestinationType.AutomationInput, "Auto"},
                                                                                          {EventDestinationType.GpOutput, "GPIO"},
                                                                                          {EventDestinationType.MidiOutput, "Midi"},
                                                                                          {EventDestinationType.ConsoleFunction, "Function"},
                                                                                          {EventDestinationType.Afv, "AFV"},
                                                                                          {EventDestinationType.FaderFunction, "Fader"}
                                                                                      };

        /// <summary>
        /// Builds the icon file name from the type stem, then "_on" for active sources only, then
        /// "1" or "0" for selected, then ".png". For example, an active, selected GPIO source gives
        /// "GPIO_on1.png". An active, unselected FaderFunction destination gives "Fader0.png",
        /// because Active is ignored for destinations.
        /// </summary>
        private void UpdateImage()
        {
            var typeName = new StringBuilder();
            // DataContext selects the table: a source or a destination looks up its own Type, and
            // anything else leaves the stem empty.
            switch (DataContext)
            {
                case EventSource eventSource:
                    typeName.Append(SourceTypeNameMap.TryGetValueOrDefault(eventSource.Type, string.Empty));
                    break;
                case EventDestination eventDestination:
                    typeName.Append(DestinationTypeNameMap.TryGetValueOrDefault(eventDestination.Type, string.Empty));
                    break;
            }

            if (typeName.Length > 0)
            {
                // "_on" is added only when Active is true and DataContext is a source. For
                // example, an active, unselected MIDI source gives "Midi_on0.png", while the same
                // source inactive gives "Midi0.png".
                if (Active && (DataContext is EventSource))
                {
                    typeName.Append("_on");
                }
                typeName.Append(Selected ? "1" : "0");
                typeName.Append(".png");

                // The file name goes to BitmapImageConverter with the Events category, which
                // turns the name into an image. Setting a new binding replaces the one from the
                // previous update.
                var bindings = new Binding
                               {
                                   Source = typeName.ToString(),
                                   Converter = BitmapImageConverter.Instance,
                                   ConverterParameter = BitmapImageCache.ImageCategory.Events
                               };
                Bitmap.SetBinding(Image.SourceProperty, bindings);
            }
            else
            {
                // Clears the image when the stem is empty, for example for a destination type that
                // is not listed in DestinationTypeNameMap.
                Bitmap.Source = null;
            }
        }
    }
}
