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
        BlockingOperation = 5,
        // A message, and an error, that the user only acknowledges (the SNMP agent's MIB export, 156).
        Information = 6,
        Error = 7,
        // Other names the firmware update view model (190) gives a message shown while an operation runs, and a
        // prompt the user acknowledges.
        Alert = BlockingOperation,
        Confirmation = UserPrompt,
        // The names the main screen's dialog windows (096) give a prompt answered with its buttons, a message shown
        // while an operation runs, and the password prompt.
        Input = UserPrompt,
        Message = BlockingOperation,
        Login = PasswordPrompt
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
        YesNo = 4,
        OK = Ok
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
        // Shown in none of the menus (the SNMP agent's MIB export, 156).
        ShowInNoMenus = 4,
        // Shown on every component of the console (the setup menu's "CONFIGURING CONSOLE" progress dialog, 151).
        AllComponents = 5,

        /// <summary>
        /// Other names the network dialog manager gives the same scopes: this machine, its network group, every
        /// machine, and the machines of the address list.
        /// </summary>
        IP = LocalMachine,
        Group = LocalNetworkGroup,
        Global = SystemWide,
        IpList = IpAddressSpecific,
        This = LocalMachine,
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
