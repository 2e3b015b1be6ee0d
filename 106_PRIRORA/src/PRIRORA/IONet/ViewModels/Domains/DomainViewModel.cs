/*
 * Wraps a Domain for data binding and keeps its derived properties (online state, aliasing,
 * layers, tags) in step with it. The constructor subscribes to five domain events, and each
 * handler passes a refresh method to UpdateUI. Edits such as renaming and adding or removing tags
 * never change the view model's own state. They send requests to remote services through
 * Imports.Instance.AccessServiceAsync, and the values shown change only when the domain raises its
 * events. Dispose unsubscribes and sets Domain to null, after which most members throw
 * ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using IONet.ViewModels;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.IONet.Tagging;
using PRIRORA.IONet.ViewModels.Tagging;
using PRIRORA.RemotingFramework;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace PRIRORA.IONet.ViewModels.Domains
{
	public class DomainViewModel : ViewModel, IHasTags
	{
		private bool isOnline;
		private bool isAliased;
		private bool hasAnyCustomTags;
		private bool isAliasing;
		private Domain underlyingDomain;
		/// <summary>
		/// Rebuilt in place (cleared and refilled) rather than replaced, so bindings to this one
		/// instance stay valid.
		/// </summary>
		private readonly ObservableCollection<TagViewModel> tags = new ObservableCollection<TagViewModel>();

		/// <summary>
		/// Domain must be set first because each Initialize/Update call below reads it. Commands
		/// are created after the initial state is computed.
		/// </summary>
		public DomainViewModel(Domain domain) {
			Domain = domain;
			domain.NameChanged += OnUnderlyingDomainNameChanged;
			domain.NetworkStatusChanged += OnUnderlyingDomainChanged;
			domain.TagsChanged += OnUnderlyingDomainChanged;
			domain.AliasingConfigurationChanged += OnUnderlyingDomainChanged;
			domain.LayersChanged += OnUnderlyingDomainChanged;
			InitializeTags();
			UpdateOnline();
			UpdateAliasingStatus();
			InitializeCommands();
		}

		internal Domain Domain
		{
			get => underlyingDomain;
			private set => underlyingDomain = value;
		}

		internal IEnumerable<Domain> SubDomains => (Domain as IHasSubDomains)?.SubDomains;

		public string Name
		{
			get => (Domain ?? throw new ObjectDisposedException(nameof(DomainViewModel))).Name;
			set
			{
				// Address is copied into a local so the lambda does not read Domain later, when it
				// may have been set to null by Dispose.
				if (value == null) throw new ArgumentNullException();

				if (Domain is null) throw new ObjectDisposedException(nameof(DomainViewModel));
				var address = Domain.Address;
				// Name itself is not changed here. It is re-read only when NameChanged arrives
				// from the domain.
				Imports.Instance.AccessServiceAsync<IDomainsManagementService>(s => s.SetDomainName(address, value));
			}
		}

		public NetworkStatus NetworkStatus => Domain?.NetStatus ?? throw new ObjectDisposedException(nameof(DomainViewModel));

		public bool IsOnline
		{
			get => isOnline;
			private set
			{
				// Notifies only on a real change. IsOnlineChanged is raised before
				// PropertyChanged.
				if (isOnline == value) return;
				isOnline = value;
				OnIsOnlineChanged();
				OnPropertyChanged(nameof(IsOnline));
			}
		}

		/// <summary>
		/// Returns Signals.None when the domain does not carry signals, including when Domain is
		/// null.
		/// </summary>
		public Signals Signals => Domain as ICarriesSignals is ICarriesSignals carriesSignals ? carriesSignals.CarriedSignals : Signals.None;

		public bool IsAudioSignalType => Domain.RecursivelyCheckForSignalType(Signals.Audio);

		public bool IsAliased
		{
			get => isAliased;
			private set
			{
				if (isAliased == value) return;
				isAliased = value;
				OnPropertyChanged(nameof(IsAliased));
			}
		}

		public bool IsAliasing
		{
			get => isAliasing;
			private set
			{
				if (isAliasing == value) return;
				isAliasing = value;
				OnPropertyChanged(nameof(IsAliasing));
			}
		}

		public ObservableCollection<TagViewModel> Tags => tags;

		public bool HasAnyCustomTags
		{
			get => hasAnyCustomTags;
			private set
			{
				if (hasAnyCustomTags == value) return;
				hasAnyCustomTags = value;
				OnPropertyChanged(nameof(HasAnyCustomTags));
			}
		}

		public ICommand AddCustomTagCommand { get; private set; }

		public ICommand RemoveCustomTagCommand { get; private set; }

		public ICommand RemoveAllCustomTagsCommand { get; private set; }

		private void InitializeTags() {
			if (Domain is null) throw new ObjectDisposedException(nameof(DomainViewModel));
			// A null tag list from the domain is treated as empty.
			var itags = Domain.Tags?.Select(TagViewModel.FromTag)?.ToArray() ?? new TagViewModel[0];
			tags.Clear();
			tags.AddRange(itags.InDisplayOrder());
			UpdateHasAnyCustomTags();
		}

		private void UpdateOnline() => IsOnline = NetworkStatus == NetworkStatus.Online;

		private void UpdateAliasingStatus() {
			var domain = Domain;
			if (domain == null) return;
			// Domain.NoAlias marks "no alias" in either direction.
			IsAliased = domain.AliasedBy != Domain.NoAlias;
			IsAliasing = domain.Aliasing != Domain.NoAlias;
		}

		private bool DomainsHasAllLayers(Layers value) => Domain != null && Domain.Layers.HasBitFlag(value);
		/// <summary>
		/// A missing or empty sub-domain list counts as satisfied. For a domain with Operator and
		/// two sub-domains, one lacking Operator, HasOperatorLayer is false.
		/// </summary>
		private bool SubDomainsHasAllLayers(Layers value) => SubDomains is null || !SubDomains.Any() || SubDomains.All(i => i.Layers.HasBitFlag(value));
		public bool HasDisconnectedLayer => DomainsHasAllLayers(Layers.Disconnected) && SubDomainsHasAllLayers(Layers.Disconnected);
		public bool HasOperatorLayer => DomainsHasAllLayers(Layers.Operator) && SubDomainsHasAllLayers(Layers.Operator);

		/// <summary>
		/// Both properties are computed on read, so only change notifications are needed.
		/// </summary>
		private void UpdateLayers() {
			if (Domain == null) return;
			OnPropertyChanged(nameof(HasDisconnectedLayer));
			OnPropertyChanged(nameof(HasOperatorLayer));
		}

		public Task AddCustomTagAsync(TagViewModel tagToAdd) {
			if (tagToAdd == null) throw new ArgumentNullException(nameof(tagToAdd));
			if (Domain is null) throw new ObjectDisposedException(nameof(DomainViewModel));

			var value = tagToAdd.Value;
			var address = Domain.Address;
			return Imports.Instance.AccessServiceAsync<ITaggingService>(service => service.AddGlobalTagToDomain(value, address));
		}

		public Task RemoveCustomTagAsync(TagViewModel tagToRemove) {
			if (tagToRemove == null) throw new ArgumentNullException(nameof(tagToRemove));
			if (Domain is null) throw new ObjectDisposedException(nameof(DomainViewModel));

			var value = tagToRemove.Value;
			var address = Domain.Address;
			return Imports.Instance.AccessServiceAsync<ITaggingService>(service => service.RemoveGlobalTagFromDomain(value, address));
		}

		public Task RemoveAllCustomTagsAsync() {
			if (Domain is null) throw new ObjectDisposedException(nameof(DomainViewModel));

			// Only GlobalTagReference tags count as custom. Their names are snapshotted before the
			// asynchronous call.
			var tagValues = Domain.Tags.OfType<GlobalTagReference>().Select(tag => tag.Name).ToArray();
			var address = Domain.Address;
			return Imports.Instance.AccessServiceAsync<ITaggingService>(service => {
				// All removals run inside a single service access, one call per tag.
				foreach (var tag in tagValues) service.RemoveGlobalTagFromDomain(tag, address);
			});
		}

		private void UpdateHasAnyCustomTags() {
			if (Domain is null) throw new ObjectDisposedException(nameof(DomainViewModel));
			var tags = Domain.Tags;
			HasAnyCustomTags = tags != null && tags.OfType<GlobalTagReference>().Any();
		}

		public event EventHandler IsOnlineChanged;

		private void OnIsOnlineChanged() => IsOnlineChanged?.Invoke(this, EventArgs.Empty);
		/// <summary>
		/// Each handler overload is chosen by the event-args type and schedules its refresh through
		/// UpdateUI.
		/// </summary>
		private void OnUnderlyingDomainNameChanged(object sender, NameChangedEventArgs args) => UpdateUI(UpdateDomainName, false);

		private void OnUnderlyingDomainChanged(object sender, NetworkStatusEventArgs<Address> args) =>
			UpdateUI(UpdateOnNetworkStatusChange, false);

		private void OnUnderlyingDomainChanged(object sender, PRIRORA.IONet.Tagging.TagsEventArgs<Address> args) =>
			UpdateUI(UpdateUponTagsChanged, false);

		private void OnUnderlyingDomainChanged(object sender, AliasingConfigurationEventArgs args) => UpdateUI(UpdateAliasingStatus, false);
		private void OnUnderlyingDomainChanged(object sender, LayersEventArgs<Address> args) => UpdateUI(UpdateLayers, false);

		private void InitializeCommands() {
			AddCustomTagCommand = new AttachedCommandBehavior.SimpleCommand {
				ExecuteDelegate = AddCustomTag
			};
			RemoveCustomTagCommand = new AttachedCommandBehavior.SimpleCommand {
				ExecuteDelegate = RemoveCustomTag
			};
			RemoveAllCustomTagsCommand = new AttachedCommandBehavior.SimpleCommand {
				ExecuteDelegate = RemoveAllCustomTags
			};
		}

		/// <summary>
		/// Unsubscribing stops the domain from calling into this view model. Setting Domain to null
		/// marks it as disposed. base.Dispose runs in finally even if unsubscribing throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				if (disposing && Domain != null) {
					Domain.NameChanged -= OnUnderlyingDomainNameChanged;
					Domain.NetworkStatusChanged -= OnUnderlyingDomainChanged;
					Domain.TagsChanged -= OnUnderlyingDomainChanged;
					Domain.AliasingConfigurationChanged -= OnUnderlyingDomainChanged;
					Domain.LayersChanged -= OnUnderlyingDomainChanged;
					Domain = null;
				}
			}
			finally {
				base.Dispose(disposing);
			}
		}

		private void UpdateDomainName() => OnPropertyChanged(nameof(Name));

		private void UpdateOnNetworkStatusChange() {
			OnPropertyChanged(nameof(NetworkStatus));
			UpdateOnline();
		}

		private void UpdateUponTagsChanged() {
			InitializeTags();
			// Tags keeps the same instance, so this notification signals only that its contents
			// were rebuilt.
			OnPropertyChanged(nameof(Tags));
		}

		/// <summary>
		/// A command parameter that is not a TagViewModel becomes null, which the async method
		/// rejects with ArgumentNullException.
		/// </summary>
		private void AddCustomTag(object obj) => AddCustomTagAsync(obj as TagViewModel);
		private void RemoveCustomTag(object obj) => RemoveCustomTagAsync(obj as TagViewModel);
		private void RemoveAllCustomTags(object obj) => RemoveAllCustomTagsAsync();
	}
}
