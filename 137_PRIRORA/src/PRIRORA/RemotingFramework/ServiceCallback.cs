/*
 * Tracks whether a client callback is subscribed to a service and announces each change of that
 * state. All three transitions flip IsSubscribed under syncRoot and return early if the state
 * would not change. The event is raised on a pool thread via Task.Run, so handlers never run under
 * the lock.
 */
using System;
using System.Threading.Tasks;
using PRIRORA.UtilsLib;

namespace PRIRORA.RemotingFramework
{
	public abstract class ServiceCallback<TServiceContract>: IDisposable, ISubscribesToService where TServiceContract: ISubscribesServiceCallbacks
	{
		public bool IsSubscribed {
			get => isSubscribed;
			private set => isSubscribed = value;
		}

		/// <summary>
		/// IsSubscribed becomes true only after the remote SubscribeCallback returns. If that call
		/// throws, the state stays unsubscribed and no event is raised.
		/// </summary>
		public virtual void SubscribeToService(TServiceContract service)
		{
			lock(syncRoot)
			{
				if (IsSubscribed)
					return;

				service.SubscribeCallback();
				IsSubscribed = true;
			}

			AnnounceSubscriptionStateChanged();
		}

		public virtual void UnsubscribeFromService(TServiceContract service)
		{
			lock(syncRoot)
			{
				if (!IsSubscribed)
					return;

				// The flag is cleared before the remote call, and the announcement sits in
				// finally. So a failing UnsubscribeCallback still leaves the state unsubscribed
				// and still notifies listeners.
				IsSubscribed = false;
				try
				{
					service.UnsubscribeCallback();
				}
				finally
				{
					AnnounceSubscriptionStateChanged();
				}
			}
		}

		/// <summary>
		/// Used when the connection is lost: resets the flag without calling the service.
		/// </summary>
		public virtual void HandleDisconnectedFromService()
		{
			lock(syncRoot)
			{
				if (!IsSubscribed)
					return;
	
				IsSubscribed = false;
			}

			AnnounceSubscriptionStateChanged();
		}

		private void AnnounceSubscriptionStateChanged()
		{
			// Don't call event handlers for fear of deadlocks (synchronous enter lock(this) prevents async waiting):
			Task.Run(delegate
				{
					try
					{
						// The thread gets a debug name built from the runtime type, so subclasses
						// show up under their own name.
						ThreadManager.AddAndSetDebugName(GetType() + ".AnnounceSubscriptionStateChanged");
						OnSubscriptionStateChanged();
					}
					catch(Exception)
					{
						if (ProcessUtil.UnhandledExceptionsTerminateProcess)
							throw;
					}
					finally
					{
						ThreadManager.ClearDebugName();
					}
				});
		}
		
		public event EventHandler SubscriptionStateChanged;

		protected virtual void OnSubscriptionStateChanged()
		{
			var subscriptionStateChanged = SubscriptionStateChanged;
			if (subscriptionStateChanged != null)
				subscriptionStateChanged(this, EventArgs.Empty);
		}

		protected ServiceCallback()
		{
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Dropping all handlers means no later state change reaches former listeners.
			if (disposing)
				SubscriptionStateChanged = null;
		}

		private bool isSubscribed;
		private readonly object syncRoot = new object();
	}
}
