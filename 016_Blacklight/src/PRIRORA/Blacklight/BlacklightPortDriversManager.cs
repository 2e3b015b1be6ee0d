/*
 * Builds and holds the full set of port drivers and pushes redundancy on/off requests to all of
 * them. CreateAllBlacklightPortDrivers gets main-core drivers from the factory, and backup-core
 * drivers too when redundant core support is on. It stores them and the main-core primary drivers
 * under a lock, then notifies handlers registered through AddPortDriversBuiltHandlerOrCall. A
 * redundancy request records the flag, tries to apply it to hardware when redundant Blacklight is
 * supported, and then reconfigures every driver.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using Options;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Blacklight
{
	/// <summary>
	/// MEF exports this with the Shared policy, so a container hands out one instance, created
	/// through the private importing constructor.
	/// </summary>
	[System.ComponentModel.Composition.Export]
	[System.ComponentModel.Composition.PartCreationPolicy( 
		 System.ComponentModel.Composition.CreationPolicy.Shared )]
	public sealed class BlacklightPortDriversManager : ICanRequestSetRedundancyEnabledState
	{
		private readonly BlacklightPortFactory portDriversFactory;

		private BlacklightPortDriver[] allBlacklightPortDrivers;

		private PrimaryBlacklightPortDriver[] mainDspBlacklightPortDrivers;

		[System.ComponentModel.Composition.ImportingConstructor]
		private BlacklightPortDriversManager( BlacklightPortFactory portDriversFactory )
		{
			this.portDriversFactory = portDriversFactory;
		}

		private static readonly SeverityTraceSource TraceSource =
			new SeverityTraceSource( "BlacklightPortDriversManager" );

		private readonly object _codecMapLock = new object();

		private readonly object _isBusyLock = new object();

		private readonly RedundancyEnabledController redundancyEnabledController =
			new RedundancyEnabledController();

		#region RedundancyEnabled

		public RedundancyEnabledController RedundancyEnabledController =>
			this.redundancyEnabledController;

		/// <summary>
		/// Starts as enabled until the first request arrives.
		/// </summary>
		private bool currentRedundancyEnabled = true;

		public bool IsRedundancyEnabled
		{
			get { return currentRedundancyEnabled; }
			private set { currentRedundancyEnabled = value; }
		}

		#endregion RedundancyEnabled

		public void AddPortDriversBuiltHandlerOrCall( EventHandler handler )
		{
			// The null check and the subscription share the lock under which the driver array is
			// stored. A handler therefore either sees the array and is called below, or is
			// subscribed before the store and is called by OnPortDriversBuilt, so it never misses
			// the build. Subscribed handlers stay subscribed, so a later build calls them again.
			lock ( this._codecMapLock )
			{
				if ( this.AllBlacklightPortDrivers == null )
				{
					//assumed if no BlacklightPortDrivers created yet, not all BlacklightPortDrivers created yet either.
					this.portDriversBuilt += handler;
					return;
				}
			}
			//already created, invoke handler
			handler( this, EventArgs.Empty );
		}

		public void RemovePortDriversBuiltHandler( EventHandler handler )
		{
			this.portDriversBuilt -= handler;
		}

		public BlacklightPortDriver[] AllBlacklightPortDrivers
		{
			get
			{
				lock ( this._codecMapLock )
				{
					return this.allBlacklightPortDrivers;
				}
			}
		}

		public PrimaryBlacklightPortDriver[] AllPrimaryBlacklightPortDrivers
		{
			get
			{
				// The inner lock taken by AllBlacklightPortDrivers is re-entered by the same
				// thread, so this does not block.
				lock ( this._codecMapLock )
				{
					return this.AllBlacklightPortDrivers.OfType<PrimaryBlacklightPortDriver>().ToArray();
				}
			}
		}

		public PrimaryBlacklightPortDriver GetMainDspPrimaryBlacklightPortDriver( int portNumber )
		{
			// The port number is converted to an index before locking. An index outside the
			// main-core array returns null instead of throwing.
			var portIndex = AssignerRegularityHelper.ToIndex( AssignerRegularity.BlacklightPort, portNumber );
			lock ( this._codecMapLock )
			{
				if ( portIndex >= 0 && portIndex < this.mainDspBlacklightPortDrivers.Length )
				{
					return this.mainDspBlacklightPortDrivers[portIndex];
				}
			}
			return null;
		}

		public void CreateAllBlacklightPortDrivers(
			Dictionary<int, BlacklightPortNetDomains> blacklightPortNetDomainsByIndex )
		{
			lock ( this._codecMapLock )
			{
				// Both arrays are replaced under one lock, so readers never pair arrays from
				// different builds. The built event is raised only after the lock is released.
				this.allBlacklightPortDrivers = BuildAllBlacklightPortDrivers(
						this.portDriversFactory, blacklightPortNetDomainsByIndex )
					.ToArray();

				// Only primary drivers on the Main core are kept here;
				// GetMainDspPrimaryBlacklightPortDriver indexes into this array.
				this.mainDspBlacklightPortDrivers = this.AllBlacklightPortDrivers
					.OfType<PrimaryBlacklightPortDriver>().Where( pd =>
						pd.DspCoreRedundancyRank == RedundancyRank.Main ).ToArray();
			}

			this.OnPortDriversBuilt();
		}

		private event EventHandler portDriversBuilt;

		private void OnPortDriversBuilt()
		{
			var handler = this.portDriversBuilt;
			handler?.Invoke( this, EventArgs.Empty );
		}

		private static IEnumerable<BlacklightPortDriver> BuildAllBlacklightPortDrivers(
			BlacklightPortFactory portDriversFactory,
			Dictionary<int, BlacklightPortNetDomains> blacklightPortNetDomainsByIndex )
		{
			PriroraAssert.Assert( portDriversFactory != null, "portDriversFactory != null" );
			PriroraAssert.Assert(
				blacklightPortNetDomainsByIndex != null, "blacklightPortNetDomainsByIndex != null" );

			var allPortDrivers = new List<BlacklightPortDriver>();

			// All main-core drivers are added before any backup-core drivers.
			allPortDrivers.AddRange(
				blacklightPortNetDomainsByIndex.SelectMany( pair =>
						 portDriversFactory.BuildMainDspCoreBlacklightPortDrivers( pair.Key, pair.Value ) ) );

			if ( Options.Options.SupportsRedundantDsp )
			{
				allPortDrivers.AddRange(
					blacklightPortNetDomainsByIndex.SelectMany( pair =>
						portDriversFactory.BuildBackupDspCoreBlacklightPortDrivers(
							pair.Key, pair.Value ) ) );
			}

			return allPortDrivers;
		}

		bool ICanRequestSetRedundancyEnabledState.RequestSetRedundancyEnabled( bool enabled )
		{
			BlacklightPortDriversManager.TraceSource.TraceInformation(
				"Request set Redundancy Enabled state to: {0}.", 
				enabled ? "enabled" : "not enabled" );

			// Serializes requests so the stored flag, the hardware write and the per-port
			// configuration all use the same value. A hardware failure is only traced: the ports
			// are configured anyway and the method still returns true.
			lock ( this._isBusyLock )
			{
				this.IsRedundancyEnabled = enabled;

				if ( Options.Options.SupportsRedundantBlacklight )
				{
					if ( !this.TryApplyRedundancyEnabledToHardware() )
					{
						BlacklightPortDriversManager.TraceSource.TraceEvent(
							 System.Diagnostics.TraceEventType.Error, 0,
							 "RequestSetRedundancyEnabled: TryApplyRedundancyEnabledToHardware() failed." );
					}
				}
				else
				{
					BlacklightPortDriversManager.TraceSource.TraceEvent(
						 System.Diagnostics.TraceEventType.Information, 0,
						 "RequestSetRedundancyEnabled: Not attempting to apply RedundancyEnabled to hardware as not supported." );
				}

				this.ConfigureAllBlacklightPortRedundancySettings( enabled );
				return true;
			}
		}

		private void ConfigureAllBlacklightPortRedundancySettings( bool redundancyEnabled )
		{
			// Enabled maps to the Switched scheme and disabled maps to NotSupported. The boolean is also
			// passed through unchanged.
			var redundancyScheme = redundancyEnabled
				? RedundancyScheme.Switched
				: RedundancyScheme.NotSupported;

			BlacklightPortDriversManager.TraceSource.TraceInformation(
				"Configure Blacklight ports redundancy | Redundancy enabled: {0} | Redundancy Scheme: {1}.",
				redundancyEnabled, redundancyScheme );

			foreach ( var port in this.AllBlacklightPortDrivers )
			{
				port.ConfigureRedundancy( redundancyEnabled, redundancyScheme );
			}
		}

		private bool TryApplyRedundancyEnabledToHardware()
		{
			BlacklightPortDriversManager.TraceSource.TraceInformation(
				"Try apply redundancy enabled state to hardware...");
			// Reads the flag that RequestSetRedundancyEnabled has just stored under the same lock.
			return this.RedundancyEnabledController.SetIsRedundancyEnabled( this.IsRedundancyEnabled );
		}
	}
}
