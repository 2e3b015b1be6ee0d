/*
 * Wraps a logical component domain as a child view model and keeps a second pair of children, the
 * aliased remote domain and its device host, in step with that domain's aliasing configuration.
 * Each AliasingConfigurationChanged event reruns ReProcessAliased. It hands removal of both
 * current children to UpdateUI, looks up the aliased domain, resolves a device domain and an
 * optional channel index, then hands creation of new children to UpdateUI. Both property setters
 * raise a dedicated event and PropertyChanged only when the reference changes. Dispose detaches
 * from the domain and disposes both children.
 */
using System;
using System.Linq;
using IONet.ViewModels;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.IONet.ViewModels.Logicals;
using PRIRORA.IONet.ViewModels.Remotes;
using PRIRORA.TalbeVik.IO;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using Address = PRIRORA.IONet.Address;

namespace PRIRORA.IONet.ViewModels.Logicals
{
    public class LogicalDeviceComponentViewModel : ViewModel
    {
        /// <summary>
        /// Backing fields for AliasedDomain and RemoteDeviceHost, written only through their
        /// private setters so every change raises events.
        /// </summary>
        private IoManagementDomainViewModel _aliasedDomain;
        private IoManagementDomainViewModel _remoteDeviceHost;

        public event EventHandler RemoteDeviceHostChanged;
        public event EventHandler AliasedDomainChanged;

        public LogicalDeviceComponentViewModel(Domain logicalComponent)
        {
            PriroraAssert.Assert(logicalComponent != null);
            // The child's index is the domain Index plus one, so a domain with Index 0 is shown as
            // 1.
            AddChildren(LogicalComponent = new IoManagementDomainViewModel(
                logicalComponent,
                (ushort?) (logicalComponent.Index + 1)));

            // Detached again in Dispose; otherwise the domain would keep this view model reachable
            // through the handler.
            logicalComponent.AliasingConfigurationChanged += AliasingConfigurationChanged_Event;

            // Builds the aliased children once at construction, before any change event can
            // arrive.
            ReProcessAliased();
        }

        public IoManagementDomainViewModel LogicalComponent { get; private set; }

        public IoManagementDomainViewModel RemoteDeviceHost
        {
            get => _remoteDeviceHost;
            private set
            {
                // Reference check, so assigning the same instance (for example null over null
                // during removal) raises no events.
                if (_remoteDeviceHost == value) return;
                _remoteDeviceHost = value;
                OnRemoteDeviceHostChanged();
                OnPropertyChanged(nameof(RemoteDeviceHost));
            }
        }

