/*
 * Pairs a coarse real value with a fine-adjust value wrapped around it. The constructor takes the
 * inherited RealValueViewModel.Value as CoarseValue, wraps it in FineValue, and subscribes to
 * prepare-args changes. On each change, OnLastRealPrepareArgsChanged builds a range centred on
 * zero and OnPrepareFineAdj applies it to FineValue. BoolInputValidity then records whether the
 * input is valid.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.TalbeVik.DisplayNames;
using PRIRORA.TalbeVik.Laws;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// The assigner control for non-shared updates
    /// </summary>
    public class FineAdjustableRealAssignerControlData : SelectableRealAssignerControlData
    {
        #region PrivateMembers
        bool _boolInputValidity;
        private readonly double _fineAdjustRange;
        #endregion PrivateMembers

        /// <summary>
        /// fineAdjustRange is a fraction of the coarse travel range and sets the fine control's
        /// half-width.
        /// </summary>
        public FineAdjustableRealAssignerControlData(double fineAdjustRange) : base(false, null)
        {
            _fineAdjustRange = fineAdjustRange;
            // wrap whatever value the client view wants to use as its coarse value
            CoarseValue = RealValueViewModel.Value;
            // wrap the coarse value in a fine ajdust
            FineValue = new FineAdjustRealValueViewModel(CoarseValue);
            // Subscribing last ensures FineValue exists before the handler can run.
            RealValueViewModel.LastRealPrepareArgsChanged += OnLastRealPrepareArgsChanged;
        }

        #region Public
        /// <summary>
        /// Adjustable Real Value [hopefully real server value]
        /// </summary>
        public RealValueViewModel CoarseValue { get; private set; }

        /// <summary>
        /// Real Value - representing fine adjustable Value
        /// </summary>
        public RealValueViewModel FineValue { get; private set; }

        public bool BoolInputValidity
        {
            get => _boolInputValidity;
            private set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (value == _boolInputValidity) return;
                _boolInputValidity = value;
                OnPropertyChanged();
            }
        }
        #endregion Public
        #region Private

        private void OnLastRealPrepareArgsChanged(object sender, EventArgs eventArgs)
        {
            // update
            var min = RealValueViewModel.LastRealPrepareArgs.TravelMin;
            var range = RealValueViewModel.LastRealPrepareArgs.TravelMax - min;
            // For example, TravelMin 0, TravelMax 100 and fineAdjustRange 0.1 give variable 10, so
            // both travel and scaled ranges become -10 to 10.
            var variable = range*_fineAdjustRange;

           var fineRealPrepareArgs = new RealPrepareEventArgs
           {
              TravelMin = 0.0 - variable,
              ScaledMin = 0.0 - variable,
              TravelMax = 0.0 + variable,
              ScaledMax = 0.0 + variable,
              MappingScale = RealValueViewModel.LastRealPrepareArgs.MappingScale,
              TravelMultiplier = RealValueViewModel.LastRealPrepareArgs.TravelMultiplier,
              DisplayAs = RealValueViewModel.LastRealPrepareArgs.DisplayAs,
              InputValid = RealValueViewModel.LastRealPrepareArgs.InputValid
           };

            OnPrepareFineAdj(fineRealPrepareArgs);
            // Validity is read from the args after OnPrepareFineAdj has applied them to FineValue.
            BoolInputValidity = fineRealPrepareArgs.InputValid == InputValidity.Valid;
        }

        /// <summary>
        /// Applies the zero-centred args to FineValue's law, multiplier, units, limits and
        /// validity. It then resets the input to 0.0, the centre of the new range, so every coarse
        /// prepare change recentres the fine control.
        /// </summary>
        private void OnPrepareFineAdj(RealPrepareEventArgs prepareArgs)
        {
            // build the law
            FineValue.Law = LawBuilder.MakeMeALaw(prepareArgs,
                                       10.0,
                                       0.0,
                                       0.25,
                                       false,
                                       null);
            FineValue.TravelMultiplier = prepareArgs.TravelMultiplier;
            FineValue.DisplayUnits = prepareArgs.DisplayAs.GetDefaultUnits();
            FineValue.SetMinimumAndMaximum(prepareArgs.TravelMin, prepareArgs.TravelMax);
            FineValue.LocalInputValidity = prepareArgs.InputValid;
            // fake it
            FineValue.InputValue = 0.0;
        }
        #endregion Private
    }
}
