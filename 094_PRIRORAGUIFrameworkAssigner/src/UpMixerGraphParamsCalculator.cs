/*
 * Turns two view-model values into the size and offset of a graph drawn inside a bounded area and
 * publishes them through DisplayParamsChanged. SetMaxWidthAndHeight fixes the area and derives a
 * minimum size from it. The bias view model drives the vertical offset; the divergence view model
 * drives the width and horizontal offset. Each Subscribe call stores its view model and hooks its
 * change events. All calculations run under one lock and write into a single shared
 * PanDisplayParams instance, which is raised to subscribers while the lock is held.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.GUIFramework.Assigner
{
    /// <summary>
    /// Calculates graph size and position based on current and
    /// minimum and maximum width and height.
    /// </summary>
    public class UpMixerGraphParamsCalculator
    {
        /// <summary>
        /// Tolerance for treating the graph size as equal to the maximum, when there is no room
        /// left to offset it.
        /// </summary>
        private const double PositionForDefault = 0.001;
        private const double MinimumZero = 0;
        /// <summary>
        /// Control position at which the width shrinks to its minimum; positions 0 and 20 both give
        /// full width.
        /// </summary>
        private const double MiddlePosition = 10;

        private readonly object mLock = new object();
        private double _maxWidth;
        private double _maxHeight;
        private double _minWidth;
        private double _minHeight;
        /// <summary>
        /// The same instance is updated by both axis handlers and passed with every event, so
        /// fields set by one axis persist into the other's events.
        /// </summary>
        private readonly PanDisplayParams _previousResult = new PanDisplayParams();

        private RealAssignerControlViewModel vertProperties;
        private RealAssignerControlViewModel horizProperties;
        public EventHandler DisplayParamsChanged;

        public void SetMaxWidthAndHeight(double maxWidth, double maxHeight)
        {
            lock (mLock)
            {
                _maxWidth = maxWidth;
                _maxHeight = maxHeight;
                // Set minimum sizes.
                _minWidth = (int) Math.Floor(0.05 * _maxHeight); 
                // Both minimums come from the height: a max height of 100 gives 5, while 40 gives
                // 2, which is raised to 3.
                if (_minWidth < 3)
                {
                    _minWidth = 3;
                }

                _minHeight = _minWidth;

                // Recomputes both axes against the new bounds once a bias view model is
                // subscribed; the handlers re-enter this lock on the same thread.
                if (vertProperties != null)
                {
                    VertPropertiesChanged(this, EventArgs.Empty);
                    HorizPropertiesChanged(this, EventArgs.Empty);
                }
            }
        }

        private void VertPropertiesChanged(object sender, EventArgs e)
        {
            lock (mLock)
            {

                // Skips the update when the area is below the minimum, e.g. a max width of 2
                // against the floor of 3.
                if (_maxWidth < _minWidth || _maxHeight < _minHeight)
                {
                    return;
                }

                _previousResult.YSpreadInverted = false;

                // Never shrink beyond minimum size.
                _previousResult.Height = _minHeight;
                
                double heightRange = vertProperties.Value.Maximum;
                // An offset is computed only when the height leaves room to move and the Maximum
                // is non-zero, avoiding division by zero.
                if (Math.Abs(_previousResult.Height - _maxHeight) > PositionForDefault && !Equals(heightRange, MinimumZero))
                {
                    // An invalid input places the graph as if the value were 0.5.
                    double vertValue = vertProperties.InputValid == InputValidity.Valid ? vertProperties.Value.InputValue : 0.5;
                    // Scales the value over the free height; e.g. max height 100, min 5, Maximum 1
                    // and value 0.5 give 47.5.
                    double yOffsetUnclamped = vertValue * (_maxHeight - _minHeight) / heightRange;
                    // Clamps the offset so the graph stays between 0 and the bottom of the area.
                    if (yOffsetUnclamped < 0)
                    {
                        yOffsetUnclamped = 0;
                    }
                    else if (yOffsetUnclamped + _previousResult.Height > _maxHeight)
                    {
                        yOffsetUnclamped = _maxHeight - _previousResult.Height;
                    }

                    _previousResult.YOffset = yOffsetUnclamped;
                }
                else
                {
                    _previousResult.YOffset = 0;
                }

                UpdateCachedParams(_previousResult);
            }
        }
        
        private void HorizPropertiesChanged(object sender, EventArgs e)
        {
            lock (mLock)
            {
                if (_maxWidth < _minWidth || _maxHeight < _minHeight)
                {
                    return;
                }

                double controlPositionTemp = 0;
                // Invalid output uses the middle position, giving minimum width; otherwise the
                // sign of ControlPosition is dropped.
                controlPositionTemp = horizProperties.OutputValid != OutputValidity.Valid ? MiddlePosition : Math.Abs(horizProperties.Value.ControlPosition);

                _previousResult.XSpreadInverted = false;

                // Work out width.
                _previousResult.Width = ((Math.Abs((MiddlePosition - controlPositionTemp)) * (_maxWidth - _minWidth) / MiddlePosition) + _minWidth);

                // A width within 0.001 of the maximum fills the area, so the X offset is 0.
                if (Math.Abs(_previousResult.Width - _maxWidth) > PositionForDefault && !Equals(MiddlePosition, MinimumZero))
                {
                    // Work out X offset.

                    double xOffsetTemp;
                    // With max width 200 and min 5 this is 10*195/20 + 2.5 = 100; subtracting from
                    // 200 leaves the centre, 100.
                    xOffsetTemp = Math.Abs(MiddlePosition) * (_maxWidth - _minWidth) / 20 + _minWidth / 2;

                    // Subtracting half the width from this centre point, as done next, centres the
                    // graph, before it is clamped to the area.
                    xOffsetTemp = _maxWidth - xOffsetTemp;

                    // Offset by half the width of the image.
                    xOffsetTemp -= (_previousResult.Width / 2);
                    // Keep from moving beyond side.
                    if (xOffsetTemp < 0)
                    {
                        xOffsetTemp = 0;
                    }
                    else if (xOffsetTemp + _previousResult.Width > _maxWidth)
                    {
                        xOffsetTemp = _maxWidth - _previousResult.Width;
                    }

                    _previousResult.XOffset = xOffsetTemp;
                }
                else
                {
                    _previousResult.XOffset = 0;
                }

                UpdateCachedParams(_previousResult);
            }
        }

        /// <summary>
        /// The bias view model feeds the vertical calculation; its input value, Maximum and input
        /// validity changes trigger a recompute.
        /// </summary>
        public void SubscribeToBiasVm(RealAssignerControlViewModel vm)
        {
            vertProperties = vm;
            vm.Value.InputValueChanged += VertPropertiesChanged;
            vm.Value.MaximumChanged += VertPropertiesChanged;
            vm.InputValidityChanged += VertPropertiesChanged;
        }

        /// <summary>
        /// Clears the stored view model before unhooking, so it must be the same instance that was
        /// subscribed.
        /// </summary>
        public void UnsubscribeFromBiasVm(RealAssignerControlViewModel vm)
        {
            vertProperties = null;
            vm.Value.InputValueChanged -= VertPropertiesChanged;
            vm.Value.MaximumChanged -= VertPropertiesChanged;
            vm.InputValidityChanged -= VertPropertiesChanged;
        }

        /// <summary>
        /// The divergence view model feeds width and horizontal offset, recomputed when its control
        /// position, Maximum or input validity changes.
        /// </summary>
        public void SubscribeToDivergenceVm(RealAssignerControlViewModel vm)
        {
            horizProperties = vm;
            vm.Value.ControlPositionChanged += HorizPropertiesChanged;
            vm.Value.MaximumChanged += HorizPropertiesChanged;
            vm.InputValidityChanged += HorizPropertiesChanged;
        }

        public void UnsubscribeFromDivergenceVm(RealAssignerControlViewModel vm)
        {
            horizProperties = null;
            vm.Value.ControlPositionChanged -= HorizPropertiesChanged;
            vm.Value.MaximumChanged -= HorizPropertiesChanged;
            vm.InputValidityChanged -= HorizPropertiesChanged;
        }

        private void UpdateCachedParams(PanDisplayParams info)
        {
            // Copies the delegate first so it cannot become null between the check and the call.
            var handler = DisplayParamsChanged;
            if (handler != null)
            {
                handler(this,
                    new PanDisplayParamsEventArgs()
                    {
                        Params = info
                    });
            }
        }
    }
}
