/*
 * Keeps every Ember+ provider of the process in one lazily created singleton, keyed by ushort ids,
 * and gives callers by-id access to start, stop, destroy, move and watch them. Dictionary access
 * is guarded by one lock, and readers get copies rather than the live collection. A service's root
 * node is hidden while the service is stopped and unhidden when it starts. Port changes on a
 * running service go through a stop, move and restart sequence. Event registration is forwarded
 * either to the provider or to an element found by path.
 */
namespace PRIRORA.EmberPlus
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using global::EmberPlus;

    using NetworkTypes;

    using UtilsLib;

    public class EmberPlusServiceManager
    {
        #region Static Fields

        /// <summary>
        /// Lazy defers construction to the first read of Instance, and its default mode makes that
        /// construction thread-safe.
        /// </summary>
        private static readonly Lazy<EmberPlusServiceManager> s_instance = new Lazy<EmberPlusServiceManager>(()=> new EmberPlusServiceManager());

        #endregion

        #region Fields

        private readonly Dictionary<ushort, EmberPlusProvider> r_services =
            new Dictionary<ushort, EmberPlusProvider>();

        private readonly object ioLockObj = new object();

        #endregion

        #region Constructors and Destructors

        private EmberPlusServiceManager()
        {
        }

        #endregion

        #region Public Properties

        public static EmberPlusServiceManager Instance
        {
            get
            {
                return s_instance.Value;
            }
        }

        #endregion

        #region Properties

        internal IEnumerable<EmberPlusProvider> PublishQueue
        {
            get
            {
                IEnumerable<EmberPlusProvider> readOnlyServices;
                lock (this.ioLockObj)
                {
                    readOnlyServices = this.r_services.Values.ToList();
                }
                return readOnlyServices;
            }
        }

        #endregion

        #region Methods

        internal ushort IndexOf(EmberPlusProvider service)
        {
            PriroraAssert.Assert(this.r_services.Values.Contains(service), "Provided service is unmanaged.");
            ushort id;
            lock (this.ioLockObj)
            {
                // Ids start at 1, so key 0, which FirstOrDefault yields through its default pair
                // on no match, never names a service.
                id = this.r_services.FirstOrDefault(i => i.Value.Equals(service)).Key;
            }
            return id;
        }

        internal EmberPlusProvider GetService(ushort id)
        {
            PriroraAssert.Assert(this.r_services.Keys.Contains(id), "No EmberPlus Service found with that id.");

            EmberPlusProvider service = null;
            lock (this.ioLockObj)
            {
                service = this.r_services[id];
            }
            return service;
        }

        private ushort GetUnusedId()
        {
            ushort unusedKey;
            lock (this.ioLockObj)
            {
                // Range(1, ushort.MaxValue) yields 1 to 65535, and First picks the lowest free id:
                // with {1, 2, 4} in use it returns 3. If all 65535 ids are in use, First throws
                // InvalidOperationException.
                unusedKey = (ushort)Enumerable.Range(1, ushort.MaxValue).First(this.IsIdUnused);
            }

            return unusedKey;
        }

        public ushort CreateService(int port, EmberPlusNode rootNode)
        {
            // Each service needs its own port; the check covers every existing service, whether
            // running or not.
            PriroraAssert.Assert(PriroraAssert.ForAll(this.r_services.Values, i => i.PortNumber != port));
            // New services start hidden; StartService unhides the root and StopService hides it
            // again.
            rootNode.Hidden = true;

            ushort id;
            lock (this.ioLockObj)
            {
                // GetUnusedId takes the same lock again, which is allowed on the owning thread, so
                // picking the id and adding the service happen as one guarded step.
                id = this.GetUnusedId();
                this.r_services.Add(id, new EmberPlusProvider(port, rootNode));
            }

            return id;
        }

        public bool GetIsServiceRunning(ushort id)
        {
            EmberPlusProvider service = this.GetService(id);
            return service.DeployFunction;
        }

        public bool StartService(ushort id)
        {
            EmberPlusProvider service = this.GetService(id);
            if (!service.DeployFunction)
            {
                service.RootNode.Hidden = false;
                return service.Start();
            }

            // A service that is already running counts as success.
            return true;
        }

        public void StopService(ushort id)
        {
            EmberPlusProvider service = this.GetService(id);
            if (service.DeployFunction)
            {
                service.Stop();
                // The root is hidden only after Stop has closed all clients.
                service.RootNode.Hidden = true;
            }
        }

        public void DestroyService(ushort id)
        {
            EmberPlusProvider service = this.GetService(id);
            lock (this.ioLockObj)
            {
                // Removed from the map before disposal; Dispose stops the provider if it is
                // running, which closes its clients and raises ServiceRunningChanged with false.
                this.r_services.Remove(id);
            }

            service.Dispose();
        }

        public int GetServicePort(ushort id)
        {
            EmberPlusProvider service = this.GetService(id);
            return service.PortNumber;
        }

        public void UpdateServicePort(ushort id, int newPortNumber)
        {
            EmberPlusProvider service = this.GetService(id);
            // Returning on an unchanged port also keeps the uniqueness check below from failing on
            // the service's own port.
            if (service.PortNumber == newPortNumber)
            {
                return;
            }

            PriroraAssert.Assert(
                PriroraAssert.ForAll(this.r_services.Values, i => i.PortNumber != newPortNumber),
                "Existing EmberPlus Service found using that port.");

            // ChangePort asserts that the service is stopped, so a running service is stopped,
            // moved and started again; listeners see ServiceRunningChanged false, then
            // ServicePortChanged, then the running event from Start.
            bool restart = service.DeployFunction;
            if (restart)
            {
                service.Stop();
            }
            service.ChangePort(newPortNumber);
            if (restart)
            {
                service.Start();
            }
        }

        public bool GetIsServiceNodeHidden(ushort id, ushort[] nodePath)
        {
            EmberPlusElement element = this.GetService(id)?.RootNode.FindElement(nodePath);
            // When FindElement returns null, the answer is false, the same as for a visible
            // element.
            return element != null && element.Hidden;
        }

        public void UpdateServiceNodeHidden(ushort id, ushort[] nodePath, bool hiddenState)
        {
            EmberPlusElement element = this.GetService(id)?.RootNode.FindElement(nodePath);
            // A null from FindElement turns the update into a no-op.
            if (element != null)
            {
                element.Hidden = hiddenState;
            }
        }

        public void RegisterForSeviceRunningEvent(ushort id, EventHandler <BoolValueEventArgs> handler)
        {
            EmberPlusProvider service = this.GetService(id);
            if (service != null)
            {
                service.ServiceRunningChanged += handler;
            }
        }

        public void DeregisterFromSeviceRunningEvent(ushort id, EventHandler <BoolValueEventArgs> handler)
        {
            EmberPlusProvider service = this.GetService(id);
            if (service != null)
            {
                service.ServiceRunningChanged -= handler;
            }
        }

        public void RegisterForSevicePortEvent(ushort id, EventHandler <RealValueEventArgs> handler)
        {
            EmberPlusProvider service = this.GetService(id);
            if (service != null)
            {
                service.ServicePortChanged += handler;
            }
        }

        public void DeregisterFromSevicePortEvent(ushort id, EventHandler <RealValueEventArgs> handler)
        {
            EmberPlusProvider service = this.GetService(id);
            if (service != null)
            {
                service.ServicePortChanged -= handler;
            }
        }

        public void RegisterForSeviceNodeHiddenEvent(ushort id, ushort[] nodePath, EventHandler <BoolValueEventArgs> handler)
        {
            EmberPlusElement element = this.GetService(id)?.RootNode.FindElement(nodePath);
            if (element != null)
            {
                // The handler is attached to that element object's versionCache event; a path that
                // resolves to nothing attaches no handler.
                element.versionCache += handler;
            }
        }

        public void DeregisterFromSeviceNodeHiddenEvent(ushort id, ushort[] nodePath, EventHandler <BoolValueEventArgs> handler)
        {
            EmberPlusElement element = this.GetService(id)?.RootNode.FindElement(nodePath);
            if (element != null)
            {
                element.versionCache -= handler;
            }
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Takes an int because Enumerable.Range yields ints; the cast is exact for the range 1 to
        /// 65535 that GetUnusedId passes.
        /// </summary>
        private bool IsIdUnused(int t)=> !this.r_services.ContainsKey((ushort)t);

        #endregion
    }
}
