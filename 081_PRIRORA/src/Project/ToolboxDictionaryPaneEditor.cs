/*
 * Base sequence for loading data into a set of proxy clients. The constructor creates one
 * version-check worker per client and a pre-clear worker. RegisterActivator runs the version
 * checks, fed with DataLoadWork's output, then the pre-clear, then one DialogSettingsPaneEditor
 * per client with audio servers first. It ends by logging the load and marking each client in
 * sync. DataLoadWork must be set and run before RegisterActivator is called, because its output is
 * read there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.ProjectLib;

namespace Project
{
    /// <summary>
    /// Base work element that checks data versions, clears and then loads the given proxy clients.
    /// </summary>
    internal abstract class ToolboxDictionaryPaneEditor : WorkElement
    {
        private readonly WorkElement preClearWork;
        private readonly ActivatorFactoryPaneEditor loadType;
        private WorkElement dataLoadWork;
        private List<ProxyClient> proxyClientsForLoad;
        private readonly List<WorkElement> versionCheckWorkers = new List<WorkElement>(); 
        private readonly List<WorkElement> loadWorkers = new List<WorkElement>();

        protected ToolboxDictionaryPaneEditor(int id, string description, List<ProxyClient> proxyClients, ActivatorFactoryPaneEditor clientLoadType) :
            base(id, description)
        {
            ProxyClientsForLoad = proxyClients;
            loadType = clientLoadType;
            // The checkers are built here in the original client order, before the reordering in
            // RegisterActivator.
            foreach (var client in ProxyClientsForLoad) //Add a data version check worker for each client
            {
                versionCheckWorkers.Add(new EditorOptionsPaneEditor(this, "Check data version for " + client.Details.TagName,
                    client, CreateDataHandler(client)));
            }

            //un-Load the file from a previous step
            preClearWork = new ClearClientsWorkElement(this, "Pre-clear all clients prior to load", ProxyClientsForLoad,
                ClearWaitBehaviour.DontWaitForAsyncTasks, ClearDataBehaviour.ClearClientDataOnly);
        }

        private ClientSetPaneEditor CreateDataHandler(ProxyClient client)
        {
            // The currentPath load type gets a ServerDictionaryPaneEditor, and any other type gets
            // a SelectionTokenPaneEditor. A new handler is created on each call, so checkers and
            // loaders never share one.
            if (loadType == ActivatorFactoryPaneEditor.currentPath)
            {
                return new ServerDictionaryPaneEditor(client.Details);
            }

            return new SelectionTokenPaneEditor(client.Details);
        }

        protected WorkElement DataLoadWork
        {
            get { return dataLoadWork; }
            set { dataLoadWork = value; }
        }

        protected List<ProxyClient> ProxyClientsForLoad
        {
            get { return proxyClientsForLoad; }
            set { proxyClientsForLoad = value; }
        }

        protected void RegisterActivator()
        {
            //link up data to load workers
            versionCheckWorkers.ForEach(AddLoadedData);

            //execute load data worker
            versionCheckWorkers.ForEach(m => m.Run());

            //un-Load
            preClearWork.Run();

            //put audio servers first;
            ProxyClientsForLoad = ProxyClientsForLoad.OrderByAudioServersFirst();

            //build up workers for Loading actual client data
            loadWorkers.AddRange(ProxyClientsForLoad.Select
                (client => new DialogSettingsPaneEditor(this, "Load proxy client " + client.Details,
                    client, CreateDataHandler(client))));

            // propagate data to clients
            loadWorkers.ForEach(metadata => metadata.InputData.AddRange(DataLoadWork.OutputData));

            //execute loading
            loadWorkers.ForEach(loadWorker => loadWorker.Run());

            // record the modification
            var touchedItemsData = new ClientModificationLogData
            {
                ModificationType = Modification.Load,
                DataModificationTime = DateTime.Now,
                ModifiedClientNames = ProxyClientsForLoad.Select(client => client.Details.TagName).ToList()
            };
            FeedbackData.Add(touchedItemsData);
            // The flags are set only after every loader has run without throwing; an exception
            // leaves them unset.
            ProxyClientsForLoad.ForEach(client => client.InSyncWithLoadedData = true);
        }

        private void AddLoadedData(WorkElement worker)
        {
            worker.InputData.AddRange(DataLoadWork.OutputData);
        }
    }
}
