/*
 * Models the choice of a filter shape and slope as groups of LED switches. Each super-type view
 * model creates a given number of switches and wraps them in a MultiSwitchViewModel child. It
 * subscribes to each switch's LED-state and input-validity events so it can recompute the selected
 * names and SelectionEnabled, raising a property change for each. On load, it extends the scope
 * with "Type.<name>." and registers each switch under its array index. The type view model holds
 * one Shape group and one Slope group and passes loading straight to them.
 */
using System.Globalization;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    public class DynamicsSectionFilterSuperTypeViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Inserted into the scope prefix; for example, "Slope" gives "Type.Slope.".
        /// </summary>
        private readonly string _superTypeName;

        public MultiSwitchViewModel MultiSwitch { get; private set; }
        /// <summary>
        /// Each switch's position in this array becomes its registered name, and the order is fixed
        /// at construction.
        /// </summary>
        public LedSwitchAssignerControlViewModel[] SuperTypeSwitches { get; private set; }

        private string _selectedName;
        public string SelectedName
        {
            get { return _selectedName; }
            private set
            {
                _selectedName = value;
                OnPropertyChanged("SelectedName");
            }
        }

        private string _shortSelectedName;

        public string ShortSelectedName
        {
            get { return _shortSelectedName; }
            private set
            {
                _shortSelectedName = value;
                OnPropertyChanged("ShortSelectedName");
            }
        }

        private bool _selectionEnabled;
        public bool SelectionEnabled
        {
            get { return _selectionEnabled; }
            private set
            {
                _selectionEnabled = value;
                OnPropertyChanged("SelectionEnabled");
            }
        }

        public DynamicsSectionFilterSuperTypeViewModel(string superTypeName, int numSuperTypes)
        {
            _superTypeName = superTypeName;

            // With numSuperTypes set to 0 the array is empty, so SelectionEnabled is false and
            // both names are empty.
            SuperTypeSwitches = new LedSwitchAssignerControlViewModel[numSuperTypes];

            for (int i = 0; i < numSuperTypes; i++)
            {
                SuperTypeSwitches[i] = new LedSwitchAssignerControlViewModel();
                // The handlers ignore the sender and rescan every switch, so any single change
                // recomputes the property from the whole array.
                SuperTypeSwitches[i].BoolLedStateChanged += OnBoolLedStateChanged;
                SuperTypeSwitches[i].InputValidityChanged += OnInputValidityChanged;
            }

            AddChildren(
                MultiSwitch = new MultiSwitchViewModel(SuperTypeSwitches)
                );

            // Both properties are computed once here, so they hold values before any switch raises
            // an event.
            UpdateSelectionEnabled();
            UpdateSelectedName();
        }

        private void UpdateSelectionEnabled()
        {
            // True if at least one switch reports Valid input; an empty array gives false.
            SelectionEnabled = SuperTypeSwitches.Any(superTypeSwitch => superTypeSwitch.InputValid == InputValidity.Valid);
        }

        private void UpdateSelectedName()
        {
            // The lowest-index switch whose LED is on wins; if switches 1 and 3 are both on,
            // switch 1's legends are shown.
            var activeSwitch = SuperTypeSwitches.FirstOrDefault(superTypeSwitch => superTypeSwitch.BoolLedState);
            if (activeSwitch == null)
            {
                // The chained assignment sets ShortSelectedName first and then SelectedName, and
                // each raises its own change notification.
                SelectedName = ShortSelectedName = string.Empty;
            }
            else
            {
                // The long legend feeds SelectedName and the short one feeds ShortSelectedName.
                SelectedName = activeSwitch.LongFunctionLegend;
                ShortSelectedName = activeSwitch.FunctionLegend;
            }
        }

        private void OnInputValidityChanged(object sender, System.EventArgs e)
        {
            UpdateSelectionEnabled();
        }

        private void OnBoolLedStateChanged(object sender, System.EventArgs e)
        {
            UpdateSelectedName();
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var thisScope = assignerScope.Extend("Type." + _superTypeName + "."))
            {
                LoadAllScopedChildren(thisScope);

                // Every key is a distinct switch instance, so ToDictionary meets no duplicate
                // keys. Names come from GetSwitchName, so the third switch is registered as "2".
                thisScope.BuildAssignerControls(SuperTypeSwitches.ToDictionary(x => (IBuildsAssignerControl)x, GetSwitchName));
            }
        }

        private string GetSwitchName(LedSwitchAssignerControlViewModel superTypeSwitch)
        {
            // The invariant culture keeps the index digits the same under every locale; for
            // example, index 10 always yields "10".
            return System.Array.IndexOf(SuperTypeSwitches, superTypeSwitch).ToString(CultureInfo.InvariantCulture);
        }
    }

    public class DynamicsSectionFilterTypeViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public DynamicsSectionFilterSuperTypeViewModel Shape { get; private set; }
        public DynamicsSectionFilterSuperTypeViewModel Slope { get; private set; }

        /// <summary>
        /// The two groups are sized independently, and each gets its own "Type.Shape." or
        /// "Type.Slope." prefix.
        /// </summary>
        public DynamicsSectionFilterTypeViewModel(int numShapes, int numSlopes)
        {
            AddChildren(
                Shape = new DynamicsSectionFilterSuperTypeViewModel("Shape", numShapes),
                Slope = new DynamicsSectionFilterSuperTypeViewModel("Slope", numSlopes)
                );
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // No prefix is added here, because each child extends the scope itself.
            LoadAllScopedChildren(assignerScope);
        }
    }
}
