/*
 * Converts the position and spread controls of a two-axis panner into the size and offset of a
 * rectangle drawn inside a display area of given width and height. AddViewModelHandlers attaches a
 * view model and routes its horizontal and vertical change events to one handler per axis. Each
 * handler recomputes its axis through CalculateDisplayParams, writes the result into a single
 * shared PanDisplayParams and raises DisplayParamsChanged. SetMaxWidthAndHeight and
 * SetMinXYDisplayRange set the area and the smallest bar size and, once a view model is attached,
 * redraw both axes. All of this state is read and written under one lock.
 */
using System;
using System.Windows;

using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.GUIFramework.Assigner.Converters
{
    /// <summary>
    /// Class to map inputs and knob settings to the corresponding values for the graph used by the PannerControlView
    /// </summary>
    public class PannerGraphParamsCalculator
    {
        /// <summary>
        /// One shared instance carries both axes; each recalculation overwrites its own axis's
        /// fields and sends the same object, so listeners see the latest values of both.
        /// </summary>
        private readonly PanDisplayParams thePanGraphParams = new PanDisplayParams();
        private PanGraphViewModel m_ViewModel;

        /// <summary>
        /// Smallest bar size in display units, and also the lower bound for m_XYRange.
        /// </summary>
        private int m_MinXYRange = 3;
        private int m_XYRange;
        private double m_MaxWidth;
        private double m_MaxHeight;
        /// <summary>
        /// Guards the range, the sizes and the shared params; Monitor locks are reentrant, so the
        /// setters can call the axis handlers while already holding it.
        /// </summary>
        private readonly object m_XyRangeLock = new object();

        public event EventHandler DisplayParamsChanged;

        public PannerGraphParamsCalculator() {}


        /// <summary>
        /// Changing the minimum resets m_XYRange to it, replacing any height-derived value until
        /// SetMaxWidthAndHeight runs again.
        /// </summary>
        public void SetMinXYDisplayRange(int minXYRange)
        {
            lock (m_XyRangeLock)
            {
                if (m_MinXYRange == minXYRange)
                    return;

                m_MinXYRange = minXYRange;
                m_XYRange = m_MinXYRange;
                if (m_ViewModel != null)
                {
                    HorizontalControlsChanged(this, EventArgs.Empty);
                    VerticalControlsChanged(this, EventArgs.Empty);
                }
            }
        }

        public void SetMaxWidthAndHeight(double maxWidth, double maxHeight)
        {
            lock (m_XyRangeLock)
            {
                m_MaxWidth = maxWidth;
                m_MaxHeight = maxHeight;
                // The minimum bar is 5% of the height, rounded down: height 200 gives 10, while
                // height 40 gives 2, which is raised to the minimum of 3.
                m_XYRange = (int)Math.Floor(0.05 * m_MaxHeight);
                if (m_XYRange < m_MinXYRange)
                    m_XYRange = m_MinXYRange;
                if (m_ViewModel != null)
                {
                    HorizontalControlsChanged(this, EventArgs.Empty);
                    VerticalControlsChanged(this, EventArgs.Empty);
                }
            }
        }


        private void HorizontalControlsChanged(object sender, EventArgs e)
        {
            lock (m_XyRangeLock)
            {
                // Nothing is computed or raised while either dimension is smaller than the minimum
                // bar size.
                if (m_MaxWidth < m_XYRange || m_MaxHeight < m_XYRange) return;
                CalculateDisplayParams(
                    m_ViewModel.HorizontalPosition,
                    m_ViewModel.HorizontalSpread,
                    m_ViewModel.HorizontalSpreadReducesPositionToMin,
                    m_MaxWidth,
                    m_XYRange,
                    // ReSharper disable once PossibleNullReferenceException
                    out var width,
                    out var offset,
                    out var xSpreadInverted
                );
                thePanGraphParams.XSpreadInverted = xSpreadInverted;
                thePanGraphParams.Width = width;
                thePanGraphParams.XOffset = offset;

                UpdateDisplayParams(thePanGraphParams);
            }
        }

        private void VerticalControlsChanged(object sender, EventArgs e)
        {
            lock (m_XyRangeLock)
            {
                if (m_MaxWidth < m_XYRange || m_MaxHeight < m_XYRange) return;
                CalculateDisplayParams(
                    m_ViewModel.VerticalPosition,
                    m_ViewModel.VerticalSpread,
                    m_ViewModel.VerticalSpreadReducesPositionToMin,
                    m_MaxHeight,
                    m_XYRange,
                    // ReSharper disable once PossibleNullReferenceException
                    out var height,
                    out var offset,
                    out var ySpreadInverted
                );
                thePanGraphParams.YSpreadInverted = ySpreadInverted;
                thePanGraphParams.Height = height;
                // Without travel inversion the offset is mirrored within the height, so a larger
                // position gives a smaller YOffset; with inversion the offset is used as computed.
                thePanGraphParams.YOffset = m_ViewModel.VerticalTravelInverted ? offset : m_MaxHeight - (height + offset);

                UpdateDisplayParams(thePanGraphParams);
            }
        }


        /// <summary>
        /// Computes one axis, with the bar size taken from the spread and its start from the
        /// position, both in the units of maxValue.
        /// </summary>
        private void CalculateDisplayParams(RealAssignerControlViewModel positionParams, RealAssignerControlViewModel spreadParams, bool spreadReducesPositionToMin, double maxValue, int minSize,
                                           out double size, out double offset, out bool spreadInverted)
        {
            var spreadIsValid = spreadParams.OutputValid == NetworkTypes.OutputValidity.Valid;
            // Spread InputValue is read as a percentage of the axis, with its sign giving
            // inversion; an invalid spread counts as 0.
            var normalisedSpreadValue = spreadIsValid ? Math.Abs(spreadParams.Value.InputValue / 100.0) : 0.0;
            spreadInverted = spreadIsValid && spreadParams.Value.InputValue < 0.0;

            size = normalisedSpreadValue * maxValue;
            // Bars thinner than 2 * minSize are padded: with maxValue 200 and minSize 10, a 5%
            // spread gives 10, padded by 5 to 15, and a spread of 0 gives exactly minSize.
            var sizeOffset = size < 2 * minSize ? minSize - size/2 : 0;
            size = size + sizeOffset;

            // An invalid position falls back to the midpoint of Minimum and Maximum.
            var normalisedPosValue = positionParams.OutputValid == NetworkTypes.OutputValidity.Valid
                ? positionParams.Value.InputValue / positionParams.Value.Maximum
                : (positionParams.Value.Minimum + positionParams.Value.Maximum) / 2.0;
            if (spreadReducesPositionToMin)
            {
                // Position is measured from the start of the axis and capped so at least minSize
                // remains before the end.
                offset = normalisedPosValue * (maxValue - sizeOffset);
                if (offset > maxValue - minSize)
                    offset = maxValue - minSize;
            }
            else
            {
                // Bar is centred on the axis middle: with maxValue 200, size 15 and sizeOffset 5,
                // position 0 gives 92.5 and position 1 gives 190, which the limit below brings to
                // 185.
                offset = normalisedPosValue * (maxValue - sizeOffset) / 2.0 - size / 2.0 + maxValue / 2.0;
            }

            // The limits are 0 and maxValue - size, the span in which the whole bar fits.
            offset = RangeLimitHelper.RangeLimit<double>(offset, 0.0, maxValue - size);
        }

        
        /// <summary>
        /// Stores the view model and subscribes both axes; nothing is computed until one of these
        /// events fires or a setter runs.
        /// </summary>
        public void AddViewModelHandlers(PanGraphViewModel vm)
        {
            m_ViewModel = vm;

            vm.HorizontalPosition.Value.MaximumChanged += HorizontalControlsChanged;
            vm.HorizontalPosition.Value.InputValueChanged += HorizontalControlsChanged;
            vm.HorizontalPosition.OutputValidityChanged += HorizontalControlsChanged;
            vm.HorizontalSpread.Value.InputValueChanged += HorizontalControlsChanged;
            vm.HorizontalSpread.OutputValidityChanged += HorizontalControlsChanged;
            vm.HorizontalSpreadReducesPositionToMinChanged += HorizontalControlsChanged;

            vm.VerticalPosition.Value.MaximumChanged += VerticalControlsChanged;
            vm.VerticalPosition.Value.InputValueChanged += VerticalControlsChanged;
            vm.VerticalPosition.OutputValidityChanged += VerticalControlsChanged;
            vm.VerticalSpread.Value.InputValueChanged += VerticalControlsChanged;
            vm.VerticalSpread.OutputValidityChanged += VerticalControlsChanged;
            vm.VerticalSpreadReducesPositionToMinChanged += VerticalControlsChanged;

            vm.VerticalTravelInvertedChanged += VerticalControlsChanged;
        }

        /// <summary>
        /// Unsubscribes the same handlers that AddViewModelHandlers attached.
        /// </summary>
        public void RemoveViewModelHandlers(PanGraphViewModel vm)
        {
            m_ViewModel = vm;

            vm.HorizontalPosition.Value.MaximumChanged -= HorizontalControlsChanged;
            vm.HorizontalPosition.Value.InputValueChanged -= HorizontalControlsChanged;
            vm.HorizontalPosition.OutputValidityChanged -= HorizontalControlsChanged;
            vm.HorizontalSpread.Value.InputValueChanged -= HorizontalControlsChanged;
            vm.HorizontalSpread.OutputValidityChanged -= HorizontalControlsChanged;
            vm.HorizontalSpreadReducesPositionToMinChanged -= HorizontalControlsChanged;

            vm.VerticalPosition.Value.MaximumChanged -= VerticalControlsChanged;
            vm.VerticalPosition.Value.InputValueChanged -= VerticalControlsChanged;
            vm.VerticalPosition.OutputValidityChanged -= VerticalControlsChanged;
            vm.VerticalSpread.Value.InputValueChanged -= VerticalControlsChanged;
            vm.VerticalSpread.OutputValidityChanged -= VerticalControlsChanged;
            vm.VerticalSpreadReducesPositionToMinChanged -= VerticalControlsChanged;

            vm.VerticalTravelInvertedChanged -= VerticalControlsChanged;
        }


        /// <summary>
        /// Called from inside the lock, so handlers run on the caller's thread while the lock is
        /// held.
        /// </summary>
        private void UpdateDisplayParams(PanDisplayParams par)
        {
            DisplayParamsChanged?.Invoke(this, new PanDisplayParamsEventArgs { Params = par });
        }
    }
}
