using System;
using PRIRORA.CmdInterp;

namespace PRIRORA.ModalDialogLib
{
    /// <summary>
    /// Raised by a display when the state of a dialog changes.
    /// </summary>
    public delegate void DialogStatusChangeEventHandler(DisplayData displayData);

    public delegate void DialogResponse(DialogResponseData responseData);

    /// <summary>
    /// The numeric values are explicit, so any change to them alters the stored and transmitted
    /// meaning of the enums.
    /// </summary>
    public enum DialogType
    {
        PasswordChangePrompt = 0,
        Progress = 1,
        UserPrompt = 2,
        PasswordPrompt = 3,
        SurfaceLock = 4,
        BlockingOperation = 5
    }

    public enum ResponseType
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        Yes = 3,
        No = 4
    }

    public enum UserPromptButtonType
    {
        None = 0,
        Ok = 1,
        Cancel = 2,
        OkCancel = 3,
        YesNo = 4
    }

    /// <summary>
    /// IpAddressSpecific goes together with a non-empty IpAddressList in RequestData.
    /// </summary>
    public enum NetworkDisplayScope
    {
        LocalMachine = 0,
        LocalNetworkGroup = 1,
        SystemWide = 2,
        IpAddressSpecific = 3,
    }

    public interface IModalDialogDisplay
    {
        event DialogStatusChangeEventHandler DialogStatusChange;

        event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

        void Display(DisplayData displayData);

        void Hide(Guid id);
    }

    public interface IDialog
    {
        event EventHandler<DialogResponseDataEventArgs> ResponseCallback;

        void UpdateDialog(DisplayData data);

        /// <summary>
        /// Nullable result, matching a dialog result that can be true, false or unset.
        /// </summary>
        bool? OpenDialog();

        void CloseDialog();

        bool DialogShowing { get; }
    }
}
