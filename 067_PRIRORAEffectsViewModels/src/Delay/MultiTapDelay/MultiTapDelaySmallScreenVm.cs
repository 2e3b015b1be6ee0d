/*
 * Builds the small-screen view model of a multi-tap delay. The tap count is derived from the rack
 * type. The model holds a mix value-and-display pair, left and right tap panels, three page-select
 * switches, and image paths for the 6-, 4- and 2-tap layouts. A flag for whether value and unit
 * text are styled together is captured at construction, passed to both tap panels, and applied to
 * the mix label during LoadInScope. LoadInScope binds the mix and page switches by name and then
 * loads the two tap panels through ExtendAndLoad.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
namespace PRIRORA.Effects.ViewModels.Delay.MultiTapDelay
{
    public class MultiTapDelaySmallScreenVm : ContainerViewModel, ILoadsInAssignerScope
    {

        #region Private fields

        private int numTaps;
        private bool valueAndUnitsTextStyledTogether;
        private DisplayStringAndRealValueViewModel mix;
        private TapDelaySmallScreenVm delayTapLeft;
        private TapDelaySmallScreenVm delayTapRight;
        private LedSwitchAssignerControlViewModel selectPageOne;
        private LedSwitchAssignerControlViewModel selectPageTwo;
        private LedSwitchAssignerControlViewModel selectPageThree;
        private EffectsRackType effectType;

        #endregion

        #region Constructor and change notification methods

        /// <summary>
        /// An unsupported rack type makes construction fail with ArgumentException from
        /// BuildMenuAndDeleteImage before any child is created.
        /// </summary>
        public MultiTapDelaySmallScreenVm(EffectsRackType effectType, 
            bool valueAndUnitsTextStyledTogether = true)
        {
            // set the effect type and number of taps
            this.EffectType = effectType;
            // numTaps starts at 0, so for each supported type this assignment changes it and
            // raises a NumTaps change notification. For example, SixTapMultiTapDelay sets it to 6.
            this.NumTaps = this.BuildMenuAndDeleteImage(this.EffectType);
            // Use the passed parameter, it is true by default
            this.valueAndUnitsTextStyledTogether = valueAndUnitsTextStyledTogether;

            // Both tap panels receive the same styling flag, so left and right format their text
            // alike.
            this.AddChildren(
                this.Mix = new DisplayStringAndRealValueViewModel(), 
                this.DelayTapLeft = new TapDelaySmallScreenVm(this.valueAndUnitsTextStyledTogether), 
                this.DelayTapRight = new TapDelaySmallScreenVm(this.valueAndUnitsTextStyledTogether), 
                this.SelectPageOne = new LedSwitchAssignerControlViewModel(),
                this.SelectPageTwo = new LedSwitchAssignerControlViewModel(),
                this.SelectPageThree = new LedSwitchAssignerControlViewModel());
        }

        #endregion

        #region Public and protected properties

        /// The image strings CANNOT be made constants so instead we expose them to 
        /// the view as properties instead.
        public string MultiTap6Image
        {
            get { return @"Delay\MultiTapDelay\MTDel-6-57.png"; }
        }

        public string MultiTap4Image
        {
            get { return @"Delay\MultiTapDelay\MTDel-4-57.png"; }
        }

        public string MultiTap2Image
        {
            get { return @"Delay\MultiTapDelay\MTDel-2-57.png"; }
        }
        
        /// <summary>
        /// Mix and the other control properties have private setters without notification and are
        /// assigned only in the constructor, unlike NumTaps.
        /// </summary>
        public DisplayStringAndRealValueViewModel Mix
        {
            get { return this.mix; }
            private set
            {
                this.mix = value;
                
            }
        }

        public TapDelaySmallScreenVm DelayTapLeft
        {
            get { return this.delayTapLeft; }
            private set
            {
                this.delayTapLeft = value;
                
            }
        }

        public TapDelaySmallScreenVm DelayTapRight
        {
            get { return this.delayTapRight; }
            private set
            {
                this.delayTapRight = value;
                
            }
        }

        public LedSwitchAssignerControlViewModel SelectPageOne
        {
            get { return this.selectPageOne; }
            private set
            {
                this.selectPageOne = value;
                
            }
        }

        public LedSwitchAssignerControlViewModel SelectPageTwo
        {
            get { return this.selectPageTwo; }
            private set
            {
                this.selectPageTwo = value;
                
            }
        }

        public LedSwitchAssignerControlViewModel SelectPageThree
        {
            get { return this.selectPageThree; }
            private set
            {
                this.selectPageThree = value;
                
            }
        }

        public EffectsRackType EffectType
        {
            get { return this.effectType; }
            private set
            {
                this.effectType = value;
            }
        }

        /// <summary>
        /// The public setter raises NumTaps change notification only when the value differs, so
        /// writing the same count again is silent. Writing it does not rebuild or resize anything
        /// in this class.
        /// </summary>
        public int NumTaps
        {
            get { return this.numTaps; }
            set
            {
                if (value != this.numTaps)
                {
                    this.numTaps = value;
                    OnPropertyChanged("NumTaps");
                }
            }
        }

        #endregion

        #region ILoadsInAssignerScope

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Mix loads itself under two names, Mix for the value and MixDisplay for its display.
            // The styling flag captured in the constructor is applied to its DisplayString right
            // after.
            this.Mix.LoadInScope(assignerScope, "Mix", "MixDisplay");

            // Initialise the string format for the "Mix" label
            this.Mix.DisplayString.InputTextIncludesUnits = this.valueAndUnitsTextStyledTogether;

            assignerScope.BuildAssignerControls(

                    new Dictionary<IBuildsAssignerControl, string>
                    {
                        {this.SelectPageOne, "SelectPage1"},
                        {this.SelectPageTwo, "SelectPage2"},
                        {this.SelectPageThree, "SelectPage3"},
                    }
                );

            // Left and Right are the keys paired with the two tap panels. The full-screen view
            // loads a single panel instead.
            assignerScope.ExtendAndLoad(

                    new Dictionary<string, ILoadsInAssignerScope>()
                    {
                        {"Left", this.DelayTapLeft},
                        {"Right", this.DelayTapRight}
                    }
                );

        }

        #endregion

        #region Private functions

        /// <summary>
        /// Gets the number of taps held by the given multi-tap delay effect type.
        /// </summary>
        /// <param name="captionSet">The multi-tap delay effect type.</param>
        /// <returns>The number of taps.</returns>
        private int BuildMenuAndDeleteImage(EffectsRackType captionSet)
        {
            // Maps each of the three multi-tap rack types to its tap count. Any other value throws
            // ArgumentException whose message is "EffectsRackType ", then the value as text, then
            // " not supported".
            switch (captionSet)
            {
                case EffectsRackType.SixTapMultiTapDelay:
                    return 6;
                case EffectsRackType.FourTapMultiTapDelay:
                    return 4;
                case EffectsRackType.TwoTapMultiTapDelay:
                    return 2;
                default:
                    var message = new StringBuilder("EffectsRackType ");
                    message.Append(captionSet);
                    message.Append(" not supported");
                    throw new ArgumentException(message.ToString());
            }
        }

        #endregion

    }
}
