namespace PRIRORA.ViewModel.LayerManager
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;

    /// <summary>
    /// Provides a method for editing the colour and a layer
    /// </summary>
    public class NameAndColourViewModel : ViewModel, ISelectsColour
    {
        #region Fields
        /// <summary>
        /// Provides the type of this layer colour instance.
        /// </summary>
        private readonly LayerManagerUtils.CollectionType collectionType;

        /// <summary>
        /// Provides name access to attached hardware.
        /// </summary>
        private ValueDisplayStringViewModel name;

        /// <summary>
        /// Provides colour access to attached hardware.
        /// </summary>
        private GenericEnumValueNameAssignerControlViewModel colour;

        /// <summary>
        /// Provides cached access to valid colours.
        /// </summary>
        private ReadOnlyObservableCollection<LedColourType> validColours;
        #endregion

        #region Class constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="NameAndColourViewModel" /> class.
        /// </summary>
        /// <param name="collectionType">Provides the type of the collection.</param>
        public NameAndColourViewModel(LayerManagerUtils.CollectionType collectionType)
        {
            // collectionType only sets the assigner name prefix, "Layer." or "Bank.".
            this.collectionType = collectionType;
            Colour = new GenericEnumValueNameAssignerControlViewModel();
            Name = new ValueDisplayStringViewModel();
            // Hooked before Load builds the control, so the first values from the console raise
            // CurrentSelection and ValidColours.
            Colour.ValueNameChanged += ColourChanged;
            Colour.ValidValueNamesChanged += UpdateValidModels;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Provides colour access to attached hardware.
        /// </summary>
        public GenericEnumValueNameAssignerControlViewModel Colour
        {
            get { return colour; }

            set
            {
                colour = value;
                OnPropertyChanged("Colour");
            }
        }

        /// <summary>
        /// Provides name access to attached hardware.
        /// </summary>
        public ValueDisplayStringViewModel Name
        {
            get { return name; }

            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Provides access to the notification of the currently set colour
        /// </summary>
        public LedColourType CurrentSelection
        {
            get
            {
                LedColourType colour;
                // Any name that is not a LedColourType, including an empty or null one, maps to
                // None.
                return Enum.TryParse(Colour.ValueName, out colour) ? colour : LedColourType.None;
            }
        }       

        /// <summary>
        /// Provides access to the valid model list.
        /// </summary>
        public ReadOnlyObservableCollection<LedColourType> ValidColours
        {
            get { return validColours; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Requests that the given colour be selected.
        /// </summary>
        /// <param name="colourName">Name of the colour to request.</param>
        public void SelectColour(LedColourType colourName)
        {
            Colour.RequestSetValue(colourName.ToString());
        }

        /// <summary>
        /// Passes on notification of value name changed events.
        /// </summary>
        /// <param name="sender">The sender of the request.</param>
        /// <param name="e">Provides event data.</param>
        private void ColourChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("CurrentSelection");
        }

        /// <summary>
        /// Updates the colour selection models.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void UpdateValidModels(object sender, EventArgs e)
        {
            // Rebuilt as a new read only wrapper each time instead of being changed in place, so
            // bindings see the change through ValidColours. Names that do not parse are dropped.
            var validColours = new ObservableCollection<LedColourType>();

            foreach (var validValueName in Colour.ValidValueNames)
            {
                LedColourType colour;
                if (Enum.TryParse(validValueName, out colour))
                {
                    validColours.Add(colour);
                }
            }

            // Assigned to the field because the property has no setter, and the local uses the
            // same name.
            this.validColours = new ReadOnlyObservableCollection<LedColourType>(validColours);
            OnPropertyChanged("ValidColours");
        }
        #endregion
        #region Loading
        /// <summary>
        /// Loads the name and colour assigner controls.
        /// </summary>
        public override void Load()
        {
            base.Load();
            // Regular is 1 here while other scopes use 0, and regularity is Intensity rather than
            // OutputPosition. Changing either moves where name and colour bind.
            var assignerScope = new AssignerScope { Index = 0, NamePrefix = collectionType + ".", Regular = 1, Regularity = AssignerRegularity.Intensity };
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                                                 {
                                                     { Name, "SelectedName" },
                                                     { Colour, "SelectedColour" }
                                                 });
        }
        #endregion
    }
}
