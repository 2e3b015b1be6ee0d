/*
 * Groups domain view models under one signal kind, with the title taken from the signal's
 * description. Outside code gets a read-only wrapper. Only AddDomain and RemoveDomain change the
 * inner collection, refusing duplicates and absent items.
 */
using PRIRORA.UtilsLib;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace PRIRORA.IONet.ViewModels.Domains
{
	public class SignalGroupedDomainsViewModel : UIFramework.ViewModel
	{
		private readonly ObservableCollection<DomainViewModel> domainsCollection;
		private Signals signal;
		private string title;
		private ReadOnlyObservableCollection<DomainViewModel> domains;

		internal SignalGroupedDomainsViewModel(Signals signal) {
			Signal = signal;
			Title = signal.ToDescription();
			// The wrapper reads through to the inner collection, so changes appear in Domains.
			Domains = new ReadOnlyObservableCollection<DomainViewModel>(domainsCollection = new ObservableCollection<DomainViewModel>());
		}

		internal Signals Signal
		{
			get => signal;
			private set => signal = value;
		}

		public string Title
		{
			get => title;
			private set => title = value;
		}

		public ReadOnlyObservableCollection<DomainViewModel> Domains
		{
			get => domains;
			private set => domains = value;
		}

		/// <summary>
		/// Returns false and changes nothing when the item is already present.
		/// </summary>
		internal bool AddDomain(DomainViewModel domain) {
			if (domainsCollection.Contains(domain)) return false;
			domainsCollection.Add(domain);
			return true;
		}

		/// <summary>
		/// Returns false when the item is absent, so callers can tell whether a removal happened.
		/// </summary>
		internal bool RemoveDomain(DomainViewModel domain) {
			if (!domainsCollection.Contains(domain)) return false;
			domainsCollection.Remove(domain);
			return true;
		}

		[Conditional("Debug")]
		private void Log(DomainViewModel domain) => _ = domain.Domain;
	}
}
