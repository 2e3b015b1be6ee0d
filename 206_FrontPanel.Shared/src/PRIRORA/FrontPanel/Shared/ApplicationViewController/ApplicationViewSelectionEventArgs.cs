using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.FrontPanel.Shared.ApplicationViewController
{
    /// <summary>
    /// A change of the screen an application view is shown on, or of its visibility, as the main menu button
    /// (MainMenuAssignerControlViewModel) reports it and the application windows (003) act on it.
    /// </summary>
    public class ApplicationViewSelectionEventArgs : EventArgs
    {
        public bool Show { get; set; }

        public ScreenID ScreenId { get; set; }
    }
}
