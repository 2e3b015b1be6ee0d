namespace PRIRORA.DeviceManagement.IO.Faders
{
    using System;
    using System.Diagnostics;
    using PRIRORA.Severity;
    using IO;
    using Options;

    /// <summary>
    /// Models the operation of a fader, including motor backstops, calibration, positioning.
    /// Host of the <see cref="PRIRORA.DeviceManagement.AssignerControls.FaderPositionAssignerControl"/>
    /// behaviour.
    /// </summary>
    public class FaderController
    {
        #region Constants.

        /// <summary>
        /// Constraints for fader positions.
        /// </summary>
        public static readonly int MinFaderPosition = 0;

        /// <summary>
        /// Position range 0..32767 with high-resolution faders, else 0..4095.
        /// </summary>
        public static readonly int MaxFaderPosition = Options.HasHighResolutionFaders ? 32767 : 4095;

        /// <summary>
        /// Units per step of a 12-bit range: 4096/4096 = 1, or 32768/4096 = 8. The thresholds below
        /// scale by it.
        /// </summary>
        private static readonly int faderScale = (MaxFaderPosition + 1) / 4096;

        /// <summary>
        /// The fraction of calibrated travel reserved below the PFL backstop notch, or zero when
        /// that option is off.
        /// </summary>
        private static readonly double backstopScale = Options.HasBackstopPfl ? (1.0 / 49.5) : 0.0;

        /// <summary>
        /// 2 or 16 position units, depending on resolution.
        /// </summary>
        public static readonly int FaderMoveThreshold = 2 * faderScale;

        /// <summary>
        /// Each calibrated end is pulled inward by 10 or 80 units so the reported travel stays
        /// inside the physical stops.
        /// </summary>
        private static readonly int minFaderCalibTol = 10 * faderScale;
        private static readonly int maxFaderCalibTol = 10 * faderScale;

        /// <summary>
        /// 2047 at low resolution, 16383 at high resolution.
        /// </summary>
        private static readonly int centreFaderPosition = MinFaderPosition + (MaxFaderPosition - MinFaderPosition) / 2;

        /// <summary>
        /// 40 or 327 units. This is also the distance IsNearTargetPosition treats as arrived.
        /// </summary>
        private static readonly int notchWidth = MaxFaderPosition / 100;

        // Calibration offsets and settings
        private static readonly int[] evenFaderCalibrationSteps = { 0, 1, 2, 1, 2, 0 };

        /// <summary>
        /// Must stay the same length as the even table, because NumCalibrationSteps is taken from
        /// the even one.
        /// </summary>
        private static readonly int[] oddFaderCalibrationSteps = { 2, 1, 0, 1, 2, 0 };

        public static readonly int NumCalibrationSteps = evenFaderCalibrationSteps.Length;

        private static readonly int[] calibrationPoints = { MinFaderPosition, centreFaderPosition, MaxFaderPosition };
        private static readonly int numCalibrationPoints = calibrationPoints.Length;

        #endregion Constants.

        private static readonly SeverityTraceSource Ts = new SeverityTraceSource("FaderController", SourceLevels.Warning);

        #region Member Variables.

        private readonly int faderIndex;

        // Low level fader hooks:
        private readonly FaderMotorEnable faderMotorEnable;

        private readonly FaderPositionOutput faderPositionOutput;

        /// <summary>
        /// Per-point sum or extreme of the readings, and how many readings were taken.
        /// StartCalibration resets both.
        /// </summary>
        private readonly int[] calibrationReadings = new int[numCalibrationPoints];
        private readonly int[] calibrationCounts = new int[numCalibrationPoints];

        private readonly IControlsFaderBackstopPfl backstopPflController;
        private int faderPhysicalPosition = MinFaderPosition;
        private int minPhysicalPosition;
        private int maxPhysicalPosition = MaxFaderPosition;
        private AssignerControls.FaderPositionAssignerControl assignerControl;

        /// <summary>
        /// Model fader touched state. Flags whether the user is touching the fader (out of band).
        /// </summary>
        private bool isTouched;

        /// <summary>
        /// Last model position set; null forces the next position to be sent.
        /// </summary>
        private int? modelPosition;

        /// <summary>
        /// Models the operational state of the Fader during calibration.
        /// </summary>
        private enum FaderCalibrationState
        {
            calibrationStateNone      = 0,
            calibrationStateObtain    = 1,
            calibrationStateCancelled = 2
        }

        #region Calibration.

        /// <summary>
        /// Calibration state.
        /// </summary>
        private FaderCalibrationState calibrationState;

        /// <summary>
        /// Whether or not fader got new calibration data.
        /// </summary>
        private bool hasNewReading;

        #endregion Calibration.
        #endregion Member Variables.

        #region Constructors.

        /// <summary>
        /// Initializes a new instance of the <see cref="FaderController"/> class.
        /// </summary>
        /// <param name="faderIndex">The index of the fader.</param>
        /// <param name="faderMotorEnable">Dependency injection of the fader motor enable IO class.</param>
        /// <param name="faderPositionOutput">Dependency injection of the fader position IO class.</param>
        /// <param name="backstopPflController">Dependency injection of the backstop and PFL IO class.</param>
        public FaderController(int faderIndex, FaderMotorEnable faderMotorEnable, FaderPositionOutput faderPositionOutput, IControlsFaderBackstopPfl backstopPflController = null)
        {
            this.faderIndex = faderIndex;
            this.faderMotorEnable = faderMotorEnable;
            this.faderPositionOutput = faderPositionOutput;
            this.backstopPflController = backstopPflController;

            isTouched = false;
            minPhysicalPosition = MinFaderPosition;
            maxPhysicalPosition = MaxFaderPosition;
        }

        #endregion Constructors.

        /// <summary>
        /// Gets the index of this controller (and thus fader).
        /// </summary>
        public int FaderIndex
        {
            get { return faderIndex; }
        }

        /// <summary>
        /// Gets or sets the last physical fader position reported by the Tile.
        /// </summary>
        private int FaderPhysicalPosition
        {
            get { return faderPhysicalPosition; }
            set { faderPhysicalPosition = value; }
        }

        /// <summary>
        /// The current physical position converted to the model range.
        /// </summary>
        internal int HideFunction => PhysicalToModel(FaderPhysicalPosition);

        /// <summary>
        /// Connects this Controller to the <see cref="PRIRORA.DeviceManagement.AssignerControls.FaderPositionAssignerControl"/>.
        /// </summary>
        /// <param name="control">An instance of <see cref="PRIRORA.DeviceManagement.AssignerControls.FaderPositionAssignerControl"/>.</param>
        public void SetFaderPositionAssignerControl(AssignerControls.FaderPositionAssignerControl control)
        {
            assignerControl = control;
        }

        /// <summary>
        /// Handles touch disconnection from the owner Tile.
        /// </summary>
        public void HandleTileDisconnect()
        {
            // A disconnected Tile sends no release, so an un-touch is injected. Otherwise the
            // motor would stay disabled and the assigner would think the fader is held.
            if (isTouched)
            {
                Ts.TraceEvent(TraceEventType.Error, 0, "HandleTileDisconnect: Passing in un-touch on disconnection.");
                HandleTouchEvent(0);
            }

            if (InCalibrationMode)
            {
                calibrationState = FaderCalibrationState.calibrationStateCancelled;
            }
        }

        /// <summary>
        /// Handles the receipt of a Fader Touch Status. Host fader controller handles the touch state
        /// of the corresponding fader.
        /// </summary>
        /// <param name="state">The state of the touch.</param>
        public void HandleTouchEvent(byte state)
        {
            // Touch is ignored during calibration so the motor keeps driving to the calibration
            // points.
            if (InCalibrationMode)
            {
                return;
            }

            isTouched = state > 0;

            if (isTouched)
            {
                // The motor is disabled as soon as the fader is touched so it does not fight the
                // user's hand.
                faderMotorEnable.Enable = false;
            }

            // Inform the controlling assigner component of touch state, but
            // ***only*** if that component is already known, else the state that
            // we are supposed to push back down doesn't exist yet.
            if (assignerControl != null)
            {
                assignerControl.HandleTouchEvent(isTouched);
            }

            // On release, the motor is re-enabled only if the fader is more than notchWidth from
            // the last commanded position.
            if (!isTouched && !IsNearTargetPosition(FaderPhysicalPosition))
            {
                faderMotorEnable.Enable = true;
            }
        }

        public void ReapplyFaderPosition()
        {
            if (!isTouched)
            {
                faderMotorEnable.Enable = true;
            }
        }

        /// <summary>
        /// Determines whether we are within threshold distance of the target position.
        /// This has nothing to do with "notch" state.
        /// </summary>
        private bool IsNearTargetPosition(int physicalPos)
        {
            // Compares against the last position sent to the Tile, in physical units.
            return Math.Abs(physicalPos - faderPositionOutput.Position) <= notchWidth;
        }

        /// <summary>
        /// Handles the receipt of a Fader Position Status.
        /// </summary>
        /// <param name="position">The position of the fader in integer device position.</param>
        /// <remarks>
        /// Note that this method is run on the transport event thread, not the UI thread.
        /// </remarks>
        public void HandlePositionEvent(int position)
        {
            // Stored even during calibration, because AddCalibrationReading samples this value.
            FaderPhysicalPosition = position;

            if (InCalibrationMode)
            {
                this.hasNewReading = true;
                return;
            }

            if (isTouched)
            {
                if (assignerControl != null)
                {
                    int modelPos = PhysicalToModel(position);

                    assignerControl.HandlePositionEvent(modelPos);

                    Ts.TraceEvent(
                        TraceEventType.Verbose,
                        0,
                        "Injecting physical position: {0}, model position: {1}",
                        position,
                        modelPos);
                }
            }
            else
            {
                // Re-enables the motor when the untouched fader drifts from its target, for
                // example after the motor auto-disable timeout.
                if (!faderMotorEnable.Enable && !IsNearTargetPosition(position))
                {
                    faderMotorEnable.Enable = true;
                }
            }
        }

        /// <summary>
        /// Sets the position of the fader, and if the motor is enabled, instructs the physical motor.
        /// </summary>
        /// <param name="position">The position of the fader.</param>
        public void SetPosition(int position)
        {
            if (!InCalibrationMode)
            {
                // An int compared with int? is never equal to null, so the first call after
                // modelPosition is reset always sends.
                if (position != modelPosition)
                {
                    modelPosition = position;

                    int phys = ModelToPhysical(position);

                    // The target is still sent while touched, so the motor heads there once
                    // released. Only the enable is held back.
                    MoveToPhysicalPosition(phys, isTouched);

                    Ts.TraceEvent(
                        TraceEventType.Verbose,
                        0,
                        "Setting model position: {0}, physical position: {1}",
                        position,
                        phys);
                }
            }
        }

        private void MoveToPhysicalPosition(int physicalPos, bool touched)
        {
            faderPositionOutput.Position = physicalPos;

            if (!touched)
            {
                faderMotorEnable.Enable = true;
            }
        }
        #region Utility functions.

        /// <summary>
        /// Determines the position of input v along line (x0, y0) to (x1, y1).
        /// </summary>
        /// <param name="v">The input value.</param>
        /// <param name="x0">The first X coordinate.</param>
        /// <param name="x1">The second X coordinate.</param>
        /// <param name="y0">The first Y coordinate.</param>
        /// <param name="y1">The second Y coordinate.</param>
        /// <returns>The position along the line.</returns>
        private static double Interpolate(double v, double x0, double x1, double y0, double y1)
        {
            // When x1 equals x0 this divides by zero, giving infinity or NaN.
            var pos = (v - x0) / (x1 - x0);
            return y0 + pos * (y1 - y0);
        }

        /// <summary>
        /// Given a model position, returns the (clamped, limited) physical position
        /// </summary>
        /// <param name="position">The position to convert.</param>
        /// <returns>The position post conversion.</returns>
        private int ModelToPhysical(int position)
        {
            // Maps 0..MaxFaderPosition onto the calibrated span. For example, with min 82, max
            // 4085 and position 2047, the result is 82 + 0.5 × 4003 = 2083, truncated.
            return (int)Interpolate(position, 0, MaxFaderPosition, minPhysicalPosition, maxPhysicalPosition);
        }

        /// <summary>
        /// Given a physical position, returns the model position
        /// </summary>
        /// <param name="position">The position to convert.</param>
        /// <returns>The position post conversion.</returns>
        private int PhysicalToModel(int position)
        {
            // Readings outside the calibrated span are clamped, so the model only ever sees values
            // from 0 to MaxFaderPosition.
            var clampedPos = Math.Min(Math.Max(position, minPhysicalPosition), maxPhysicalPosition);

            return (int)Interpolate(clampedPos, minPhysicalPosition, maxPhysicalPosition, 0, MaxFaderPosition);
        }

        #endregion Utility functions.

        /// <summary>
        /// Instructs the new PFL notch and position to the notch
        /// </summary>
        public void SetFaderNotchParameters()
        {
            if (backstopPflController != null)
            {
                // The notch is placed at the calibrated minimum, which EndCalibration may have
                // raised by backstopScale.
                backstopPflController.SetFaderBackstopPflNotchPosition(minPhysicalPosition);
                backstopPflController.SetFaderBackstopPflEnable(true);
            }
        }

        public bool InCalibrationMode
        {
            get { return calibrationState != FaderCalibrationState.calibrationStateNone; }
        }

        public bool CalibrationCancelled
        {
            get { return calibrationState == FaderCalibrationState.calibrationStateCancelled; }
        }

        /// <summary>
        /// Starts calibration
        /// </summary>
        public void StartCalibration()
        {
            Ts.TraceEvent(TraceEventType.Information, 0, $"Starting calibration for fader {FaderIndex}");

            calibrationState = FaderCalibrationState.calibrationStateObtain;

            // Readings are seeded with the nominal points. Ends that get no reading therefore keep
            // the full range, and the ends can only tighten.
            for (int v = 0; v < numCalibrationPoints; v++)
            {
                calibrationReadings[v] = calibrationPoints[v];
                calibrationCounts[v] = 0;
            }

            if (backstopPflController != null)
            {
                // The backstop is disabled during calibration so the fader can reach its true
                // bottom stop.
                backstopPflController.SetFaderBackstopPflEnable(false);
            }

            MoveToPhysicalPosition(centreFaderPosition, false);
        }

        public void SetPositionFromCalibrationStep(int step)
        {
            if (calibrationState == FaderCalibrationState.calibrationStateObtain)
            {
                if (IsValidCalibrationStep(step))
                {
                    MoveToPhysicalPosition(GetCalibrationStepPosition(step), false);
                }
                else
                {
                    Ts.TraceEvent(TraceEventType.Error, "SetFaderPositionFromCalibrationStep for fader {0} given invalid step {1}.", FaderIndex, step);
                }
            }
        }

        private static bool IsValidCalibrationStep(int step)
        {
            return 0 <= step && step < NumCalibrationSteps;
        }

        private int GetCalibrationStepPosition(int step)
        {
            int i = GetCalibrationPointIndex(step);
            return calibrationPoints[i];
        }

        private int GetCalibrationPointIndex(int step)
        {
            return (FaderIndex % 2 == 0) ? evenFaderCalibrationSteps[step] : oddFaderCalibrationSteps[step];
        }

        public void EndCalibration()
        {
            int min;
            int max;

            if (calibrationState == FaderCalibrationState.calibrationStateObtain)
            {
                for (int v = 0; v < numCalibrationPoints; v++)
                {
                    // Only the centre point accumulates sums. The end counts are at most 1, so
                    // they are never divided.
                    if (calibrationCounts[v] > 1)
                    {
                        calibrationReadings[v] = calibrationReadings[v] / calibrationCounts[v];
                    }

                    Ts.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "Calibration for fader {0}: point {1}, count {2}, setpos {3}, readpos {4}",
                        FaderIndex,
                        v,
                        calibrationCounts[v],
                        calibrationPoints[v],
                        calibrationReadings[v]);
                }

                bool error = false;

                // Readings must not decrease from min to centre to max. Any inversion drops the
                // whole measurement and falls back to the nominal points.
                for (int v = 1; v < numCalibrationPoints; v++)
                {
                    error |= calibrationReadings[v - 1] > calibrationReadings[v];
                }

                if (error)
                {
                    Array.Copy(calibrationPoints, calibrationReadings, numCalibrationPoints);
                    Ts.TraceEvent(TraceEventType.Error, 0, "Bad calibration for fader {0}; resetting to default calibration", FaderIndex);
                }

                // With a backstop, min is raised by span/49.5. For example, readings 10..4085 give
                // 10 + 4075/49.5 ≈ 92.
                min = backstopPflController != null
                    ? (int)(calibrationReadings[0] + (calibrationReadings[numCalibrationPoints - 1] - calibrationReadings[0]) * backstopScale)
                    : calibrationReadings[0];

                max = calibrationReadings[numCalibrationPoints - 1];
            }
            else
            {
                // A cancelled or inactive calibration keeps the current range but still goes
                // through SetFaderMinMax, which ends calibration mode.
                min = minPhysicalPosition;
                max = maxPhysicalPosition;

                Ts.TraceEvent(TraceEventType.Warning, "Fader Calibration for fader {0} cancelled so retaining previous calibration", FaderIndex);
            }

            SetFaderMinMax(min, max);
        }

        public void GetFaderMinMax(out int minPhysicalPosition, out int maxPhysicalPosition)
        {
            minPhysicalPosition = this.minPhysicalPosition;
            maxPhysicalPosition = this.maxPhysicalPosition;
        }

        private void CheckCalibrationTolerance(int minPhysicalPosition, int maxPhysicalPosition)
        {
            // 10% of full range (409 or 3276). Out-of-tolerance values are only logged and still
            // applied.
            var threshold = (int)(MaxFaderPosition * 0.1);
            if (Math.Abs(MinFaderPosition - minPhysicalPosition) > threshold)
            {
                Ts.TraceEvent(TraceEventType.Warning, 0, string.Format("New minimum fader value was outside tolerance for minimum value: {0}, Fader index {1}", minPhysicalPosition, FaderIndex));
            }

            if (Math.Abs(MaxFaderPosition - maxPhysicalPosition) > threshold)
            {
                Ts.TraceEvent(TraceEventType.Warning, 0, string.Format("New maximum fader value was outside tolerance for maximum value: {0}, Fader index {1}", maxPhysicalPosition, FaderIndex));
            }
        }

        public void SetFaderMinMax(int minPhysicalPosition, int maxPhysicalPosition)
        {
            CheckCalibrationTolerance(minPhysicalPosition, maxPhysicalPosition);

            this.minPhysicalPosition = minPhysicalPosition;
            this.maxPhysicalPosition = maxPhysicalPosition;
            // Calibration mode must be cleared before SetPosition, which ignores calls during
            // calibration.
            calibrationState = FaderCalibrationState.calibrationStateNone;
            // Clearing the last model position forces SetPosition(0) to send the new physical
            // minimum.
            modelPosition = null;

            SetPosition(0);
            SetFaderNotchParameters();
            assignerControl?.RefreshDisplay();
        }

        public void AddCalibrationReading(int step)
        {
            if (InCalibrationMode && IsValidCalibrationStep(step))
            {
                // A reading is used only if a position event arrived since the last sample, so a
                // stale position is never counted twice.
                if (this.hasNewReading)
                {
                    this.hasNewReading = false;
                    int value = FaderPhysicalPosition;

                    value = Math.Min(value, MaxFaderPosition);
                    value = Math.Max(value, MinFaderPosition);

                    int point = GetCalibrationPointIndex(step);

                    // After the tolerance shift, the min reading keeps the highest value seen and
                    // the max reading keeps the lowest, so both stay inside the measured stops.
                    if (point == 0)
                    {
                        value += minFaderCalibTol;
                    }
                    else if (point == numCalibrationPoints - 1)
                    {
                        value -= maxFaderCalibTol;
                    }

                    if (point == 0)
                    {
                        calibrationReadings[point] = Math.Max(calibrationReadings[point], value);
                        calibrationCounts[point] = 1;
                    }
                    else if (point == numCalibrationPoints - 1)
                    {
                        calibrationReadings[point] = Math.Min(calibrationReadings[point], value);
                        calibrationCounts[point] = 1;
                    }
                    else
                    {
                        // The first centre reading replaces the seeded nominal value instead of
                        // adding to it.
                        if (calibrationCounts[point] == 0)
                        {
                            calibrationReadings[point] = value;
                        }
                        else
                        {
                            calibrationReadings[point] += value;
                        }

                        calibrationCounts[point]++;
                    }

                    Ts.TraceEvent(
                        TraceEventType.Information,
                        0,
                        "Got calibration reading: fader {0}, point {1}, num {2}, setpos {3}, readpos {4}",
                        FaderIndex,
                        point,
                        calibrationCounts[point],
                        GetCalibrationStepPosition(step),
                        value);
                }
                else
                {
                    Ts.TraceEvent(TraceEventType.Error, 0, "No new calibration value: step {0}, fader {1}", step, FaderIndex);
                }
            }
        }
    }
}
