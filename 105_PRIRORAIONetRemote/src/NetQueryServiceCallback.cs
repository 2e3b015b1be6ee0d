/*
 * Receives notifications pushed by the server through INetQueryServiceCallback and turns each one
 * into a .NET event raised on this object, so client code subscribes to events instead of
 * implementing the callback contract. Each handler names the current thread for debugging, builds
 * the event arguments from the callback parameters and raises the matching event on the calling
 * thread. Any exception from the subscribers is logged and not rethrown, and the thread name is
 * cleared in a finally block. Because the callback behaviour uses ConcurrencyMode.Multiple, the
 * service infrastructure may deliver several callbacks at once, so subscribers can run on more
 * than one thread at the same time. Dispose drops the subscriber lists before handing off to the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Labelling;
using PRIRORA.IONet.Tagging;
using PRIRORA.RemotingFramework;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.Remote
{
	/// <summary>
	/// Callback handler for the NetQueryService.
	/// </summary>
	/// <remarks>
	/// 	Subscribe to notifications from the IServer connection via the events provided.
	/// </remarks>
	[System.ServiceModel.CallbackBehaviorAttribute(ConcurrencyMode=System.ServiceModel.ConcurrencyMode.Multiple)]
	public sealed class NetQueryServiceCallback : ServiceCallback<INetQueryService>, INetQueryServiceCallback
	{
		/// <summary>Triggered when a domain has just been registered.</summary>
		public event EventHandler<RegistrationEventArgs<Address>> DomainRegistered;
		/// <summary>Triggered when a domain is to be deregistered.</summary>
		public event EventHandler<RegistrationEventArgs<Address>> DomainToBeDeregistered;
		/// <summary>Triggered when a domain has been renamed.</summary>
		public event EventHandler<NameChangedEventArgs<Address>> DomainNameChanged;
		/// <summary>Triggered when a domains network status has changed.</summary>
		public event EventHandler<NetworkStatusEventArgs<Address>> DomainNetworkStatusChanged;
		/// <summary>Triggered when the domain's plugin layer changes.</summary>
		public event EventHandler<LayersEventArgs<Address>> DomainLayersChanged;
		/// <summary>Triggered when a domain has new tags.</summary>
		public event EventHandler<TagsEventArgs<Address>> DomainTagsChanged;
		/// <summary>Triggered when a domain has been added to a different group (by port).</summary>
		public event EventHandler<IdEventArgs<Address>> DomainGroupChanged;
		/// <summary>Triggered when a domain has changed aliases.</summary>
		public event EventHandler<AliasingConfigurationEventArgs> DomainAliasingConfigurationChanged;
		/// <summary>Triggered when a logical has just been registered.</summary>
		public event EventHandler<RegistrationEventArgs<Address>> LogicalDeviceRegistered;
		/// <summary>Triggered when a logical has been unregistered.</summary>
		public event EventHandler<RegistrationEventArgs<Address>> LogicalDeviceDeregistered;
		/// <summary>Triggered when a new tag is created.</summary>
		public event EventHandler<RegistrationEventArgs<GlobalTag>> TagCreated;
		/// <summary>Triggered when a new tag is destroyed.</summary>
		public event EventHandler<RegistrationEventArgs<GlobalTag>> TagDestroyed;
		/// <summary>Triggered when the tag list is reordered.</summary>
		public event EventHandler<EventArgs> TagsReordered;
		/// <summary>Triggered when a new label association is added to the system.</summary>
		public event EventHandler<RegistrationEventArgs<LabelAssociation>> LabelAssociationRegistered;
		/// <summary>Triggered when a label association has changed.</summary>
		public event EventHandler<RegistrationEventArgs<LabelAssociation>> LabelAssociationChanged;
		/// <summary>Triggered when a label association is removed from the system.</summary>
		public event EventHandler<RegistrationEventArgs<Address>> LabelAssociationDeregistered;

		/// <summary>
		/// Static, so every instance of this callback writes its errors to the one trace source
		/// named NetQueryServiceCallback; handlers use it only in their catch blocks.
		/// </summary>
		private static readonly SeverityTraceSource defaultTraceSource = new SeverityTraceSource("NetQueryServiceCallback");

		#region INetQueryServiceCallback Members

		/// <summary>
		/// Explicit interface implementation, so this method can only be reached through an
		/// INetQueryServiceCallback reference. The parameter name is used as it stands.
		/// </summary>
		void INetQueryServiceCallback.HandleDomainRegistered(Address forAaddress)
		{
			try
			{
				// The name is set before subscribers run so that their work happens under it. The
				// finally block calls ClearDebugName, which undoes this call even when a
				// subscriber throws.
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleDomainRegistered");
				// The null-conditional call reads the delegate only once, so a concurrent
				// unsubscribe cannot cause a null dereference. When there are no subscribers,
				// nothing is invoked and the argument object is never constructed.
				this.DomainRegistered?.Invoke(this, new RegistrationEventArgs<Address>(forAaddress));
			}
			catch (Exception exception)
			{
				// Subscriber exceptions are swallowed here so they never travel back to the
				// service. With a multicast delegate, a throwing subscriber also stops the
				// subscribers after it from being called for this notification.
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleDomainRegistered: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleDomainToBeDeregistered(Address forAddress)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleDomainToBeDeregistered");
				// Raised before the domain is actually removed, so subscribers can still act on
				// the address.
				this.DomainToBeDeregistered?.Invoke(this, new RegistrationEventArgs<Address>(forAddress));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleDomainToBeDeregistered: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleDomainNameChanged(Address forAddress, string to)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleDomainNameChanged");
				// The callback supplies only the new name, so the old-name slot of the event
				// arguments is filled with string.Empty rather than the previous name.
				this.DomainNameChanged?.Invoke(this, new NameChangedEventArgs<Address>(forAddress, string.Empty, to));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleDomainNameChanged: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleDomainTagsChanged(Address forAddress, Tag[] value, GlobalTagReference[] oldGlobal)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleDomainTagsChanged");
				// Joins the domain's own tags and the global tag references into one ITag array,
				// with value first and oldGlobal after it. For example, two tags and one reference
				// give a three-element array in that order. ToArray takes a snapshot, so the
				// subscribers share a fixed list.
				ITag[] tags = Enumerables.Flatten<ITag>(new IEnumerable<ITag>[] { value, oldGlobal }).ToArray();
				this.DomainTagsChanged?.Invoke(this, new TagsEventArgs<Address>(forAddress, tags));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleDomainTagsChanged: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleDomainGroupChanged(Address forAddress)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleDomainGroupChanged");
				// Only the address is passed on; the event arguments do not include the new group.
				this.DomainGroupChanged?.Invoke(this, new IdEventArgs<Address>(forAddress));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleDomainGroupChanged: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleDomainNetworkStatusChanged(Address forAddress, NetworkStatus to)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleDomainNetworkStatusChanged");
				// The new status is passed through unchanged as the event's value.
				this.DomainNetworkStatusChanged?.Invoke(this, new NetworkStatusEventArgs<Address>(forAddress, to));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleDomainNetworkStatusChanged: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleDomainLayersChanged(Address forAddress, Layers in_)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleDomainLayersChanged");
				// The layers value is forwarded as received, without comparing it to any earlier
				// value.
				this.DomainLayersChanged?.Invoke(this, new LayersEventArgs<Address>(forAddress, in_));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleDomainLayersChanged: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleDomainAliasingConfigurationChanged(AliasingConfiguration newConfiguration)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleDomainAliasingConfigurationChanged");
				// This callback has no address, and the whole new configuration is wrapped for the
				// subscribers.
				this.DomainAliasingConfigurationChanged?.Invoke(this, new AliasingConfigurationEventArgs(newConfiguration));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleDomainAliasingConfigurationChanged: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleLogicalRegistered(Address forAddress)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleLogicalRegistered");
				// The interface names this callback HandleLogicalRegistered, but the event it
				// raises is LogicalDeviceRegistered.
				this.LogicalDeviceRegistered?.Invoke(this, new RegistrationEventArgs<Address>(forAddress));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleLogicalRegistered: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleLogicalDeregistered(Address forAddress)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleLogicalDeregistered");
				// Carries only the address, mirroring the registration callback.
				this.LogicalDeviceDeregistered?.Invoke(this, new RegistrationEventArgs<Address>(forAddress));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleLogicalDeregistered: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleGlobalTagCreated(GlobalTag forTag)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleGlobalTagCreated");
				// Unlike the domain callbacks, the tag callbacks use the GlobalTag itself as the
				// registration payload.
				this.TagCreated?.Invoke(this, new RegistrationEventArgs<GlobalTag>(forTag));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleGlobalTagCreated: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleGlobalTagDestroyed(GlobalTag forTag)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleGlobalTagDestroyed");
				// The destroyed tag object is handed to subscribers as it was received.
				this.TagDestroyed?.Invoke(this, new RegistrationEventArgs<GlobalTag>(forTag));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleGlobalTagDestroyed: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleGlobalTagsReordered()
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleGlobalTagsReordered");
				// No payload is sent, so subscribers must read the tag order again themselves.
				// EventArgs.Empty avoids allocating a new object.
				this.TagsReordered?.Invoke(this, EventArgs.Empty);
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleGlobalTagsReordered: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleLabelAssociationRegistered(LabelAssociation forAssociation)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleLabelAssociationRegistered");
				// Registered and Changed pass the full LabelAssociation to subscribers.
				this.LabelAssociationRegistered?.Invoke(this, new RegistrationEventArgs<LabelAssociation>(forAssociation));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleLabelAssociationRegistered: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleLabelAssociationChanged(LabelAssociation forAssociation)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleLabelAssociationChanged");
				// Uses the same RegistrationEventArgs type as registration, so subscribers can
				// tell the two apart only by which event fired.
				this.LabelAssociationChanged?.Invoke(this, new RegistrationEventArgs<LabelAssociation>(forAssociation));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleLabelAssociationChanged: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		void INetQueryServiceCallback.HandleLabelAssociationDeregistered(Address forAssociation)
		{
			try
			{
				ThreadManager.AddAndSetDebugName("NetQueryServiceCallback.HandleLabelAssociationDeregistered");
				// Deregistration hands subscribers an Address instead of a LabelAssociation, so
				// only the identifier is available once the association has been removed.
				this.LabelAssociationDeregistered?.Invoke(this, new RegistrationEventArgs<Address>(forAssociation));
			}
			catch (Exception exception)
			{
				defaultTraceSource.TraceEvent(TraceEventType.Error, 0, $"HandleLabelAssociationDeregistered: Encountered exception: {exception}");
			}
			finally
			{
				ThreadManager.ClearDebugName();
			}
		}

		#endregion

		/// <summary />
		protected override void Dispose(bool disposing)
		{
			// The try/finally makes sure base.Dispose runs even if clearing the events throws.
			try
			{
				// The lists are only cleared on an explicit Dispose, not when called from a
				// finalizer.
				if (disposing)
				{
					// Field-like events can be assigned inside their own class. Setting one to
					// null releases the references to its subscribers, so later callbacks find no
					// handler and raise nothing.
					this.DomainRegistered = null;
					this.DomainToBeDeregistered = null;
					this.DomainNameChanged = null;
					this.DomainTagsChanged = null;
					this.DomainGroupChanged = null;
					this.DomainAliasingConfigurationChanged = null;
					this.LogicalDeviceRegistered = null;
					this.LogicalDeviceDeregistered = null;
					this.LabelAssociationRegistered = null;
					this.LabelAssociationChanged = null;
					this.LabelAssociationDeregistered = null;
					this.TagCreated = null;
					this.TagDestroyed = null;
					this.TagsReordered = null;
				}
			}
			finally
			{
				// Runs last, after this class has dropped its own state, passing on the same
				// disposing flag.
				base.Dispose(disposing);
			}
		}
	}
}
