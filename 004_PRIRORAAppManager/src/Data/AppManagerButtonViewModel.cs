/*
 * Holds the view-side state of one application's button: a launch switch, a loading bar and an
 * enum control carrying the application's progress status. The constructor creates the three
 * children, sets State to InvalidStatus and subscribes to the status control's value changes. From
 * then on, each change copies the control's value into State, which traces it and raises
 * PropertyChanged. Load loads the children in a local assigner scope and binds each control to the
 * prefix plus LaunchButton, LoadingBar or State.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.SystemStartSequencerService;

namespace PRIRORA.AppManager.Data
{
    public class AppManagerButtonViewModel : ContainerViewModel
    {
        readonly string appNameCtrl;
        ProgressStatus state;
        readonly LedSwitchAssignerControlViewModel appLauncher;
        readonly RealAssignerControlViewModel appLoading;
        readonly EnumAssignerControlViewModel<ProgressStatus> appState;
        readonly string appNameView;

        public AppManagerButtonViewModel(string appNameCtrl, string appNameView)
        {
            this.appNameCtrl = appNameCtrl;
            this.appNameView = appNameView;
            AddChildren(
                appLauncher = new LedSwitchAssignerControlViewModel(),
                appLoading = new RealAssignerControlViewModel(),
                appState = new EnumAssignerControlViewModel<ProgressStatus>()
                );
            // State is set before the handler is attached, so this starting value comes from the
            // constructor, not from the control.
            State = ProgressStatus.InvalidStatus;
            AppState.ValueChanged += OnAppStateChanged;
        }
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AppManagerButtonViewModel", SourceLevels.Information);

        #region ViewModel Properties
        public LedSwitchAssignerControlViewModel AppLauncher
        {
            get { return appLauncher; }
        }

        public RealAssignerControlViewModel AppLoading
        {
            get { return appLoading; }
        }

        public EnumAssignerControlViewModel<ProgressStatus> AppState
        {
            get { return appState; }
        }

        public string AppNameView
        {
            get { return appNameView; }
        }

        public ProgressStatus State
        {
            get => state;
            private set
            {
                // An equal value returns early, so a repeated status produces neither a trace nor
                // a PropertyChanged.
                if (state == value)
                    return;

                state = value;
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "State of " + appNameCtrl + " changed to " + state);
                OnPropertyChanged(nameof(State));
            }
        }

        #endregion

        /// <summary>
        /// Mirrors the status control into State, and the setter drops duplicates.
        /// </summary>
        void OnAppStateChanged(object sender, EventArgs e)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, $"StateChanged in {nameof(AppManagerButtonViewModel)} triggered, app state showing as {AppState.Value}");
            State = AppState.Value;
        }

        public override void Load()
        {
            base.Load();

            using (var scope = new AssignerScope { Regularity = NetworkTypes.AssignerRegularity.Local, Regular = 0, Index = 0 })
            {
                LoadAllScopedChildren(scope);
                // With the prefix Editor, the names are EditorLaunchButton, EditorLoadingBar and
                // EditorState.
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { AppLauncher, appNameCtrl + @"LaunchButton" },
                    { AppLoading, appNameCtrl + @"LoadingBar" },
                    { AppState, appNameCtrl + @"State" }
                });
            }
        }
    }
}
