/*
 * Turns prepare and display events from an assigned control into bindable state: legends, input
 * and output validity, colours, display mode, units and whether the equivalent control is touched.
 * The two base handler overrides either pass each event to InvalidateState tagged with an
 * invalidation id, or apply it straight away through UpdateUI, depending on
 * UsePrepareAndDisplayStateInvalidation. Every prepare bumps the id and displays reuse the current
 * one, so ApplyStateOnDispatcherThread drops any state whose id has been overtaken. Subclasses
 * react to the two kinds of event through HandlePrepare and HandleDisplay, and to single property
 * changes through the virtual On...Changed hooks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Options;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using ProcessUtil = PRIRORA.UtilsLib.ProcessUtil;

namespace PRIRORA.UIFramework.Assigner
{
    public abstract class AssignerControlViewModel : AssignerControlBuilderViewModel
    {
        /// <summary>
        /// Shared by every instance. It must be set through SetSurfaceIdProvider before any
        /// instance is built while the surface-id option is on, or the constructor's assert fails.
        /// </summary>
        private static IProvidesSurfaceId s_surfaceIdProvider;

        private string[] _functionLegends;
        /// <summary>
        /// Starts empty rather than null, so bindings see "" until the first prepare arrives.
        /// </summary>
        private string _functionLegend = string.Empty;
        private string _longFunctionLegend = string.Empty;
        private LedColourType _baseColour;
        private InputValidity _inputValid = InputValidity.Valid;
        private OutputValidity _outputValid = OutputValidity.Valid;
        private LedColourType _mainColour;
        private DisplayAs _displayAs;
        private DisplayUnits _displayUnits = DisplayUnits.NoUnits;
        /// <summary>
        /// Raised by each prepare and checked in ApplyStateOnDispatcherThread, so only states from
        /// the latest prepare cycle are applied.
        /// </summary>
        private int _invalidationId;
        private bool _equivalentControlIsTouched;
        /// <summary>
        /// Stays null until a provider reports an id, and while it is null the touched flag is
        /// always false.
        /// </summary>
        private SurfaceId? _equivalentControlSurfaceId;
        private IViewModelUpdateParams _updateParams;

        public event EventHandler InputValidityChanged;
        public event EventHandler OutputValidityChanged;
        public event EventHandler DisplayAsChanged;
        public event EventHandler DisplayUnitsChanged;
        public event EventHandler MainColourChanged;
        public event EventHandler EquivalentControlIsTouchedChanged;

        /// <summary>
        /// Subscribes to surface id changes and reads the current id at once by calling the handler
        /// with null arguments. This is skipped in the designer or when the option is off.
        /// </summary>
        protected AssignerControlViewModel()
        {
            if (Options.Options.AssignerControlViewModelsHaveSurfaceIds &&
                !ProcessUtil.IsInDesignMode)
            {
                PriroraAssert.Assert(s_surfaceIdProvider != null, "No surface ID provider");
                s_surfaceIdProvider.SurfaceIdChanged += OnSurfaceIdChanged;
                OnSurfaceIdChanged(null, null);
            }
        }

        public static void SetSurfaceIdProvider(IProvidesSurfaceId surfaceIdProvider)
        {
            s_surfaceIdProvider = surfaceIdProvider;
        }

        /// <summary>
        /// Subclasses return false to bypass the id-tagged invalidation and apply every event
        /// directly through UpdateUI.
        /// </summary>
        protected virtual bool UsePrepareAndDisplayStateInvalidation => true;

        /// <summary>
        /// This is null when no control is assigned.
        /// </summary>
        public ControlId ControlId => ((AssignableControl)EventAssignerControl)?.Id;

        /// <summary>
        /// Holds the colour from the last prepare without raising events. MainColour starts from
        /// the same value but has a protected setter, so subclasses can change it while keeping the
        /// base colour.
        /// </summary>
        protected LedColourType BaseColour => _baseColour;

        public string FunctionLegend
        {
            get => _functionLegend;
            private set
            {
                if (value == _functionLegend)
                {
                    return;
                }

                _functionLegend = value;
                OnPropertyChanged(nameof(FunctionLegend));
            }
        }

        public string LongFunctionLegend
        {
            get => _longFunctionLegend;
            private set
            {
                if (value == _longFunctionLegend)
                {
                    return;
                }

                _longFunctionLegend = value;
                OnPropertyChanged(nameof(LongFunctionLegend));
            }
        }

        public string[] FunctionLegends
        {
            get => _functionLegends;
            private set
            {
                // The arrays are compared by reference, so a new array with the same contents
                // still raises the notification.
                if (value == _functionLegends)
                {
                    return;
                }

                _functionLegends = value;
                OnPropertyChanged(nameof(FunctionLegends));
            }
        }

        public InputValidity InputValid
        {
            get => _inputValid;
            private set
            {
                if (value == _inputValid)
                {
                    return;
                }

                _inputValid = value;
                OnPropertyChanged(nameof(InputValid));
                OnInputValidityChanged();
            }
        }

        public OutputValidity OutputValid
        {
            get => _outputValid;
            private set
            {
                if (value == _outputValid)
                {
                    return;
                }

                _outputValid = value;
                OnPropertyChanged(nameof(OutputValid));
                OnOutputValidityChanged();
            }
        }

        public DisplayAs DisplayAs
        {
            get => _displayAs;
            private set
            {
                if (value == _displayAs)
                {
                    return;
                }

                _displayAs = value;
                OnPropertyChanged(nameof(DisplayAs));
                OnDisplayAsChanged();
            }
        }

        public DisplayUnits DisplayUnits
        {
            get => _displayUnits;
            private set
            {
                if (value == _displayUnits)
                {
                    return;
                }

                _displayUnits = value;
                OnPropertyChanged(nameof(DisplayUnits));
                OnDisplayUnitsChanged();
            }
        }

        public LedColourType MainColour
        {
            get => _mainColour;
            protected set
            {
                if (value == _mainColour)
                {
                    return;
                }

                _mainColour = value;
                OnPropertyChanged(nameof(MainColour));
                OnMainColourChanged();
            }
        }

        public bool EquivalentControlIsTouched
        {
            get => _equivalentControlIsTouched;
            set
            {
                if (_equivalentControlIsTouched != value)
                {
                    _equivalentControlIsTouched = value;
                    OnPropertyChanged(nameof(EquivalentControlIsTouched));
                    OnEquivalentControlIsTouchedChanged();
                }
            }
        }

        /// <summary>
        /// Only read to pick low-priority dispatcher updates for prepares. When it is null, normal
        /// priority is used.
        /// </summary>
        public IViewModelUpdateParams PrepareDisplayUpdateParams
        {
            get => _updateParams;
            set => _updateParams = value;
        }

        protected override void AssignerControl_PrepareChanged(object sender, PrepareEventArgs e)
        {
            if (UsePrepareAndDisplayStateInvalidation)
            {
                // Incrementing here starts a new cycle. If a prepare sets the id to 5 and a
                // display is queued with 5, a later prepare makes it 6, and both earlier states
                // are then discarded on arrival.
                InvalidateState(e, ++_invalidationId, PrepareDisplayUpdateParams?.UseLowPriorityDispatcherUpdates() ?? false);
            }
            else
            {
                UpdateUI(() => ApplyPrepareArgs(e));
            }
        }

        protected override void AssignerControl_DisplayChanged(object sender, ValueEventArgs e)
        {
            if (UsePrepareAndDisplayStateInvalidation)
            {
                // Displays are not counted as a new cycle. They share the id of the prepare they
                // follow, so they are dropped with it once a newer prepare comes in.
                InvalidateState(e, _invalidationId);
            }
            else
            {
                UpdateUI(() => ApplyDisplayArgs(e));
            }
        }

        protected sealed override void ApplyStateOnDispatcherThread(Type stateType, int id, object state)
        {
            // A stale state belongs to a prepare that has since been replaced, so applying it
            // would overwrite newer values.
            if (id != _invalidationId)
            {
                return;
            }

            if (state is ValueEventArgs valueArgs)
            {
                ApplyDisplayArgs(valueArgs);
                return;
            }

            if (state is PrepareEventArgs prepareArgs)
            {
                ApplyPrepareArgs(prepareArgs);
            }
        }

        /// <summary>
        /// The base state is updated before HandlePrepare runs, so overrides see the new legends,
        /// validity and colours.
        /// </summary>
        protected virtual void ApplyPrepareArgs(PrepareEventArgs prepareEventArgs)
        {
            OnPrepareChanged(prepareEventArgs);
            HandlePrepare(prepareEventArgs);
        }

        protected virtual void ApplyDisplayArgs(ValueEventArgs valueEventArgs)
        {
            HandleDisplay(valueEventArgs);
        }

        private void OnSurfaceIdChanged(object sender, EventArgs e)
        {
            // The static field is read into a local once, so the null check and the call use the
            // same provider.
            var surfaceIdProvider = s_surfaceIdProvider;
            if (surfaceIdProvider != null)
            {
                _equivalentControlSurfaceId = surfaceIdProvider.GetSurfaceId();
            }
        }

        private void OnPrepareChanged(PrepareEventArgs prepareEventArgs)
        {
            // The first legend is the short legend and LongestLegend() gives the long one. A null
            // or empty legend array clears both to "", while FunctionLegends still takes the array
            // as given, including null.
            if (prepareEventArgs.Legends != null && prepareEventArgs.Legends.Length > 0)
            {
                FunctionLegend = prepareEventArgs.Legends[0];
                LongFunctionLegend = prepareEventArgs.LongestLegend();
            }
            else
            {
                FunctionLegend = "";
                LongFunctionLegend = "";
            }

            FunctionLegends = prepareEventArgs.Legends;
            InputValid = prepareEventArgs.InputValid;
            OutputValid = prepareEventArgs.OutputValid;
#pragma warning disable PRIRORA004 // Make sure we do a copy of the colours, and not a reference
            _baseColour = prepareEventArgs.BaseColour;
            MainColour = prepareEventArgs.BaseColour;
#pragma warning restore PRIRORA004 // Make sure we do a copy of the colours, and not a reference
            // When the display mode changes, the units are reset first. Listeners handling
            // DisplayAsChanged then see NoUnits instead of units left over from the old mode, and
            // the new units follow straight after.
            if (prepareEventArgs.DisplayAs != DisplayAs)
            {
                DisplayUnits = DisplayUnits.NoUnits;
            }

            DisplayAs = prepareEventArgs.DisplayAs;
            DisplayUnits = prepareEventArgs.DisplayUnits;

            UpdateIsEquivalentControlTouched(prepareEventArgs.TouchedBy);
        }

        /// <summary>
        /// A null set counts as not touched. Otherwise the control is touched only when a surface
        /// id is known and its short value is in the set.
        /// </summary>
        private void UpdateIsEquivalentControlTouched(HashSet<short> touchedBy)
        {
            if (touchedBy == null)
            {
                EquivalentControlIsTouched = false;
                return;
            }

            EquivalentControlIsTouched =
                _equivalentControlSurfaceId.HasValue && touchedBy.Contains((short)_equivalentControlSurfaceId.Value);
        }

        /// <summary>
        /// These send touch events to the assigned control, and do nothing when none is assigned.
        /// </summary>
        public void SendTouchOn()
        {
            SendTouchArgs(TouchValueEventArgs.TouchOn);
        }

        public void SendTouchOff()
        {
            SendTouchArgs(TouchValueEventArgs.TouchOff);
        }

        protected virtual void SendTouchArgs(TouchValueEventArgs touchArgs)
        {
            ((AssignableControl)EventAssignerControl)?.Send(touchArgs);
        }

        /// <summary>
        /// Empty hooks for subclasses, called after the shared state has been applied.
        /// </summary>
        protected virtual void HandlePrepare(PrepareEventArgs prepareEventArgs)
        {
        }

        protected virtual void HandleDisplay(ValueEventArgs valueEventArgs)
        {
        }

        protected virtual void OnInputValidityChanged()
        {
            InputValidityChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnOutputValidityChanged()
        {
            OutputValidityChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnDisplayAsChanged()
        {
            DisplayAsChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnDisplayUnitsChanged()
        {
            DisplayUnitsChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnMainColourChanged()
        {
            MainColourChanged?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnEquivalentControlIsTouchedChanged()
        {
            EquivalentControlIsTouchedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Handlers are cleared so subscribers are not kept alive by this object. The
                // static provider's subscription is removed so the provider does not keep this
                // instance reachable.
                if (disposing)
                {
                    InputValidityChanged = null;
                    OutputValidityChanged = null;
                    DisplayAsChanged = null;
                    MainColourChanged = null;
                    EquivalentControlIsTouchedChanged = null;
                    if (s_surfaceIdProvider != null)
                    {
                        s_surfaceIdProvider.SurfaceIdChanged -= OnSurfaceIdChanged;
                    }
                }
            }
            finally
            {
                // Runs in finally so the base always disposes, even if detaching throws.
                base.Dispose(disposing);
            }
        }

        public override string ToString()
        {
            // This gives text such as "TypeName (id)". The brackets are empty when no control is
            // assigned.
            return new StringBuilder().Append(GetType()).Append(" (").Append(ControlId).Append(")").ToString();
        }
    }
}
