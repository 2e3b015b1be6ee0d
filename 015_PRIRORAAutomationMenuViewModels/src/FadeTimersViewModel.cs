/*
 * Holds the scene and global crossfade filters for the fade timer panel and tracks which one is
 * active. It derives a group validity flag and an LED colour from the active filter's update mode
 * and the selected cue. The constructor makes the global filter active, and SetGlobalMode and
 * SetSceneMode switch between the filters. Changes to either filter's update mode, or to the cue
 * reported by SelectedCueReporter, raise GroupValid and GroupColour together. LoadInScope binds
 * both filters inside a scope extended by "CrossfadeTimer.".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.CueAutomation;

namespace PRIRORA.AutomationMenu.ViewModels
{
    public class FadeTimersViewModel : SelectablePanelViewModel, ILoadsInAssignerScope
    {
        #region Fields

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(typeof(FadeTimersViewModel).Name);

        private readonly LedSwitchAssignerControlViewModel m_selectedViewControl;

        private readonly AutomationCrossfadeFilterViewModel m_sceneCrossfadeFilter;
        private readonly AutomationCrossfadeFilterViewModel m_globalCrossfadeFilter;

        private AutomationCrossfadeFilterViewModel m_activeFilter;

        private IReportsCueListSelected m_selectedCueReporter;
        private IReportsAutomationModifiers m_automationModifierReporter;

        #endregion
        #region Constructors

        public FadeTimersViewModel()
        {
            // The same LED switch is exposed as Selected and registered under FaderTimesSelected.
            SelectableViewControls =
                new Dictionary<string, LedSwitchAssignerControlViewModel>
                {
                    {"FaderTimesSelected", m_selectedViewControl = new LedSwitchAssignerControlViewModel()}
                };

            AddChildren(
                m_sceneCrossfadeFilter = new AutomationCrossfadeFilterViewModel(),
                m_globalCrossfadeFilter = new AutomationCrossfadeFilterViewModel()
            );

            SceneCrossfadeFilter.PropertyChanged += OnSceneCrossfadeFilterPropertyChanged;
            GlobalCrossfadeFilter.PropertyChanged += OnGlobalCrossfadeFilterPropertyChanged;

            // GroupValid and GroupColour read ActiveFilter without a null check, so a filter must
            // be active before they are read.
            SetGlobalMode();
        }

        #endregion // Constructors
        #region Properties

        public LedSwitchAssignerControlViewModel Selected
        {
            get { return m_selectedViewControl; }
        }

        public AutomationCrossfadeFilterViewModel SceneCrossfadeFilter
        {
            get { return m_sceneCrossfadeFilter; }
        }

        public AutomationCrossfadeFilterViewModel GlobalCrossfadeFilter
        {
            get { return m_globalCrossfadeFilter; }
        }

        public AutomationCrossfadeFilterViewModel ActiveFilter
        {
            get { return m_activeFilter; }
            private set { m_activeFilter = value; }
        }


        /// <summary>
        /// Always mode is valid whatever the cue. GroupSync is valid only when a cue is selected
        /// and its group reports InGroup. Any other mode is invalid.
        /// </summary>
        public bool GroupValid
        {
            get
            {
                if (ActiveFilter.FilterUpdateMode == FilterUpdateMode.Always) return true;
                if (ActiveFilter.FilterUpdateMode == FilterUpdateMode.GroupSync)
                {
                    if (SelectedCueReporter?.SelectedCue != null)
                    {
                        return SelectedCueReporter.SelectedCue.GroupId.InGroup;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Always shows green. GroupSync shows off when no cue is selected, and otherwise the
        /// colour EditGroupLedColours holds for the cue's group id, so that id must be within the
        /// table. Other modes show off.
        /// </summary>
        public LedColourType GroupColour
        {
            get
            {
                if (ActiveFilter.FilterUpdateMode == FilterUpdateMode.Always)
                {
                    return LedColourType.Green;
                }
                if (ActiveFilter.FilterUpdateMode == FilterUpdateMode.GroupSync)
                {
                    if (SelectedCueReporter?.SelectedCue == null)
                    {
                        return LedColourType.Off;
                    }
                    return ColourConstants.EditGroupLedColours[SelectedCueReporter.SelectedCue.GroupId.GroupId];
                }
                return LedColourType.Off;
            }
        }

        /// <summary>
        /// Both properties depend on the same inputs, so they are raised together.
        /// </summary>
        private void NotifyGroupChanged()
        {
            OnPropertyChanged("GroupValid");
            OnPropertyChanged("GroupColour");
        }

        public IReportsCueListSelected SelectedCueReporter
        {
            get { return m_selectedCueReporter; }
            // Detaches from the previous reporter before storing the new one, so a replaced
            // reporter stops raising group changes here. Null is accepted and leaves nothing
            // attached.
            set
            {
                if (m_selectedCueReporter != null)
                {
                    m_selectedCueReporter.SelectedCueChanged -= OnSelectedCueChanged;
                }
                m_selectedCueReporter = value;
                if (m_selectedCueReporter != null)
                {
                    m_selectedCueReporter.SelectedCueChanged += OnSelectedCueChanged;
                }
                OnPropertyChanged("SelectedCueReporter");
            }
        }

        private void OnSelectedCueChanged(object sender, EventArgs e)
        {
            NotifyGroupChanged();
        }


        public IReportsAutomationModifiers AutomationModifierReporter
        {
            get { return m_automationModifierReporter; }
            // Only stored and announced; none of this reporter's events are observed.
            set
            {
                m_automationModifierReporter = value;
                OnPropertyChanged("AutomationModifierReporter");
            }
        }

        /// <summary>
        /// Only update mode changes affect the group properties. The notification is raised whether
        /// or not this filter is the active one.
        /// </summary>
        private void OnGlobalCrossfadeFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("FilterUpdateMode"))
            {
                NotifyGroupChanged();
            }
        }

        private void OnSceneCrossfadeFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("FilterUpdateMode"))
            {
                NotifyGroupChanged();
            }
        }

        #endregion // Properties
        #region Public Methods

        /// <summary>
        /// Switching filters can change the update mode in effect, so the group properties are
        /// re-raised along with ActiveFilter.
        /// </summary>
        public void SetGlobalMode()
        {
            ActiveFilter = GlobalCrossfadeFilter;
            OnPropertyChanged("ActiveFilter");
            NotifyGroupChanged();
        }

        public void SetSceneMode()
        {
            ActiveFilter = SceneCrossfadeFilter;
            OnPropertyChanged("ActiveFilter");
            NotifyGroupChanged();
        }

        /// <summary>
        /// Acts on the active filter only. A null name, or the row that is already expanded, is
        /// ignored.
        /// </summary>
        public void SetExpandedRow(string rowName)
        {
            if (rowName != null && !rowName.Equals(ActiveFilter.ExpandedRowName))
            {
                ActiveFilter.SetExpandedRow(rowName, false);
            }
        }

        #endregion // Public Methods -----

        #region ILoadsInAssignerScope

        /// <summary>
        /// The sub-scope is disposed when the block ends. Children load first, then the scene
        /// filter binds to SelectedCueCrossfadeFilter and the global filter to
        /// DefaultCrossfadeFilter within that scope.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            using (AssignerScope subScope = assignerScope.Extend("CrossfadeTimer."))
            {
                LoadAllScopedChildren(subScope);

                subScope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        {SceneCrossfadeFilter, "SelectedCueCrossfadeFilter"},
                        {GlobalCrossfadeFilter, "DefaultCrossfadeFilter"}
                    }
                );
            }
        }

        #endregion
    }
}
