using System;
using System.Linq;
using System.Collections.Generic;
using PRIRORA.BulkIO;

namespace PRIRORA.Madi
{
	/// <summary>
	/// Lists available sync sources
	/// </summary>
	public sealed class MadiSyncSourcesMonitor : IProvidesResourceAvailability<int>
	{
		private readonly MadiPortDriver[] madiPorts;

		/// <summary>
		/// Initializes a new instance of the <see cref="MadiSyncSourcesMonitor"/> class.
		/// </summary>
		/// <param name="madiPorts">The MADI ports.</param>
		public MadiSyncSourcesMonitor( IEnumerable<MadiPortDriver> madiPorts )
		{
			// The ports are copied once, so ports added to the source later are never monitored.
			this.madiPorts = madiPorts.ToArray();
			foreach ( var madiPort in this.madiPorts )
			{
				// The handlers are never removed, so the ports keep this monitor alive.
				madiPort.IsFittedChanged += HandleMadiPortIsFittedChanged;
			}
		}

		void HandleMadiPortIsFittedChanged( object sender, EventArgs e )
		{
			OnResourceAvailabilityChanged();
		}

		#region IProvidesResourceAvailability<int> implementation
		/// <summary>
		/// Gets the available resources.
		/// </summary>
		public IEnumerable<int> AvailableResources
		{
			// Sync sources are numbered from 1, based on each fitted port's index in its range.
			get { return madiPorts.Where( clockSource => clockSource.IsFitted ).Select( clockSource => clockSource.IndexInRange + 1 ); }
		}

		/// <summary>
		/// Gets the available secondary resources.
		/// </summary>
		public Dictionary<int, IProvidesResourceAvailability<int>> AvailableSecondaryResources
		{
			// No secondary resources exist; callers get null, not an empty dictionary.
			get { return null; }
		}

		/// <summary>
		/// Occurs when resource availability changes.
		/// </summary>
		public event EventHandler ResourceAvailabilityChanged;
		#endregion

		private void OnResourceAvailabilityChanged()
		{
			// The handler is copied first so an unsubscribe on another thread can't null it
			// between the check and the call.
			var handler = ResourceAvailabilityChanged;
			if ( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}
	}
}
