/*
 * Configures a graphic EQ of a given rack type with 32 node bands, a limit on how many may be
 * active, three scale range options and Q options. Each scale option's SwitchStateChanged event
 * sets ScaleRange to that option's Range and notifies the view. DspUsage is left null here for a
 * derived class to supply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.Effects.ViewModels.EQ
{
    public class GraphicEQViewModel : BandedEQViewModel
    {
        #region Constructor

        /// <summary>
        /// All 32 bands are always generated. maxActiveBands is only stored, and it defaults to
        /// NumberOfBands.
        /// </summary>
        public GraphicEQViewModel(EffectsRackType effectsRackType, int maxActiveBands = NumberOfBands) 
            : base(GenerateDefaultBands())
        {
            EffectType = effectsRackType;
            DspUsage = null;
            MaxActiveBands = maxActiveBands;
           
            // The options offer ranges of 6, 12 and 18, in that order, within the observable
            // collection.
            AddChildren(_scaleRangeOptions = new ObservableCollection<ScaleRangeOptionViewModel>
                {
                    new ScaleRangeOptionViewModel(6), 
                    new ScaleRangeOptionViewModel(12), 
                    new ScaleRangeOptionViewModel(18)
                });
            
            foreach(var option in ScaleRangeOptions)
            {
                option.SwitchStateChanged += ScalingModeChanged;
            }

            AddChildren(_qOptions = new QOptionsViewModel());
        }

        #endregion
        
        #region Constants

        public const int NumberOfBands = 32;

        #endregion

        #region Properties

        /// <summary>
        /// The images for the 8, 16, 24 and 32 band layouts use fixed relative paths.
        /// </summary>
        public string MultiBandEq8Image
        {
            get { return "EQ\\GFlex\\Gflex-8-57.png"; }
        }
        
        public string MultiBandEq16Image
        {
            get { return "EQ\\GFlex\\Gflex-16-57.png"; }
        }

        public string MultiBandEq24Image
        {
            get { return "EQ\\GFlex\\Gflex-24-57.png"; }
        }

        public string MultiBandEq32Image
        {
            get { return "EQ\\GFlex\\Gflex-32-57.png"; }
        }

        public EffectsRackType EffectType
        {
            get { return _effectType; }
            private set { _effectType = value; }
        }

        private static IEnumerable<BandViewModel> GenerateDefaultBands()
        {
            return Enumerable.Range(1, NumberOfBands).Select(number => new NodeBandViewModel(number));
        }

        public DspUsageViewModel DspUsage
        {
            get { return _dspUsage; }
            set { _dspUsage = value; }
        }

        public int MaxActiveBands
        {
            get { return _maxActiveBands; }
            private set { _maxActiveBands = value; }
        }

        /// <summary>
        /// Starts at 0 and stays there until an option raises its event. Setting an equal value
        /// raises no change notification.
        /// </summary>
        public int ScaleRange
        {
            get { return _scaleRange; }
            private set
            {
                if (_scaleRange == value)
                {
                    return;
                }

                _scaleRange = value;
                OnPropertyChanged("ScaleRange");
            }
        }

        public ObservableCollection<ScaleRangeOptionViewModel> ScaleRangeOptions => _scaleRangeOptions;

        public QOptionsViewModel QOptions => _qOptions;
        #endregion

        #region Operations

        /// <summary>
        /// Does not check whether the switch went on or off, so whichever option raised the event
        /// sets the range; the 12 option, for example, gives 12. A sender of another type makes the
        /// cast null, and reading Range then throws.
        /// </summary>
        private void ScalingModeChanged(object sender, EventArgs eventArgs)
        {
            var scalingMode = sender as ScaleRangeOptionViewModel;
            ScaleRange = scalingMode.Range;
        }

        #endregion

        #region Private Variables

        private readonly ObservableCollection<ScaleRangeOptionViewModel> _scaleRangeOptions;
        private readonly QOptionsViewModel _qOptions;
        private int _scaleRange;
        private EffectsRackType _effectType;
        private DspUsageViewModel _dspUsage;
        private int _maxActiveBands;

        #endregion
    }
}
