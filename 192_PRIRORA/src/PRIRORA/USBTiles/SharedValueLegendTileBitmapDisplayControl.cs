/*
 * Controls when a shared value legend may be redrawn while values are also being shown on it.
 * DisplayValue shows a value, sets a touched flag and restarts a one-shot timer; until the timer
 * fires, legend updates are dropped. When it fires, the flag is cleared and the last legend is
 * redrawn unless this surface is blocked. CheckAndDrawLegend marks the control blocked whenever
 * the prepare arguments list this surface's id as a toucher, and draws only when neither blocked
 * nor touched. Legend drawing from the caller and from the timer thread is serialized on
 * _syncRoot.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.DisplayUtils;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.USBTiles
{
    public abstract class SharedValueLegendTileBitmapDisplayControl : ValueLegendTileBitmapDisplayControl, IDisposable
    {
        private const int DisplayTimerMax = 1000; //milliseconds
        private readonly object _syncRoot;
        private Timer resetTouchedFlag;
        private bool touchedByOtherDashboard;
        private bool blockedWaitForReply;
        private SurfaceId? _surfaceId;
        private bool recentlyMovedAware;

        private static readonly SeverityTraceSource Source =
                new SeverityTraceSource("SharedValueLegendTileBitmapDisplayControl");
        
        protected SharedValueLegendTileBitmapDisplayControl(string name, AssignerRegularity regularity, int regular, int index,
            TileBitmapDisplay tileBitmapDisplay)
            : base(name, regularity, regular, index, tileBitmapDisplay)
        {
            NetworkConnectionManager.Instance.SurfaceIdChanged += UpdateSurfaceId;
            UpdateSurfaceId();

            // Created without a due time, so the timer stays idle until DisplayValue arms it.
            resetTouchedFlag = new Timer(HandleDisplayTimerExpired);

            _syncRoot = new object();

            ObserveRecentlyMovedState = true;
        }

        /// <summary>
        /// Also called once from the constructor with no arguments, so the id is known before the
        /// first legend check.
        /// </summary>
        private void UpdateSurfaceId(object sender = null, EventArgs e = null)
        {
                _surfaceId = NetworkConnectionManager.Instance.GetSurfaceId();
        }

        public bool ObserveRecentlyMovedState
        {
            get { return recentlyMovedAware; }
            set { recentlyMovedAware = value; }
        }

        private void HandleDisplayTimerExpired(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DisplayTimerExpiredCallback");
                touchedByOtherDashboard = false;
                lock (_syncRoot)
                {
                    // Redraws the legend that was held back while the value was displayed, but not
                    // while still waiting for this surface's reply.
                    if (!blockedWaitForReply && LastLegendPrepareEventArgs != null)
                        DisplayLegend(LastLegendPrepareEventArgs);
                }
            }
            catch (Exception ex)
            {
                Source.TraceEvent(TraceEventType.Error, 0, "DisplayTimerExpiredCallback failed with {0}", ex);
                // The exception is rethrown only when the process is configured to terminate on
                // unhandled exceptions; otherwise it is just traced.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally 
            {
                ThreadManager.ClearDebugName();
            }
        }

        protected override void CheckAndDrawLegend(PrepareEventArgs args)
        {
            HashSet<short> touchedBy = args.TouchedBy;
            // A null surface id or a null TouchedBy set both count as not touched by this surface.
            bool touchedByThisSurface = (_surfaceId != null && touchedBy != null &&
                                   touchedBy.Contains((short)_surfaceId.Value));

            // Recomputed on every prepare, so a later prepare whose TouchedBy no longer has this
            // surface's id lifts the block.
            blockedWaitForReply = touchedByThisSurface;
            if (!blockedWaitForReply && !touchedByOtherDashboard)
            {
                lock (_syncRoot)
                {
                    base.CheckAndDrawLegend(args);
                }
            }
        }

        public override void DisplayValue(ValueDisplayStringGenerator valueDisplayStringGenerator, ValueEventArgs args, PrepareEventArgs lastPrepareArgs, 
            bool recentlyMoved)
        {
            // Because && binds tighter than ||, this returns when observing is on and the value
            // was not recently moved, or when either argument is null.
            if (ObserveRecentlyMovedState && !recentlyMoved || (valueDisplayStringGenerator == null || args == null))
                return;

            // True is passed for recentlyMoved whatever the caller gave, once the check above has
            // passed.
            base.DisplayValue(valueDisplayStringGenerator, args, lastPrepareArgs, true);
            touchedByOtherDashboard = true;
            // A period of -1 makes the timer one-shot; each call restarts the 1000 ms wait, so
            // repeated values keep the legend hidden.
            resetTouchedFlag.Change(DisplayTimerMax, -1);
        }

        /// <summary>
        /// Only the timer is released, and only on the managed path.
        /// </summary>
        protected virtual void Dispose(bool canDisposeManagedResources)
        {
            if (canDisposeManagedResources)
            {
                resetTouchedFlag.Dispose();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
