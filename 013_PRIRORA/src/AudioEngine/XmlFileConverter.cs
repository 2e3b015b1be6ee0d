/*
 * Soft-button assigner function that passes the user's update request to the firmware updater. Its
 * input validity follows the updater's enabled flag through cancelHeader, and the dataInstance
 * event raised when an update starts sends a progress popup to the displays.
 */
using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.AudioEngineLib.IO;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes;

namespace AudioEngine
{
	internal sealed class XmlFileConverter : AssignerFunction
	{
		private readonly EmulatorConverter firmwareUpdater;

		public XmlFileConverter(EmulatorConverter firmwareUpdater)
			: base("IODoUpdate", AssignerRegularity.Once, 0, 0, DisplayAs.SoftButton, null, InputValidity.Valid, OutputValidity.Valid, DisplayUnits.OnOff, LedColourType.False, doNotRequireMonitoring: true)
		{
			this.firmwareUpdater = firmwareUpdater;
			this.firmwareUpdater.dataInstance += OnFwUpdateStatusUpdate;
			this.firmwareUpdater.cancelHeader += OnValidityChange;
			UpdateInputValidity();
		}

		private void UpdateInputValidity()
		{
			// Input is invalid while the updater is disabled, which is whenever the sample rate is
			// not 96 kHz.
			SetInputValidity(firmwareUpdater.ExitTemplate ? InputValidity.Valid : InputValidity.Invalid, initialising: true);
		}

		private void OnFwUpdateStatusUpdate(object sender, EventArgs info)
		{
			// Shows the popup with the flag true, empty text and 0 as soon as an update starts.
			ChangeDockingPane(new ProgressPopupValueEventArgs(true, string.Empty, 0, null));
		}

		private void OnValidityChange(object sender, EventArgs e)
		{
			UpdateInputValidity();
		}

		public void ChangeDockingPane(ProgressPopupValueEventArgs args)
		{
			this.SendToDisplays(args);
		}

		protected override void Input(ValueEventArgs v)
		{
			if (v is IntListValueEventArgs intListValueEventArgs)
			{
				List<int> intListValue = intListValueEventArgs.IntListValue;
				// The list must hold at least four ints: vendor, product, card and a local flag
				// where any non-zero value means true. A shorter list makes the indexer throw, and
				// the result of UpdateProcess is ignored.
				firmwareUpdater.UpdateProcess(intListValue[0], intListValue[1], (FunctionSerializer)intListValue[2], intListValue[3] != 0);
			}
		}
	}
}
