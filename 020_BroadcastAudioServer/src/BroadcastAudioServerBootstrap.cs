/*
 * Three MEF-exported parts set up server pieces at composition time. BroadcastAudioServerBootstrap
 * builds one DSP error-state bridge per redundancy rank from the global status reporter.
 * CmdLevelProvider hands the same IoCommandLevel singleton's command level to both the bulk-IO and
 * Blacklight consumers. GpiIoBootstrap subscribes to KVM card proxy events, forces main-surface
 * proxies for GPI numbers registered under the GPI sub-host, then builds GPI IO for the remaining
 * proxies.
 */
using System;
using System.Linq;
using PRIRORA.Blacklight.GenericControl.Reporting;
using PRIRORA.Blacklight.GenericControl.Diagnostics;
using PRIRORA.ConsoleIO;
using PRIRORA.ConsoleIO.Diagnostics;
using PRIRORA.IODevice;
using PRIRORA.BulkIO.Diagnostics;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib.Platform.Composition;
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.KvmCardProxy;
using PRIRORA.UtilsLib;
using System.Collections.Generic;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Bootstrap class for this component.
    /// </summary>
    [Export(typeof(IServerBootstrapComponent))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class BroadcastAudioServerBootstrap : ServerBootstrapComponent
    {
        [ImportingConstructor]
        private BroadcastAudioServerBootstrap(GlobalBlacklightStatusReporter globalBlacklightStatusReporter)
        {
			// Creates one DspErrorStateBridge per redundancy rank, each with the reporter for that core
			// rank. The instances are not stored here.
			foreach (var rank in (RedundancyRank[])Enum.GetValues(typeof(RedundancyRank)))
			{
				new DspErrorStateBridge(rank, globalBlacklightStatusReporter.GetReporterByCoreRank(rank));
			}
        }
    }

    /// <summary>
    /// One shared instance serves both interfaces through explicit implementations, and each getter
    /// reads the singleton's level afresh on every access.
    /// </summary>
    [Export(typeof(IProvidesBlacklightCmdLevel))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IProvidesBulkIoCmdLevel))]
    internal sealed class CmdLevelProvider : IProvidesBulkIoCmdLevel, IProvidesBlacklightCmdLevel
    {
        CmdLevel IProvidesBulkIoCmdLevel.CmdLevel
        {
            get { return Singleton<IoCommandLevel>.Instance.CmdLevel; }
        }

        CmdLevel IProvidesBlacklightCmdLevel.CmdLevel
        {
            get { return Singleton<IoCommandLevel>.Instance.CmdLevel; }
        }
    }

    [Export(typeof(IServerBootstrapComponent))]
    internal sealed class GpiIoBootstrap : ServerBootstrapComponent
    {
        private readonly IEnvironment platformServices;
        private readonly GpiSubHostDomainsFinder networkResource;

        /// <summary>
        /// Registration runs inside the constructor, so GPI wiring happens as soon as composition
        /// creates this part.
        /// </summary>
        [ImportingConstructor]
        private GpiIoBootstrap(IEnvironment platformServices, GpiSubHostDomainsFinder networkResource)
        {
            this.platformServices = platformServices;
            this.networkResource = networkResource;
            RegisterGpiIo();
        }

        private void RegisterGpiIo()
        {
            // The handler is attached before the initial pass so proxies created or changed later
            // also get their GPI IO built.
            Singleton<KvmCardProxyManager>.Instance.KvmCardProxyCreatedOrChanged += SettingKvmCardProxyCreatedOrChanged;
            // A null result means no GPI numbers are registered, and then every existing proxy is
            // synchronised; otherwise the forced proxies are left out of the loop.
            var forcedProx = ForceMainSurfaceKvmCardProxies();
            var proxies = (forcedProx != null
                                  ? Singleton<KvmCardProxyManager>.Instance.KvmCardProxies.Except(forcedProx)
                                  : Singleton<KvmCardProxyManager>.Instance.KvmCardProxies);
            foreach (var prox in proxies)
            {
                SynchroniseUiFunctions(prox);
            }
        }

        private HashSet<PRIRORA.KvmCardProxy.KvmCardProxy> ForceMainSurfaceKvmCardProxies()
        {
			// Collecting into a HashSet drops duplicate GPI numbers before the forcing call.
			var forcedIds = new HashSet<short>(networkResource.GetRegisteredGpiNumbersUnderSubHost(SubHostID.Gpi));
            return forcedIds.Any()
                       ? Singleton<KvmCardProxyManager>.Instance.ForceMainSurfaceKvmCardProxies(forcedIds)
                       : null;
        }

        private void SettingKvmCardProxyCreatedOrChanged(object sender, KvmCardProxyEventArgs e)
        {
            var prox = e.KvmCardProxy;
            // Events that carry no proxy are ignored.
            if (prox != null)
            {
                SynchroniseUiFunctions(prox);
            }
        }

        private void SynchroniseUiFunctions(PRIRORA.KvmCardProxy.KvmCardProxy prox)
        {
            // The HasBuiltGpiIO guard means a proxy seen first in the initial loop and again in a
            // change event is built only once.
            if (!prox.HasBuiltGpiIO)
                prox.BuildAndRegisterGpiIO(platformServices, networkResource.GetSubHostForSubHostId(SubHostID.Gpi));
        }
    }
}
