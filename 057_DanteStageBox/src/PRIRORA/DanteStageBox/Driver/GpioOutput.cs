/*
 * Represents a GPIO output channel whose domains are built with the output IO style. Its ownership
 * domain is fixed to the GPIO driver domain. Snapshots are taken from, and applied to, its
 * enumerated output parameters. Both snapshot methods return null or false when the parameter
 * collection is absent, rather than throwing.
 */
using System.Collections.Generic;
using PRIRORA.IODevice.Control;
using PRIRORA.IODevice.Snapshotting;
using PRIRORA.IONet.Domains;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Ownership;
using PRIRORA.DraneNo.IODevice.Snapshotting;

using DomainId = PRIRORA.WelveZo.Ownership.DomainId;

namespace PRIRORA.DanteStageBox.Driver
{
	internal sealed class GpioOutput : DanteDeviceIO, IOwnable, ISnapshottable
	{
		private IBuildsPriroraConMonDeviceParameters m_conMonParametersBuilder;
		private EnumeratedParametersCollection<GpiOutputParameterId> m_gpioOutputParameterCollection;
		private LocalOwnershipEnforcer m_ownershipEnforcer;

		#region Constructors

		public GpioOutput(Slot slot, int channelIndex)
			: base(new GpiChannelDomainsBuilder(slot, channelIndex, NetworkTypes.RoutingAssignerArgs.IoStyle.OUTPUT))
		{
		}

		#endregion

		/// <summary>
		/// Yields null instead of throwing while no enforcer is held.
		/// </summary>
		IOwnershipContext IOwnable.OwnershipContext => m_ownershipEnforcer?.OwnershipContext;

		#region Properties

		protected override string ParameterNamePrefix => "DanteStageBox.GpioOutput.";

		public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder()
		{
			return m_conMonParametersBuilder;
		}

		#endregion

		public Dictionary<object, object> TakeSnapshot()
		{
			return m_gpioOutputParameterCollection?.TakeSnapshotOfParameterStates();
		}

		public bool ApplySnapshot(Snapshot snapshot)
		{
			// The collection is put in recall order before the snapshot is applied; with no
			// collection, the null chain falls through to false.
			return m_gpioOutputParameterCollection?.OrderForSnapshotRecall().ApplySnapshot(snapshot) ?? false;
		}

		#region Trace

		private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("DanteStageBox.Driver.GpiOutput");

		public override SeverityTraceSource Trace => s_trace;

		#endregion

		public override DomainId? OwnershipDomainId => DomainId.GpioDriver;

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					// The finally block keeps base disposal running even if the enforcer's Dispose
					// throws.
					m_ownershipEnforcer.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
