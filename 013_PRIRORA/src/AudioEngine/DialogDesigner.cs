/*
 * Abstract base that keeps Blacklight device statuses keyed by DSP redundancy rank and port, fills
 * them in from an HC status service and raises BlacklightDeviceStatusChanged. Subclasses register
 * ResolveDevice for their message id and call RegisterAddin for each port they parse.
 * RegisterAddin stores the status and announces it at once. When the HC status service raises
 * versionSet for a key that is already stored, the stored status is announced again with fresh
 * sample rate, HC type and MAC address. syncRoot guards only the dictionary; announcing runs
 * outside the lock.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AudioEngineLib;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.TalbeVik;
using PRIRORA.Blacklight;
using PRIRORA.Severity;

namespace AudioEngine
{
	internal abstract class DialogDesigner : IAnnouncesBlacklightHardwareStatusChanges
	{
		/// <summary>
		/// Number of regulars for the converter HC port Blacklight regularity; TemplateHelper uses
		/// it as the number of port blocks to read.
		/// </summary>
		public static readonly int valuesDisposed = AssignerRegularityHelper.NumRegulars(AssignerRegularity.ConverterHcPortBlacklight);

		private static readonly System.Diagnostics.TraceSource Log = new SeverityTraceSource("AudioEngine.IO.BlacklightStatusPushHandler");

		/// <summary>
		/// Keyed by a struct, so default value equality makes two keys with the same rank and port
		/// refer to the same entry.
		/// </summary>
		private readonly Dictionary<ActionEventArgs, BlacklightDeviceStatus> deviceStatuses;

		private readonly DirectoryService hcStatusService;

		private readonly DspConnections dspConnections;

		private readonly object syncRoot = new object();

		protected DspConnections DspConnections => dspConnections;

		internal DialogDesigner(DspConnections dspConnections)
		{
			this.dspConnections = dspConnections;
			deviceStatuses = new Dictionary<ActionEventArgs, BlacklightDeviceStatus>();
			hcStatusService = new DirectoryService(DspConnections);
			hcStatusService.versionSet += OnHcDeviceStatusChanged;
		}

		protected void RegisterAddin(BlacklightDeviceStatus data)
		{
			// The port index is converted to a regular number before it forms the key, the same
			// conversion UpdateFromHcStatus uses for its service query.
			int port = AssignerRegularityHelper.ToRegular(AssignerRegularity.ConverterHcPortBlacklight, data.BlacklightPortIndex);
			RedundancyRank rank = data.DspCoreRedundancyRank;
			ActionEventArgs rankAndPort = new ActionEventArgs(rank, port);
			lock (syncRoot)
			{
				// The indexer replaces any earlier status for the same rank and port instead of
				// throwing on a duplicate.
				deviceStatuses[rankAndPort] = data;
			}
			AnnounceStatus(data);
		}

		private void AnnounceStatus(BlacklightDeviceStatus deviceStatus)
		{
			// With no HC status nothing is announced, though the status stays stored and is
			// announced on a later versionSet.
			if (!UpdateFromHcStatus(deviceStatus))
			{
				return;
			}
			Log.TraceInformation("DetermineAndAnnounceBlacklightStatus({0})", deviceStatus);
			PRIRORA.NetworkTypes.IODevice.BlacklightDeviceType? deviceType = deviceStatus.DeviceType;
			// A status without a device type is logged as an error and raises no event.
			if (!deviceType.HasValue)
			{
				Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "DetermineAndAnnounceBlacklightStatus({0}) failed to determine BL device type.", deviceStatus);
			}
			else
			{
				Log.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"Sending Detected HC Device Type: {deviceType} to listeners.");
				OnBlacklightDeviceStatusChanged(new BlacklightDeviceStatusEventArgs(deviceStatus));
			}
		}

		internal SampleRateStatus FindAspect(RedundancyRank rank, int port)
		{
			// Returns null when the service has no HC status for that rank and port.
			return hcStatusService.OpenSolution(rank, port)?.SampleRateStatus;
		}

		private bool UpdateFromHcStatus(BlacklightDeviceStatus deviceStatus)
		{
			RedundancyRank dspCoreRedundancyRank = deviceStatus.DspCoreRedundancyRank;
			int port = AssignerRegularityHelper.ToRegular(AssignerRegularity.ConverterHcPortBlacklight, deviceStatus.BlacklightPortIndex);
			ComponentList hcStatus = hcStatusService.OpenSolution(dspCoreRedundancyRank, port);
			if (hcStatus == null)
			{
				Log.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Could not get a HcDeviceStatus for Blacklight port {0}", port);
				return false;
			}
			// Writes into the passed instance, which for RegisterAddin is the same object held in
			// the dictionary, so the stored entry is updated too.
			deviceStatus.DanteSampleRateStatus = (SampleRateStatus)hcStatus.SampleRateStatus;
			deviceStatus.HcType = hcStatus.HcDeviceType;
			deviceStatus.MacAddress = hcStatus.MacAddress;
			return true;
		}

		private void OnHcDeviceStatusChanged(object sender, ReferenceOptions statusEvtArgs)
		{
			BlacklightDeviceStatus value;
			// The lock covers only the lookup; an unknown key ends here without announcing
			// anything.
			lock (syncRoot)
			{
				if (!deviceStatuses.TryGetValue(statusEvtArgs.RankAndPort, out value))
				{
					return;
				}
			}
			if ((object)value != null)
			{
				AnnounceStatus(value);
			}
		}

		public event EventHandler<BlacklightDeviceStatusEventArgs> BlacklightDeviceStatusChanged;

		private void OnBlacklightDeviceStatusChanged(BlacklightDeviceStatusEventArgs args)
		{
			BlacklightDeviceStatusChanged?.Invoke(this, args);
		}

		internal abstract void ResolveDevice(PaneInfo data);

		/// <summary>
		/// Dictionary key pairing a redundancy rank with a regular port number.
		/// </summary>
		internal struct ActionEventArgs
		{
			private readonly RedundancyRank redundancyRank;

			private readonly int blacklightPortNumber;

			public RedundancyRank RedundancyRank => redundancyRank;

			public int BlacklightPortNumber => blacklightPortNumber;

			public ActionEventArgs(RedundancyRank redundancyRank, int blacklightPortIndex)
			{
				this.redundancyRank = redundancyRank;
				blacklightPortNumber = blacklightPortIndex;
			}
		}

		internal class ReferenceOptions : EventArgs
		{
			private readonly ActionEventArgs rankAndPort;

			public ActionEventArgs RankAndPort => rankAndPort;

			public ReferenceOptions(ActionEventArgs evt)
			{
				rankAndPort = evt;
			}

			public ReferenceOptions(RedundancyRank redundancyRank, int portNum)
			{
				rankAndPort = new ActionEventArgs(redundancyRank, portNum);
			}
		}
	}
}
