/*
 * Wraps a native dr_devices handle held as an IntPtr, with access serialized by m_handleLock.
 * Native calls first check the handle. Once dr_dispose has deregistered the object from the shared
 * Instances registry, deleted the native structure and zeroed the handle, later calls see null and
 * report an invalidated state instead of reaching native code. The request limit is cached in
 * m_requestLimit and refreshed from the native side each time it changes.
 */
using System;
using System.Diagnostics;
using DanteFacade.Runtime;

namespace DanteFacade.Routing
{
    /// \brief Abstract base class for Device and DeviceCopy.
    public abstract partial class Devices : IDisposable
    {
        internal unsafe dr_devices* GetDevicesHandle()
        {
            return (dr_devices *)m_handle.ToPointer();
        }
        
        /// <summary>
        /// Sets the one trace source shared by every Devices instance, since the field is static.
        /// </summary>
        protected static void SetTrace(System.Diagnostics.TraceSource traceSource)
        {
            s_traceSource = traceSource;
        }


        //==============================================================================
        ///// \name Request limit
        //@{
        
        /// \copydoc Device::SetRequestLimit()
        protected unsafe void SetRequestLimit(ValueRequest<uint> request)
        {
            lock (m_handleLock)
            {
                dr_devices* devices = (dr_devices *)m_handle.ToPointer();
                if (devices == null)
                {
                    s_traceSource.TraceEvent(TraceEventType.Error, 0, "SetRequestLimit failed: Devices object has been invalidated");
                    request.ProcessResponse(Result.AUD_ERR_INVALIDSTATE);
                }
                else
                {
                    // A value equal to the cached limit succeeds without any native call.
                    if (request.Value == m_requestLimit)
                    {
                        request.ProcessResponse(Result.AUD_SUCCESS);
                    }
                    else
                    {
                        Module1.dr_devices_set_request_limit(devices, request.Value);
                        
                        // The limit is read back rather than trusting the set call; for example,
                        // asking for 64 and reading back 32 stores 32, logs a warning and answers
                        // AUD_ERR_RANGE.
                        m_requestLimit = Module1.dr_devices_get_request_limit(devices);
                        
                        if (m_requestLimit == request.Value)
                        {
                            s_traceSource.TraceEvent(TraceEventType.Information, 0, "Routing request limit is now {0}.", request.Value);

                            request.ProcessResponse(Result.AUD_SUCCESS);
                        }
                        else
                        {
                            s_traceSource.TraceEvent(TraceEventType.Warning, 0, "Routing request limit of {0} was not accepted ({1} instead).", request.Value, m_requestLimit);

                            request.ProcessResponse(Result.AUD_ERR_RANGE);
                        }
                    }
                }
            }
        }

        /// The request limit for this device (or device create internally by this library for listening purposes). */
        public uint RequestLimit
        {
            get
            {
                // Returns the cached value without touching the native handle or taking the lock,
                // so it stays readable after disposal.
                return m_requestLimit;
            }
        }
        
        /// The number of in flight routing requests on this device (that the 
        /// dante_facade library thinks it has active; there might be anomalies that it doesn't
        /// know about). */
        protected unsafe uint PendingRequestCount
        {
            get
            {
                lock (m_handleLock)
                {
                    dr_devices* devices = (dr_devices*)m_handle.ToPointer();
                    
                    if (devices == null)
                    {
                        s_traceSource.TraceEvent(TraceEventType.Error, 0, "PendingRequestCount::get failed: Devices object has been invalidated");
                        // An invalidated object reports zero pending requests rather than failing,
                        // so callers can't tell it apart from an idle one.
                        return 0;
                    }
                    
                    return Module1.dr_devices_num_requests_pending(devices);
                }
            }
        }

        //@}


        //==============================================================================
        /// \name State invalidation
        //@{

        protected virtual void Dispose(bool disposing)
        {
            // Native cleanup runs only for an explicit Dispose; a call with false does nothing
            // here.
            if (disposing) // called via Dispose()
            {
                dr_dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        //@}

        private unsafe void dr_dispose()
        {
            lock (m_handleLock)
            {
                dr_devices* devices = (dr_devices*)m_handle.ToPointer();

                // A second Dispose finds the zeroed handle and does nothing, so disposal can be
                // repeated.
                if (devices != null)
                {
                    // Deregisters before deleting, keyed by the handle value, so the registry no
                    // longer lists this object once its native state is gone.
                    Instances.Deregister(m_handle);
                    
                    // Destroy the dante_facade state.
                    //
                    if (Module1.dr_devices_delete(devices) != 0u)
                    {
                        // Even when the native delete reports failure, the handle is still zeroed
                        // below, so the object is treated as invalidated either way.
                        s_traceSource.TraceEvent(TraceEventType.Error, 0, "Failed to delete devices structure.");
                    }
                    
                    // Mark this object as invalid.
                    //
                    m_handle = System.IntPtr.Zero;
                }
            }
        }

        public static Version RoutingVersion = new Version(4, 0, 0);

        /// <summary>
        /// Registry shared by all Devices objects, keyed by their native handle.
        /// </summary>
        internal static DeviceRegistry Instances = new DeviceRegistry();

        // Trace
        private static System.Diagnostics.TraceSource s_traceSource = null;

        // Handle management.
        //
        private IntPtr m_handle;
        private object m_handleLock;
        private uint m_requestLimit;
    }
}
