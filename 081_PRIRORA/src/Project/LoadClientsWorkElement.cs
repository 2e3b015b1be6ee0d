using System;
using System.Linq;
using System.Collections.Generic;
using PRIRORA.ProjectLib;

namespace Project
{
    /// <summary>
    /// This event args class is a base class for events that require connection with client machine processes.
    /// It creates the list of processes to be used.
    /// </summary>
    internal abstract class LoadClientsWorkElement : WorkElement
    {
        #region Fields
        /// <summary>
        /// Task to be performed before loading proxy clients.
        /// </summary>
        private readonly WorkElement preClearWork;

        /// <summary>
        /// Check data version of all client machines.
        /// </summary>
        private readonly DataCheckType dataCheckType;

        /// <summary>
        /// Work element that must be done before we can load the data.
        /// </summary>
        private WorkElement dataLoadWork;

        /// <summary>
        /// The proxy clients that are to give their data.
        /// </summary>
        private List<ProxyClient> proxyClientsForLoad;

        /// <summary>
        /// Data version checks to be processed for each proxy client.
        /// </summary>
        private readonly List<WorkElement> dataVersionChecks = new List<WorkElement>();

        /// <summary>
        /// Load data requests to be processed by client machines.
        /// </summary>
        private readonly List<WorkElement> loadWorkItems = new List<WorkElement>();
        #endregion
        #region Constructors
        /// <summary>
        /// Initializer.
        /// </summary>
        /// <param name="id">The identifier passed on to the <see cref="WorkElement"/>.</param>
        /// <param name="desc">Description of event.</param>
        /// <param name="clients">The proxy clients to have data loaded (or other processing).</param>
        /// <param name="dataCheckType">Type of data proxy client check.</param>
        protected LoadClientsWorkElement(int id, string desc, List<ProxyClient> clients, DataCheckType dataCheckType) : base(id, desc)
        {
            // The list passed in is kept by reference; it must not be null, since the constructor
            // enumerates it at once.
            ProxyClientsForLoad = clients;

            this.dataCheckType = dataCheckType;

            // One version check per client is built here, at construction, so clients added to the
            // list later get no check.
            foreach (var client in ProxyClientsForLoad)
            {
                dataVersionChecks.Add(new CheckDataVersionWorkElement(this, "Check data version for " + client.Details.TagName, client, CreateDataCheck(client)));
            }

            // The pre-clear does not wait for async tasks and clears client data only, so it can
            // overlap work already started on the clients.
            preClearWork = new ClearClientsWorkElement(this, "Pre-clear all clients prior to load", ProxyClientsForLoad, ClearWaitBehaviour.DontWaitForAsyncTasks, ClearDataBehaviour.ClearClientDataOnly);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Returns a new data check work element of the given type.
        /// </summary>
        /// <param name="client">Proxy client to check data for.</param>
        /// <returns>The new data check work element.</returns>
		private FilterClientDataByTypeCommand CreateDataCheck(ProxyClient client)
        {
            // Only CheckDataVersion gets an outline loader; every other check type falls back to a
            // project tree check.
            if (this.dataCheckType == DataCheckType.CheckDataVersion)
            {
                return new FilterClientDataByNameTypeCommand(client.Details);
            }

            return new FilterClientDataByTypeNameCommand(client.Details);
        }

        /// <summary>
        /// Execute all the send and wait work elements and all attached post-success events.
        /// </summary>
        protected void RunLoadWork()
        {
            // Pass on the data load output to the data version checks
            dataVersionChecks.ForEach(AddDataLoadOutput);
            // Run data version checks
            dataVersionChecks.ForEach(_ => _.Run());

            // Pre-clear all clients
            preClearWork.Run();

            // Sort the proxy clients to ensure audio servers are attempted to load first
            ProxyClientsForLoad = ProxyClientsForLoad.OrderByAudioServersFirst();

            // Now add loads
            foreach (ProxyClient client in ProxyClientsForLoad)
            {
                // Each load gets a fresh data check object rather than reusing the one built in
                // the constructor for the version check.
                WorkElement loadWork = new LoadProxyClientWorkElement(this, "Load proxy client " + client.Details, client, CreateDataCheck(client));

                // Need to pass on check data versions from main data load work
                // to sub-items
                loadWork.InputData.AddRange(DataLoadWork.OutputData);

                // Load work items accumulate across calls, so running RunLoadWork twice on one
                // instance reruns earlier loads as well.
                loadWorkItems.Add(loadWork);
            }

            loadWorkItems.ForEach(_ => _.Run());

            // Record the load in the modification log
            var modificationLogData = new ClientModificationLogData
            {
                ModificationType = Modification.Load,
                DataModificationTime = DateTime.Now,
                ModifiedClientNames = ProxyClientsForLoad.Select(_ => _.Details.TagName).ToList()
            };
            // The modification time is local time, matching the DateTime.Now comparison used by
            // the background save interval check.
            FeedbackData.Add(modificationLogData);

            // Set the known client data in sync flags
            ProxyClientsForLoad.ForEach(_ => _.InSyncWithLoadedData = true);
        }

        /// <summary>
        /// Adds our input/output work element output data to the given work element's input data.
        /// Allows us to get data from a state data check if required.
        /// </summary>
        /// <param name="we">The element we will add input data to.</param>
        private void AddDataLoadOutput(WorkElement we)
        {
            // DataLoadWork must be set by the subclass before RunLoadWork runs; otherwise this
            // dereference throws.
            we.InputData.AddRange(DataLoadWork.OutputData);
        }
        #endregion
        #region Properties
        /// <summary>
        /// This task must be completed before we can load the clients' data.
        /// </summary>
        protected WorkElement DataLoadWork
        {
            get { return dataLoadWork; }
            set { dataLoadWork = value; }
        }

        /// <summary>
        /// Stores the references to all proxy clients that have their data loaded.
        /// </summary>
        protected List<ProxyClient> ProxyClientsForLoad
        {
            get { return proxyClientsForLoad; }
            set { proxyClientsForLoad = value; }
        }
        #endregion
    }
}
