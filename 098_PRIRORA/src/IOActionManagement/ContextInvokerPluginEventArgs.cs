using System;
using PRIRORA.TalbeVik.InputActionLib;

namespace IOActionManagement
{
    sealed class ContextInvokerPluginEventArgs : InputActionRegistry<EventInputAction>
    {
        /// <summary>
        /// Private; use ExitEmulator to get the instance.
        /// </summary>
        ContextInvokerPluginEventArgs()
        {
        }

        /// <summary>
        /// One shared instance, created lazily and thread-safely.
        /// </summary>
        static readonly Lazy<ContextInvokerPluginEventArgs> instance = new Lazy<ContextInvokerPluginEventArgs>(() => new ContextInvokerPluginEventArgs());

        public static ContextInvokerPluginEventArgs ExitEmulator
        {
            get
            {
                return instance.Value;
            }
        }
    }
}
