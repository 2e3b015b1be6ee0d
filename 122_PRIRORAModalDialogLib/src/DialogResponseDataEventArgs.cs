/*
 * Wraps a DialogResponseData so it can travel through a standard EventHandler event.
 */
using System;

namespace PRIRORA.ModalDialogLib
{
    public class DialogResponseDataEventArgs : EventArgs
    {
        public DialogResponseDataEventArgs(DialogResponseData data)
        {
            ResponseData = data;
        }

        public DialogResponseData ResponseData { get; private set; }
    }
}
