/*
 * Queues component states in arrival order under syncRoot until a caller pulls them.
 * AttachMenuItem and SaveToolbox add entries and may replace an older one for the same parameter,
 * then raise versionSet outside the lock. DeployGroup drains the whole queue, and CleanControl
 * drains only its front. Both wrap the drained entries in an Arguments with Result.Changed, even
 * when nothing was queued.
 */
using DanteFacade;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PRIRORA.WelveZo.Device
{
	using Result = PRIRORA.WelveZo.Implementation.Operations.Result;

	/// <summary>
	/// Buffers remote state and once requested aggregates and provides the aggregated state.
	/// </summary>
	internal sealed class DialogAttributePaneEditor : ActivityAttributePaneEditor
	{
		private readonly object syncRoot = new object();
		private readonly List<KeyValuePair<PriroraConMonDeviceComponent, object>> bufferedStates = new List<KeyValuePair<PriroraConMonDeviceComponent, object>>();

		/// <summary>
		/// Raised after every AttachMenuItem call, even when the supplied sequence was empty.
		/// </summary>
		public event EventHandler versionSet;

		public DialogAttributePaneEditor()
		{
		}

		internal bool FindView()
		{
			lock (syncRoot)
			{
				return bufferedStates.Count > 0;
			}
		}

		internal Arguments DeployGroup()
		{
			Arguments result = null;

			lock (syncRoot)
			{
				result = new Arguments(Result.Changed, PaneTreePaneEditor.ConnectNetwork(bufferedStates, false));

				AllocatePciture(TraceEventType.Verbose, "Pulling buffered states: {0}.", result);

				// The queue is cleared inside the same lock that read it, so no state added in
				// between is lost.
				bufferedStates.Clear();
			}
			
			return result;
		}

		internal Arguments CleanControl(int count)
		{			
			Arguments result = null;

			lock (syncRoot)
			{					
				List<KeyValuePair<PriroraConMonDeviceComponent, object>> taken;
				List<KeyValuePair<PriroraConMonDeviceComponent, object>> remaining;
				
				// With five queued entries and count 2, the first two are returned and the last
				// three stay in order; a count of zero or less returns none, and one larger than
				// the queue returns all.
				taken = this.bufferedStates.Take(count).ToList();
				remaining = this.bufferedStates.Skip(count).ToList();
				
				result = new Arguments(Result.Changed, PaneTreePaneEditor.ConnectNetwork(taken, false));
				
				AllocatePciture(TraceEventType.Verbose, "Pulling buffered states: {0}.", result);

				this.bufferedStates.Clear();
				this.bufferedStates.AddRange(remaining);
			}

			return result;
		}

		/// <summary>
		/// Queues the supplied state, which will be provided when the <see cref="DeployGroup"/> method is called.
		/// </summary>
		internal bool SaveToolbox(PriroraConMonDeviceComponent component, object state)
		{
			return AttachMenuItem(new List<KeyValuePair<PriroraConMonDeviceComponent, object>>
			{
				new KeyValuePair<PriroraConMonDeviceComponent, object>(component, state)
			});
		}

		/// <summary>
		/// Queues the supplied states, which will be provided when the <see cref="DeployGroup"/> method is called.
		/// </summary>
		internal bool AttachMenuItem(IEnumerable<KeyValuePair<PriroraConMonDeviceComponent, object>> states)
		{
			PriroraAssert.Assert(states != null);

			lock (syncRoot)
			{
				foreach (var entry in states)
				{
					var matcher = new ChannelMatcher();
					matcher.component = entry.Key;

					object state = entry.Value;

					// Only the latest queued entry on the same channel is looked at.
					int lastIndex = this.bufferedStates.FindLastIndex(matcher.HasSameChannel);

					// That entry is replaced only when the new component is validated by bulk
					// status and the entry has the same parameter and ownership domain. If the
					// latest same-channel entry is for another parameter, an older matching entry
					// stays, and the new state is still appended.
					if (matcher.component.IsValidatedByBulkStatus && lastIndex >= 0)
					{
						if (this.bufferedStates[lastIndex].Key.Id.ParameterId == matcher.component.Id.ParameterId)
						{
							if (this.bufferedStates[lastIndex].Key.Id.OwnershipDomainId == matcher.component.Id.OwnershipDomainId)
							{
								AllocatePciture(TraceEventType.Verbose, "Removing previously Buffered State for {0}.", matcher.component);

								this.bufferedStates.RemoveAt(lastIndex);
							}
						}						
					}

					this.bufferedStates.Add(entry);

					AllocatePciture(TraceEventType.Verbose, "Buffered {0} for {1}.", state, matcher.component);
				}
			}
	

			// The event fires after the lock is released, so handlers can call DeployGroup without
			// waiting on this thread.
			OnStatesBuffered();

			return true;
		}

		private sealed class ChannelMatcher
		{
			public PriroraConMonDeviceComponent component;

			internal bool HasSameChannel(KeyValuePair<PriroraConMonDeviceComponent, object> entry)
			{
				return entry.Key.Id.Channel == this.component.Id.Channel;
			}
		}
		private void OnStatesBuffered()
		{
			versionSet?.Invoke(this, EventArgs.Empty);
		}

		protected override void CopyEditor(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Clearing under the lock keeps disposal from running during a pull or an
					// append.
					lock (syncRoot)
					{
						bufferedStates.Clear();
					}
				}
			}
			finally
			{
				base.CopyEditor(disposing);
			}
		}
	}
}
