using System;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A main window that pop-outs open over (the channel view's and the setup menu's): it gives the details view a
    /// pop-out's controls follow (031's function panel dims its encoder's glow while it shows), and tells its pop-outs
    /// when it is deselected or moved, so that they close.
    /// </summary>
    public interface IPopoutWindowParent
    {
        /// <summary>The window's details view; null when it has none.</summary>
        Control DetailsView { get; }

        /// <summary>Raised when the window is deselected or moved.</summary>
        event EventHandler DeselectedOrMoved;
    }
}
