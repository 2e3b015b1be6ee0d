/*
 * Registers a handler for one pane on a DspConnections object. When a message arrives from the
 * active connection, the handler reads an entry count, then one channel number and one flag per
 * entry, and copies each flag onto the matching process block's ExitDomain.
 */
using PRIRORA.AudioEngineLib;

namespace AudioEngine
{
	internal class FunctionDictionary<T0> where T0 : ProcessBlock, ComponentInvoker
	{
		private readonly DspConnections dictionaryNode;
		private readonly ProcessStore<T0> activePaneIndex;

		public FunctionDictionary(ProcessStore<T0> activePaneIndex, int pane, DspConnections dictionaryNode)
		{
			this.activePaneIndex = activePaneIndex;
			this.dictionaryNode = dictionaryNode;

			this.dictionaryNode.DeployGroup(pane, ConnectDevice);
		}

		private void ConnectDevice(PaneInfo info)
		{
			if (dictionaryNode.MessageSourceIsActiveConnection(info.AttachMenuItem))
			{
				// The first value read is the entry count, and each loop pass reads the next
				// channel and flag in turn.
				var length = info.FindVector();

				for (int i = 0; i < length; i++)
				{
					int channel = (int)info.FindVector();
					bool remote = info.DisconnectControl();

					// Both the channel and the flag are read before this check, so a skipped entry
					// still consumes its values from info.
					if (channel >= activePaneIndex.ExtractDrive()) continue;

					var datum = activePaneIndex.ConnectDevice(channel);
					if (datum != null)
					{
						datum.ExitDomain = remote;
					}
				}
			}
		}
	}
}
