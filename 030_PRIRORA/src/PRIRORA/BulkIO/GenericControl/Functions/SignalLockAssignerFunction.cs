using PRIRORA.AssignerLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using static PRIRORA.NetworkTypes.IODevice.PortLock;

namespace PRIRORA.BulkIO.GenericControl.Functions
{
    using IONet.GenericControl;
    using NetworkTypes;
    using System;

    /// <summary>
    /// LED that is green when the port is Locked and red when it is Lost or Inactive.
    /// </summary>
    public sealed class SignalLockAssignerFunction : OutputOnlyAssignerFunction
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="SignalLockAssignerFunction" />
        /// class using the specified function name and index.
        /// </summary>
        /// <param name="name">The function name.</param>
        /// <param name="regularity">The assigner regularity.</param>
        /// <param name="regular">The assigner regular.</param>
        /// <param name="index">The regular index.</param>
        /// <param name="signalLockComponent">The signal lock component.</param>
        public SignalLockAssignerFunction(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IHasSignalLock signalLockComponent)
            : this(new FunctionId(name, regularity, regular, index), signalLockComponent)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="SignalLockAssignerFunction" />
        /// class using the specified function id.
        /// </summary>
        /// <param name="functionId">The function id.</param>
        /// <param name="signalLockComponent">The signal lock component.</param>
        public SignalLockAssignerFunction(FunctionId functionId, IHasSignalLock signalLockComponent)
            : base(functionId, DisplayAs.LedValue, LedValueEventArgs.Off)
        {
            // Subscribes before the first send, so a change cannot be lost. The LED then starts
            // from the live status and not from the Off default.
            signalLockComponent.LockStatusChanged += SignalLockComponentChanged;
            SendToDisplays(ChangeValue(signalLockComponent.LockStatus));
        }

        private static ValueEventArgs ChangeValue(PortLock newPortLock)
        {
            return LedValueEventArgs.Create(GetLedStatus(newPortLock), LedColourType.Green, LedColourType.Red);
        }

        /// <summary>
        /// Lost and Inactive are shown the same way. Any new PortLock value throws until a case is
        /// added for it.
        /// </summary>
        private static LedStatus GetLedStatus(PortLock newPortLock)
        {
            switch (newPortLock)
            {
                case Lost:
                    return LedStatus.Off;
                case Inactive:
                    return LedStatus.Off;
                case Locked:
                    return LedStatus.On;
                default:
                    throw new ArgumentOutOfRangeException("signalLock");
            }
        }

        private void SignalLockComponentChanged(object sender, SignalLockEventArgs e)
        {
            SendToDisplays(ChangeValue(e.Status));
        }
    }
}
