/*
 * Host for event input actions: it passes the fire callback to the base host, claims only event
 * settings and takes no part in routing.
 */
using PRIRORA.NetworkTypes.InputActionLib;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.TalbeVik.InputActionLib;

namespace IOActionManagement
{
    class EventInputActionHost : PRIRORA.IOActionManagement.InputActionHost
    {
        public EventInputActionHost(InputAction.FireHandler callback)
            : base(callback)
        {
        }
        public override bool IsRoutable => false;

        public override bool ProcessesSettings(InputActionEventArgs actionSettings)
        {
            return (actionSettings is EventInputActionEventArgs);
        }

        /// <summary>
        /// No destination is given, which matches IsRoutable being false.
        /// </summary>
        internal override ITriggerSignalDest TriggerSignalDest => null;
    }
}
