/*
 * Handles message 65 from the DSP. When the message comes from the active connection, it reads
 * four version values and registers a Blacklight status for port 0 and for port 1.
 */
using PRIRORA.AudioEngineLib;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.Redundancy;

namespace AudioEngine
{
	internal class File : DialogDesigner
	{
		internal File(DspConnections dspConnections)
			: base(dspConnections)
		{
			DspConnections.DeployGroup(65, ResolveDevice);
		}

		internal override void ResolveDevice(PaneInfo message)
		{
			// Messages from any other connection are ignored entirely.
			if (DspConnections.MessageSourceIsActiveConnection(message.AttachMenuItem))
			{
				// The read order is lower0, lower1, upper0, upper1, so port 0 takes the first and
				// third values and port 1 the second and fourth.
				uint lowerVersion0 = message.FindVector();
				uint lowerVersion1 = message.FindVector();
				uint upperVersion0 = message.FindVector();
				uint upperVersion1 = message.FindVector();
				RedundancyRank dspRedundancyRank = message.AttachMenuItem.DspRedundancyRank;
				RegisterAddin(new BlacklightDeviceStatus
				{
					BlacklightPortIndex = 0,
					LowerVer = lowerVersion0,
					UpperVer = upperVersion0,
					DspCoreRedundancyRank = dspRedundancyRank
				});
				RegisterAddin(new BlacklightDeviceStatus
				{
					BlacklightPortIndex = 1,
					LowerVer = lowerVersion1,
					UpperVer = upperVersion1,
					DspCoreRedundancyRank = dspRedundancyRank
				});
			}
		}
	}
}
