/*
 * Mirrors four integer slot counters received through assigner controls and exposes them as
 * read-only properties with change notification. The constructor creates the four
 * IntAssignerControlViewModel children and subscribes to each IntValueChanged event. Every handler
 * re-raises PropertyChanged for its matching property, and two of them also recompute SlotsUsage.
 * LoadInScope binds the four children to their named controls, and values that arrive from the
 * scope then flow through these handlers.
 */
using PRIRORA.UIFramework.Assigner;
using System;
using System.Collections.Generic;

namespace PRIRORA.Effects.ViewModels
{
    public class OverallSlotsUsageViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The children are readonly and created once, so the subscriptions made in the constructor
        /// stay attached to the same instances for the object's lifetime.
        /// </summary>
        private readonly IntAssignerControlViewModel _maxFxSlotsAllowedInUse;
        private readonly IntAssignerControlViewModel _maxFxSlotsAllowedDSP;
        private readonly IntAssignerControlViewModel _numFxSlotsInUse;
        private readonly IntAssignerControlViewModel _numFxSlotsWithDSP;
        private double _slotsUsage;

        public OverallSlotsUsageViewModel()
        {
            base.AddChildren(this._maxFxSlotsAllowedInUse = new IntAssignerControlViewModel(), this._maxFxSlotsAllowedDSP = new IntAssignerControlViewModel(), this._numFxSlotsInUse = new IntAssignerControlViewModel(), this._numFxSlotsWithDSP = new IntAssignerControlViewModel());
            this._maxFxSlotsAllowedInUse.IntValueChanged += this.MaxFxSlotsInUseChanged;
            this._maxFxSlotsAllowedDSP.IntValueChanged += this.MaxFxSlotsWithDSPChanged;
            this._numFxSlotsInUse.IntValueChanged += this.NumFxSlotsInUseChanged;
            this._numFxSlotsWithDSP.IntValueChanged += this.NumFxSlotsWithDSPChanged;
        }
        public int MaxNumSlotsInUse
        {
            get
            {
                return this._maxFxSlotsAllowedInUse.IntValue;
            }
        }

        public int MaxNumSlotsWithDsp
        {
            get
            {
                return this._maxFxSlotsAllowedDSP.IntValue;
            }
        }

        public int NumSlotsInUse
        {
            get
            {
                return this._numFxSlotsInUse.IntValue;
            }
        }

        public int NumSlotsWithDsp
        {
            get
            {
                return this._numFxSlotsWithDSP.IntValue;
            }
        }

        /// <summary>
        /// The value is stored rather than computed on read, so it changes only when
        /// CalculateSlotsUsage runs.
        /// </summary>
        public double SlotsUsage
        {
            get
            {
                return this._slotsUsage;
            }
            private set
            {
                this._slotsUsage = value;
                base.OnPropertyChanged("SlotsUsage");
            }
        }

        /// <summary>
        /// This handler only re-raises the notification; neither the in-use maximum nor the DSP
        /// slot count feeds SlotsUsage.
        /// </summary>
        private void MaxFxSlotsInUseChanged(object sender, EventArgs e)
        {
            base.OnPropertyChanged("MaxNumSlotsInUse");
        }

        /// <summary>
        /// The DSP maximum is the divisor in CalculateSlotsUsage, so a change to it also recomputes
        /// usage.
        /// </summary>
        private void MaxFxSlotsWithDSPChanged(object sender, EventArgs e)
        {
            base.OnPropertyChanged("MaxNumSlotsWithDsp");
            this.CalculateSlotsUsage();
        }

        /// <summary>
        /// The in-use count is the numerator, so a change to it also recomputes usage.
        /// </summary>
        private void NumFxSlotsInUseChanged(object sender, EventArgs e)
        {
            base.OnPropertyChanged("NumSlotsInUse");
            this.CalculateSlotsUsage();
        }

        private void NumFxSlotsWithDSPChanged(object sender, EventArgs e)
        {
            base.OnPropertyChanged("NumSlotsWithDsp");
        }

        /// <summary>
        /// Gives the percentage of slots in use against the DSP maximum: 3 in use with a maximum of
        /// 12 gives 3 / 12 * 100 = 25. The ints are copied into doubles first so the division is
        /// not integer division, which would give 0 here.
        /// </summary>
        private void CalculateSlotsUsage()
        {
            double numfxslotsinuse = this._numFxSlotsInUse.IntValue;
            double maxfxslotsallowed = this._maxFxSlotsAllowedDSP.IntValue;
            // A zero maximum would mean dividing by zero, so usage is reported as 0 instead; the
            // setter raises SlotsUsage on every recomputation, even when the value is unchanged.
            if (maxfxslotsallowed != 0)
            {
                this.SlotsUsage = (numfxslotsinuse / maxfxslotsallowed) * 100;
            }
            else
            {
                this.SlotsUsage = 0;
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {
                    (IBuildsAssignerControl)this._maxFxSlotsAllowedInUse,
                    "MaxFxSlotsAllowedInUse"
                },
                {
                    (IBuildsAssignerControl)this._maxFxSlotsAllowedDSP,
                    "MaxFxSlotsAllowedDsp"
                },
                {
                    (IBuildsAssignerControl)this._numFxSlotsInUse,
                    "NumFxSlotsInUse"
                },
                {
                    (IBuildsAssignerControl)this._numFxSlotsWithDSP,
                    "NumFxSlotsWithDsp"
                }
            });
        }
    }
}
