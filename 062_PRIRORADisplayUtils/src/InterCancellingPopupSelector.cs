using System;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// This InterCancellingPopupSelector class is a singleton that prevents multiple instances of a popup window that
    /// needs to be shared by multiple callers being open at the same time.
    /// This is achieved by storing the instance of the popup window, when it's open, as a
    /// member field, and closing it whenever a different one is opened.
    /// This means that this class can always contain the instance of the popup window that's currently open
    /// or null if one isn't open.
    /// Callers can see whether their instance of the popup window is active by checking whether that instance
    /// is the same as what's stored here, or that what's stored is null if they're the one who closed the popup
    /// window.
    /// Also when the popup window is closed, it should always call SetCurrentOpenPopupInstance with null to keep
    /// the status here consistent.
    /// </summary>
    public class InterCancellingPopupSelector
    {
        private InterCancellingPopupSelector() { }

        public static InterCancellingPopupSelector Instance => instance_.Value;

        private static readonly Lazy<InterCancellingPopupSelector> instance_ = new Lazy<InterCancellingPopupSelector>(() => new InterCancellingPopupSelector());

        public void SetCurrentOpenPopupInstance(IInterCancellingPopup instance)
        {
            // Returning early when the same instance is set again stops a popup from being closed
            // and reopened.
            if (currentOpenPopup_ == instance) return;
            // The previous popup is closed before the field changes so that only one stays open;
            // passing null just closes the current one.
            currentOpenPopup_?.Close();
            currentOpenPopup_ = instance;
            currentOpenPopup_?.Open();
        }

        private IInterCancellingPopup currentOpenPopup_;
    }
}
