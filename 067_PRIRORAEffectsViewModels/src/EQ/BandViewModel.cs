/*
 * Represents one numbered EQ band with a selectable gain fader and labels for its gain and
 * frequency. Selecting the gain fader's LED raises Chosen. Loading into an assigner scope builds
 * the three controls under names suffixed with the band number.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.EQ
{
    public class BandViewModel : ContainerViewModel, ILoadsInAssignerScope 
    {
        #region Constructor

        public BandViewModel(int number)
        {
            Number = number;

            AddChildren(Gain = new SelectableRealAssignerControlData(),
                GainLabel = new LabelDisplayViewModel(),
                FrequencyLabel = new LabelDisplayViewModel());

            Gain.SelectViewModel.PropertyChanged += SelectViewModelOnPropertyChanged;
        }

        /// <summary>
        /// Reacts only to BoolLedState turning on; other property changes and the LED going off
        /// raise nothing.
        /// </summary>
        private void SelectViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if(propertyChangedEventArgs.PropertyName != "BoolLedState")
                return;
            
            if (Gain.SelectViewModel.BoolLedState)
                OnChosen();
        }

        #endregion

        #region Properties

        public int Number { get; private set; }

        public SelectableRealAssignerControlData Gain { get; private set; }

        public LabelDisplayViewModel GainLabel { get; private set; }

        public LabelDisplayViewModel FrequencyLabel { get; private set; }

        /// <summary>
        /// Appends the band number to the stem, so band 3 with the stem EQGainFader gives
        /// EQGainFader3.
        /// </summary>
        protected string BuildAssignerControlNameSuffix(string assignerControlNameStem)
        {
            return assignerControlNameStem + Number.ToString();
        }

        #endregion

        #region ILoadsInAssignerScope Implementation

        /// <summary>
        /// Virtual so that derived bands can build further controls. All three names carry this
        /// band's number, which keeps the bands apart within one scope.
        /// </summary>
        public virtual void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(
                    new Dictionary<IBuildsAssignerControl, string>
                    { 
                        { Gain, BuildAssignerControlNameSuffix("EQGainFader") }, 
                        { GainLabel, BuildAssignerControlNameSuffix("EQGainLabel") }, 
                        { FrequencyLabel, BuildAssignerControlNameSuffix("EQFrequencyLabel") }, 
                    });
        }

        #endregion

        #region Events

        public event EventHandler Chosen;       // When one deliberately selects a band.
        
        protected void OnChosen()
        {
            Chosen?.Invoke(this, EventArgs.Empty);
        }
        
        #endregion
    }
}
