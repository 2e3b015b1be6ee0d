/*
 * Turns a real-valued view model into normalized numbers for drawing a level bar: bar width, zero
 * position, whether the bar sits at zero, and an optional effective-value marker. SetViewModel
 * swaps event subscriptions, so any position, zero or validity change on the view model, or on the
 * effective value of the derived view model type, reruns UpdateParams. UpdateParams reads the
 * current state into locals. CompareAndSetParams then commits them and raises ParamsChanged only
 * when something moved beyond the tolerance.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner.Converters
{
    public class LevelBarParamsCalculator
    {
        private RealAssignerControlViewModel viewModel; // The view model whose property values are being displayed
        /// <summary>
        /// Set only when the view model is the derived effective type; otherwise null, and the
        /// effective-value outputs stay at their defaults.
        /// </summary>
        private EffectiveRealAssignerControlViewModel effectiveViewModel; // The view model whose property values are being displayed;

        /// <summary>
        /// Tolerance for change detection. For example, a bar width going from 0.500 to 0.504
        /// differs by 0.004, does not exceed it, and raises no ParamsChanged on its own.
        /// </summary>
        private const double width = 0.005;

        public LevelBarParamsCalculator()
        {
        }

        public event EventHandler ParamsChanged;

        public InputValidity VmInputValid { get; private set; }
        public OutputValidity VmOutputValid { get; private set; }
        public double BarWidthProportion { get; private set; }
        public double ZeroPosition { get; private set; }
        public bool BarIsAtZeroPostion { get; private set; }
        public double? EffectiveValueProportion { get; private set; }
        public bool EffectiveValueDiffers { get; private set; }
        public bool EffectiveValueAtZero { get; private set; }

        /// <summary>
        /// Handlers must be detached from the old view model before the fields are replaced;
        /// otherwise it would keep triggering updates on this instance. Passing null detaches
        /// everything and resets all outputs to defaults.
        /// </summary>
        public void SetViewModel(RealAssignerControlViewModel vm)
        {
            if (viewModel != null)
            {
                viewModel.Value.ZeroPositionChanged -= OnVmZeroPositionChanged;
                viewModel.Value.ControlPositionChanged -= OnVmControlPositionChanged;
                viewModel.InputValidityChanged -= OnVmInputValidityChanged;
                viewModel.OutputValidityChanged -= OnVmOutputValidityChanged;
            }
            if (effectiveViewModel != null)
            {
                effectiveViewModel.EffectiveValue.ControlPositionChanged -= OnChildControlPositionChanged;
                effectiveViewModel.EffectiveValue.ZeroPositionChanged -= OnChildZeroPositionChanged;
                effectiveViewModel.EffectiveValueDiffersChanged -= OnVmEffectiveValueDiffersChanged;
            }

            this.viewModel = vm;
            // Reads the field assigned on the line above, so the two assignments must stay in this
            // order.
            this.effectiveViewModel = viewModel as EffectiveRealAssignerControlViewModel;

            if (viewModel != null)
            {
                viewModel.Value.ZeroPositionChanged += OnVmZeroPositionChanged;
                viewModel.Value.ControlPositionChanged += OnVmControlPositionChanged;
                viewModel.InputValidityChanged += OnVmInputValidityChanged;
                viewModel.OutputValidityChanged += OnVmOutputValidityChanged;
            }
            if (effectiveViewModel != null)
            {
                effectiveViewModel.EffectiveValue.ControlPositionChanged += OnChildControlPositionChanged;
                effectiveViewModel.EffectiveValue.ZeroPositionChanged += OnChildZeroPositionChanged;
                effectiveViewModel.EffectiveValueDiffersChanged += OnVmEffectiveValueDiffersChanged;
            }
            // Computes the outputs right away, so listeners see values for the new view model
            // without waiting for its next event.
            UpdateParams();
        }

        /// <summary>
        /// When there is no view model, or its output is not Complete, only the validity values are
        /// carried over and the geometry stays at 0, false and null.
        /// </summary>
        private void UpdateParams()
        {
            InputValidity inputValid = default(InputValidity);
            OutputValidity outputValid = default(OutputValidity);
            double barWidthProportion = 0.0;
            double zeroPosition = 0.0;
            bool barIsAtZeroPosition = false;
            double? valueProportion = null;
            bool valueDiffers = false;
            bool valueAtZero = false;

            if (viewModel != null)
            {
                inputValid = viewModel.InputValid;
                outputValid = viewModel.OutputValid;

                if (outputValid == OutputValidity.Complete)
                {
                    barWidthProportion = GetValueProportion(viewModel.Value);
                    zeroPosition = GetZeroProportion(viewModel.Value);
                    barIsAtZeroPosition = GetValueAtZeroPosition(viewModel.Value);

                    if (effectiveViewModel != null)
                    {
                        valueProportion = GetValueProportion(effectiveViewModel.EffectiveValue);
                        valueDiffers = effectiveViewModel.EffectiveValueDiffers;
                        valueAtZero = GetValueAtZeroPosition(effectiveViewModel.EffectiveValue);
                    }
                }
            }

            CompareAndSetParams(inputValid, outputValid, barWidthProportion, zeroPosition, barIsAtZeroPosition, valueProportion, valueDiffers, valueAtZero);
        }

        /// <summary>
        /// All outputs are assigned together. A small drift below the tolerance is therefore stored
        /// whenever any other output does change, and ParamsChanged fires at most once per call.
        /// </summary>
        private void CompareAndSetParams(InputValidity inputValid, OutputValidity outputValid, double barWidthProportion, double zeroPosition, bool barIsAtZeroPosition, double? valueProportion, bool valueDiffers, bool valueAtZero)
        {
            if (VmInputValid != inputValid || VmOutputValid != outputValid || ValPropertyRequiresNotify(barWidthProportion, BarWidthProportion) || ValPropertyRequiresNotify(zeroPosition, ZeroPosition) || BarIsAtZeroPostion != barIsAtZeroPosition || ValPropertyRequiresNotify(valueProportion, EffectiveValueProportion) || EffectiveValueDiffers != valueDiffers || EffectiveValueAtZero != valueAtZero)
            {
                VmInputValid = inputValid;
                VmOutputValid = outputValid;
                BarWidthProportion = barWidthProportion;
                ZeroPosition = zeroPosition;
                BarIsAtZeroPostion = barIsAtZeroPosition;
                EffectiveValueProportion = valueProportion;
                EffectiveValueDiffers = valueDiffers;
                EffectiveValueAtZero = valueAtZero;

                ParamsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void OnVmInputValidityChanged(object sender, EventArgs e)
        {
            UpdateParams();
        }
        private void OnVmOutputValidityChanged(object sender, EventArgs e)
        {
            UpdateParams();
        }
        private void OnVmControlPositionChanged(object sender, EventArgs e)
        {
            UpdateParams();
        }
        private void OnChildControlPositionChanged(object sender, EventArgs e)
        {
            UpdateParams();
        }
        private void OnVmEffectiveValueDiffersChanged(object sender, EventArgs e)
        {
            UpdateParams();
        }
        private void OnVmZeroPositionChanged(object sender, EventArgs e)
        {
            UpdateParams();
        }
        private void OnChildZeroPositionChanged(object sender, EventArgs e)
        {
            UpdateParams();
        }

        /// <summary>
        /// Clamps ControlPosition to the 0..10 range and scales it to 0..1; for example 2.5 gives
        /// 0.25, 12 gives 1.0 and -3 gives 0. A NaN position fails both clamps and yields a NaN
        /// quotient, which is returned as 0.0.
        /// </summary>
        private double GetValueProportion(RealValueViewModel vm)
        {
            double value = vm.ControlPosition;

            double min = 0;
            double max = Math.Abs(-10);

            if (value < min)
            {
                value = min;
            }
            if (value > max)
            {
                value = max;
            }

            double temp = (value - min) / (max - min);
            return (double.IsNaN(temp)) ? 0.0 : Math.Abs(temp);
        }

        private static bool ValPropertyRequiresNotify(double d1, double d2)
        {
            return Math.Abs(d1 - d2) > width;
        }

        /// <summary>
        /// Both null needs no notify, exactly one null always does, and two values fall back to the
        /// tolerance check.
        /// </summary>
        private static bool ValPropertyRequiresNotify(double? d1, double? d2)
        {
            return d1.HasValue ? (d2.HasValue ? ValPropertyRequiresNotify(d1.Value, d2.Value) : true) : d2.HasValue;
        }

        /// <summary>
        /// Divides by the same 10 as GetValueProportion but does not clamp; for example -5 gives
        /// 0.5 because of the absolute value.
        /// </summary>
        private double GetZeroProportion(RealValueViewModel vm)
        {
            double vmMinMaxGain = vm.ZeroPosition;
            double temp = (vmMinMaxGain) / (Math.Abs(-10));
            return (double.IsNaN(temp)) ? 0.0 : Math.Abs(temp);
        }

        private bool GetValueAtZeroPosition(RealValueViewModel asVm)
        {
            // Counts as at zero when the control position is within 0.1 of the zero position, in
            // the view model's own units rather than in proportions.
            return Math.Abs(asVm.ControlPosition - asVm.ZeroPosition) < 0.1;
        }

    }
}
