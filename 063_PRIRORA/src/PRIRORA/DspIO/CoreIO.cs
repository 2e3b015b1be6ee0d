using System;
using System.ComponentModel.Composition;
using PRIRORA.IONet;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DspIO
{
	/// <summary>Base class for DSP devices.</summary>
	public abstract class CoreIO
	{
		/// <summary>
		/// Value reported by ConnectedSlotIndex when no slot index is stored; real slot indexes are
		/// expected to differ from it.
		/// </summary>
		public const Int32 DisconnectedIndex = -1;

		private readonly Int32 uId;

		/// <summary>Stores connected slot index when we know it.</summary>
		private Int32? connectedSlotIndexCache;

		protected internal CoreIO(Int32 uId)
		{
			this.uId = uId;
		}

		/// <seealso cref="CoreIO" />
		public Int32 UId => this.uId;

		/// <summary>
		/// Returns <c>true</c> if this instance has a stored connected
		/// slot index ie. knows where it's connected.
		/// </summary>
		public Boolean IsConnected => this.connectedSlotIndexCache.HasValue;

		/// <summary>
		/// Returns the last known connection point value, which may be <see cref="DisconnectedIndex"/> if disconnected.
		/// </summary>
		public Int32 ConnectedSlotIndex => this.connectedSlotIndexCache.HasValue ? this.connectedSlotIndexCache.Value : DisconnectedIndex;

		/// <summary>
		/// Set this object to be assigned the supplied slot index (apparent connection point), if it
		/// is different to its presumed current connection point.  Calls
		/// <see cref="HandleConnectionConfigurationChanged" /> with the new configuration, if it
		/// changes.
		/// </summary>
		/// <returns>
		/// <c>true</c> if the connection has changed, <c>false</c> if not.
		/// </returns>
		public Boolean Connect(Int32 connectedSlotIndex)
		{
			// Reconnecting to the same slot is a no-op so HandleConnectionConfigurationChanged
			// fires only on a real change; connecting from disconnected to any index, including
			// -1, always counts as a change.
			if (this.IsConnected && this.connectedSlotIndexCache == connectedSlotIndex)
			{
				return false;
			}

			// The cache is updated before the callback so overrides see the new index through
			// ConnectedSlotIndex.
			this.connectedSlotIndexCache = connectedSlotIndex;
			this.HandleConnectionConfigurationChanged();
			return true;
		}

		/// <summary>
		/// Forces forgetting our current connection, whatever it is.  Returns <c>true</c> if
		/// current connection configuration actually changed. Calls
		/// <see cref="HandleConnectionConfigurationChanged" /> with a disconnected configuration,
		/// if it retrospectively changes.
		/// </summary>
		public Boolean Disconnect()
		{
			// Already disconnected: nothing changes and the callback is not raised.
			if (!this.IsConnected)
			{
				return false;
			}

			this.connectedSlotIndexCache = null;
			this.HandleConnectionConfigurationChanged();
			return true;
		}

		/// <summary>
		/// Hook for derived classes; it runs after the cached index has been updated or cleared.
		/// </summary>
		protected virtual void HandleConnectionConfigurationChanged()
		{

		}
	}
}
