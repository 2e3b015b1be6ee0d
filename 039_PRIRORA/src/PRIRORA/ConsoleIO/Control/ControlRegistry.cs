using System.Collections.Generic;
using PRIRORA.IONet;

namespace PRIRORA.ConsoleIO.Control
{
    /// <summary>
    /// Which controllers are attached to each controllable (by address), so that the first one to
    /// attach and the last one to detach can be told.
    /// </summary>
    public sealed class ControlRegistry
    {
        private readonly Dictionary<Address, HashSet<Address>> controllersByControllable = new Dictionary<Address, HashSet<Address>>();

        /// <summary>
        /// Records <paramref name="controller"/> as attached to <paramref name="controllable"/>;
        /// <paramref name="firstController"/> tells whether the controllable had no controller before.
        /// </summary>
        public void RegisterControl(Address controller, Address controllable, out bool firstController)
        {
            lock (controllersByControllable)
            {
                if (!controllersByControllable.TryGetValue(controllable, out var controllers))
                {
                    controllers = new HashSet<Address>();
                    controllersByControllable.Add(controllable, controllers);
                }
                firstController = controllers.Count == 0;
                controllers.Add(controller);
            }
        }

        /// <summary>
        /// Records <paramref name="controller"/> as detached from <paramref name="controllable"/>;
        /// <paramref name="lastController"/> tells whether it was the controllable's last controller.
        /// </summary>
        public void DeregisterControl(Address controller, Address controllable, out bool lastController)
        {
            lock (controllersByControllable)
            {
                lastController = false;
                if (!controllersByControllable.TryGetValue(controllable, out var controllers) || !controllers.Remove(controller))
                    return;
                if (controllers.Count == 0)
                {
                    controllersByControllable.Remove(controllable);
                    lastController = true;
                }
            }
        }
    }
}
