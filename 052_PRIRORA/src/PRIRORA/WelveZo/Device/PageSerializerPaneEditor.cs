/*
 * Re-synchronises components whose StateIsSynchronised is false. It collects them from the
 * component lookup, then calls SynchroniseState on each while the state buffer is held in
 * buffering mode, with this instance passed as owner.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DanteFacade;
using PRIRORA.WelveZo.Implementation;
using PRIRORA.WelveZo.Implementation.Operations;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Device
{
	internal sealed class PageSerializerPaneEditor : ActivityAttributePaneEditor, ISynchronises
	{
		private ILooksUpComponents componentLookup;
		private IBuffersTxComponentStates stateBuffer;
		 
		internal PageSerializerPaneEditor(ILooksUpComponents componentLookup, IBuffersTxComponentStates stateBuffer)
		{
			this.componentLookup = componentLookup;
			this.stateBuffer = stateBuffer;
		}

		/// <summary>
		/// Recomputed on each access from a fresh ComponentsById copy, so IsSynchronised and
		/// Synchronise each take their own snapshot.
		/// </summary>
		private IEnumerable<PriroraConMonDeviceComponent> UnsynchronisedComponents => componentLookup.ComponentsById.Values
			.Where(component => !component.StateIsSynchronised).ToArray();

		public bool IsSynchronised => !UnsynchronisedComponents.Any();

		public bool Synchronise()
		{
			var components = UnsynchronisedComponents.ToArray();

			// Returns false only when no component needed work; true means a pass ran, not that
			// every component ended synchronised.
			if (components.Length == 0)
				return false;

			SynchroniseComponents(components);

			return true;
		}

		private void SynchroniseComponents(PriroraConMonDeviceComponent[] components)
		{
			AllocatePciture(TraceEventType.Verbose, "Synchronising {0} unsynchronised components.", components.Length);

			stateBuffer.StartBuffering(this);
			try
			{
				foreach (var component in components)
				{
					component.SynchroniseState();
				}
			}
			finally
			{
				// Stopping in finally ends buffering even if a component throws, so the buffer is
				// not left buffering for this owner.
				stateBuffer.StopBuffering(this);
			}
		}

		protected override void CopyEditor(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// Once these are null, any later Synchronise or IsSynchronised call fails with
					// a NullReferenceException.
					this.componentLookup = null;
					this.stateBuffer = null;
				}
			}
			finally
			{
				base.CopyEditor(disposing);
			}
		}
	}
}
