/*
 * Extends server command event data with a flag saying whether the UI should show a popup and the
 * popup's message, both fixed at construction.
 */
namespace PRIRORA.ProjectLib
{
    public class ServerCommandUIFeedBackEventArgs : ServerCommandDataEventArgs
    {
        public ServerCommandUIFeedBackEventArgs(ServerCommandData serverCommandData, bool showPopup, string popupMessage)
            : base(serverCommandData)
        {
            ShowPopup = showPopup;
            PopupMessage = popupMessage;
        }

        public bool ShowPopup { get; private set; }
        public string PopupMessage { get; private set; }

        public override string ToString()
        {
            // The popup fields are appended straight after the base text with no separator.
            return base.ToString() + string.Format("popup={0} popMsg={1}", ShowPopup, PopupMessage);
        }
    }
}
