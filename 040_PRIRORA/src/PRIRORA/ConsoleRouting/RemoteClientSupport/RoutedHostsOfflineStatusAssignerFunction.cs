using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.ConsoleRouting.RemoteClientSupport
{
    /// <summary>
    /// A read-only assigner function that can be used to indicate the online/offline status of
    /// hosts to which this host's encode channels are routed.
    /// </summary>
    public sealed class RoutedHostsOfflineStatusAssignerFunction : DisableableAssignerFunction
    {
        /// <summary>
        /// Read-only for users: general input is disallowed, and only the assigner manager may set
        /// the value, which is a list of booleans shown as colours.
        /// </summary>
        public RoutedHostsOfflineStatusAssignerFunction(FunctionId functionId)
            : base(functionId, DisplayAs.Coloured, new BoolListValueEventArgs(), InputValidity.Forbidden, OutputValidity.Allowed, DisplayUnits.Unspecified)
        {
            SetInputValidity(InputValidity.AssignerManager, true);
        }

        /// <summary>
        /// Input is ignored; the value changes only through the base class.
        /// </summary>
        protected override void Input(ValueEventArgs e) { }
    }
}
