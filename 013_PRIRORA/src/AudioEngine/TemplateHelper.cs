/*
 * Handles message 68 by reading one block per Blacklight port and registering each port's status,
 * including location and the DeviceHasSrc flag. Unlike message 65, it does not check that the
 * message came from the active connection.
 */
using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;

namespace AudioEngine
{
	internal class TemplateHelper : DialogDesigner
	{
		internal TemplateHelper(DspConnections dspConnections)
			: base(dspConnections)
		{
			base.DspConnections.DeployGroup(68, ResolveDevice);
		}

		internal override void ResolveDevice(PaneInfo data)
		{
			RedundancyRank dspRedundancyRank = data.AttachMenuItem.DspRedundancyRank;
			// The message must hold valuesDisposed blocks, each made of two versions and two ints,
			// read in this order.
			for (int i = 0; i < DialogDesigner.valuesDisposed; i++)
			{
				uint lowerVersion = data.FindVector();
				uint upperVersion = data.FindVector();
				int deviceLocation = data.ResolveActivity();
				// Only an exact 1 counts as true; any other value gives false.
				bool deviceHasSrc = data.ResolveActivity() == 1;
				RegisterAddin(new BlacklightDeviceStatus
				{
					DspCoreRedundancyRank = dspRedundancyRank,
					BlacklightPortIndex = i,
					LowerVer = lowerVersion,
					UpperVer = upperVersion,
					DeviceLocation = (BlacklightDeviceLocation)deviceLocation,
					DeviceHasSrc = deviceHasSrc
				});
			}
		}
	}
}
