using PRIRORA.WelveZo;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Parameter;
using PRIRORA.NetworkTypes;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.Metering;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace PRIRORA.DraneNo.IODevice.Control
{
    /// <summary>
    /// Tracks range shifts caused by switching channels between different gain ranges, combined with the value of a
    /// continuous gain parameter.
    /// </summary>
    public class GainRangeShiftAccumulator : HardwareObject
    {
        Parameter? continuousGainParameter;
        float continuousRangeShift;
        Dictionary<Parameter<bool>, float>? rangeSwitchParameterValues;
        List<Parameter<bool>>? rangeSwitchParameterActiveList;
        float switchedRangeShift;
        float accumulatedRangeShift;
        bool switchedRangeShiftingIsSuspended;
        readonly object accumulatedRangeShiftLock = new object();

        public GainRangeShiftAccumulator()
        {}

        //--------------------------------------------------------------------------------------------------------------

        public float AccumulatedRangeShift
        {
            // The read is not locked; writers always hold accumulatedRangeShiftLock.
            get => accumulatedRangeShift;
            private set
            {
                // Remainder of this function needs to run atomically in order for written value (this.accumulatedRangeShift) to match that
                // set on the device at the net level (at both sender and receiver).
                // Note that the property changed handlers also run in the lock, for simplicity of locking.

                if (Math.Abs(accumulatedRangeShift - value) <= float.Epsilon)
                {
                    return;
                }

                // Changes of at most float.Epsilon are ignored, so the changed event fires only on
                // a real change.
                accumulatedRangeShift = value;

                OnAccumulatedRangeShiftChanged();
            }
        }

        /// <summary>
        /// Suspends switched range shifting.  Existing switched gain offsets will be removed from <see cref="AccumulatedRangeShift"/> and will not be included while this value is
        /// <see langword="true"/>.
        /// </summary>
        public bool SwitchedRangeShiftingIsSuspended
        {
            get => switchedRangeShiftingIsSuspended;
            set
            {
                lock (accumulatedRangeShiftLock)
                {
                    if (switchedRangeShiftingIsSuspended == value)
                    {
                        return;
                    }

                    // Setting true makes the switched part zero; setting false restores the sum of
                    // the active switches, which stays tracked during suspension.
                    switchedRangeShiftingIsSuspended = value;

                    UpdateSwitchedRangeShiftDueToSuspension();
                }
            }
        }

        void SetRangeShift()
        {
            AccumulatedRangeShift = continuousRangeShift + switchedRangeShift;
        }

        public void SetContinuousRangeOffsetter<TValue>(Parameter<TValue> parameter)
            where TValue : IConvertible
        {
            // Only one continuous parameter may ever be set; a second call throws, even if the
            // first one is disabled.
            PriroraAssert.Assert(parameter != null);

            lock(accumulatedRangeShiftLock)
            {
                if(continuousGainParameter != null)
                {
                    throw new InvalidOperationException("A continuous range offsetter has already been set.");
                }
                continuousGainParameter = parameter;
                parameter.ValueUpdated += ContinuousGainParameter_ValueUpdated;
                parameter.IsEnabledChanged += ContinuousGainParameterOnIsEnabledChanged<TValue>;
                // Takes the current value at once, so the shift is correct before any update event
                // arrives.
                HandleContinuousGainParameterUpdate(parameter);
            }
        }

        void HandleContinuousGainParameterUpdate<TValue>(Parameter<TValue> parameter)
            where TValue : IConvertible
        {
            PriroraAssert.Assert(parameter != null);
            // While the parameter is disabled, the last continuous shift is kept rather than reset
            // to zero.
            if(!parameter.GetValue(out var value))
            {
                return; // Parameter is disabled.
            }
            // Any IConvertible value is converted through double, so integer and float gains both
            // work.
            continuousRangeShift = (float)Convert.ToDouble(value);
            SetRangeShift();
        }

        void ContinuousGainParameter_ValueUpdated<TValue>(object? sender, ParameterValueEventArgs<TValue> e)
            where TValue : IConvertible
        {
            lock(accumulatedRangeShiftLock)
            {
                continuousRangeShift = (float)Convert.ToDouble(e.Value);
                SetRangeShift();
            }
        }

        public void AttachSwitchedRangeShifter(Parameter<bool> switchedOffsetParameter, float offsetAmount)
        {
            PriroraAssert.Assert(switchedOffsetParameter != null);

            lock(accumulatedRangeShiftLock)
            {
                // Save parameter reference and gain offset in a dictionary, and monitor changes to switched offset parameter
                if(rangeSwitchParameterValues == null)
                {
                    rangeSwitchParameterValues = new Dictionary<Parameter<bool>, float>();
                }
                // Re-attaching the same parameter replaces its offset but subscribes the handler a
                // second time.
                rangeSwitchParameterValues[switchedOffsetParameter] = offsetAmount;
                switchedOffsetParameter.ValueUpdated += RangeSwitch_ValueUpdated;

                // Add parameter to the active list, if it's active.
                
                if(switchedOffsetParameter.GetValue(out var currentValue) && currentValue)
                {
                    if(rangeSwitchParameterActiveList == null)
                    {
                        rangeSwitchParameterActiveList = new List<Parameter<bool>>() { switchedOffsetParameter };
                    }
                    else
                    {
                        rangeSwitchParameterActiveList.Add(switchedOffsetParameter);
                    }
                    UpdateSwitchedRangeShiftDueToSuspension();
                }
            }
        }

        void RangeSwitch_ValueUpdated(object? sender, ParameterValueEventArgs<bool> e)
        {
            var param = sender as Parameter<bool>;
            PriroraAssert.Assert(param != null);

            lock(accumulatedRangeShiftLock)
            {
                if(rangeSwitchParameterValues == null)
                {
                    return;
                }
                // Events from parameters that are not attached are ignored.
                if(!rangeSwitchParameterValues.ContainsKey(param))
                {
                    return;
                }
                ProcessStateChangeOfAttachedParameterValue(param);
            }
        }

        /// <summary>
        /// Sets the value of an already-attached switched-range parameter, must have been previously added with
        /// <see cref="AttachSwitchedRangeShifter"/>.  Intended to be an internal/controller method.
        /// </summary>
        /// <param name="switchedOffsetParameter">The switched-offset parameter to set the value of.</param>
        /// <param name="forcedValue">
        /// The value to set the state to.  Typically this would only be set to <see langword="false"/> to force
        /// inactivity of a parameter if it's still on.
        /// </param>
        public void ForceSwitchedRangeShiftParameterState(Parameter<bool> switchedOffsetParameter,
            bool forcedValue)
        {
            ProcessStateChangeOfAttachedParameterValue(switchedOffsetParameter, forcedValue);
        }

        void ProcessStateChangeOfAttachedParameterValue(Parameter<bool> param, bool? forcedValue = default)
        {
            PriroraAssert.Assert(param != null);

            bool paramOn;
            if(forcedValue.HasValue)
            {
                // We force the value of this parameter if value is given, ignoring the actual parameter.
                paramOn = forcedValue.Value;
            }
            else if(!param.GetValue(out paramOn))
            {
                return; // Parameter is currently disabled.
            }

            if(paramOn)
            {
                if(rangeSwitchParameterActiveList == null)
                {
                    rangeSwitchParameterActiveList = new List<Parameter<bool>>() { param };
                }
                else
                {
                    // Duplicate "on" events are ignored, so an offset is never counted twice.
                    if(rangeSwitchParameterActiveList.Contains(param))
                    {
                        return;
                    }
                    rangeSwitchParameterActiveList.Add(param);
                }
            }
            else
            {
                // Turning off a switch that is not active does nothing and does not recalculate.
                if(rangeSwitchParameterActiveList == null ||
                    !rangeSwitchParameterActiveList.Remove(param))
                {
                    return;
                }
            }

            UpdateSwitchedRangeShiftDueToSuspension();
        }

        void UpdateSwitchedRangeShiftDueToSuspension()
        {
            // Total switched range shift amount with all attached switched-range shift parameters, or zero if suspended.
            switchedRangeShift = SwitchedRangeShiftingIsSuspended
                ? 0f
                : rangeSwitchParameterActiveList?.Sum(GetSwitchedRangeParameterShiftAmount) ?? 0;

            SetRangeShift();
        }

        public event EventHandler? AccumulatedRangeShiftChanged;

        void OnAccumulatedRangeShiftChanged()
        {
            AccumulatedRangeShiftChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    lock (accumulatedRangeShiftLock)
                    {
                        // Only switch subscriptions are removed; handlers on the continuous gain
                        // parameter stay attached.
                        AccumulatedRangeShiftChanged = null;
                        if (rangeSwitchParameterValues != null)
                        {
                            foreach (var key in rangeSwitchParameterValues.Keys)
                            {
                                key.ValueUpdated -= RangeSwitch_ValueUpdated;
                            }
                            rangeSwitchParameterValues.Clear();
                        }
                        rangeSwitchParameterActiveList?.Clear();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        void ContinuousGainParameterOnIsEnabledChanged<TValue>(object? sender, System.EventArgs eventArgs)
            where TValue : IConvertible
        {
            lock (accumulatedRangeShiftLock)
            {
                HandleContinuousGainParameterUpdate((Parameter<TValue>)sender!);
            }
        }

        float GetSwitchedRangeParameterShiftAmount(Parameter<bool> key)
        {
            // Every active parameter was first added to the dictionary, so this lookup does not
            // fail before disposal.
            return rangeSwitchParameterValues![key];
        }
    }
}
