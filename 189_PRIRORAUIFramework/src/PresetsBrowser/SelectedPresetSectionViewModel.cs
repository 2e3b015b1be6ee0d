/*
 * Wraps one preset UI section as a selectable list item. The section and its full display name are
 * fixed at construction, and the command is supplied by the creator. Selected is the only state
 * that notifies bindings.
 */
using PRIRORA.NetworkTypes;
using System.Windows.Input;

namespace PRIRORA.UIFramework.PresetsBrowser
{
    public class SelectedPresetSectionViewModel : ViewModel
    {
        private PresetUISection _UISection;
        private string _uiSectionName;
        private bool _selected;

        public SelectedPresetSectionViewModel(PresetUISection section,
                                              ICommand cmd)
        {
            Section = section;
            // The name is computed once and stored, and the getter returns this stored value
            // afterwards.
            SectionName = PresetUISectionEx.FullDisplayName(section);

            SelectSectionCommand = cmd;
        }

        public ICommand SelectSectionCommand { get; set; }

        public PresetUISection Section
        {
            get => _UISection;
            private set => _UISection = value;
        }

        public string SectionName
        {
            get => _uiSectionName;
            private set => _uiSectionName = value;
        }


        public bool Selected
        {
            get => _selected;

            set
            {
                // PropertyChanged is raised only when the value actually changes, so assigning the
                // same value stays silent.
                if (_selected != value)
                {
                    _selected = value;
                    OnPropertyChanged( "Selected" );
                }
            }
        }
    }
}
