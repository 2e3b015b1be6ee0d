using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Hides the mouse pointer over an element (a window) once the mouse has not moved over it for
    /// <see cref="IdleTime"/>, and shows it again on the next move. Disposing shows it again and stops watching.
    /// </summary>
    public sealed class VanishMouseOnIdle : IDisposable
    {
        public static readonly TimeSpan IdleTime = TimeSpan.FromSeconds(3);

        private readonly FrameworkElement m_root;
        private readonly DispatcherTimer m_idleTimer;
        private Cursor m_shownCursor;
        private bool m_hidden;

        public VanishMouseOnIdle(FrameworkElement root)
        {
            m_root = root;
            m_root.PreviewMouseMove += OnMouseMove;
            // This constructor starts the timer.
            m_idleTimer = new DispatcherTimer(IdleTime, DispatcherPriority.Background, OnIdle, root.Dispatcher);
        }

        public void Dispose()
        {
            m_idleTimer.Stop();
            m_root.PreviewMouseMove -= OnMouseMove;
            Show();
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            Show();
            m_idleTimer.Stop();
            m_idleTimer.Start();
        }

        private void OnIdle(object sender, EventArgs e)
        {
            m_idleTimer.Stop();
            if (!m_hidden)
            {
                m_shownCursor = m_root.Cursor;
                m_root.Cursor = Cursors.None;
                m_hidden = true;
            }
        }

        private void Show()
        {
            if (m_hidden)
            {
                m_root.Cursor = m_shownCursor;
                m_hidden = false;
            }
        }
    }
}
