using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using System;

namespace IOActionManagement
{
    class MemoryLayoutPluginEventArgs : OutputActionManagerBase<GpiOutputAction>
    {
        /// <summary>
        /// Private so that the only instance is the shared one.
        /// </summary>
        MemoryLayoutPluginEventArgs()
        {
        }

        /// <summary>
        /// Lazy gives one thread-safe instance, built on first access.
        /// </summary>
        static readonly Lazy<MemoryLayoutPluginEventArgs> instance = new Lazy<MemoryLayoutPluginEventArgs>(() => new MemoryLayoutPluginEventArgs());

        public static MemoryLayoutPluginEventArgs ExitEmulator
        {
            get
            {
                return instance.Value;
            }
        }

    }

}
