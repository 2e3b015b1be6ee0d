/*
 * Holds the direct-input switch controls of a solo channel: four single switches, plus six
 * external-input select switches and six red routed-input indicators, each set keyed 1 to 6. The
 * constructor creates every control and registers it as a child. LoadInScope then binds the single
 * switches by property name in the given scope, and binds each numbered pair in its own scope
 * whose Index is that number.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;


namespace PRIRORA.ViewModel.Channel
{
    public sealed class SoloChannelDirectInputViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Private Fields 

        private LedSwitchAssignerControlViewModel _externalInput;

        private LedSwitchAssignerControlViewModel _defaultInput;

        private LedSwitchAssignerControlViewModel _sumDirectInput;

        /// <summary>
        /// Readonly with no setter, unlike the other controls, so it can be assigned only in the
        /// constructor.
        /// </summary>
        readonly private LedSwitchAssignerControlViewModel _directInputAlwaysActive;

        private Dictionary<int, LedSwitchAssignerControlViewModel> _externalSelectInputs;

        private Dictionary<int, StringListAsLedAssignerControlViewModel> _externalInputsRouted;

        #endregion

        public SoloChannelDirectInputViewModel()
        {
            // The properties are assigned inside the call, so each control is stored and
            // registered as a child in one step.
            AddChildren(ExternalInput = new LedSwitchAssignerControlViewModel(),
                        DefaultInput = new LedSwitchAssignerControlViewModel(),
                        SumDirectInput = new LedSwitchAssignerControlViewModel(),
                        _directInputAlwaysActive = new LedSwitchAssignerControlViewModel());

            ExternalSelectInputs = new Dictionary<int, LedSwitchAssignerControlViewModel>();
            ExternalInputsRouted = new Dictionary<int, StringListAsLedAssignerControlViewModel>();
            // Keys run 1 to 6 to match the loop in LoadInScope; changing the count in only one
            // place makes the indexer there throw KeyNotFoundException or leaves controls unbound.
            for (int i = 1; i <= 6; i++)
            {
                ExternalSelectInputs.Add(i, new LedSwitchAssignerControlViewModel());
                // Each routed-input display is created with a red LED colour.
                ExternalInputsRouted.Add(i, new StringListAsLedAssignerControlViewModel(LedColourType.Red));
            }

            AddChildren(ExternalSelectInputs.Values);
            AddChildren(ExternalInputsRouted.Values);
        }

        #region Properties

        public LedSwitchAssignerControlViewModel ExternalInput
        {
            get
            {
                return _externalInput;
            }
            private set
            {
                _externalInput = value;
            }
        }

        public LedSwitchAssignerControlViewModel DefaultInput
        {
            get
            {
                return _defaultInput;
            }
            private set
            {
                _defaultInput = value;
            } 
        }

        public LedSwitchAssignerControlViewModel SumDirectInput
        {
            get
            {
                return _sumDirectInput;
            }
            private set
            {
                _sumDirectInput = value;
            } 
        }

        public LedSwitchAssignerControlViewModel DirectInputAlwaysActive
        {
            get
            {
                return _directInputAlwaysActive;
            }
        }

        public Dictionary<int, LedSwitchAssignerControlViewModel> ExternalSelectInputs
        {
            get
            {
                return _externalSelectInputs;
            }
            private set
            {
                _externalSelectInputs = value;
            }
        }

        public Dictionary<int, StringListAsLedAssignerControlViewModel> ExternalInputsRouted
        {
            get
            {
                return _externalInputsRouted;
            }
            private set
            {
                _externalInputsRouted = value;
            }
        }

        #endregion

        public void LoadInScope(AssignerScope assignerScope)
        {
            Dictionary<IBuildsAssignerControl, string> controlToProperty =
                new Dictionary<IBuildsAssignerControl, string>()
                    {
                        { ExternalInput,            "ExternalInput" },
                        { DefaultInput,             "DefaultInput" },
                        { SumDirectInput,           "SumDirectInput" },
                        { DirectInputAlwaysActive,  "DirectInputAlwaysActive" }
                    };

            // The four single switches are bound directly in the caller's scope, with no prefix or
            // index added.
            assignerScope.BuildAssignerControls(controlToProperty);

            for (int i = 1; i <= 6; i++)
            {
                // A fresh scope for each index, based on the passed scope and disposed after use,
                // gives both controls for input i the same Index. The same property names then
                // resolve to different items: for example, ExternalSelectInput at index 3 binds
                // ExternalSelectInputs[3].
                using (AssignerScope indexedScope = new AssignerScope(assignerScope) { Index = i })
                {
                    ExternalSelectInputs[i].BuildAssignerControl(indexedScope, "ExternalSelectInput");
                    ExternalInputsRouted[i].BuildAssignerControl(indexedScope, "ExternalInputRouted");
                }
            }
        }
    }
}
