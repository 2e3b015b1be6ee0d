/*
 * A diagnostic component that exposes a port lock status and a lock-status change event.
 */
namespace PRIRORA.IODevice
{
    using NetworkTypes.IODevice;
    using System;

	public interface IHasSignalLock : IDiagnosticComponent
	{
		PortLock LockStatus { get; }

        event EventHandler<SignalLockEventArgs> LockStatusChanged;
	}
}
