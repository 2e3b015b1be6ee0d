using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The base of the windows that an app menu shows (main windows, front panel windows, pop-up windows).
    /// </summary>
    public class AppMenuWindow : Window
    {
        /// <summary>
        /// Called when the app that owns this window is selected for view (true) or leaves the view (false); a
        /// window that should not stay up over another app hides itself here.
        /// </summary>
        protected virtual void OnParentAppSelectedForView(bool selectionState)
        {
        }

        /// <summary>
        /// The app menu windows of this application that are shown, other than this one.
        /// </summary>
        protected IEnumerable<AppMenuWindow> AllOtherVisibleWindows()
        {
            var application = Application.Current;
            if (application == null)
                return Enumerable.Empty<AppMenuWindow>();

            return application.Windows.OfType<AppMenuWindow>().Where(window => window != this && window.IsVisible).ToList();
        }

        /// <summary>
        /// Tells every app menu window of this application, this one included, that the app was selected for
        /// view (true) or left it (false); each window decides in OnParentAppSelectedForView what to do.
        /// traceName names the window that reports it.
        /// </summary>
        protected void ApplicationViewSelectionStateChanged(bool selectionState, string traceName)
        {
            Trace.WriteLine($"{traceName}: app selected for view {selectionState}", "AppMenuWindow");

            var application = Application.Current;
            var windows = application == null
                ? new List<AppMenuWindow>()
                : application.Windows.OfType<AppMenuWindow>().Where(window => window != this).ToList();
            windows.Add(this);

            foreach (var window in windows)
                window.OnParentAppSelectedForView(selectionState);
        }

        /// <summary>
        /// Moves the other shown app menu windows of this application by the offset this window moved by, so
        /// they keep their place beside it.
        /// </summary>
        protected void ResetSatelliteWindowsPositions(double dx, double dy)
        {
            foreach (var window in AllOtherVisibleWindows())
            {
                window.Left += dx;
                window.Top += dy;
            }
        }
    }
}
