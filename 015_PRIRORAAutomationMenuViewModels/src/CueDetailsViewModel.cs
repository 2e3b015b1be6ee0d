/*
 * Builds the cue details area: a container holding one event list and seven selectable panels,
 * whose content is whichever panel most recently reported being selected. The constructor creates
 * the event list first so the input and output panels can be given it, adds every child, and hooks
 * each panel's DidBecomeSelected to the content swap. Load then reads configuration in a fast
 * assigner scope. Each selectable child loads its button settings under one key prefix, and the
 * event list display and the input/output panels load under a second prefix. ContentViewModel
 * stays null until a panel is selected or a caller sets it.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.CueAutomation;
using PRIRORA.ViewModel.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.AutomationMenu.ViewModels
{
    public class CueDetailsViewModel : ContainerViewModel
    {
        #region Constants

        /// <summary>
        /// Used by Load for the outer assigner scope, whose Regular value is derived from it
        /// through AssignerRegularityHelper.Min.
        /// </summary>
        public const AssignerRegularity Regularity = AssignerRegularity.Fast;

        #endregion //Constants

        #region Fields

        private IReportsCueListSelected cueSelectedReporter;
        private IUpdatesCueInformation cueInfoUpdater;
        /// <summary>
        /// The one event list instance: the input and output panels share it, and Load builds its
        /// display control.
        /// </summary>
        private EventListDisplayViewModel eventList;
        private AutoTransitionViewModel transition;
        private ControlsViewModel controls;
        private GroupViewModel group;
        private InputActionsViewModel inputs;
        private OutputActionsViewModel outputs;
        private SceneNotesViewModel notes;
        private TriggerTimeViewModel trigger;
        /// <summary>
        /// The panel currently shown; OnPanelBecameSelected writes it, and the public setter lets
        /// outside code replace it too.
        /// </summary>
        private UIFramework.ViewModel contentViewModel;

        #endregion //Fields

        #region Constructors

        public CueDetailsViewModel(
            IReportsCueListSelected cueSelectedReporter,
            IUpdatesCueInformation cueInfoUpdater,
            IUpdatesCueTriggerTime cueTriggerUpdater,
            IUpdatesCueAutoTransition cueTransitionUpdater)
        {
            // Only these two collaborators are kept; the trigger and transition updaters are
            // handed straight to the panels that use them and not stored here.
            CueSelectedReporter = cueSelectedReporter;
            CueInformationUpdater = cueInfoUpdater;
            
            //Add EventList
            AddChildren(EventList = new EventListDisplayViewModel("_AUTO_ELVDM"));

            //Create selection viewmodels
            var selectionViewModels = new SelectablePanelViewModel[]
            {
                #region AutomationDetailsButtons

                Transition = new AutoTransitionViewModel(cueSelectedReporter, cueTransitionUpdater), //A
                Controls = new ControlsViewModel(), //B
                Group = new GroupViewModel(cueSelectedReporter, cueInfoUpdater), //C
                Inputs = new InputActionsViewModel(EventList), //D
                Outputs = new OutputActionsViewModel(EventList), //E
                Notes = new SceneNotesViewModel(cueSelectedReporter, cueInfoUpdater), //F
                Trigger = new TriggerTimeViewModel(cueSelectedReporter, cueTriggerUpdater), //G

                #endregion //AutomationDetailsButtons
            };

            //Add selection viewmodels
            AddChildren(selectionViewModels.AsEnumerable());

            //Assign action to become selected
            foreach (var vm in selectionViewModels)
            {
                // Every panel in the array shares this handler, so selecting any one of them
                // replaces ContentViewModel with that panel.
                vm.DidBecomeSelected += OnPanelBecameSelected;
            }
        }

        #endregion //Constructors

        public IReportsCueListSelected CueSelectedReporter
        {
            get { return cueSelectedReporter; }
            private set { cueSelectedReporter = value; }
        }

        public IUpdatesCueInformation CueInformationUpdater
        {
            get { return cueInfoUpdater; }
            private set { cueInfoUpdater = value; }
        }


        public EventListDisplayViewModel EventList
        {
            get { return eventList; }
            private set { eventList = value; }
        }

        public AutoTransitionViewModel Transition
        {
            get { return transition; }
            private set { transition = value; }
        }

        public ControlsViewModel Controls
        {
            get { return controls; }
            private set { controls = value; }
        }

        public GroupViewModel Group
        {
            get { return group; }
            private set { group = value; }
        }

        public InputActionsViewModel Inputs
        {
            get { return inputs; }
            private set { inputs = value; }
        }

        public OutputActionsViewModel Outputs
        {
            get { return outputs; }
            private set { outputs = value; }
        }

        public SceneNotesViewModel Notes
        {
            get { return notes; }
            private set { notes = value; }
        }

        public TriggerTimeViewModel Trigger
        {
            get { return trigger; }
            private set { trigger = value; }
        }

        public UIFramework.ViewModel ContentViewModel
        {
            get => contentViewModel;
            set
            {
                // Both sides are cast to object so the test is reference identity; assigning the
                // panel already shown raises no PropertyChanged.
                if ((object)value != (object)contentViewModel)
                {
                    contentViewModel = value;
                    OnPropertyChanged(nameof(ContentViewModel));
                }
            }
        }


        public override void Load()
        {
            // The base load runs before any configuration is read.
            base.Load();
            
            // Both nested scopes are created from this one, so they inherit its regularity
            // settings and are disposed before it.
            using (var scope = new AssignerScope { Regularity = Regularity, Regular = AssignerRegularityHelper.Min(Regularity) })
            {
                #region Read Buttons From Config File

                // Keys read by the panels are looked up under the "AutomationDetailsButtons."
                // prefix.
                using (var buttonScope = scope.Extend("AutomationDetailsButtons."))
                {
                    // Only children that are SelectablePanelViewModel instances are visited, each
                    // in the order it was added.
                    foreach (var selection in this.Children.OfType<SelectablePanelViewModel>())
                    {
                        //Read configuration for this button
                        selection.LoadSelectionComponents(buttonScope);
                    }
                }

                #endregion //Read Buttons From Config File


                #region Read Actions List Controls From Config File

                // A second prefix, "AutomationDetailsActionsControls.", scopes the event list
                // display control and the input and output panels.
                using (var actionsControlsScope = scope.Extend("AutomationDetailsActionsControls."))
                {
                    //Build the EventList display
                    actionsControlsScope.BuildAssignerControl(this.EventList, "EventListDisplay");

                    //Load Input/Output viewmodels
                    actionsControlsScope.Load(this.Inputs, this.Outputs);
                }

                #endregion //Read Actions List Controls From Config File
            }
        }

        #region Class Methods

        /// <summary>
        /// The sender is cast without a check; only the panels hooked in the constructor raise this
        /// event, so it is always one of them.
        /// </summary>
        private void OnPanelBecameSelected(object sender, EventArgs e)
        {
            this.ContentViewModel = (SelectablePanelViewModel)sender;
        }

        #endregion //Class Methods
    }
}
