/*
 * Groups the assigner-backed controls of a dynamic automation panel into three containers:
 * per-section automation mode selectors, DAW transport switches and mix pass controls. Each
 * container creates its controls in its constructor and registers them as children, so the control
 * instances exist before any loading happens. Loading starts at the panel's Load, which opens one
 * AssignerScope with hardware regularity and the "DynAuto." prefix and hands it to
 * LoadAllScopedChildren. The two containers defined here implement ILoadsInAssignerScope and bind
 * each control to a fixed name through BuildAssignerControls. The scope lives only for that using
 * block, so binding has to finish inside Load.
 */
using System.Collections.Generic;
using PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips.DynamicAutomation;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips.DynamicAutomation
{
    /// <summary>
    /// Holds eight enum-valued mode selectors, one per console section from input through fader;
    /// the read-only properties always return the instances created in the constructor.
    /// </summary>
    public class SectionAutomationModesViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly GenericEnumValueNameAssignerControlViewModel _inputAutoMode;
        private readonly GenericEnumValueNameAssignerControlViewModel _eqAutoMode;
        private readonly GenericEnumValueNameAssignerControlViewModel _delayAutoMode;
        private readonly GenericEnumValueNameAssignerControlViewModel _dynAutoMode;
        private readonly GenericEnumValueNameAssignerControlViewModel _auxAutoMode;
        private readonly GenericEnumValueNameAssignerControlViewModel _panAutoMode;
        private readonly GenericEnumValueNameAssignerControlViewModel _busAutoMode;
        private readonly GenericEnumValueNameAssignerControlViewModel _faderAutoMode;

        public GenericEnumValueNameAssignerControlViewModel InputAutoMode
        {
            get { return _inputAutoMode; }
        }

        public GenericEnumValueNameAssignerControlViewModel EqAutoMode
        {
            get { return _eqAutoMode; }
        }

        public GenericEnumValueNameAssignerControlViewModel DelayAutoMode
        {
            get { return _delayAutoMode; }
        }

        public GenericEnumValueNameAssignerControlViewModel DynAutoMode
        {
            get { return _dynAutoMode; }
        }

        public GenericEnumValueNameAssignerControlViewModel AuxAutoMode
        {
            get { return _auxAutoMode; }
        }

        public GenericEnumValueNameAssignerControlViewModel PanAutoMode
        {
            get { return _panAutoMode; }
        }

        public GenericEnumValueNameAssignerControlViewModel BusAutoMode
        {
            get { return _busAutoMode; }
        }

        public GenericEnumValueNameAssignerControlViewModel FaderAutoMode
        {
            get { return _faderAutoMode; }
        }

        /// <summary>
        /// Each field is assigned inside the argument list, so all eight are set before AddChildren
        /// runs, and being readonly they cannot be replaced later.
        /// </summary>
        public SectionAutomationModesViewModel()
        {
            AddChildren(
                _inputAutoMode = new GenericEnumValueNameAssignerControlViewModel(),
                _eqAutoMode = new GenericEnumValueNameAssignerControlViewModel(),
                _delayAutoMode = new GenericEnumValueNameAssignerControlViewModel(),
                _dynAutoMode = new GenericEnumValueNameAssignerControlViewModel(),
                _auxAutoMode = new GenericEnumValueNameAssignerControlViewModel(),
                _panAutoMode = new GenericEnumValueNameAssignerControlViewModel(),
                _busAutoMode = new GenericEnumValueNameAssignerControlViewModel(),
                _faderAutoMode = new GenericEnumValueNameAssignerControlViewModel()
                );
        }

        /// <summary>
        /// Binds each selector to its name in whatever scope the caller supplies; this class sets
        /// no prefix or regularity itself, so those come from the scope, such as the "DynAuto."
        /// scope opened by DynamicAutomationPanelViewModel.Load.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The names equal the property names; the keys are eight distinct instances, so the
            // initializer cannot hit a duplicate key, but listing one control twice would throw
            // ArgumentException before BuildAssignerControls is reached.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {_inputAutoMode, "InputAutoMode"},
                    {_eqAutoMode, "EqAutoMode"},
                    {_delayAutoMode, "DelayAutoMode"},
                    {_dynAutoMode, "DynAutoMode"},
                    {_auxAutoMode, "AuxAutoMode"},
                    {_panAutoMode, "PanAutoMode"},
                    {_busAutoMode, "BusAutoMode"},
                    {_faderAutoMode, "FaderAutoMode"},
                });
        }
    }

    /// <summary>
    /// Holds seven LED switches for transport actions (previous, next, nudge down and up, Rtz,
    /// stop, play), created and bound the same way as the section mode selectors.
    /// </summary>
    public class DawTransportControlViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly LedSwitchAssignerControlViewModel _prev;
        private readonly LedSwitchAssignerControlViewModel _next;
        private readonly LedSwitchAssignerControlViewModel _nudgeDown;
        private readonly LedSwitchAssignerControlViewModel _nudgeUp;
        private readonly LedSwitchAssignerControlViewModel _rtz;
        private readonly LedSwitchAssignerControlViewModel _stop;
        private readonly LedSwitchAssignerControlViewModel _play;

        public LedSwitchAssignerControlViewModel Prev
        {
            get { return _prev; }
        }

        public LedSwitchAssignerControlViewModel Next
        {
            get { return _next; }
        }

        public LedSwitchAssignerControlViewModel NudgeDown
        {
            get { return _nudgeDown; }
        }

        public LedSwitchAssignerControlViewModel NudgeUp
        {
            get { return _nudgeUp; }
        }

        public LedSwitchAssignerControlViewModel Rtz
        {
            get { return _rtz; }
        }

        public LedSwitchAssignerControlViewModel Stop
        {
            get { return _stop; }
        }

        public LedSwitchAssignerControlViewModel Play
        {
            get { return _play; }
        }

        public DawTransportControlViewModel()
        {
            AddChildren(
                _prev = new LedSwitchAssignerControlViewModel(),
                _next = new LedSwitchAssignerControlViewModel(),
                _nudgeDown = new LedSwitchAssignerControlViewModel(),
                _nudgeUp = new LedSwitchAssignerControlViewModel(),
                _rtz = new LedSwitchAssignerControlViewModel(),
                _stop = new LedSwitchAssignerControlViewModel(),
                _play = new LedSwitchAssignerControlViewModel()
                );
        }

        /// <summary>
        /// As with the mode selectors, each switch is bound under its property name and relies on
        /// the caller's scope for prefix and regularity.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    {_prev, "Prev"},
                    {_next, "Next"},
                    {_nudgeDown, "NudgeDown"},
                    {_nudgeUp, "NudgeUp"},
                    {_rtz, "Rtz"},
                    {_stop, "Stop"},
                    {_play, "Play"},
                });
        }
    }

    /// <summary>
    /// Top-level container for the panel; unlike its two child containers it does not implement
    /// ILoadsInAssignerScope and opens its own scope in Load instead.
    /// </summary>
    public class DynamicAutomationPanelViewModel : ContainerViewModel
    {
        private readonly MixPassControlsViewModel _mixPass;
        private readonly SectionAutomationModesViewModel _modes;
        private readonly DawTransportControlViewModel _transport;

        public MixPassControlsViewModel MixPass
        {
            get { return _mixPass; }
        }

        public SectionAutomationModesViewModel Modes
        {
            get { return _modes; }
        }

        public DawTransportControlViewModel Transport
        {
            get { return _transport; }
        }

        public DynamicAutomationPanelViewModel()
        {
            AddChildren(
                _mixPass = new MixPassControlsViewModel(),
                _modes = new SectionAutomationModesViewModel(),
                _transport = new DawTransportControlViewModel()
                );
        }

        /// <summary>
        /// base.Load runs first, then the scoped binding; a fresh scope is created on every call
        /// and disposed when the using block ends.
        /// </summary>
        public override void Load()
        {
            base.Load();
            // Regular and Index are fixed at 0, so unlike StripViewModel, whose scope takes
            // Regular from the strip number, nothing in this scope varies between panel instances.
            using (var dynAutoScope = new AssignerScope
                {
                    Regularity = AssignerRegularity.Hardware,
                    Regular = 0,
                    Index = 0,
                    NamePrefix = "DynAuto."
                })
            {
                // One scope object is passed for all scoped children, so they share the "DynAuto."
                // prefix and hardware regularity set above.
                LoadAllScopedChildren(dynAutoScope);
            }
        }
    }
}
