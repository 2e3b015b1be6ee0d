/*
 * Adapts the IUserMessageDisplay interface to the status bar by passing each user message to
 * StatusBar.SendMessage.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace PRIRORA.StatusBarLib
{
    public class StatusBarMessageDisplay : IUserMessageDisplay
    {
        #region Constructor
        public StatusBarMessageDisplay()
        {
        }
        #endregion

        #region IUserMessageDisplay Members

        void IUserMessageDisplay.DisplayUserMessage(MsgEventArgs m)
        {
            StatusBar.SendMessage(m);
        }
        #endregion
    }
}
