/*
 * Base for client-side caches of data owned by a remote service, driven by subscription state
 * changes. On subscribe, the cache resynchronizes through SyncCacheWithService. On unsubscribe, it
 * clears its data through InvalidateCachedData, which raises Invalidated.
 */
using System;
using PRIRORA.UtilsLib;

namespace PRIRORA.RemotingFramework
{
	public abstract class ServerDataCache<TService> where TService: class
	{
		/// <summary>
		/// serviceAccessor is stored without a null check; only the subscriber is asserted.
		/// </summary>
		protected ServerDataCache(IAccessesService<TService> serviceAccessor, ISubscribesToService serviceSubscriber)
		{
			PriroraAssert.Assert(serviceSubscriber != null, "serviceSubscriber is null");
			this.serviceAccessor = serviceAccessor;

			serviceSubscriber.SubscriptionStateChanged += OnSubscriptionStateChanged;
		}

		protected IAccessesService<TService> ServiceAccessor => serviceAccessor;

		private void OnSubscriptionStateChanged(object sender, EventArgs e)
		{
			// The sender must implement ISubscribesToService, or the cast throws. When
			// ServiceCallback is the subscriber, this handler runs on a thread-pool thread.
			if (((ISubscribesToService)sender).IsSubscribed)
				SyncCacheWithService();
			else
				InvalidateCachedData();
		}

		protected virtual void SyncCacheWithService() {}

		/// <summary>
		/// Overrides that clear their own data should call the base so Invalidated is still raised.
		/// </summary>
		protected virtual void InvalidateCachedData()
		{
			OnInvalidated();
		}

		public event EventHandler Invalidated;

		private void OnInvalidated()
		{
			var invalidated = Invalidated;
			if (invalidated != null)
				invalidated(this, EventArgs.Empty);
		}

		private readonly IAccessesService<TService> serviceAccessor;
	}
}
