/*
 * Builds the client-side component container on a background thread and hands it to the shared
 * Imports instance. Constructing ServicesInit starts that thread and returns at once, so callers
 * do not wait for the service connections. The chain order matters: the callback object comes
 * first because the INetQueryService connection reads it from the container. The three caches come
 * last because they take that connection and callback, and DomainsCache also needs
 * GlobalTagsCache.
 */
using System.Threading;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.Remote.Labelling;
using PRIRORA.IONet.Remote.Logicals;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;
using Imports = PRIRORA.IONet.ViewModels.Imports;

namespace PRIRORA.IONet.Remote.Clients
{
    public class ServicesInit
    {
        public ServicesInit()
        {
            CreateInitializeServicesThread().Start();
        }

        private static Thread CreateInitializeServicesThread()
        {
            // IsBackground lets the process exit while initialization is still running; the thread
            // is also handed to ThreadManager before it starts.
            var initializeServicesThread = new Thread(InitializeServices)
            {
                Name = typeof(ServicesInit).ToString(),
                IsBackground = true,
                Priority = ThreadPriority.BelowNormal
            };

            ThreadManager.Add(initializeServicesThread);

            return initializeServicesThread;
        }

        private static void InitializeServices()
        {
            // The cast selects the string overload of ThreadManager.Add, and the call runs on the
            // new thread itself.
            ThreadManager.Add((string)null);

            Imports.Instance.StoreComponents(
                new Container()
                    .RegisterComponent(container => new NetQueryServiceCallback())
                    .ConnectToService<INetQueryService, INetQueryServiceCallback, NetQueryServiceCallback>()
                    .ConnectToService<IDomainsManagementService>()
                    .ConnectToService<ILogicalsFactoryService>()
                    .ConnectToService<ITaggingService>()
                    .ConnectToService<ITagFactoryService>()
                    .ConnectToService<ILabellingService>()
                    .RegisterComponent(container => new GlobalTagsCache(container.Get<IAccessesService<INetQueryService>>(),
                        container.Get<NetQueryServiceCallback>()))
                    .RegisterComponent(container => new LabellingCache(container.Get<IAccessesService<INetQueryService>>(),
                        container.Get<NetQueryServiceCallback>()))
                    .RegisterComponent(container => new DomainsCache(container.Get<IAccessesService<INetQueryService>>(),
                        container.Get<NetQueryServiceCallback>(),
                        container.Get<GlobalTagsCache>()))
            );
        }
    }
}
