/*
 * Tracks the last device type reported for each redundancy rank and port index, and raises
 * DetectedDeviceChanged only when a slot's type actually changes. Reports come from an announcer
 * that SetHardwareStatusChangeAnnouncer subscribes to or, in debug builds, from
 * FakeDetectionOfDeviceType. Both paths go through TryModifyBlacklightDeviceSpecification, which
 * checks the index, compares the reported type with the stored one, stores the new type and then
 * raises the event synchronously on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.Blacklight
{
	public class BlacklightDeviceDetectionAnnouncer
	{
		#region Singleton

		private static readonly SeverityTraceSource TraceSource =
			new SeverityTraceSource("BlacklightDeviceDetectionAnnouncer", SourceLevels.Information);

		/// <summary>
		/// Lazy with no factory builds the instance through the parameterless constructor on the
		/// first read of Instance, and its default mode lets only one thread create it.
		/// </summary>
		private static readonly Lazy<BlacklightDeviceDetectionAnnouncer> CachedInstance =
			new Lazy<BlacklightDeviceDetectionAnnouncer>();

		public const BlacklightDeviceType DefaultBlacklightDeviceType = BlacklightDeviceType.Unknown;
		/// <summary>
		/// Each rank gets twice the helper's maximum as its slot count. For example, a maximum of 8
		/// gives 16 slots, with valid indexes 0 to 15.
		/// </summary>
		private static readonly int DimensionB = AssignerRegularityHelper.Max( AssignerRegularity.BlacklightPort ) * 2;

		#region Fields

		/// <summary>
		/// Subscribing the same announcer twice adds the handler twice. The second run then finds
		/// the type already stored and raises nothing.
		/// </summary>
		public void SetHardwareStatusChangeAnnouncer(
			IAnnouncesBlacklightHardwareStatusChanges hardwareStatusChangeAnnouncer )
		{
			PriroraAssert.Assert( hardwareStatusChangeAnnouncer != null );
			hardwareStatusChangeAnnouncer.BlacklightDeviceStatusChanged +=
				this.HandleBlacklightDeviceStatusChanged;
		}

		public static BlacklightDeviceDetectionAnnouncer Instance => CachedInstance.Value;

		#endregion Fields

		// For debugging purposes...
		[Conditional( "DEBUG" )]
		public void FakeDetectionOfDeviceType(
			RedundancyRank environmentRedundancyRank,
			int blacklightPortIndex,
			BlacklightDeviceType deviceType,
			PhysicalAddress macAddress )
		{
			// The Conditional attribute drops calls to this method from builds without DEBUG. It
			// throws when the index is outside the table or the type equals the stored one,
			// because in those cases no event was raised.
			var blacklightDeviceSpecification =
				new BlacklightDeviceSpecification( environmentRedundancyRank, blacklightPortIndex,
					deviceType, macAddress );
			BlacklightDeviceDetectionAnnouncer.TraceSource.TraceEvent(
				TraceEventType.Warning, 0,
				"Faking detection: {0}",
				blacklightDeviceSpecification );
			if ( !this.TryModifyBlacklightDeviceSpecification( blacklightDeviceSpecification ) )
				throw new InvalidOperationException();
		}

		#endregion Singleton

		/// <summary>
		/// Every RedundancyRank value gets its own array filled with Unknown, so the rank lookup
		/// never misses for a declared rank and each slot stays Unknown until a report changes it.
		/// </summary>
		private readonly Dictionary<RedundancyRank, BlacklightDeviceType[]> blacklightDeviceLookup =
			Enum
				.GetValues( typeof( RedundancyRank ) )
				.Cast<RedundancyRank>()
				.ToDictionary(
					e => e,
					e => Enumerable.Repeat( BlacklightDeviceType.Unknown, BlacklightDeviceDetectionAnnouncer.DimensionB )
						 .ToArray() );

		#region DetectedDeviceChanged

		private EventHandler<BlacklightDeviceSpecificationEventArgs> detectedDeviceChanged;

		public event EventHandler<BlacklightDeviceSpecificationEventArgs> DetectedDeviceChanged
		{
			add
			{
				// Lock-free subscribe: the combined delegate is published only if the field still
				// holds the snapshot; otherwise the loop retries with the value another thread
				// wrote.
				var original = this.detectedDeviceChanged;
				EventHandler<BlacklightDeviceSpecificationEventArgs> comparand;
				do
				{
					comparand = original;
					var value2 =
						(EventHandler<BlacklightDeviceSpecificationEventArgs>)Delegate.Combine(comparand, value);
					original = Interlocked.CompareExchange(ref this.detectedDeviceChanged, value2, comparand);
				}
				while ( original != comparand );
			}
			remove
			{
				var original = this.detectedDeviceChanged;
				EventHandler<BlacklightDeviceSpecificationEventArgs> comparand;
				do
				{
					comparand = original;
					var value2 =
						(EventHandler<BlacklightDeviceSpecificationEventArgs>)Delegate.Remove(comparand, value);
					original = Interlocked.CompareExchange(ref this.detectedDeviceChanged, value2, comparand);
				}
				while ( original != comparand );
			}
		}

		private void HandleBlacklightDeviceStatusChanged( object sender,
			BlacklightDeviceStatusEventArgs eventArgs )
		{
			this.TryModifyBlacklightDeviceSpecification( eventArgs.BlacklightDeviceStatus.DeviceSpecification );
		}

		private bool TryModifyBlacklightDeviceSpecification( BlacklightDeviceSpecification
			blacklightDeviceSpecification )
		{
			// Returns false with no event when the index is negative or past the array end, or
			// when the slot already holds the reported type. For example, reporting Unknown for an
			// untouched slot changes nothing.
			var typeArray =
				this.blacklightDeviceLookup[ blacklightDeviceSpecification.EnvironmentRedundancyRank ];
			var blacklightPortIndex = blacklightDeviceSpecification.BlacklightPortIndex;
			if ( blacklightPortIndex < 0 || blacklightPortIndex >= typeArray.Length ) return false;

			var deviceType = blacklightDeviceSpecification.DeviceType;
			if ( typeArray[blacklightPortIndex] == deviceType ) return false;
			typeArray[blacklightPortIndex] = deviceType;

			var deviceSpecificationEventArgs =
				new BlacklightDeviceSpecificationEventArgs( blacklightDeviceSpecification );
			this.OnDetectedDeviceChanged( deviceSpecificationEventArgs );
			return true;
		}

		private void OnDetectedDeviceChanged( BlacklightDeviceSpecificationEventArgs
			deviceSpecificationEventArgs )
		{
			// Reading the field into a local first means a concurrent unsubscribe cannot null it
			// between the check and the call.
			var handler = this.detectedDeviceChanged;
			handler?.Invoke( this, deviceSpecificationEventArgs );
		}

		#endregion DetectedDeviceChanged
	}
}
