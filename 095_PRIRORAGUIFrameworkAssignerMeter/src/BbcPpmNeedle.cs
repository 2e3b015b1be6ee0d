/*
 * Positions and rotates a needle for the BbcPpm scale on top of the shared MeterNeedle behaviour.
 * The scale spans ±54.4 degrees, but the needle is held within ±47 and starts at the lower stop.
 * AdjustNeedleSize lays the needle out from the container size. UpdateAngle turns the current
 * signal level into a rotation and applies it to both rotation transforms.
 */
using PRIRORA.MeterSlotsLib;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public class BbcPpmNeedle : MeterNeedle
    {
        public BbcPpmNeedle()
        {
            ScaleType = MeterDisplayType.BbcPpm;
            MeterTableMaxAngle = 54.4;
            MeterTableMinAngle = -MeterTableMaxAngle;
            dummyCentreOfRotation.Angle = ClampMinAngle;
            CentreOfRotation.Angle = ClampMinAngle;
            m_signalLevel.CombinationMethod = MeteredValue.MultiSlotCombinationMethod.FirstOfVisibleInputs;
            m_signalLevel.NullValue = -45; // Make this easier to identify than 0dBFs
        }

        private const double ClampMaxAngle = 47;
        private const double ClampMinAngle = -47;
        private const double ScaleImageMainRatio = 1.5297297;
        private const double NeedleRelativeYPos = 0.4571428;
        private const double NeedleRelativeXPos = 0.494952;
        private const double NeedleRelativeLength = 119.0 / 280.0;
        private const double NeedleRelativeYCentreOfRotation = 0.5514285;

        protected override void UpdateAngle()
        {
            var signalLevel = m_signalLevel.Value;
            // Maps the meter fill fraction linearly onto the table angles. A fill of 0.5 gives
            // -54.4 + 0.5 × 108.8 = 0 degrees. A fill of 0.95 gives about 48.96, which the next
            // checks clamp to 47.
            var dial = MeterTableMinAngle + (MeterTableScale.GetMeterFill(signalLevel, ScaleType) * (MeterTableMaxAngle - MeterTableMinAngle));

            if (dial <= ClampMinAngle)
            {
                dummyCentreOfRotation.Angle = ClampMinAngle;
                CentreOfRotation.Angle = ClampMinAngle;
                return;
            }
            if (dial >= ClampMaxAngle)
            {
                dummyCentreOfRotation.Angle = ClampMaxAngle;
                CentreOfRotation.Angle = ClampMaxAngle;
                return;
            }
            dummyCentreOfRotation.Angle = dial;
            CentreOfRotation.Angle = dial;
        }

        protected override void AdjustNeedleSize(double containerHeight, double containerWidth)
        {
            var imageHeightInPixels = ScaleImageMainRatio * containerHeight;
            // Because ratio divides by containerWidth, every value multiplied by it depends only
            // on containerHeight. With height 100 and width 200, ratio is about 0.765, giving x ≈
            // 75.7, y ≈ 35.0, needle height ≈ 32.5 and rotation centre Y ≈ 42.2; only needleWidth
            // (2) follows the width.
            var ratio = imageHeightInPixels / containerWidth;

            var x = containerWidth * NeedleRelativeXPos * ratio;
            var y = containerHeight * NeedleRelativeYPos * ratio;

            var yCentreOfRotation = containerHeight * NeedleRelativeYCentreOfRotation * ratio;
            var needleHeight = containerHeight * NeedleRelativeLength * ratio;
            var needleWidth = containerWidth * 0.01;

            Needle.SetValue(Canvas.LeftProperty, x);
            Needle.SetValue(Canvas.TopProperty, y);
            Needle.SetValue(WidthProperty, needleWidth);
            overshoot.SetValue(Canvas.LeftProperty, x);
            overshoot.SetValue(Canvas.TopProperty, y);
            overshoot.SetValue(WidthProperty, needleWidth / 2.0);
            overshoot.Height = Needle.Height = needleHeight;
            CentreOfRotation.CenterY = dummyCentreOfRotation.CenterY = yCentreOfRotation;
            // CenterX 0 pivots on the element's left edge, and CenterY uses the height-derived
            // centre computed above.
            CentreOfRotation.CenterX = dummyCentreOfRotation.CenterX = 0;
        }
    }
}
