// Stand-in for the C++/CLI support library: msclr::interop::marshal_context (string marshalling
// to native chars, freed with the context) and msclr::lock (a scoped monitor lock).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace msclr.interop
{
    public sealed unsafe class marshal_context : IDisposable
    {
        readonly List<IntPtr> m_allocations = new List<IntPtr>();

        /// <summary>Native copy of the string, valid until the context is disposed.</summary>
        public sbyte* marshal_as(string value)
        {
            IntPtr p = Marshal.StringToHGlobalAnsi(value);
            m_allocations.Add(p);
            return (sbyte*)p;
        }

        public void Dispose()
        {
            foreach (IntPtr p in m_allocations) Marshal.FreeHGlobal(p);
            m_allocations.Clear();
        }
    }
}

/// <summary>Holds the monitor of the object it is given until disposed.</summary>
public sealed class Lock : IDisposable
{
    readonly object m_object;

    public Lock(object value)
    {
        m_object = value;
        Monitor.Enter(m_object);
    }

    public void Dispose()
    {
        Monitor.Exit(m_object);
    }
}
