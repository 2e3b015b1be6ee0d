// Stand-in for the native Dante API environment (dapi) and its runtime, which delivers the
// API's callbacks on the thread that steps it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using DanteApi;

namespace DanteApi
{
    public class SimRuntime
    {
        readonly Queue<Action> m_events = new Queue<Action>();

        public void Post(Action action)
        {
            lock (m_events)
            {
                m_events.Enqueue(action);
                Monitor.PulseAll(m_events);
            }
        }

        /// <summary>Runs the queued callbacks, waiting up to timeoutMs for the first one.</summary>
        public uint Process(uint timeoutMs)
        {
            Action[] actions;
            lock (m_events)
            {
                if (m_events.Count == 0) Monitor.Wait(m_events, (int)timeoutMs);
                actions = m_events.ToArray();
                m_events.Clear();
            }
            foreach (Action action in actions) action();
            return 0;
        }
    }

    public class SimDapi
    {
        public readonly SimRuntime Runtime = new SimRuntime();
        public unsafe dante_runtime* RuntimeHandle;
    }
}

/// <summary>
/// The native Dante API's functions. The facade reaches them through its own module class,
/// which derives from this one.
/// </summary>
public abstract unsafe partial class DanteApiNative
{
    protected DanteApiNative() { }

    public static NativeDapi* dapi_new()
    {
        SimDapi dapi = new SimDapi();
        dapi.RuntimeHandle = (dante_runtime*)Handles.New(dapi.Runtime);
        return (NativeDapi*)Handles.New(dapi);
    }

    public static void dapi_delete(NativeDapi* dapi)
    {
        SimDapi d = Handles.Get<SimDapi>(dapi);
        if (d == null) return;
        Handles.Free(d.RuntimeHandle);
        Handles.Free(dapi);
    }

    public static dante_runtime* dapi_get_runtime(NativeDapi* dapi)
    {
        SimDapi d = Handles.Get<SimDapi>(dapi);
        return d == null ? null : d.RuntimeHandle;
    }

    public static uint dante_runtime_process_with_timeout(dante_runtime* runtime, uint timeoutMs)
    {
        SimRuntime r = Handles.Get<SimRuntime>(runtime);
        return r == null ? 37u /* no device */ : r.Process(timeoutMs);
    }

    internal static SimRuntime RuntimeOf(NativeDapi* dapi)
    {
        SimDapi d = Handles.Get<SimDapi>(dapi);
        return d == null ? null : d.Runtime;
    }

    public static string ConnectionStateToString(cmm_connection_state_t state)
    {
        switch (state)
        {
            case cmm_connection_state_t.CMM_CONNECTION_STATE_INITIALISED: return "Initialised";
            case cmm_connection_state_t.CMM_CONNECTION_STATE_CONNECTING: return "Connecting";
            case cmm_connection_state_t.CMM_CONNECTION_STATE_CONNECTED: return "Connected";
            default: return "Unknown";
        }
    }
}
