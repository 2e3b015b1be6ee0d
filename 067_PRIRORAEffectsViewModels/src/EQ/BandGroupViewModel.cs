/*
 * Holds one EQ band group: an ordered run of bands, split into two halves, and an LED switch that
 * selects the group. When the switch's BoolLedState turns on, the group raises Selected for any
 * listening selector. Turning the switch off raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.Effects.ViewModels.EQ
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class BandGroupViewModel : ViewModel, ILoadsInAssignerScope 
    {
        #region Constructor

        public BandGroupViewModel(int groupIndex, IEnumerable<BandViewModel> childBandViewModels)
        {
            Number = groupIndex;
          
            Bands = new ReadOnlyCollection<BandViewModel>(childBandViewModels.ToArray());

            var firstHalfBandCount = Bands.Count/2;    //Assuming we always have an even number of bands in a group!
            FirstHalfOfBands = new ReadOnlyCollection<BandViewModel>(Bands.Take(firstHalfBandCount).ToArray());
            // Both halves take Count/2 bands. With an odd count such as 5, each half holds two
            // bands and the fifth band is in neither.
            SecondHalfOfBands = new ReadOnlyCollection<BandViewModel>(Bands.Skip(firstHalfBandCount).Take(firstHalfBandCount).ToArray());
          
            AddChildren(Select = new LedSwitchAssignerControlViewModel());

            Select.PropertyChanged += SelectOnPropertyChanged;
        }

        #endregion

        #region Properties

        public int Number { get; private set; }

        /// <summary>
        /// The first and last band numbers come from positions, not from a minimum or maximum, so
        /// the bands are expected in ascending order. An empty group throws here.
        /// </summary>
        public int FirstBandNumber
        {
            get { return Bands[0].Number; }
        }
      
        public int LastBandNumber
        {
            get { return Bands[Bands.Count - 1].Number; }
        }

        public ReadOnlyCollection<BandViewModel> Bands { get; private set; }

        public ReadOnlyCollection<BandViewModel> FirstHalfOfBands { get; private set; }

        public ReadOnlyCollection<BandViewModel> SecondHalfOfBands { get; private set; }

        public LedSwitchAssignerControlViewModel Select { get; private set; }

        #endregion

        #region Operations

        private void SelectOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if(propertyChangedEventArgs.PropertyName != "BoolLedState")
                return;
            
            if (Select.BoolLedState)
                OnSelected();
        }
        
        #endregion

        #region ILoadsInAssignerScope Implementation

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The control name embeds the group number, so group 2 builds Group2Select.
            Select.BuildAssignerControl(assignerScope, String.Format("Group{0}Select", Number));
        }
        
        #endregion

        #region Events

        /// <summary>
        /// This is an inclusive range test: a group with bands 9 to 16 contains 9, 12 and 16 but
        /// not 17.
        /// </summary>
        public bool ContainsBandNumber(int bandNumber)
        {
            return bandNumber >= FirstBandNumber && bandNumber <= LastBandNumber;
        }

        public event EventHandler Selected;      // Called when the user selects the group.

        private void OnSelected()
        {
            Selected?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
