/*
 * Builds GPI IO for KVM card proxies held by the shared KvmCardProxyManager. At construction it
 * subscribes to proxy created-or-changed events, then builds every existing proxy except those
 * returned as main-surface proxies for the mixer's copied IDs. Later events build any proxy they
 * carry. BuildGpiIoIfNeeded checks HasBuiltGpiIO, so a proxy reached both by the first pass and by
 * an event is built only once.
 */
using PRIRORA.BroadcastAudioServer.IO;
using PRIRORA.ConsoleIO;
using PRIRORA.KvmCardProxy;
using PRIRORA.UtilsLib;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.UtilsLib.Platform.Composition;
using PRIRORA.IODevice;
using System.Collections.Generic;

namespace BroadcastAudioServer
{
   [Export(typeof(IServerBootstrapComponent))]
   sealed class KvmCardGpiIoBootstrap : ServerBootstrapComponent
   {
      [ImportingConstructor]
      private KvmCardGpiIoBootstrap(IEnvironment environment, IconManager iconManager)
      {
         m_environment           = environment;
         m_iconManager            = iconManager;
         RegisterKvmCardProxies();
      }

      void RegisterKvmCardProxies()
      {
         Singleton<KvmCardProxyManager>.Instance.KvmCardProxyCreatedOrChanged += OnKvmCardProxyCreatedOrChanged;

         var mainSurfaceProxies = GetMainSurfaceKvmCardProxies();
         var allProxies = Singleton<KvmCardProxyManager>.Instance.KvmCardProxies;
         // With no mixer IDs the main-surface set is null and every proxy is built; the event
         // handler does not apply this exclusion.
         var proxiesToBuild = mainSurfaceProxies != null ? allProxies.Except(mainSurfaceProxies) : allProxies;
         foreach (var proxy in proxiesToBuild)
         {
            BuildGpiIoIfNeeded(proxy);
         }
      }

      HashSet<KvmCardProxy> GetMainSurfaceKvmCardProxies()
      {
         var ids = new HashSet<short>(m_iconManager.CopyActivity(SubHostID.Mixer));

         // An empty ID set returns null here, so ForceMainSurfaceKvmCardProxies is not called.
         if (ids.Count == 0)
            return null;

         return Singleton<KvmCardProxyManager>.Instance.ForceMainSurfaceKvmCardProxies(ids);

      }

      private void OnKvmCardProxyCreatedOrChanged(object sender, KvmCardProxyEventArgs e)
      {
         var proxy = e.KvmCardProxy;
         if (proxy == null)
            return;

         BuildGpiIoIfNeeded(proxy);
      }

      void BuildGpiIoIfNeeded(KvmCardProxy proxy)
      {
         if (proxy.HasBuiltGpiIO == false)
         {
            proxy.BuildAndRegisterGpiIO(m_environment, m_iconManager.FormatPciture(SubHostID.Mixer));
         }
      }

      readonly IEnvironment m_environment;
      readonly IconManager m_iconManager;
   }
}
