/*
 * Picks the display category for a status message view model, where the persistent flag outranks
 * the message's event-args type.
 */
namespace PRIRORA.ViewModel.StatusMessage
{
    using PRIRORA.DisplayUtils;
    using PRIRORA.NetworkTypes;

    public static class StatusMessageItemViewModelExtensions
    {
        public static MsgDisplayType GetMessageDisplayType(this StatusMessageItemViewModel vm)
        {
            // Checked first, so a persistent error or warning still shows as Persistent.
            if (vm.IsPersistent) return MsgDisplayType.Persistent;
            // Type equality matches exact types only, so a subclass of these event-args types is
            // not matched.
            if (vm.MessageType == typeof(ErrorMsgEventArgs)) return MsgDisplayType.Error;
            if (vm.MessageType == typeof(WarningMsgEventArgs)) return MsgDisplayType.Warning;
            if (vm.MessageType == typeof(DebugMsgEventArgs)) return MsgDisplayType.Debug;
            if (vm.MessageType == typeof(DebugErrorMsgEventArgs)) return MsgDisplayType.DebugError;
            // Any type not matched above falls back to Default.
            return MsgDisplayType.Default;
        }
    }

}
