/*
 * Connects assigner-panel functions to the application view controller. Two classes hold a stored
 * value and push it to the controller on refresh: an on/off restriction and a choice between two
 * screens. Each of them registers an assigner function, show-file storage and no grouping. They
 * use their stored value only after BuildPartition(true) turns level mode on, and push the default
 * otherwise. The three input-only classes check the incoming event type, call AttachEditor,
 * SearchOptions or LoadPartition, and trace an error for any other type.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes.ApplicationViewControllerArgs;
using PRIRORA.AssignerLib;
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.Utils;
using PRIRORA.GenericFunctionLib;

namespace ApplicationViewController
{
    /// <summary>
    /// Holds a stored on/off value that starts false and is reachable under three display names;
    /// the stored value reaches the controller only while level mode is on.
    /// </summary>
    class RestrictToOneChannelViewFunction : BoolGenericFunction
    {
        private readonly PRIRORA.ApplicationViewController.ApplicationViewController _applicationViewController;
        /// <summary>
        /// Set only by BuildPartition; while it is false, UpdateHardware ignores the stored value.
        /// </summary>
        private bool _levelMode;

        public RestrictToOneChannelViewFunction(string name, AssignerRegularity assignerRegularity, int id, int mapPosition, PRIRORA.ApplicationViewController.ApplicationViewController applicationViewController)
            : base(BoolValueEventArgs.False, false)
        {
            _applicationViewController = applicationViewController;
            SetFunctions(new SwitchGenericAssignerFunction(name, assignerRegularity, id, mapPosition, new[]{"RCV1","ResCV","Restrict CV"}, this), new ShowfileStorageGenericStorage(this,GenericStorageProjectItemType.Show), new NoGenericGrouping(this));
        }

        /// <summary>
        /// Pushes the effective value to the controller: the stored bool in level mode, otherwise
        /// false. Turning level mode off therefore clears the restriction without changing what is
        /// stored.
        /// </summary>
        protected override void UpdateHardware()
        {
            if (_levelMode)
            {
                _applicationViewController.RebuildGroup(CurrentBoolValue.BoolValue);
                return;
            }
            _applicationViewController.RebuildGroup(false);
        }

        /// <summary>
        /// Turns level mode on or off and enables or disables the assigner function to match. The
        /// cast requires the switch function passed to SetFunctions to be a
        /// DisableableAssignerFunction. The mode is set before RefreshHardware, so the refresh
        /// already sees the new mode.
        /// </summary>
        public void BuildPartition(bool val)
        {
            _levelMode = val;
            ((DisableableAssignerFunction)GenericAssignerFunction).SetValidity(val);
            RefreshHardware();
        }
    }





    /// <summary>
    /// Receives application view selections and hands them to AttachEditor. Unlike the setup and
    /// visibility functions, its output validity is Enabled rather than InternalOnly.
    /// </summary>
    class ApplicationViewSelectAssignerFunction : AssignerFunction
    {
        private readonly PRIRORA.ApplicationViewController.ApplicationViewController _applicationViewController;

        public ApplicationViewSelectAssignerFunction(string name, AssignerRegularity assignerRegularity, int id, int mapPosition, PRIRORA.ApplicationViewController.ApplicationViewController applicationViewController)
            : base(name, assignerRegularity, id, mapPosition, DisplayAs.ApplicationViewSelect, null ,InputValidity.Enabled, OutputValidity.Enabled, DisplayUnits.Quanta,  LedColourType.Green, true)
        {
            _applicationViewController = applicationViewController;
        }

        private static readonly SeverityTraceSource SourceTrace = new SeverityTraceSource("ApplicationViewSelectAssignerFunction");

        protected override void Input(ValueEventArgs e)
        {
            SourceTrace.TraceEvent(TraceEventType.Information, 0, "Application View Select received {0}", e);
            // Any other event type is logged as an error and dropped, so nothing reaches the
            // controller.
            var applicationViewSelectValueEventArgs = e as ApplicationViewSelectValueEventArgs;
            if (applicationViewSelectValueEventArgs != null)
            {
                _applicationViewController.AttachEditor(applicationViewSelectValueEventArgs);
            }
            else
            {
                SourceTrace.TraceEvent(TraceEventType.Error, 0, "Input Error, value received was {0}", e.ToDisplayString());
            }
        }

    }




    /// <summary>
    /// Receives setup values and forwards them to SearchOptions; other event types are only traced.
    /// </summary>
    class ApplicationViewSetupAssignerFunction : AssignerFunction
    {
        private readonly PRIRORA.ApplicationViewController.ApplicationViewController _applicationViewController;

        public ApplicationViewSetupAssignerFunction(string name, AssignerRegularity assignerRegularity, int id, int mapPosition, PRIRORA.ApplicationViewController.ApplicationViewController applicationViewController)
            : base(name, assignerRegularity, id, mapPosition, DisplayAs.ApplicationViewSetup, null, InputValidity.Enabled, OutputValidity.InternalOnly, DisplayUnits.Quanta, LedColourType.Green, true)
        {
            _applicationViewController = applicationViewController;
        }

        private static readonly SeverityTraceSource SourceTrace = new SeverityTraceSource("ApplicationViewSetupAssignerFunction");

        protected override void Input(ValueEventArgs e)
        {
            SourceTrace.TraceEvent(TraceEventType.Information, 0, "Application View setup received {0}", e);
            var applicationViewSetupValueEventArgs = e as ApplicationViewSetupValueEventArgs;
            if (applicationViewSetupValueEventArgs != null)
            {
                _applicationViewController.SearchOptions(applicationViewSetupValueEventArgs);
            }
            else
            {
                SourceTrace.TraceEvent(TraceEventType.Error, 0, "Input Error, value received was {0}", e.ToDisplayString());
            }
        }

    }





    /// <summary>
    /// Chooses between the application view and the user key screen, defaulting to the application
    /// view. It calls DisableQueue only when the effective screen differs from the last one sent.
    /// </summary>
    class UserKeyScreenSelectionFunction : EnumGenericFunction<ScreenID>
    {
        /// <summary>
        /// Last screen sent to the controller; it is null until the first refresh, so that refresh
        /// always sends.
        /// </summary>
        private ScreenID? _currentScreenID;
        private readonly PRIRORA.ApplicationViewController.ApplicationViewController _applicationViewController;
        private bool _levelMode;

        public UserKeyScreenSelectionFunction(string name, AssignerRegularity assignerRegularity, int id, int mapPosition, PRIRORA.ApplicationViewController.ApplicationViewController applicationViewController)
            : base(DefaultValue, Options, false)
        {
            _applicationViewController = applicationViewController;

            SetFunctions(new EnumGenericAssignerFunction<ScreenID>(name, assignerRegularity, id, mapPosition, new[]{"UKS","User Screen","User Key Screen Sel"}, this, DisplayAs.ApplicationViewToggle) 
                , new ShowfileStorageGenericStorage(this, GenericStorageProjectItemType.Show), new NoGenericGrouping(this));
        }
        /// <summary>
        /// These fields are static, so both are initialised before the constructor passes them to
        /// the base constructor.
        /// </summary>
        private static readonly ScreenID[] Options = { ScreenID.AppView, ScreenID.UserKeyScreen };

        private static readonly EnumValueEventArgs<ScreenID> DefaultValue = new EnumValueEventArgs<ScreenID>(ScreenID.AppView);

        protected override void UpdateHardware()
        {
            // Example: with level mode off and UserKeyScreen stored, AppView is sent. After
            // BuildPartition(true) the result becomes UserKeyScreen, which differs from the cached
            // AppView and is sent once.
            ScreenID screenID = _levelMode ? CurrentEnumValue.EnumValue : DefaultValue.EnumValue;
            // The controller is called on the first refresh, when nothing has been sent yet, and
            // whenever the screen it should show changes, through the stored value or the mode.
            if (screenID != _currentScreenID)
            {
                _currentScreenID = screenID;
                _applicationViewController.DisableQueue(screenID);
            }
        }

        /// <summary>
        /// Same pattern as the restriction function: set the mode, match the assigner function's
        /// validity, then refresh so the screen choice is worked out again.
        /// </summary>
        public void BuildPartition(bool val)
        {
            _levelMode = val;
            ((DisableableAssignerFunction)GenericAssignerFunction).SetValidity(val);
            RefreshHardware();
        }
    }





    /// <summary>
    /// Forwards visibility values to LoadPartition; other event types are traced as errors.
    /// </summary>
    class ApplicationViewVisibilityAssignerFunction : AssignerFunction
    {
        private readonly PRIRORA.ApplicationViewController.ApplicationViewController _applicationViewController;

        public ApplicationViewVisibilityAssignerFunction(string name, AssignerRegularity assignerRegularity, int id, int mapPosition, PRIRORA.ApplicationViewController.ApplicationViewController applicationViewController)
            : base(name, assignerRegularity, id, mapPosition, DisplayAs.ApplicationViewVisibility, null, InputValidity.Enabled, OutputValidity.InternalOnly, DisplayUnits.Quanta, LedColourType.Green, true)
        {
            _applicationViewController = applicationViewController;
        }

        private static readonly SeverityTraceSource SourceTrace = new SeverityTraceSource("ApplicationViewVisibilityAssignerFunction");

        protected override void Input(ValueEventArgs e)
        {
            SourceTrace.TraceEvent(TraceEventType.Information, 0, "Application View visibility received {0}", e);
            var applicationViewVisibilityValueEventArgs = e as ApplicationViewVisibilityValueEventArgs;
            if (applicationViewVisibilityValueEventArgs != null)
            {
                _applicationViewController.LoadPartition(applicationViewVisibilityValueEventArgs);
            }
            else
            {
                SourceTrace.TraceEvent(TraceEventType.Error, 0, "Input Error, value received was {0}", e.ToDisplayString());
            }
        }
    }


}
