/*
 * Drives a needle for the BusComp scale, combining several inputs by taking their maximum and
 * showing 1 when none is available. Its angle limits are recomputed in AdjustNeedleSize from the
 * container's aspect ratio, so UpdateAngle clamps to whatever range the last layout produced.
 * Three dependency properties supply the clip rectangle size and the rotation centre offset. They
 * have no change callbacks and are read only during AdjustNeedleSize.
 */
using PRIRORA.MeterSlotsLib;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class BusCompNeedle : MeterNeedle
    {
        public BusCompNeedle()
        {
            ScaleType = MeterDisplayType.BusComp;
            // This meter does GR needle averaging, not metering-level averaging, so prevent picking
            //  the middle of a stereo pair when metering stereo GR.
            m_signalLevel.CombinationMethod = MeteredValue.MultiSlotCombinationMethod.Max;
            m_signalLevel.NullValue = 1;
        }

        /// <summary>
        /// A change to any of these three values takes effect only the next time AdjustNeedleSize
        /// runs, because nothing here reacts to it directly.
        /// </summary>
        public static readonly DependencyProperty ClippingRectangleWidthProperty = DependencyProperty.Register(nameof(ClippingRectangleWidth), typeof(double), typeof(BusCompNeedle), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ClippingRectangleHeightProperty = DependencyProperty.Register(nameof(ClippingRectangleHeight), typeof(double), typeof(BusCompNeedle), new PropertyMetadata(0.0));
        public static readonly DependencyProperty YCentreOfRotationAdjustmentProperty = DependencyProperty.Register(nameof(YCentreOfRotationAdjustment), typeof(double), typeof(BusCompNeedle), new PropertyMetadata(0.0));

        private const double BackgroundPictureRatio = 0.5588235;
        private const double MaxBaseAngle = 39.0;
        private const double MinBaseAngle = -41.0;

        public double ClippingRectangleWidth
        {
            get => (double)GetValue(ClippingRectangleWidthProperty);
            set => SetValue(ClippingRectangleWidthProperty, value);
        }

        public double ClippingRectangleHeight
        {
            get => (double)GetValue(ClippingRectangleHeightProperty);
            set => SetValue(ClippingRectangleHeightProperty, value);
        }

        public double YCentreOfRotationAdjustment
        {
            get => (double)GetValue(YCentreOfRotationAdjustmentProperty);
            set => SetValue(YCentreOfRotationAdjustmentProperty, value);
        }

        protected override void UpdateAngle()
        {
            var dial = MeterTableMinAngle;
            // Linear map of the fill onto the current angle range; a fill of 0 lands exactly on
            // MeterTableMinAngle and takes the first branch.
            dial = MeterTableMinAngle + (MeterTableScale.GetMeterFill(m_signalLevel.Value, ScaleType) * (MeterTableMaxAngle - MeterTableMinAngle));

            // Clamping uses the table limits themselves, so the needle can reach the full,
            // aspect-scaled range.
            if (dial <= MeterTableMinAngle)
            {
                dummyCentreOfRotation.Angle = MeterTableMinAngle;
                CentreOfRotation.Angle = MeterTableMinAngle;
                return;
            }
            if (dial >= MeterTableMaxAngle)
            {
                dummyCentreOfRotation.Angle = MeterTableMaxAngle;
                CentreOfRotation.Angle = MeterTableMaxAngle;
                return;
            }
            dummyCentreOfRotation.Angle = dial;
            CentreOfRotation.Angle = dial;
        }

        protected override void AdjustNeedleSize(double containerHeight, double containerWidth)
        {
            var imageHeightInPixels = containerHeight;
            var yCenCalc = YCentreOfRotationAdjustment * containerHeight;

            var x = containerWidth * 0.5;
            var y = containerHeight * 0.2;
            // Scales the base angles by the container's width-to-height ratio relative to the
            // background picture's ratio. For a 170 × 100 container, ratio is about 0.95, giving
            // limits of about 37.05 and −38.95 degrees.
            var ratio = BackgroundPictureRatio * (containerWidth / containerHeight);

            MeterTableMaxAngle = MaxBaseAngle * ratio;
            MeterTableMinAngle = MinBaseAngle * ratio;

            // Rounds the needle width up to whole pixels: a width of 170 gives 2, and the
            // overshoot uses half of that.
            var width = Math.Ceiling(containerWidth * 0.01);
            //needle still moves a bit at the bottom, so clip out the bottom centreOfrotation point
            BottomClippingRectangle.Clip = new RectangleGeometry(new Rect(0, 0, ClippingRectangleWidth, ClippingRectangleHeight));
            Needle.SetValue(Canvas.LeftProperty, x);
            Needle.SetValue(Canvas.TopProperty, y);
            Needle.SetValue(WidthProperty, width);
            overshoot.SetValue(Canvas.LeftProperty, x);
            overshoot.SetValue(Canvas.TopProperty, y);
            overshoot.SetValue(WidthProperty, width / 2);
            // The needle spans the full container height, starting 20% down and placed at the
            // horizontal midpoint.
            overshoot.Height = Needle.Height = imageHeightInPixels;
            // The rotation centre's Y is YCentreOfRotationAdjustment taken as a fraction of the
            // height; for example, 0.9 with a height of 100 gives 90.
            CentreOfRotation.CenterY = dummyCentreOfRotation.CenterY = yCenCalc;
            CentreOfRotation.CenterX = dummyCentreOfRotation.CenterX = 0;
        }
    }
}
