/*
 * Coordinates I/O card firmware updates. The constructor creates one RequiredVersionsCatalogue and
 * shares it between the version-data builder and the card uploader. It wraps the uploader in a
 * progress function and registers a handler for message id 75. Each incoming status message
 * carries a state and a progress value, which are turned into text, shown as progress and traced.
 * Error states and Done mark the progress non-idle and decrement a shared counter atomically.
 */
using System.Diagnostics;
using System.Threading;
using AudioEngine;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.RalneRen.Platform.IO;

namespace PRIRORA.AudioEngineLib.IO
{
	public sealed class IOFirmwareUpdater
	{
		private static readonly SeverityTraceSource trace = new SeverityTraceSource("IOFirmwareUpdater", SourceLevels.Information);

		public static SeverityTraceSource Trace => trace;

		private const int FirmwareUpdateMessageId = 75;

		public enum UpdateState
		{
			Idle = 0,
			Erasing,
			EraseError,
			Sending,
			SendStartError,
			SendEndError,
			Done
		}

		private readonly IOFirmwareUpdateFunction updateProgress;
		private readonly IOCardFirmwareUploader deviceVersions;
		private readonly FirmwareVersionDataBuilder versionDataBuilder;

		private readonly DspConnections dspConnections;

		public IOFirmwareUpdater(DspConnections dspConnections, ClockControl clockControl)
		{
			this.dspConnections = dspConnections;
			new ToggleInternal023CardFirmwareFunction();

			var versionCatalogue = new RequiredVersionsCatalogue();
			versionDataBuilder = new FirmwareVersionDataBuilder(versionCatalogue);
			deviceVersions = new IOCardFirmwareUploader(versionCatalogue, this.dspConnections, clockControl);
			updateProgress = new IOFirmwareUpdateFunction(deviceVersions);

			// Registration comes last, so updateProgress is already assigned when the first
			// message can arrive.
			this.dspConnections.RegisterHandler(FirmwareUpdateMessageId, new Connection.StubInfo(OnFirmwareUpdateMessage));
		}

		private void OnFirmwareUpdateMessage(RxMessage packet)
		{
			// Messages that don't come from the active connection are dropped before the packet is
			// read.
			if (!dspConnections.MessageSourceIsActiveConnection(packet.ResolveMenuItem))
			{
				return;
			}

			// The state and progress are read in this order, which must match the message layout.
			// Idle and any unlisted value reach the default branch and return without showing or
			// tracing anything.
			UpdateState state = (UpdateState)packet.ReadInt();
			int progress = packet.ReadInt();

			string messageString;
			// Stays true only for Erasing and Sending. Every error state and Done set it to false.
			bool idle = true;

			switch (state)
			{
				case UpdateState.Erasing:
					messageString = "Erasing current firmware";
					break;
				case UpdateState.EraseError:
					messageString = "ERROR: Erasing firmware failed";
					idle = false;
					break;
				case UpdateState.Sending:
					messageString = "Saving new firmware";
					break;
				case UpdateState.SendStartError:
					messageString = "ERROR: Saving firmware failed (1)";
					idle = false;
					break;
				case UpdateState.SendEndError:
					messageString = "ERROR: Saving firmware failed (2)";
					idle = false;
					break;
				case UpdateState.Done:
					messageString = "Firmware update complete (device power cycle required)";
					idle = false;
					break;
				default:
					return;
			}

			updateProgress.ShowProgress(new ProgressPopupValueEventArgs(idle, messageString, progress, null));
			Trace.TraceEvent(TraceEventType.Information, 0, messageString);
			if (!idle)
			{
				// Runs once for each non-idle message, using Interlocked so the shared counter
				// stays consistent across threads.
				Interlocked.Decrement(ref UpdateInProgressFlag.captionSet);
			}
		}

		internal IOCardFirmwareUploader CopyActivity => deviceVersions;
		public IBuildsFirmwareVersionData VersionDataBuilder => versionDataBuilder;
	}
}
