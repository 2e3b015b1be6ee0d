/*
 * Holds the production automation option controls: three LED switches and two string-plus-value
 * displays. All five are created as children in the constructor and bound to named assigner
 * controls when LoadInScope runs. The on/off switch also drives EnabledButtonState and
 * DisabledButtonState, which are always opposites because both read OnOff.BoolLedState. A handler
 * on that switch raises change notifications for both, so their bindings refresh together.
 */
using System;
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class ProductionAutomationSettingsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private LedSwitchAssignerControlViewModel _onOff;
        /// <summary>
        /// Readonly, unlike its siblings, because it has no property setter; it is assigned
        /// directly inside the child array in the constructor.
        /// </summary>
        private readonly LedSwitchAssignerControlViewModel _showfileControlEnabled;
        private LedSwitchAssignerControlViewModel _restartConnection;
        private DisplayStringAndRealValueViewModel _nChannels;
        private DisplayStringAndRealValueViewModel _nMasters;

        public ProductionAutomationSettingsViewModel()
            : base()
        {
            AddChildren(new UIFramework.ViewModel[]
                            {
                                OnOff = new LedSwitchAssignerControlViewModel(),
                                _showfileControlEnabled = new LedSwitchAssignerControlViewModel(),
                                RestartConnection = new LedSwitchAssignerControlViewModel(),
                                NChannels = new DisplayStringAndRealValueViewModel(),
                                NMasters = new DisplayStringAndRealValueViewModel(),
                            });

            // Subscribed after AddChildren so OnOff is already assigned; without it the two
            // derived button-state properties would never notify their bindings when the LED
            // toggles.
            OnOff.BoolLedStateChanged += OnOffBoolLedStateChanged;
        }

        public LedSwitchAssignerControlViewModel OnOff { get { return _onOff; } private set { _onOff = value; } }
        public LedSwitchAssignerControlViewModel ShowfileControlEnabled { get { return _showfileControlEnabled; } }
        public LedSwitchAssignerControlViewModel RestartConnection { get { return _restartConnection; } private set { _restartConnection = value; } }
        public DisplayStringAndRealValueViewModel NChannels { get { return _nChannels; } private set { _nChannels = value; } }
        public DisplayStringAndRealValueViewModel NMasters { get { return _nMasters; } private set { _nMasters = value; } }
        public bool EnabledButtonState { get { return OnOff.BoolLedState; } }
        public bool DisabledButtonState { get { return !OnOff.BoolLedState; } }

        private void OnOffBoolLedStateChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("EnabledButtonState");
            OnPropertyChanged("DisabledButtonState");
        }


        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each switch is bound under the name in its dictionary entry. The two numeric
            // displays are loaded separately because each needs two names, one for its control and
            // one for its text.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                    {
                        { OnOff, "OnOff" },
                        { ShowfileControlEnabled, "ShowfileControlEnabled" },
                        { RestartConnection, "RestartConnection" },
                    });

            NChannels.LoadInScope(assignerScope, "NChannelsCtrl", "NChannelsText");
            NMasters.LoadInScope(assignerScope, "NMastersCtrl", "NMastersText");
        }
    }
}
