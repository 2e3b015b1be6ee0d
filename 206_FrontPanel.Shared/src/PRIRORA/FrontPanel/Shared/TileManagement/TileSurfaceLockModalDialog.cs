using System;
using System.Diagnostics;
using PRIRORA.DeviceManagement;
using PRIRORA.ModalDialogLib;
using PRIRORA.Severity;

namespace PRIRORA.FrontPanel.Shared.TileManagement
{
    /// <summary>
    /// The surface lock dialog as the control surface's tiles show it (the control surface, 023, makes it the display of
    /// its modal dialog client): while the surface lock dialog is up the tiles are locked, and they are unlocked when it
    /// is hidden. The tiles have no screen for the other dialogs, nor buttons to answer one, so those are not shown.
    /// </summary>
    public class TileSurfaceLockModalDialog : IModalDialogDisplay
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TileSurfaceLockModalDialog");

        private readonly object m_lock = new object();

        /// <summary>The surface lock dialog being shown on the tiles, if any.</summary>
        private Guid? m_shownDialogId;

        public event DialogStatusChangeEventHandler DialogStatusChange;

        // Never raised: the tiles have no buttons to answer a dialog.
#pragma warning disable 67
        public event EventHandler<DialogResponseDataEventArgs> ResponseCallback;
#pragma warning restore 67

        public void Display(DisplayData displayData)
        {
            if (displayData.Type != DialogType.SurfaceLock)
            {
                return;
            }

            bool newlyShown;
            lock (m_lock)
            {
                newlyShown = m_shownDialogId == null;
                m_shownDialogId = displayData.DataId;
            }

            if (newlyShown)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Surface lock dialog shown: locking the tiles.");
                PriroraDeviceManager.Instance.LockTiles();
            }

            DialogStatusChange?.Invoke(new DisplayData(displayData));
        }

        public void Hide(Guid id)
        {
            lock (m_lock)
            {
                if (m_shownDialogId != id)
                {
                    return;
                }

                m_shownDialogId = null;
            }

            s_trace.TraceEvent(TraceEventType.Information, 0, "Surface lock dialog hidden: unlocking the tiles.");
            PriroraDeviceManager.Instance.UnlockTiles();
            DialogStatusChange?.Invoke(null);
        }
    }
}
