/*
 * Builds the stereo monitoring page from nine LED switch controls covering left inversion, a mono
 * state, mono source and destination choices, and left/right reversal. The constructor creates
 * every switch and registers it as a child. LoadInScope then binds each switch to a string key
 * identical to its property name, in one BuildAssignerControls call. Unlike the stereo ident
 * generator page, LoadInScope here does not call LoadAllScopedChildren before binding. EffectType
 * reports StereoMonitoring as the rack type.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels.Tools
{
    /// <summary>
    /// Stereo Monitoring View.
    /// </summary>
    public class StereoMonitoringViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The type of effect this is
        /// </summary>
        public EffectsRackType EffectType => EffectsRackType.StereoMonitoring;

        /// <summary>
        /// Each switch has a private setter, so it is set only once, in the constructor, and
        /// callers read the same instance for the life of the page.
        /// </summary>
        private LedSwitchAssignerControlViewModel invertLeft;
        public LedSwitchAssignerControlViewModel InvertLeft { get => invertLeft; private set => invertLeft = value; }

        private LedSwitchAssignerControlViewModel monoState;
        public LedSwitchAssignerControlViewModel MonoState { get => monoState; private set => monoState = value; }

        private LedSwitchAssignerControlViewModel monoFromLeft;
        public LedSwitchAssignerControlViewModel MonoFromLeft { get => monoFromLeft; private set => monoFromLeft = value; }

        private LedSwitchAssignerControlViewModel monoFromRight;
        public LedSwitchAssignerControlViewModel MonoFromRight { get => monoFromRight; private set => monoFromRight = value; }

        private LedSwitchAssignerControlViewModel monoFromLeftAndRight;
        public LedSwitchAssignerControlViewModel MonoFromLeftAndRight { get => monoFromLeftAndRight; private set => monoFromLeftAndRight = value; }

        private LedSwitchAssignerControlViewModel monoToLeft;
        public LedSwitchAssignerControlViewModel MonoToLeft { get => monoToLeft; private set => monoToLeft = value; }

        private LedSwitchAssignerControlViewModel monoToRight;
        public LedSwitchAssignerControlViewModel MonoToRight { get => monoToRight; private set => monoToRight = value; }

        private LedSwitchAssignerControlViewModel monoToLeftAndRight;
        public LedSwitchAssignerControlViewModel MonoToLeftAndRight { get => monoToLeftAndRight; private set => monoToLeftAndRight = value; }

        private LedSwitchAssignerControlViewModel leftRightReverse;
        public LedSwitchAssignerControlViewModel LeftRightReverse { get => leftRightReverse; private set => leftRightReverse = value; }

        public StereoMonitoringViewModel()
        {
            // The switches are assigned and registered in a single call. The order of this list
            // matches the order of the keys in LoadInScope, which keeps the two lists easy to
            // check against each other.
            AddChildren(
            InvertLeft = new LedSwitchAssignerControlViewModel(),
            MonoState = new LedSwitchAssignerControlViewModel(),
            MonoFromLeft = new LedSwitchAssignerControlViewModel(),
            MonoFromRight = new LedSwitchAssignerControlViewModel(),
            MonoFromLeftAndRight = new LedSwitchAssignerControlViewModel(),
            MonoToLeft = new LedSwitchAssignerControlViewModel(),
            MonoToRight = new LedSwitchAssignerControlViewModel(),
            MonoToLeftAndRight = new LedSwitchAssignerControlViewModel(),
            LeftRightReverse = new LedSwitchAssignerControlViewModel()
            );
        }

        /// <summary>
        /// Not virtual, and takes no action on children beyond the nine bindings below. Any control
        /// added to the constructor also needs a key here, or it stays unbound.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each key is the property name spelled out as a literal rather than taken from
            // nameof. Renaming a property therefore leaves its old key in place until this list is
            // edited as well.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { InvertLeft, "InvertLeft" },
                { MonoState, "MonoState" },
                { MonoFromLeft, "MonoFromLeft" },
                { MonoFromRight, "MonoFromRight" },
                { MonoFromLeftAndRight, "MonoFromLeftAndRight" },
                { MonoToLeft, "MonoToLeft" },
                { MonoToRight, "MonoToRight" },
                { MonoToLeftAndRight, "MonoToLeftAndRight" },
                { LeftRightReverse, "LeftRightReverse" }
            });
        }
    }
}
