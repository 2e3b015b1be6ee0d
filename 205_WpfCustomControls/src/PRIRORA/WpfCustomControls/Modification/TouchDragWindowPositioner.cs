using System.Windows;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls.Modification
{
    /// <summary>
    /// Moves a window with one finger: the touch that begins the drag is captured by the element it went down on,
    /// each of its moves shifts the window by the finger's travel on screen, and lifting it ends the drag. Other
    /// touches are ignored while a drag runs.
    /// </summary>
    public class TouchDragWindowPositioner
    {
        private readonly Window m_window;
        private TouchDevice m_dragTouch;
        private Point m_lastScreenPoint;

        public TouchDragWindowPositioner(Window window)
        {
            m_window = window;
        }

        public void BeginDrag(TouchEventArgs e, IInputElement element)
        {
            if (m_dragTouch != null)
                return;

            m_dragTouch = e.TouchDevice;
            m_lastScreenPoint = m_window.PointToScreen(e.GetTouchPoint(m_window).Position);
            // Captured, so the moves keep arriving when the finger slides past the element's edge.
            if (element != null)
                e.TouchDevice.Capture(element);
            e.Handled = true;
        }

        public void UpdateDrag(TouchEventArgs e, IInputElement element)
        {
            if (m_dragTouch != e.TouchDevice)
                return;

            var screenPoint = m_window.PointToScreen(e.GetTouchPoint(m_window).Position);
            var travel = screenPoint - m_lastScreenPoint;
            m_window.Left += travel.X;
            m_window.Top += travel.Y;
            // Both points are in screen coordinates, so after the window moved the same finger position is
            // the reference for the next move.
            m_lastScreenPoint = screenPoint;
            e.Handled = true;
        }

        public void EndDrag(TouchEventArgs e)
        {
            if (m_dragTouch != e.TouchDevice)
                return;

            m_dragTouch = null;
            e.TouchDevice.Capture(null);
            e.Handled = true;
        }
    }
}
