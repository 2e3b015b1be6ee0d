/*
 * Describes one numbered monitor output. It holds read-only views over the main and alternate leg
 * settings supplied by the caller, plus enable switches for the main and alternate outputs. The
 * two switches are children and are bound per output in LoadInScope. The leg collections are not
 * added as children and are not loaded here.
 */
using System.Collections.ObjectModel;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class MonitorOutputSettingsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly ReadOnlyObservableCollection<MonitorOutputLegSettingsViewModel> _main;

        private readonly ReadOnlyObservableCollection<MonitorOutputLegSettingsViewModel> _alt;

        private readonly LedSwitchAssignerControlViewModel _mainOutputEnable;
        private readonly LedSwitchAssignerControlViewModel _altOutputEnable;
        private readonly int _outputNumber;

        public MonitorOutputSettingsViewModel(ObservableCollection<MonitorOutputLegSettingsViewModel> main,
            ObservableCollection<MonitorOutputLegSettingsViewModel> alt, int outputNumber)
        {
            _outputNumber = outputNumber;
            // ReadOnlyObservableCollection wraps the caller's collection instead of copying it.
            // Legs added or removed there show up through Main and Alt, but binding code cannot
            // change the list through these properties.
            _main = new ReadOnlyObservableCollection<MonitorOutputLegSettingsViewModel>(main);
            _alt = new ReadOnlyObservableCollection<MonitorOutputLegSettingsViewModel>(alt);
                    AddChildren(
                    _mainOutputEnable = new LedSwitchAssignerControlViewModel(),
                    _altOutputEnable = new LedSwitchAssignerControlViewModel()
                    );
        }

        public ReadOnlyObservableCollection<MonitorOutputLegSettingsViewModel> Main
        {
            get { return _main; }
        }

        public ReadOnlyObservableCollection<MonitorOutputLegSettingsViewModel> Alt
        {
            get { return _alt; }
        }

        #region ILoadsInAssignerScope Members

        public LedSwitchAssignerControlViewModel MainOutputEnable
        {
            get
            {
                return _mainOutputEnable;
            }
        }

        public LedSwitchAssignerControlViewModel AltOutputEnable
        {
            get
            {
                return _altOutputEnable;
            }
        }

        public int OutputNumber
        {
            get { return _outputNumber; }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The scope is extended with a prefix built from the output number, so each output's
            // keys carry that number. For example, OutputNumber 2 gives the prefix "Output2.", and
            // "MainOutputEnable" and "AltOutputEnable" are bound under it.
            assignerScope.Extend("Output" + OutputNumber + ".")
                .BuildAssignerControls( 
                new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
                    {
                        {MainOutputEnable, "MainOutputEnable"},
                        {AltOutputEnable, "AltOutputEnable"}
                    }
                );
        }

        #endregion
    }
}
