using System;
using PRIRORA.NetworkTypes.Events;

namespace PRIRORA.ViewModel.Events
{
    /// <summary>
    /// Viewmodel for GPI Event Destination Settings
    /// </summary>
    public class GpiEventDestinationSettings 
        : EventDestinationSettings, 
        IGpiEventModuleSettings<GpiOutputAction>, 
        IGpiEventModuleSettings,
        IRoutableEventModuleSettings
    {
        /// <summary>
        /// Constructor left empty; Action and Inverted start at their type defaults until
        /// UpdateFromEventArgs supplies values.
        /// </summary>
        public GpiEventDestinationSettings()
        {
        }

        private Routing.SingleSubjectRoutingViewModel _routing;

        /// <summary>
        /// Gets or sets the routing.
        /// </summary>
        /// <value>
        /// The routing.
        /// </value>
        public Routing.SingleSubjectRoutingViewModel Routing
        {
            get => _routing;
            set
            {
                // Stores the reference even when null. A non-null routing view model is then given
                // this module's event and module routing ids, so it always addresses this
                // destination.
                _routing = value;
                _routing?.SetRoutingProperties(NetworkTypes.AssignerRegularity.SameRegularity,
                    EventRoutingId,
                    ModuleRoutingId);

            }
        }

        private PRIRORA.Routing.ViewModels.RoutedDomainsQueryViewModel _routedDomainsQueryViewModel;

        /// <summary>
        /// Gets or sets the view model used to perform the routing query.
        /// </summary>
        /// <value>
        /// The view model used to perform the routing query.
        /// </value>
        public PRIRORA.Routing.ViewModels.RoutedDomainsQueryViewModel RoutedDomainsQueryViewModel
        {
            get => _routedDomainsQueryViewModel;
            set
            {
                ((IRoutableEventModuleSettings)this).StopQuery();
                // The old query is stopped before the field is replaced, so two queries never run
                // for one destination. Assigning null only stops the current query.
                _routedDomainsQueryViewModel = value;
                ((IRoutableEventModuleSettings)this).StartQuery();
            }
        }

        void IRoutableEventModuleSettings.StartQuery()
        {
            // Queries the routes that reach this destination's event input. It does nothing while
            // no query view model is assigned.
            _routedDomainsQueryViewModel?.Run(new PRIRORA.Routing.Remote.SubjectCollection(
              new[] { new PRIRORA.Routing.Remote.RoutingSubject(
            NetworkTypes.AssignerRegularity.SameRegularity,  // same regularity for the event and the routing subjects
            EventRoutingId,  // the destination connects to the specified event
            ModuleRoutingId, // on the specified module
            new NetworkTypes.RoutingAssignerArgs.IoRoutingPoint
            {
                RoutingPoint = NetworkTypes.RoutingAssignerArgs.RoutingPoint.EventInput,
                IoStyle = NetworkTypes.RoutingAssignerArgs.IoStyle.Output
            })},
            NetworkTypes.RoutingAssignerArgs.IoStyle.Output, // looking for Event Output style via the assigner regularity block
            PRIRORA.Routing.Remote.SubjectStyle.SubjectIsDomain,
            0,
            false,
            PRIRORA.Routing.Remote.Querying.GroupingMode.ConnectedGroupingMode // all connected routes in one response
            ));
        }

        void IRoutableEventModuleSettings.StopQuery()
        {
            _routedDomainsQueryViewModel?.Stop();
        }

        private GpiOutputAction _action;

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        public GpiOutputAction Action
        {
            get => _action;
            set
            {
                // Raises a change notification only on a real change, so repeated loads of the
                // same value cause no UI churn.
                if (value != _action)
                {
                    _action = value;
                    OnPropertyChanged(nameof(Action));
                }
            }
        }

        private bool _inverted;

        /// <summary>
        /// Gets or sets a value indicating whether the GPI signal is inverted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if inverted; otherwise, <c>false</c>.
        /// </value>
        public bool Inverted
        {
            get => _inverted;
            set
            {
                if (value != _inverted)
                {
                    _inverted = value;
                    OnPropertyChanged(nameof(Inverted));
                }
            }
        }

        /// <summary>
        /// Determines whether the incoming settings is compatible with this settings object's type.
        /// </summary>
        /// <param name="eventArgs">The EventModuleSettingsValueEventArgs provided by the incoming settings object.</param>
        /// <returns></returns>
        public override bool IsCompatibleWithEventArgs(EventModuleSettingsValueEventArgs eventArgs) 
            => eventArgs is GpiEventDestinationSettingsValueEventArgs;

        /// <summary>
        /// Updates all the appropriate settings properties from the incoming settings object.
        /// </summary>
        /// <param name="eventArgs">The EventModuleSettingsValueEventArgs provided by the incoming settings object.</param>
        public override void UpdateFromEventArgs(EventModuleSettingsValueEventArgs eventArgs)
        {
            base.UpdateFromEventArgs(eventArgs);
            if (eventArgs is GpiEventDestinationSettingsValueEventArgs dest)
            {
                // Action and Inverted are only copied when the incoming arguments are GPI
                // arguments; anything else updates just the base settings.
                Action = dest.Action;
                Inverted = dest.Inverted;
            }
        }

        /// <summary>
        /// Sends a settings object with the an updated value after the GPI action selector changes.
        /// </summary>
        /// <param name="newAction">The new GPI action selection.</param>
        public void SendNewSettingsFromNewAction(GpiOutputAction newAction)
        {
            // Builds the settings from the current state with only the action replaced. The Action
            // property itself is left unchanged here. If no committer is set, nothing is sent.
            var newSettings = new GpiEventDestinationSettingsValueEventArgs(
                EventRoutingId, ModuleRoutingId, IsEnabled, State, newAction, Inverted);
            m_settingsCommitter?.CommitEventModuleSettings(newSettings);
        }

        /// <summary>
        /// Sends a settings object with the an updated value after the invert option changes in the options popup.
        /// </summary>
        /// <param name="newInverted">The new inversion state.</param>
        public void SendNewSettingsFromOptions(bool newInverted)
        {
            var newSettings = new GpiEventDestinationSettingsValueEventArgs(
                EventRoutingId, ModuleRoutingId, IsEnabled, State, Action, newInverted);
            m_settingsCommitter?.CommitEventModuleSettings(newSettings);
        }

        /// <summary>
        /// Sends the new settings after the event module disabled property changes.
        /// </summary>
        public override void SendNewSettingsAfterDisabledChanged(bool eventModuleDisabled)
        {
            var newSettings = new GpiEventDestinationSettingsValueEventArgs(
                EventRoutingId, ModuleRoutingId, !eventModuleDisabled, State, Action, Inverted);
            m_settingsCommitter?.CommitEventModuleSettings(newSettings);
        }
    }
}