        private void OnRemoteDeviceHostChanged()
        {
            // Copying the delegate to a local first keeps a subscriber that leaves between the
            // null check and the call from causing a null invocation.
            var handler = RemoteDeviceHostChanged;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public IoManagementDomainViewModel AliasedDomain
        {
            get => _aliasedDomain;
            private set
            {
                if (_aliasedDomain == value) return;
                _aliasedDomain = value;
                OnAliasedDomainChanged();
                OnPropertyChanged(nameof(AliasedDomain));
            }
        }

        private void OnAliasedDomainChanged()
        {
            var handler = AliasedDomainChanged;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 取得裝置別名組態。
        /// </summary>
        private void ReProcessAliased()
        {
            // Carries the lookup results into the lambda given to UpdateUI_AliasedDomainAdded.
            var data = new ReProcessAliasedTempData
            {
                _rthis = this
            };

            // Removal is requested before the lookup, so when the early return below fires the
            // component is left with no aliased children.
            UpdateUI(() => UpdateUI_AliasedDomainRemoved(), false);

            data.remote = LogicalsImportsExtensions.GetAliasedDomain(Imports.Instance, LogicalComponent.Domain);
            if (data.remote == null) return;

            // The host-level address (HostID only) is tried first. If it does not resolve to a
            // Host whose GroupingID represents a remote device, the nested address is used
            // instead, and that lookup may still return null.
            data.remoteDevice =
                RemotesExtensions.GetRemoteDomain(Imports.Instance, new Address(data.remote.Address.HostID));
            if (!(data.remoteDevice is Host) ||
                !((data.remoteDevice as Host).GroupingID.RepresentsRemoteDevice()))
            {
                data.remoteDevice =
                    RemotesExtensions.GetRemoteDomain(
                        Imports.Instance, data.remote.Address.CreateNester());
            }

            // A separate lookup at the nested address supplies the domain whose host and sub-host
            // decide the channel index.
            Address remoteAddress = data.remote.Address.CreateNester();
            var remoteDomain = RemotesExtensions.GetRemoteDomain(Imports.Instance, remoteAddress);
            data.aliasedDomainIndex = GetAliasedDomainIndex(remoteDomain, data.remote, 0);
            UpdateUI(() => UpdateUI_AliasedDomainAdded(data), false);
        }

        private void UpdateUI_AliasedDomainRemoved()
        {
            var aliasedDomain = AliasedDomain;
            if (aliasedDomain != null)
            {
                // AliasedDomain is cleared before RemoteDeviceHost, so AliasedDomainChanged
                // listeners see the alias gone first.
                RemoveChild(aliasedDomain);
                AliasedDomain = null;
            }

            var remoteDeviceHost = RemoteDeviceHost;
            if (remoteDeviceHost != null)
            {
                RemoveChild(remoteDeviceHost);
                RemoteDeviceHost = null;
            }
        }

        /// <summary>
        /// 判斷Logical元件是否可以與連接的PAD匹配。
        /// </summary>
        /// <param name="physicalComponentDomainVm">連接的PAD domain。</param>
        /// <returns>若true，則可匹配，否則false。</returns>
        public bool IsCompatibleWithPhysicalComponentDomain(DomainViewModel physicalComponentDomainVm)
        {
            // Without a logical component nothing matches. A component with no alias accepts any
            // domain; otherwise the aliased Signals must not differ under != from the physical
            // domain's.
            if (LogicalComponent == null) return false;

            if ((AliasedDomain != null) &&
                (AliasedDomain.Signals != physicalComponentDomainVm.Signals))
            {
                return false;
            }

            return true;
        }

        private static ushort? GetAliasedDomainIndex(Domain remoteDomain, Domain remote, ushort channelOffset = 0)
        {
            // An index is produced only for a domain on another host whose sub-host is the "Aes"
            // one. It is computed from the remote domain's Index and the aliased domain's Index
            // plus channelOffset, which the only shown call passes as 0; any other domain gets
            // null.
            if (IsRemoteHost(remoteDomain.Address) && IsAesSubHost(remoteDomain.Address))
            {
                return AesAudioHelpers.GetMonoChannelNumber(remoteDomain.Index, (ushort) (remote.Index + channelOffset));
            }

            return null;
        }

        private static bool IsRemoteHost(Address address)
        {
            // Asserts that the local host id has been set before comparing against it.
            PriroraAssert.Assert(LocalHostInfo.LocalHostId != HostID.Default,
                "LocalHostIdProvider.LocalHostId is HostID.Default.");
            return address.HostID != LocalHostInfo.LocalHostId;
        }

        private static bool IsAesSubHost(Address address)
        {
            ushort aesSubHostId;
            // If no "Aes" entry exists, this returns false whatever the address.
            return LogicalsSubHostIdProviders.Instance.IoDeviceSubHostIdProvider.SubHostIds
                       .TryGetValue("Aes", out aesSubHostId) &&
                   address.SubHost == aesSubHostId;
        }

        private void AliasingConfigurationChanged_Event(object sender, AliasingConfigurationEventArgs e)
        {
            // The event arguments are ignored, and the whole alias state is rebuilt.
            ReProcessAliased();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (LogicalComponent != null && LogicalComponent.Domain != null)
                    {
                        LogicalComponent.Domain.AliasingConfigurationChanged -=
                            AliasingConfigurationChanged_Event;
                    }

                    // The properties are nulled here while the handlers are still attached, so
                    // subscribers are told of the removal before the events are cleared below.
                    if (AliasedDomain != null)
                    {
                        AliasedDomain.Dispose();
                        AliasedDomain = null;
                    }

                    if (RemoteDeviceHost != null)
                    {
                        RemoteDeviceHost.Dispose();
                        RemoteDeviceHost = null;
                    }

                    // Unsubscribe all the event handlers on dispose to avoid memory leaking.
                    AliasedDomainChanged = null;
                    RemoteDeviceHostChanged = null;
                }
            }
            finally
            {
                // Runs in finally so base disposal still happens if a child's Dispose throws.
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// 儲存 ReProcessAliased() 方法的暫存資料。
        /// </summary>
        private sealed class ReProcessAliasedTempData
        {
            /// <summary>
            /// The aliased domain found by GetAliasedDomain. It is never null once the temp data
            /// reaches UpdateUI_AliasedDomainAdded.
            /// </summary>
            public Domain remote;
            /// <summary>
            /// Either the remote host or the nested-address domain; it may be null.
            /// </summary>
            public Domain remoteDevice;
            public ushort? aliasedDomainIndex;
            public LogicalDeviceComponentViewModel _rthis;
        }

        private void UpdateUI_AliasedDomainAdded(ReProcessAliasedTempData data)
        {
            // The property is assigned, raising its events, as the argument expression before the
            // child is added.
            data._rthis.AddChildren(
                data._rthis.AliasedDomain = new IoManagementDomainViewModel(data.remote, data.aliasedDomainIndex));

            // No host child is created when neither device lookup resolved.
            if (data.remoteDevice != null)
            {
                data._rthis.AddChildren(
                    data._rthis.RemoteDeviceHost = new IoManagementDomainViewModel(data.remoteDevice, null));
            }
        }
    }
}
