/*
 * Builds the view model for one remote host. The host's domain becomes a child, and its sub-hosts
 * named Audio, GPIO, AES or Analogue are split into input and output view models. Counts of
 * connected audio and AES domains then feed Capabilities. Inputs and Outputs must exist before
 * Capabilities is computed, because the private lookup properties search those collections.
 * UpdateFromHost refreshes Capabilities on every call but rebuilds the children only when the host
 * address differs. ActualDeviceViewModel holds a separately assigned view model and announces each
 * assignment.
 */
using System;
using System.Linq;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.ViewModels.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RemotingFramework;
using PRIRORA.UIFramework;
using JetBrains.Annotations;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.ViewModels.Remotes
{
    /// <summary>
    ///     Contains properties of a remote device like:
    ///     - Its device port
    ///     - Its input domain and its attached sub-domains
    ///     - Its output domain and its attached sub-domains
    /// </summary>
    public class RemoteDeviceViewModel : DeviceViewModelBase<RemoteDeviceIoViewModel>
    {
        /// <summary>
        /// Only sub-hosts whose name equals one of these strings, including case, get input or
        /// output view models.
        /// </summary>
        private static readonly string[] s_exposedSubHostNames = {"Audio", "GPIO", "AES", "Analogue"};
        private Classification _classification;
        private Capabilities _capabilities;

        public RemoteDeviceViewModel(Host hostDomain)
        {
            PriroraAssert.Assert(hostDomain != null, "hostDomain is null");
            AddChildren(DeviceDomain = new DomainViewModel(hostDomain));
            Classification = hostDomain.Classification;

            // This must run before the Capabilities computation below, since AudioInput, AesInput
            // and the output lookups search the Inputs and Outputs it fills.
            GetSubInputOutputs(hostDomain);

            // The input count is connected audio plus AES input domains, and outputs are counted
            // the same way. For example, 2 connected audio inputs and 1 AES input give 3.
            Capabilities = new Capabilities(true,
                                            GetConnectedDomains(AudioInput) +
                                            GetConnectedDomains(AesInput),
                                            GetConnectedDomains(AudioOutput) +
                                            GetConnectedDomains(AesOutput));
        }

        private static int GetConnectedDomains(
            [CanBeNull] RemoteDeviceIoViewModel remoteDeviceIoViewModel)
        {
            // Returns 0 for a missing view model or for one with no routable domains.
            if (remoteDeviceIoViewModel == null || remoteDeviceIoViewModel.RoutableDomains == null)
            {
                return 0;
            }

            var count = 0;
            // A Component route counts once if it is connected, while any other domain counts its
            // connected sub-domains instead. For example, one connected Component plus a domain
            // with 3 sub-domains, 2 of them connected, yields 3.
            foreach (var route in remoteDeviceIoViewModel.RoutableDomains)
            {
                switch (route.Domain)
                {
                    case Component component when component.IsConnected:
                        count++;
                        break;
                    case Component _:
                        break;
                    default:
                        {
                            count += route.SubDomains.Count(subdomain => subdomain.IsConnected);
                            break;
                        }
                }
            }

            return count;
        }

        private void GetSubInputOutputs([NotNull] Host hostDomain)
        {
            PriroraAssert.Assert(hostDomain != null, "hostDomain is null");
            // Cast throws if any sub-domain is not a SubHost. Each kept sub-host yields an
            // input/output pair, and either side may be null.
            var pairs = hostDomain.SubDomains.Cast<SubHost>()
                                  .Where(subHost => s_exposedSubHostNames.Contains(subHost.Name))
                                  .Select(subHost => new
                                      IoViewModelPair(RemoteDeviceIoViewModel.GetViewModelHavingIoStyle(subHost, IoStyle.Input),
                                                      RemoteDeviceIoViewModel.GetViewModelHavingIoStyle(subHost, IoStyle.Output)))
                                  .ToArray();

            // Null sides are filtered out by WhereNotNull, so a sub-host with only outputs adds
            // nothing to Inputs. Both collections are registered as children.
            AddChildren(Inputs = pairs.Select(x => x.InputVm).WhereNotNull().BuildReadOnlyObservableCollection());
            AddChildren(Outputs =
                            pairs.Select(x => x.OutputVm).WhereNotNull().BuildReadOnlyObservableCollection());
        }

        /// <summary>
        ///     The device classification
        /// </summary>
        public Classification Classification
        {
            get => _classification;
            private set
            {
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                _classification = value;
                OnPropertyChanged(nameof(Classification));
            }
        }

        /// <summary>
        ///     The device capabilities, including the number of connected external devices (microphones) and the number of
        ///     connected destinations
        /// </summary>
        public Capabilities Capabilities
        {
            get => _capabilities;
            private set
            {
                _capabilities = value;
                OnPropertyChanged(nameof(Capabilities));
            }
        }

        private RemoteDeviceIoViewModel FindViewModelForSubHost(
            [CanBeNull] string subHostDomainName)
        {
            if (subHostDomainName == null && Inputs == null)
            {
                return null;
            }

            // Matches the parent domain name exactly and returns null when no input view model has
            // that name.
            return Inputs.FirstOrDefault(vm => vm.ParentDomain.Name.Equals(subHostDomainName));
        }

        /// <summary>
        /// Prefers the Audio sub-host and falls back to Analogue when none is found.
        /// </summary>
        private RemoteDeviceIoViewModel AudioInput => FindViewModelForSubHost("Audio") ??
                                                      FindViewModelForSubHost("Analogue");

        private RemoteDeviceIoViewModel AesInput => FindViewModelForSubHost("Aes") ??
                                                    FindViewModelForSubHost("AES");

        private RemoteDeviceIoViewModel FindViewModelForSubHostOutput(
            [CanBeNull] string subHostDomainName)
        {
            if (subHostDomainName == null && Outputs == null)
            {
                return null;
            }

            return Outputs.FirstOrDefault(vm => vm.ParentDomain.Name.Equals(subHostDomainName));
        }

        private RemoteDeviceIoViewModel AudioOutput =>
            FindViewModelForSubHostOutput("Audio") ??
            FindViewModelForSubHostOutput("Analogue");

        private RemoteDeviceIoViewModel AesOutput => FindViewModelForSubHostOutput("Aes") ??
                                                     FindViewModelForSubHostOutput("AES");

        private ViewModel _actualDeviceViewModel;

        public ViewModel ActualDeviceViewModel
        {
            get => _actualDeviceViewModel;
            // There is no equality check, so each set raises ActualDeviceViewModelChanged first
            // and then PropertyChanged.
            set
            {
                _actualDeviceViewModel = value;
                OnActualDeviceViewModelChanged();
                OnPropertyChanged(nameof(ActualDeviceViewModel));
            }
        }

        public event EventHandler ActualDeviceViewModelChanged;

        private void OnActualDeviceViewModelChanged()
        {
            ActualDeviceViewModelChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        ///     Updates this RemoteDeviceViewModel based on a new Host domain and <see cref="Capabilities" />
        /// </summary>
        /// <param name="hostDomain"></param>
        /// <param name="capabilities"></param>
        public void UpdateFromHost(Host hostDomain, Capabilities capabilities)
        {
            PriroraAssert.Assert(hostDomain != null, "hostDomain is null");
            PriroraAssert.Assert(capabilities != null, "capabilities is null");

            // Capabilities is replaced even when the host is unchanged, so a call with the same
            // host only refreshes the counts.
            Capabilities = capabilities;
            // The same address means the same host, so the existing domain and IO children are
            // kept.
            if (hostDomain.Address.Equals(DeviceDomain.Domain.Address))
            {
                return;
            }

            if (DeviceDomain != null)
            {
                // Old children are removed before the new host's domain and IO view models are
                // added, so no earlier sub-host view models stay attached.
                RemoveChild(DeviceDomain);
                foreach (var vm in Inputs)
                {
                    RemoveChild(vm);
                }

                foreach (var vm in Outputs)
                {
                    RemoveChild(vm);
                }
            }

            AddChildren(DeviceDomain = new DomainViewModel(hostDomain));
            GetSubInputOutputs(hostDomain);
        }

        /// <summary>
        /// Holds the input and output view models found for one sub-host while GetSubInputOutputs
        /// splits them into two collections.
        /// </summary>
        private struct IoViewModelPair
        {
            [CanBeNull]
            public RemoteDeviceIoViewModel InputVm { get; }

            [CanBeNull]
            public RemoteDeviceIoViewModel OutputVm { get; }

            public IoViewModelPair([CanBeNull] RemoteDeviceIoViewModel inputVm,
                                   [CanBeNull] RemoteDeviceIoViewModel outputVm)
            {
                InputVm = inputVm;
                OutputVm = outputVm;
            }
        }
    }
}
