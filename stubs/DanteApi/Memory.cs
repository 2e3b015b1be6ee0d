// Stand-in for the native Dante API's memory: the handles it hands out and the structs and
// C strings it returns. Each handle is a small block of unmanaged memory whose address maps to
// the managed object that holds the state.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DanteApi
{
    public static unsafe class Handles
    {
        static readonly Dictionary<IntPtr, object> s_objects = new Dictionary<IntPtr, object>();

        public static void* New(object value)
        {
            IntPtr p = Marshal.AllocHGlobal(16);
            lock (s_objects) s_objects[p] = value;
            return p.ToPointer();
        }

        public static T Get<T>(void* p) where T : class
        {
            object value;
            lock (s_objects) s_objects.TryGetValue(new IntPtr(p), out value);
            return value as T;
        }

        public static void Free(void* p)
        {
            lock (s_objects)
            {
                if (s_objects.Remove(new IntPtr(p))) Marshal.FreeHGlobal(new IntPtr(p));
            }
        }
    }

    /// <summary>Unmanaged copies kept alive as long as their owner.</summary>
    public unsafe class NativeCache
    {
        readonly Dictionary<string, IntPtr> m_blocks = new Dictionary<string, IntPtr>();
        readonly Dictionary<string, string> m_strings = new Dictionary<string, string>();

        public sbyte* String(string key, string value)
        {
            if (value == null) return null;
            lock (m_blocks)
            {
                string old;
                if (m_strings.TryGetValue(key, out old) && old == value) return (sbyte*)m_blocks[key];
                IntPtr p = Marshal.StringToHGlobalAnsi(value);
                Replace(key, p);
                m_strings[key] = value;
                return (sbyte*)p;
            }
        }

        public void* Bytes(string key, byte[] value, int length)
        {
            if (value == null) return null;
            lock (m_blocks)
            {
                IntPtr p = Marshal.AllocHGlobal(length + 1);
                for (int i = 0; i <= length; i++) ((byte*)p)[i] = i < value.Length && i < length ? value[i] : (byte)0;
                Replace(key, p);
                m_strings.Remove(key);
                return p.ToPointer();
            }
        }

        void Replace(string key, IntPtr p)
        {
            IntPtr old;
            if (m_blocks.TryGetValue(key, out old)) Marshal.FreeHGlobal(old);
            m_blocks[key] = p;
        }
    }
}
