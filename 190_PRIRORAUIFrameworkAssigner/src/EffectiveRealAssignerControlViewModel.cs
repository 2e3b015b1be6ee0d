/*
 * Extends a real-valued control with a second, effective value that can differ from the set value,
 * plus a flag saying whether it does. Each override calls the base first, then mirrors the same
 * prepare data, display handling and law refresh onto the effective value. The flag is raised as
 * both a property change and its own event.
 */
using PRIRORA.NetworkTypes;
using System;

namespace PRIRORA.UIFramework.Assigner
{
    public class EffectiveRealAssignerControlViewModel : RealAssignerControlViewModel
    {
        #region privates
        readonly RealValueViewModel effectiveValue;

        /// <summary>
        /// Cleared on any invalid prepare. It is recomputed only on displays while the output is
        /// valid.
        /// </summary>
        bool effectiveValueDiffers;
        #endregion

        #region publics
        
        public event EventHandler EffectiveValueDiffersChanged;

        private void OnEffectiveValueDiffersChanged()
        {
            EffectiveValueDiffersChanged?.Invoke(this, EventArgs.Empty);
        }

        public RealValueViewModel EffectiveValue
        {
            get { return this.effectiveValue; }
        }

        public bool EffectiveValueDiffers
        {
            get { return this.effectiveValueDiffers; }
            set
            {
                if (value != this.effectiveValueDiffers)
                {
                    this.effectiveValueDiffers = value;
                    OnPropertyChanged("EffectiveValueDiffers");
                    this.OnEffectiveValueDiffersChanged();
                }
            }
        }
        #endregion

        #region constructors
        public EffectiveRealAssignerControlViewModel()
        {
            this.effectiveValue = BuildRealValueViewModel(true);
        }
        #endregion

        #region protected methods

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            base.HandlePrepare(e);

            // The effective value is reset on every prepare before the new range and law are
            // applied, so stale data is not kept across prepares.
            this.EffectiveValue.Reset();

            if (e.OutputValid != OutputValidity.Valid)
            {
                //
                // If for any reason the server sends an invalid output, the effective value is no longer shown as differing
                //
                this.EffectiveValueDiffers = false;
            }
            
            RealPrepareEventArgs prepareArgs = e as RealPrepareEventArgs;
            if (prepareArgs != null)
            {
                ApplyRealPrepareData(EffectiveValue, prepareArgs, this.PreferredLaw);
            }

            // The effective value is only ever shown, never edited, so its input is always marked
            // valid after a prepare.
            EffectiveValue.LocalInputValidity = InputValidity.Valid;
        }
        protected override void HandleDisplay(ValueEventArgs e)
        {
            base.HandleDisplay(e);

            if (this.OutputValid == OutputValidity.Valid)
            {
                double? effectiveValue;
                DisplayRealValueEventArgs displayRealValueArgs = e as DisplayRealValueEventArgs;
                if (displayRealValueArgs != null)
                {
                    effectiveValue = displayRealValueArgs.EffectiveValue;
                    // Only a display that carries an effective value can make the flag true.
                    this.EffectiveValueDiffers = AreDifferent(effectiveValue, this.Value.LatestValueFromServer);
                }
                else
                {
                    // Other display types mirror the latest server value, so the two never show as
                    // differing.
                    effectiveValue = this.Value.LatestValueFromServer;
                    this.EffectiveValueDiffers = false;
                }

                // A null effective value leaves the previously stored effective value in place.
                if (effectiveValue.HasValue)
                {
                    this.effectiveValue.StoreLatestValueFromServer(effectiveValue.Value);
                }
            }
        }

        #region static methods
        private static bool AreDifferent(double? lhs, double? rhs)
        {
            bool areDifferent = false;
            if (lhs.HasValue && rhs.HasValue)
            {
                // Values within 1e-06 count as equal, so 0.5 and 0.5000005 do not differ. If
                // either side is null the result is false.
                areDifferent = Math.Abs(lhs.Value - rhs.Value) > 1e-06;
            }

            return areDifferent;
        }
        #endregion

        #region overridden methods
        protected override void RefreshLaws()
        {
            base.RefreshLaws();

            // After the base refresh, the effective value gets the same preferred law as the main
            // value, using the last real prepare.
            RefreshValueLaw(this.EffectiveValue, this.LastRealPrepareArgs, this.PreferredLaw);
        }
        #endregion
        #endregion

    }
}
