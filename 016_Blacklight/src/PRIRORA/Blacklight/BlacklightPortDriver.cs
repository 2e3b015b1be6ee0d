/*
 * Base for one port driver on one processor core, holding its signal lock state, redundancy
 * settings and initialization notifications, and reporting each change through events. Derived
 * classes supply the public ConfigureRedundancy and may override the lock and initialization
 * hooks. Assigning LockStatus or changing redundancy first traces the new value and then raises
 * LockStatusChanged or RedundancyChanged. Redundancy updates are made under a private lock, and
 * their event is raised only after that lock is released. SystemName and UserFriendlyName include
 * the core name only when the redundant core option is set.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;

using PRIRORA.BulkIO;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using Options;
using PRIRORA.Severity;

namespace PRIRORA.Blacklight
{
	public abstract class BlacklightPortDriver : Card, IRedundantDspCoreComponent, IHasSignalLock, IDiagnosticComponent, IHasRedundancy
	{
		private PortLock portLock;

		private IHasSampleRate sampleRateProvider;

		/// <summary>
		/// Fixed at construction and exposed as IndexInRange. It is separate from GlobalIndex,
		/// which is what the events and the registry use.
		/// </summary>
		private readonly int indexInRange;

		private readonly RedundancyRank dspCoreRedundancyRank;

		private BlacklightPortErrorStateMonitor errorStateMonitor;

		/// <summary>
		/// The drivers manager calls this for every port with the enabled flag and the scheme
		/// mapped from it, Switched or NotSupported.
		/// </summary>
		public abstract void ConfigureRedundancy(bool redundancyEnabled, RedundancyScheme redundancyScheme);

		protected BlacklightPortDriver(
			int indexInRange,
			RedundancyRank dspCoreRedundancyRank)
		{
			this.indexInRange = indexInRange;
			this.dspCoreRedundancyRank = dspCoreRedundancyRank;
		}

		private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("Blacklight.BlacklightPortDriver");

		/// <summary>
		/// Guards the read-modify-write of Redundancy in UpdateRedundancyStatus and
		/// ConfigureRedundancy, so two concurrent updates cannot interleave and overwrite each
		/// other's fields.
		/// </summary>
		private readonly object _codecMapLock = new object();

		private static readonly SeverityTraceSource InfoTraceSource = new SeverityTraceSource(
			"Blacklight.BlacklightPortDriver(Info)", SourceLevels.Information);

		protected static SeverityTraceSource InfoTrace => BlacklightPortDriver.InfoTraceSource;

		public IHasSampleRate PeripheralSampleRateProvider
		{
			get
			{
				return this.sampleRateProvider;
			}
			set
			{
				this.sampleRateProvider = value;
			}
		}

		public int IndexInRange => indexInRange;

		public override SeverityTraceSource Trace => TraceSource;

		public RedundancyRank DspCoreRedundancyRank => dspCoreRedundancyRank;

		public BlacklightPortErrorStateMonitor ErrorStateMonitor
		{
			get
			{
				return errorStateMonitor;
			}
			protected set
			{
				errorStateMonitor = value;
			}
		}

		public PortLock LockStatus
		{
			get
			{
				return this.portLock;
			}
			internal set
			{
				// The value is not compared with the current one, so every assignment raises
				// LockStatusChanged, even when the state is the same.
				this.portLock = value;
				this.HandleLockStatusChanged();
			}
		}

		protected virtual void HandleLockStatusChanged()
		{
			BlacklightPortDriver.InfoTrace.TraceEvent(TraceEventType.Information,
				 0,
				 "Signal lock state of {0} changed to {1}.",
				 this.SystemName,
				 this.LockStatus);
			// The args carry the core rank and GlobalIndex, so a listener can tell which core's
			// port changed.
			this.OnLockStatusChanged( 
				new SignalLockEventArgs( 
					this.DspCoreRedundancyRank,
					this.GlobalIndex,
					this.LockStatus ) );
		}

		#region LockStatusChanged

		private EventHandler<SignalLockEventArgs> lockStatusChanged;

		public event EventHandler<SignalLockEventArgs> LockStatusChanged
		{
			add
			{
				// Same lock-free retry loop as the other events: publish only if the field is
				// unchanged since it was read, otherwise retry.
				var original = this.lockStatusChanged;
				EventHandler<SignalLockEventArgs> comparand;
				do
				{
					comparand = original;
					var value2 = (EventHandler<SignalLockEventArgs>)Delegate.Combine(comparand, value);
					original = Interlocked.CompareExchange(ref this.lockStatusChanged, value2, comparand);
				}
				while (original != comparand);
			}
			remove
			{
				var original = this.lockStatusChanged;
				EventHandler<SignalLockEventArgs> comparand;
				do
				{
					comparand = original;
					var value2 = (EventHandler<SignalLockEventArgs>)Delegate.Remove(comparand, value);
					original = Interlocked.CompareExchange(ref this.lockStatusChanged, value2, comparand);
				}
				while (original != comparand);
			}
		}

		protected virtual void OnLockStatusChanged(SignalLockEventArgs args)
		{
			EventHandler<SignalLockEventArgs> handler = this.lockStatusChanged;
			handler?.Invoke(this, args);
		}

		#endregion LockStatusChanged

		#region Redundancy

		private Redundancy currentRedundancy;

		public Redundancy Redundancy
		{
			get { return currentRedundancy; }
			private set { currentRedundancy = value; }
		}

		void IHasRedundancy.UpdateRedundancyStatus(RedundancyStatus value)
		{
			Redundancy readRedundancy;
			lock (this._codecMapLock)
			{
				// An unchanged status returns here and raises no event. The updated value is
				// written back before the lock ends, and listeners run afterwards, outside the
				// lock.
				if (this.Redundancy.RedundancyStatus == value) return;
				readRedundancy = this.Redundancy;
				readRedundancy.RedundancyStatus = value;
				this.Redundancy = readRedundancy;
			}
			this.HandleRedundancyChanged(readRedundancy);
		}

		private void HandleRedundancyChanged(Redundancy readRedundancy)
		{
			// The trace reads the property again, while the event args carry the value captured
			// inside the lock.
			BlacklightPortDriver.InfoTrace.TraceEvent(
				 TraceEventType.Information,
				 0,
				 "Redundancy configuration of {0} changed to {1}.",
				 this.SystemName,
				 this.Redundancy);
			this.OnRedundancyChanged( new RedundancyEventArgs( readRedundancy ) );
		}

		#region RedundancyChanged

		private EventHandler<RedundancyEventArgs> redundancyChanged;

		public event EventHandler<RedundancyEventArgs> RedundancyChanged
		{
			add
			{
				var redundancyChanged = this.redundancyChanged;
				EventHandler<RedundancyEventArgs> comparand;
				do
				{
					comparand = redundancyChanged;
					var value2 = (EventHandler<RedundancyEventArgs>)Delegate.Combine(comparand, value);
					redundancyChanged = Interlocked.CompareExchange(ref this.redundancyChanged, value2, comparand);
				}
				while (redundancyChanged != comparand);
			}
			remove
			{
				var redundancyChanged = this.redundancyChanged;
				EventHandler<RedundancyEventArgs> comparand;
				do
				{
					comparand = redundancyChanged;
					var value2 = (EventHandler<RedundancyEventArgs>)Delegate.Remove(comparand, value);
					redundancyChanged = Interlocked.CompareExchange(ref this.redundancyChanged, value2, comparand);
				}
				while (redundancyChanged != comparand);
			}
		}

		private void OnRedundancyChanged(RedundancyEventArgs args)
		{
			EventHandler<RedundancyEventArgs> handler = this.redundancyChanged;
			handler?.Invoke(this, args);
		}

		#endregion RedundancyChanged

		/// <summary>
		/// The early return compares scheme, rank and the enabled flag. A call that changes none of
		/// them is dropped, and no event is raised.
		/// </summary>
		protected void ConfigureRedundancy(RedundancyScheme redundancyScheme, RedundancyRank portRedundancyRank, bool redundancyEnabled)
		{
			Redundancy readRedundancy;
			lock (this._codecMapLock)
			{
				if (Redundancy.Scheme == redundancyScheme && Redundancy.Rank == portRedundancyRank
					&& Redundancy.IsEnabled == redundancyEnabled)
					return;
				readRedundancy = this.Redundancy;
				readRedundancy.IsEnabled = redundancyEnabled;
				readRedundancy.Scheme = redundancyScheme;
				readRedundancy.Rank = portRedundancyRank;
				this.Redundancy = readRedundancy;
			}
			this.HandleRedundancyChanged(readRedundancy);
		}

		#endregion Redundancy

		public override string ToString()
		{
			// Produces the base text, then a space and the lock state in brackets. A second
			// bracket with the redundancy value follows only when redundant Blacklight is
			// supported.
			var result = new StringBuilder(base.ToString())
				.Append(" ").Append("[").Append(this.LockStatus).Append("]");
			if (Options.Options.SupportsRedundantBlacklight)
			{
				result.Append("[").Append(this.Redundancy).Append("]");
			}
			return result.ToString();
		}

		/// <summary>
		/// The core name is added only when the redundant core option is set. For example, "Port 3
		/// (GID 12, Main Processor Core)".
		/// </summary>
		public string SystemName
		{
			get
			{
				var result = new StringBuilder(this.Name)
					 .Append(" (GID ").Append(this.GlobalIndex);

				if (Options.Options.SupportsRedundantDsp)
				{
					result.Append(", ").Append(this.DspCoreSystemName);
				}

				result.Append(")");

				return result.ToString();
			}
		}

		public string UserFriendlyName
		{
			get
			{
				// Without redundant core support this is just Name. With it, a Name of "Port 3" on
				// the Backup core gives "Port 3 (Backup Processor Core)".
				if (!Options.Options.SupportsRedundantDsp) return this.Name;
				return this.Name + " (" + this.DspCoreSystemName + ")";
			}
		}

		/// <summary>
		/// The explicit implementation forwards to Card's GlobalIndex.
		/// </summary>
		int IHasRedundancy.GlobalIndex => base.GlobalIndex;

		/// <summary>
		/// Concatenating the enum uses its name, so the Main rank yields "Main Processor Core".
		/// </summary>
		private string DspCoreSystemName => this.DspCoreRedundancyRank + " Processor Core";

		/// <summary>
		/// These public entry points forward to the virtual hooks. Only the control-complete hook
		/// raises an event.
		/// </summary>
		public void HandleInitControlComplete()
		{
			this.OnInitControlComplete();
		}

		public void HandleFinishInitComplete()
		{
			this.OnFinishInitComplete();
		}

		#region InitControlComplete

		private EventHandler initControlComplete;

		public event EventHandler InitControlComplete
		{
			add
			{
				var original = this.initControlComplete;
				EventHandler comparand;
				do
				{
					comparand = original;
					var value2 = (EventHandler)Delegate.Combine(comparand, value);
					original = Interlocked.CompareExchange(ref this.initControlComplete, value2, comparand);
				}
				while (original != comparand);
			}
			remove
			{
				var original = this.initControlComplete;
				EventHandler comparand;
				do
				{
					comparand = original;
					var value2 = (EventHandler)Delegate.Remove(comparand, value);
					original = Interlocked.CompareExchange(ref this.initControlComplete, value2, comparand);
				}
				while (original != comparand);
			}
		}

		protected virtual void OnInitControlComplete()
		{
			EventHandler handler = this.initControlComplete;
			handler?.Invoke(this, EventArgs.Empty);
		}

		#endregion InitControlComplete

		/// <summary>
		/// Does nothing unless a derived class overrides it, and no event is tied to it.
		/// </summary>
		protected virtual void OnFinishInitComplete()
		{
		}
	}
}
