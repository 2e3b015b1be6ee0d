/*
 * Settles a clash at one index of a device host by either accepting or rejecting the conflicting
 * device found there. ResolveConflict dispatches to AcceptConflictingDevice or
 * RejectConflictingDevice, which can also be called directly. Accepting first removes and disposes
 * any hosted device at that index, then force-removes the conflicting device and checks it against
 * HostedDevices with TestNode. Rejecting force-removes the conflicting device and disposes it.
 * After Dispose, every public method except Dispose throws ObjectDisposedException, and this
 * includes ToString.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice
{
    /// <summary>
    /// This class provides mechanism for resolving conflict when a device is declared at the same NET address 
    /// as the device already known by the network.
    /// </summary>
    public class ConflictResolver : IDisposable
    {
        /// <summary>
        /// Not readonly because Dispose sets it to null.
        /// </summary>
        private IHostsDevices m_devicesHost;
        /// <summary>
        /// The same index is used to look up devices in both ConflictingDevices and HostedDevices.
        /// </summary>
        private readonly int m_indexOnHost;
        private readonly int m_instanceId;
        /// <summary>
        /// Volatile, so CheckDisposed reads the current value rather than a cached one.
        /// </summary>
        private volatile bool m_disposed = false;

        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("IODevice.ConflictResolver", SourceLevels.Information);

        /// <summary>
        /// Shared by all instances. The first resolver gets id 1, the second gets 2, and so on.
        /// </summary>
        private static int InstanceCounter = 1;

        public ConflictResolver(IHostsDevices devicesHost, int indexOnHost)
        {
            m_instanceId = InstanceCounter++;
            m_devicesHost = devicesHost;
            m_indexOnHost = indexOnHost;
        }

        /// <summary>
        /// Gets the identifier of this <see cref="ConflictResolver"/> instance.
        /// </summary>
        public int InstanceId { get { return m_instanceId; } }


        /// <summary>
        /// Returns the status from the chosen branch. An exception from either branch passes
        /// through, but the exit trace is still written.
        /// </summary>
        public Conflict.Status ResolveConflict(Conflict.Action action)
        {
            // Checked before tracing, because formatting this object through ToString also needs
            // an undisposed resolver.
            CheckDisposed();

            Trace.TraceEvent(TraceEventType.Verbose, InstanceId, "{0} ResolveConflict({1})", this, action);

            try
            {
                switch (action)
                {
                    case Conflict.Action.Accept:
                        return AcceptConflictingDevice();

                    case Conflict.Action.Reject:
                        return RejectConflictingDevice();

                    default:
                        // Any value other than Accept or Reject becomes CriticalError instead of
                        // an exception.
                        return Conflict.Status.CriticalError;
                }
            }
            finally
            {
                Trace.TraceEvent(TraceEventType.Verbose, InstanceId, "{0} ~ResolveConflict({1})", this, action);
            }
        }


        /// <summary>
        /// Accepts conflicting device.
        /// </summary>
        /// <returns><see cref="Conflict.Status"/> value.</returns>
        public Conflict.Status AcceptConflictingDevice()
        {
            CheckDisposed();

            // A null result means nothing is waiting at this index, so nothing is removed.
            var cDevice = m_devicesHost.ConflictingDevices.GetDevice(m_indexOnHost);

            if (cDevice == null)
            {
                Trace.TraceEvent(TraceEventType.Verbose, InstanceId, "{0} AcceptConflictingDevice(): no conflict", this);
                return Conflict.Status.NoConflict;
            }

            // Remove hosted device if any...
            var hDevice = m_devicesHost.HostedDevices.GetDevice(m_indexOnHost);
            if (hDevice != null)
            {
                // The Try policy may refuse. In that case the method stops before touching the
                // conflicting device, so both devices stay where they were.
                if (m_devicesHost.HostedDevices.Remove(hDevice, DeviceCollection.RemovalPolicy.Try) != DeviceCollection.Result.Success)
                {
                    Trace.TraceEvent(TraceEventType.Warning, InstanceId,
                            "{0} AcceptConflictingDevice(): could not remove hosted device \"{1}\" ", this, hDevice);
                    return Conflict.Status.CriticalError;
                }
                Trace.TraceEvent(TraceEventType.Verbose, InstanceId, "{0} AcceptConflictingDevice(): removed hosted device \"{1}\" ", this, hDevice);

                // Disposed only after it has been removed successfully.
                hDevice.Dispose();
            }


            // The Force policy is used for the conflicting device, unlike the Try policy used for
            // the hosted one.
            var result = m_devicesHost.ConflictingDevices.Remove(cDevice, DeviceCollection.RemovalPolicy.Force);
            switch (result)
            {
                // The device was found above but the collection reports none, so this is treated
                // the same as having no conflict.
                case DeviceCollection.Result.NoDevice:
                    Trace.TraceEvent(TraceEventType.Verbose, InstanceId, "{0} AcceptConflictingDevice(): no conflict", this);
                    return Conflict.Status.NoConflict;

                case DeviceCollection.Result.ActionInhibited:
                case DeviceCollection.Result.Success:
                    // With the Force policy, ActionInhibited is asserted never to occur. It shares
                    // the success branch only so that it is not routed to the default case.
                    PriroraAssert.Assert(result != DeviceCollection.Result.ActionInhibited);
                    // The previously hosted device has already been removed and disposed at this
                    // point. If the check fails, the conflicting device is disposed too and
                    // CriticalError is returned.
                    if (!m_devicesHost.HostedDevices.TestNode(cDevice, false))
                    {
                        Trace.TraceEvent(TraceEventType.Error, InstanceId,
                            "{0} failed to accept conflicting device \"{1}\"", this, cDevice);
                        cDevice.Dispose();
                        return Conflict.Status.CriticalError;
                    }
                    Trace.TraceEvent(TraceEventType.Information, InstanceId,
                        "{0} accepted conflicting device \"{1}\"", this, cDevice);
                    return Conflict.Status.Success;

                default:
                    // Any other collection result throws instead of mapping to a status.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Rejects conflicting device.
        /// </summary>
        /// <returns><see cref="Conflict.Status"/> value.</returns>
        public Conflict.Status RejectConflictingDevice()
        {
            CheckDisposed();

            DeviceDriverBase dev;
            // The out parameter receives the removed device, which the trace and dispose steps
            // below use.
            switch (m_devicesHost.ConflictingDevices.RemoveAtIndex(m_indexOnHost, out dev, DeviceCollection.RemovalPolicy.Force))
            {
                case DeviceCollection.Result.NoDevice:
                    return Conflict.Status.NoConflict;

                case DeviceCollection.Result.ActionInhibited:
                    Trace.TraceEvent(TraceEventType.Information, InstanceId,
                        "{0} could not reject conflicting device \"{1}\": action inhibited", this, dev);
                    // An inhibited removal is reported as CriticalError and the device is not
                    // disposed.
                    return Conflict.Status.CriticalError;

                case DeviceCollection.Result.Success:
                    Trace.TraceEvent(TraceEventType.Information, InstanceId,
                        "{0} rejected conflicting device \"{1}\"", this, dev);
                    // Ownership passes to this method once the device is removed, so it is
                    // disposed here.
                    dev.Dispose();
                    return Conflict.Status.Success;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Generates trace friendly representation of the conflict resolver.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            CheckDisposed();
            // Shows the instance id, the host and the index, for example "ConflictResolver [3] @
            // host.2".
            return string.Format("ConflictResolver [{0}] @ {1}.{2}", InstanceId, m_devicesHost, m_indexOnHost);
        }

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with disposing of the <see cref="ConflictResolver"/> instance.
        /// </summary>
        public void Dispose()
        {
            // Only the managed path is taken, because nothing in this class calls Dispose(false).
            this.Dispose(true);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="canDisposeOfManagedResources"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool canDisposeOfManagedResources)
        {
            // A second call does nothing.
            if (!m_disposed)
            {
                if (canDisposeOfManagedResources)
                {
                    // Only drops the reference. The host and its devices are not disposed.
                    m_devicesHost = null;
                }
                m_disposed = true;
            }
        }

        /// <summary>
        ///  Checks if disposed and throws specialized exception...
        /// </summary>
        [DebuggerStepThrough]
        private void CheckDisposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException(typeof(ConflictResolver).ToString());
            }
        }
        #endregion
    }
}
