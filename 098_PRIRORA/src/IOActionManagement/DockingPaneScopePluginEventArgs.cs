using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.TalbeVik.OutputActionLib;
using System;

namespace IOActionManagement
{
    class DockingPaneScopePluginEventArgs : OutputActionManagerBase<EventOutputAction>
    {
        /// <summary>
        /// Private constructor keeps the instance unique.
        /// </summary>
        DockingPaneScopePluginEventArgs()
        {
        }

        /// <summary>
        /// Single shared instance for event output actions, created on first use.
        /// </summary>
        static readonly Lazy<DockingPaneScopePluginEventArgs> instance = new Lazy<DockingPaneScopePluginEventArgs>(() => new DockingPaneScopePluginEventArgs());

        public static DockingPaneScopePluginEventArgs ExitEmulator
        {
            get
            {
                return instance.Value;
            }
        }
    }
}
