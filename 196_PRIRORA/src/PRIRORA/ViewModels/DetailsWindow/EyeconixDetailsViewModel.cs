/*
 * Backs a details panel that combines a colour picker, an Eyeconix image picker, a name picker and
 * two assigner controls, and lets one category filter decide which images and names are offered.
 * Choosing a filter name in RequestSetValue passes that category to both pickers.
 * NamePickerViewModel turns the predefined path names for the category into buttons. Pressing a
 * button appends its name to the editable path name, and the reset and clear commands act on that
 * same text. LoadInScope on each model first lets the container load its scoped children and then
 * binds its own assigner controls by string key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.GUIUtils;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ViewModel.Channel;


namespace PRIRORA.ViewModels.DetailsWindow
{
    public class EyeconixDetailsViewModel : ContainerViewModel, ILoadsInAssignerScope, IValueNameDisplayAndSelection
    {
        public EyeconixDetailsViewModel()
        {
            // Array elements are evaluated left to right, so Colour is assigned before the
            // Eyeconix picker reads Colour.CurPathColour; putting the Eyeconix line first would
            // read Colour while it is still null.
            AddChildren(new PRIRORA.UIFramework.ViewModel[]
            {
                Colour = new ColourPickerViewModel(),
                Eyeconix = new EyeconixPickerViewModel(Colour.CurPathColour),
                Name     = new NamePickerViewModel(),
                DspDeallocated  = new LedSwitchAssignerControlViewModel(),
                IsVisible = new LedAssignerControlViewModel(),
            });

            // The filter names are copied into a new collection once, at construction, so the list
            // offered for selection does not follow later changes to UIFilterNames.
            mValidValueNames = new ReadOnlyObservableCollection<string>(new ObservableCollection<string>(CategoryNames.Instance.UIFilterNames));
            // This call needs Eyeconix and Name to exist, because RequestSetValue forwards the
            // category to both of them. It therefore has to come after AddChildren, and it starts
            // both pickers on the unfiltered "All" set.
            RequestSetValue("All");
            SelectionEnabled = true;
        }

        public ColourPickerViewModel      Colour       { get; private set; }
        public EyeconixPickerViewModel    Eyeconix          { get; private set; }
        public NamePickerViewModel        Name         { get; private set; }
        public LedSwitchAssignerControlViewModel      DspDeallocated       { get; private set; }
        public LedAssignerControlViewModel IsVisible { get; private set; }

        public ReadOnlyObservableCollection<string> ValidValueNames
        {
            get { return mValidValueNames; }
        }

        public string ValueName
        {
            get
            {
                return mValueName;
            }
            private set
            {
                if (value != mValueName)
                {
                    mValueName = value;
                    OnPropertyChanged("ValueName");
                }
            }
        }

        public bool SelectionEnabled
        {
            get
            {
                return mSelectionEnabled;
            }
            private set
            {
                mSelectionEnabled = value;
            }
        }

        /// <summary>
        /// ValueName raises a change notification only when the text differs, but both pickers are
        /// given the category on every call, even when the same name is chosen again.
        /// </summary>
        public void RequestSetValue(string stringValueName)
        {
            ValueName = stringValueName;
            Eyeconix.SetCategoryForSelectableImages(stringValueName);
            Name.SetCategoryForSelectableNames(stringValueName);
        }

        public void LoadInScope( AssignerScope assignerScope )
        {
            // The children are loaded into the scope first. The two LED controls are then bound
            // under the keys "DspDeallocated" and "IsVisible", which are the names the scope sees.
            base.LoadAllScopedChildren( assignerScope );

            assignerScope.BuildAssignerControls( new Dictionary< IBuildsAssignerControl, string > ()
            {
                {DspDeallocated, "DspDeallocated"},
                {IsVisible, "IsVisible"},
            } );
        }

        private string mValueName;
        private readonly ReadOnlyObservableCollection<string> mValidValueNames;
        private bool mSelectionEnabled = false;
    }

    public class NamePickerViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public NamePickerViewModel()
        {
            PathName = new ValueDisplayStringViewModel();
            PathName.InputValidityChanged += PathName_InputValidityChanged;
            ResetNameCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = ExecuteResetName
            };

            ClearNameCommand = new AttachedCommandBehavior.SimpleCommand
            {
                ExecuteDelegate = ExecuteClearName
            };
        }

        public InputValidity InputValid
        {
            get
            {
                return mInputValid;
            }
            private set
            {
                if (value == mInputValid)
                {
                    return;
                }
                mInputValid = value;
                OnPropertyChanged("InputValid");
            }
        }

        public ValueDisplayStringViewModel PathName { get; private set; }

        public List<SimpleButtonViewModel> SelectableNames
        {
            get
            {
                return mSelectableNames;
            }
            private set
            {
                if (value != mSelectableNames)
                {
                    mSelectableNames = value;
                    OnPropertyChanged("SelectableNames");
                }
            }
        }

        public System.Windows.Input.ICommand ResetNameCommand { get;  protected set; }
        public System.Windows.Input.ICommand ClearNameCommand { get;  protected set; }

        public void SetCategoryForSelectableNames( string categoryName )
        {
            IEnumerable<string> pathNames; 
            // A null, empty or "All" category, or a name that CategoryNames does not know, falls
            // back to every predefined name. For example, an unknown "Foo" lists all names rather
            // than none.
            if ( string.IsNullOrEmpty( categoryName ) || categoryName == "All" || !CategoryNames.Instance.CategoryNameExists( categoryName ))
            {
                pathNames = PredefinedPathNames.Instance.GetAllNames();
            }
            else
            {
                pathNames = PredefinedPathNames.Instance.GetNamesForCategory( categoryName );
            }

            MapToPathNameSelections( pathNames );
        }
        public void LoadInScope( AssignerScope assignerScope )
        {
            assignerScope.BuildAssignerControls( new Dictionary< IBuildsAssignerControl, string > ()
            {
                {PathName, "PathName"},
            } );
        }

        /// <summary>
        /// Each call builds new buttons in a new list. Because the reference always differs, the
        /// setter raises SelectableNames and the view rebuilds its buttons.
        /// </summary>
        private void MapToPathNameSelections( IEnumerable<string> pathNames )
        {
            var selectableName = new List<SimpleButtonViewModel>();
            
            foreach ( var pathName in pathNames.Select( name => new SimpleButtonViewModel { Name = name } ) )
            {
                pathName.PressedEvent += SelectableName_Pressed;
                selectableName.Add ( pathName );
            }

            SelectableNames = selectableName;
        }

        private void SelectableName_Pressed(object sender, EventArgs e)
        {
            var pathName = sender as SimpleButtonViewModel;

            if (pathName != null)
            {
                // Names are joined with single spaces. For example, with empty text, pressing
                // "Left" gives "Left", and pressing "Main" afterwards gives "Left Main".
                if ( string.IsNullOrEmpty( PathName.InputText ) )
                {
                    PathName.InputText = pathName.Name;
                }
                else
                {
                    PathName.InputText = PathName.InputText +" "+ pathName.Name;
                }
                
            }
        }
        
        /// <summary>
        /// Clearing sets the text to an empty string, while ResetName restores whatever default
        /// PathName holds. The two commands therefore leave different text behind.
        /// </summary>
        private void ClearName()
        {
            PathName.InputText = "";
        }

        private void ResetName()
        {
            PathName.ResetTextToDefault();
        }

        /// <summary>
        /// InputValid mirrors the child's validity, and its setter raises InputValid only when the
        /// value actually changes.
        /// </summary>
        private void PathName_InputValidityChanged( object sender, EventArgs e)
        {
            InputValid = PathName.InputValid;
        }

        void ExecuteResetName(object parameter)
        {
            ResetName();
        }

        void ExecuteClearName(object parameter)
        {
            ClearName();
        }

        private List<SimpleButtonViewModel> mSelectableNames;
        /// <summary>
        /// The picker reports Valid until PathName first signals a change in validity.
        /// </summary>
        private InputValidity mInputValid = InputValidity.Valid;


    }
}
