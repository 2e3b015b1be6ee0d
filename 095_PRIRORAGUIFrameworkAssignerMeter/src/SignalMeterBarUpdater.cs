using System;
using System.Diagnostics;
using PRIRORA.DisplayUtils;
using PRIRORA.MeterSlotsLib;
using PRIRORA.Severity;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    /// <summary>
    /// Class instance which can monitor the state of signal meter property holder and
    /// calculate signal bar fill height and inform signal meter bar rendering methods if it has changed
    /// </summary>
    public class SignalMeterBarUpdater
    {
        #region Constructor

        /// <summary>
        /// The display type is fixed here, before any bar info or dimensions are set.
        /// </summary>
        public SignalMeterBarUpdater(MeterDisplayType type)
        {
            meterPropertyHolder.SetMeterDisplayType(type);
        }
        #endregion Constructor

        #region Private Data

        /// <summary>
        /// Initial level in dB handed to the signal level holder.
        /// </summary>
        public const double InitDisplayDbVal = -61;
        /// <summary>
        /// Pixel heights are whole numbers, so 0.1 means any one-pixel change counts as a change.
        /// </summary>
        private const double UpdateTolerance = 0.1;
        /// <summary>
        /// With Stopwatch.Frequency ticks per second, 0.2 gives a 200 ms maximum wait between lazy
        /// updates.
        /// </summary>
        private const double UpdatePeriodFactor = 0.2;
        /// <summary>
        /// In lazy mode a fill proportion jump above 0.05 (5% of full scale) is shown immediately.
        /// </summary>
        private const double PeakUpdateSens = 0.05;

        private long lastUpdateTime;
        private bool meterOverloaded;
        private int dynamicUpdateCount;
        private bool updatePending;
        private double lastFillProportion;
        private double lastDisplayLevel;
        private double lastPeakDisplayLevel;

        // Usage of TraceSource is to provide simple meter debug capability
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource(nameof(SignalMeterBarUpdater));

        #endregion Private data

        #region Implementation methods

        private static double MaxUpdatePeriod
        {
            // Maximum time we can wait between dynamic meter updates
            get { return Stopwatch.Frequency * UpdatePeriodFactor; }
        }

        private bool UpdateDue
        {
            // A pending change always fires; skipped lazy changes fire once 200 ms have passed
            // since the last update.
            get { return updatePending || (dynamicUpdateCount > 0 && TicksSinceLastUpdate > MaxUpdatePeriod); }
        }

        private double TicksSinceLastUpdate
        {
            get { return Stopwatch.GetTimestamp() - lastUpdateTime; }
        }

        /// <summary>
        /// Order: level, then peak hold, then overload, all from the same refreshed state.
        /// </summary>
        private void PerformUpdate()
        {
            // Do the actual automated update based on most up to date meter state and config
            // Always display current level
            UpdateLevelBar();
            // Display peak hold level
            UpdatePeakHold();
            // Display overload bar if necessary
            UpdateOverload();
        }

        #endregion

        #region IHandlesMeterBarUpdates Implementation

        /// <summary>
        /// Client supplied handler to action display of main level meter bar fill volume
        /// </summary>
        private IHandlesMeterBarUpdates meterBarUpdateHandler;
        private IHandlesMeterPeakHoldUpdates peakHoldUpdateHandler;
        private IHandlesMeterOverloadUpdates signalMeterOverloadUpdater;

        public void SetMeterBarUpdateHandler(IHandlesMeterBarUpdates handler)
        {
            meterBarUpdateHandler = handler;
        }

        public void SetPeakHoldUpdateHandler(IHandlesMeterPeakHoldUpdates handler)
        {
            peakHoldUpdateHandler = handler;
        }

        public void SetOverloadUpdateHandler(IHandlesMeterOverloadUpdates handler)
        {
            signalMeterOverloadUpdater = handler;
        }
        #endregion IHandlesMeterBarUpdates Implementation

        #region Public Properties

        // Set to true when the peak hold level should be displayed
        private bool DisplayPeak { get; set; } = true;

        // Set to true when meter in over-load mode should show overload bar
        private bool DisplayOverload { get; set; } = true;

        // Lazy update mode - small level changes are only displayed after repeated polls
        // or once the maximum update period has elapsed
        private bool updateIsLazy;

        // Global property of this class - it specifies maximum height (in pixels) of level displays
        // Level display height is always in intergral pixels
        private double MaxSignalDisplayHeight { get; set; }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Allow update of whether peak should be displayed
        /// </summary>
        /// <param name="displayPeak">True for peak display false for no peak display</param>
        public void SetDisplayPeak(bool displayPeak)
        {
            DisplayPeak = displayPeak;
        }

        public void SetDisplayOverload(bool displayOverload)
        {
            DisplayOverload = displayOverload;
        }

        /// <summary>
        /// Tell meter the maximum height in pixels allocated to entire thermometer style meter
        /// This must be a real value
        /// </summary>
        /// <param name="maxDisplayHeight">Maximum possible height</param>
        public void SetMaxSignalDisplayHeight(double maxDisplayHeight)
        {
            // Height should be set before updates, since fill heights are proportion times this
            // value.
            MaxSignalDisplayHeight = maxDisplayHeight;
            PerformUpdate();
        }

        /// <summary>
        /// Configure specific instance of MeterPresenter to handle a signal meter
        /// </summary>
        /// <param name="meterBarInfo">Contains specific meter bar setup information</param>
        public void SetMeterBarInfo(MeterFormatConverter.SingleMeterBarInfo meterBarInfo)
        {
            try
            {
                meterPropertyHolder.MeterInfo = meterBarInfo;

                // Null bar info stores null and skips reinitialisation, leaving the meter's
                // current display as it is.
                if (meterPropertyHolder.MeterInfo == null)
                {
                    return;
                }
                ReinitialiseMeter();
            }
            catch (Exception exc)
            {
                // Logged and rethrown, unlike the renderer's methods which swallow exceptions.
                traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("SetMeterBarInfo threw {0}", exc));
                throw;
            }
        }

        public void SetMeterDisplayType(MeterDisplayType meterDisplayType)
        {
            meterPropertyHolder.SetMeterDisplayType(meterDisplayType);
            PerformUpdate();
        }

        public void ReinitialiseMeter()
        {
            // Allow update process to be immediately performed on new metering
            lastUpdateTime = 0;
            meterPropertyHolder.Reset();
            PerformUpdate();
        }

        public void RefreshAndUpdate()
        {
            // Get current meter value
            meterPropertyHolder.Refresh();
            PerformUpdate();
        }

        /// <summary>
        /// Allow changing of lazy update mode
        /// </summary>
        public void SetLazyUpdate(bool newState)
        {
            updateIsLazy = newState;
        }
        #endregion Events
     
        // Calculate level meter bar fill height and inform signal meter bar rendering methods if it has changed
        private void UpdateLevelBar()
        {
            // Calculate the new and old values as as observed by the user
            var oldDisplayFillProportion = lastFillProportion;
            // Old proportion is kept so lazy mode can compare the jump size between polls.
            lastFillProportion = meterPropertyHolder.SignalMeterFillProportion;
            var newDisplayLevel = CalculateLevelFillHeight();

            if (Math.Abs(newDisplayLevel - lastDisplayLevel) > UpdateTolerance)
            {
                lastDisplayLevel = newDisplayLevel;

                if (updateIsLazy)
                {
                    // Only update when the level has changed noticeably or enough polls have been skipped
                    if ((dynamicUpdateCount > 4) || (Math.Abs(oldDisplayFillProportion - lastFillProportion) > PeakUpdateSens))
                    {
                        dynamicUpdateCount = 0;
                        updatePending = true;
                    }
                    // Incremented even when just reset, so the count restarts at 1 after a forced
                    // update.
                    dynamicUpdateCount++; // Keep track of how many update polls have failed to update level bar
                }
                else
                {
                    updatePending = true;
                }
            }

            if (UpdateDue)
            {
                // Tell presentation layer about new state
                // Call back the client to let it set the level, allowing it to process levels how it wants
                meterBarUpdateHandler?.UpdateMeterBarLevel(lastDisplayLevel);
                lastUpdateTime = Stopwatch.GetTimestamp();
                dynamicUpdateCount = 0;
                updatePending = false;
            }
        }

        double CalculateLevelFillHeight()
        {
            // Calculate the graphical height of the level meter as we want to see it
            var fillHeight = lastFillProportion * MaxSignalDisplayHeight;
            // Capped one pixel below full height, e.g. height 100 and proportion 1.0 gives 99.
            if (fillHeight > MaxSignalDisplayHeight - 1)
            {
                fillHeight = MaxSignalDisplayHeight - 1;
            }
            if (fillHeight < 0)
            {
                fillHeight = 0;
            }

            // this is the fill height we want to display
            return Math.Ceiling(fillHeight);
        }

        void UpdatePeakHold()
        {
            if (DisplayPeak)
            {
                // Calculate the graphical height of the level meter as we want to see it
                var peakFillHeight = Math.Ceiling(meterPropertyHolder.PeakMeterFillProportion * MaxSignalDisplayHeight);
                // At least one pixel so the peak line stays visible at zero level.
                if (peakFillHeight < 1)
                {
                    peakFillHeight = 1;
                }

                // this is the fill height we want to display
                // Just tell peakHoldUpdateHandler about any change in peak hold proportion since we don't need more than 1 pixel resolution
                if (Math.Abs(peakFillHeight - lastPeakDisplayLevel) > UpdateTolerance)
                {
                    // Allow processing of peak hold level
                    peakHoldUpdateHandler?.UpdatePeakHoldLevel(peakFillHeight);
                    lastPeakDisplayLevel = peakFillHeight;
                }
            }
        }

        void UpdateOverload()
        {
            // Tell overload update handler about any change in overload state
            var newOverloadState = meterPropertyHolder.IsOverloaded && DisplayOverload;
            if (meterOverloaded != newOverloadState)
            {
                meterOverloaded = newOverloadState;
                signalMeterOverloadUpdater?.UpdateOverloadState(meterOverloaded);
            }
        }

        #region Private Data

        // Holds the meter state and calculates the fill proportions
        private readonly MeteredSignalLevel meterPropertyHolder =
            new MeteredSignalLevel(InitDisplayDbVal);
        #endregion Private Data
    }
}
