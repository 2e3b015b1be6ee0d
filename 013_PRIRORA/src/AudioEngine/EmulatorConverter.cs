/*
 * Sends firmware updates for 023, 053 and 041 cards over the active DSP connection, allowed only
 * while the clock runs at 96 kHz. The sample rate is checked at construction and on each
 * SampleRateChanged; when the enabled flag (ExitTemplate) changes, cancelHeader is raised.
 * UpdateProcess checks that flag, claims a shared in-progress flag, reads the card's hex file,
 * raises dataInstance and then sends the file message followed by the update request. This class
 * sets the in-progress flag but never sets it back to 0.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioEngineLib.IO;

namespace AudioEngine
{
	internal sealed class EmulatorConverter
	{
		private const float RequiredSampleRate = 96000f;

		private const float SampleRateTolerance = 0.01f;

		public const string currentWindow = "\\Firmware023\\Firmware023Local.hex";

		private const string Firmware023ExternalPath = "\\Firmware023\\Firmware023External.hex";

		private const string Firmware053Path = "\\Firmware053\\Firmware053.hex";

		private const string Firmware041Path = "\\Firmware041\\Firmware041.hex";

		private readonly RequiredVersionsCatalogue requiredVersions;

		private readonly DspConnections dspConnections;

		private bool updateEnabled;

		private RequiredVersionsCatalogue RequiredVersionsCatalogue => requiredVersions;

		/// <summary>
		/// Both 023 selectors share one file chosen by the local flag, and both 053 selectors share
		/// one file; any other value throws.
		/// </summary>
		private static string GetFirmwareFilePath(FunctionSerializer card, bool isLocal)
		{
			switch (card)
			{
			case FunctionSerializer.currentPath:
			case FunctionSerializer.currentWindow:
				if (!isLocal)
				{
					return Firmware023ExternalPath;
				}
				return currentWindow;
			case FunctionSerializer.parentNames:
			case FunctionSerializer.versionSet:
				return Firmware053Path;
			case FunctionSerializer.valuesDisposed:
				return Firmware041Path;
			default:
				throw new ArgumentOutOfRangeException("card");
			}
		}

		public bool ExitTemplate
		{
			get
			{
				return updateEnabled;
			}
			private set
			{
				// Only a real change raises cancelHeader, so repeated sample rate events at the
				// same rate stay silent.
				if (updateEnabled != value)
				{
					updateEnabled = value;
					RaiseEnabledChanged();
				}
			}
		}

		public event EventHandler dataInstance;

		public event EventHandler cancelHeader;

		public EmulatorConverter(RequiredVersionsCatalogue versions, DspConnections dspConnections, ClockControl clocks)
		{
			requiredVersions = versions;
			this.dspConnections = dspConnections;
			// Subscribes before the first check, then sets the flag from the current rate.
			clocks.SampleRateChanged += OnSampleRateChanged;
			UpdateEnabled(clocks.SampleRate);
		}

		private void UpdateEnabled(double sampleRate)
		{
			ExitTemplate = IsUpdateSampleRate(sampleRate);
		}

		private void SendFirmwareFile(byte[] firmwareFileContents)
		{
			// Message 73 carries the file length as an int followed by the bytes; the capacity is
			// the file length plus 1024 bytes of headroom.
			TxMessage txMessage = TxMessage.Allocate(73, firmwareFileContents.Length + 1024);
			txMessage.AddInt(firmwareFileContents.Length);
			txMessage.AddBytes(firmwareFileContents);
			dspConnections.ActiveConnection.SendMessage(txMessage, false);
		}

		private void SendUpdateRequest(int vendorId, int productId, FunctionSerializer card, int fileSize)
		{
			// Message 78 writes vendor id, product id, the card's integer enum value and file size
			// in that order.
			TxMessage txMessage = TxMessage.Allocate(78, 128);
			txMessage.AddInt(vendorId);
			txMessage.AddInt(productId);
			txMessage.AddInt((int)card);
			txMessage.AddInt(fileSize);
			dspConnections.ActiveConnection.SendMessage(txMessage, false);
		}

		public bool UpdateProcess(int vendorId, int productId, FunctionSerializer card, bool optional)
		{
			// Tracing runs first, so an undefined card value throws ArgumentOutOfRangeException
			// before any other check.
			TraceUpdateRequest(card, optional);
			if (!ExitTemplate)
			{
				IOFirmwareUpdater.Trace.TraceEvent(TraceEventType.Warning, 0, "Ignoring request as update is not enabled.");
				return false;
			}
			// CompareExchange atomically changes 0 to 1 and returns the old value; a non-zero
			// result means the flag was already claimed.
			if (Interlocked.CompareExchange(ref ActionOptions.valuesDisposed, 1, 0) != 0)
			{
				IOFirmwareUpdater.Trace.TraceEvent(TraceEventType.Warning, 0, "Ignoring request as another update is in progress.");
				return false;
			}
			// The optional argument is used as the local flag, choosing between the local and
			// external 023 file.
			byte[] array = UpdateFileAccess.ReadFileIntoMemory(GetFirmwareFilePath(card, optional));
			// dataInstance is raised before either message is sent, and the file is always sent
			// before the request that names its size.
			RaiseUpdateStarted();
			SendFirmwareFile(array);
			SendUpdateRequest(vendorId, productId, card, array.Length);
			return true;
		}

		private void TraceUpdateRequest(FunctionSerializer card, bool isLocal)
		{
			string text;
			VersionedComponent component;
			switch (card)
			{
			case FunctionSerializer.currentPath:
				text = "023 A";
				component = (isLocal ? VersionedComponent.Card023Local : VersionedComponent.Card023External);
				break;
			case FunctionSerializer.currentWindow:
				text = "023 B";
				component = (isLocal ? VersionedComponent.Card023Local : VersionedComponent.Card023External);
				break;
			case FunctionSerializer.parentNames:
				text = "053 A";
				component = VersionedComponent.Card053;
				break;
			case FunctionSerializer.versionSet:
				text = "053 B";
				component = VersionedComponent.Card053;
				break;
			case FunctionSerializer.valuesDisposed:
				text = "041";
				component = VersionedComponent.Card041;
				break;
			default:
				throw new ArgumentOutOfRangeException("card");
			}
			IOFirmwareUpdater.Trace.TraceEvent(TraceEventType.Information, 0, "User requested {0} card firmware update: required version={1}", text, RequiredVersionsCatalogue.GetRequiredVersion(component));
		}

		private void OnSampleRateChanged(ClockControl.SampleRateData info)
		{
			UpdateEnabled(info.ActualSampleRate);
		}

		private static bool IsUpdateSampleRate(double sampleRate)
		{
			// Accepts rates within about 0.01 of 96000: 96000.005 enables updates, 96000.02 does
			// not.
			return Math.Abs(sampleRate - 96000.0) < 0.009999999776482582;
		}

		private void RaiseUpdateStarted()
		{
			this.dataInstance?.Invoke(this, EventArgs.Empty);
		}

		private void RaiseEnabledChanged()
		{
			this.cancelHeader?.Invoke(this, EventArgs.Empty);
		}
	}
}
