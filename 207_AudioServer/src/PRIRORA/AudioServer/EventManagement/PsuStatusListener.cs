using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.AudioEngineLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.UtilsLib;

namespace PRIRORA.AudioServer.EventManagement
{
    /// <summary>
    /// Shows the state of each power supply of the two DSP engines on an LED the event manager's console function
    /// sources can watch (the setup menu's "T-Engine 1 - PSU A" and the others, 196): the LED is on while the supply
    /// reports a fault, as the DSP engines' PSU status messages (013) say.
    /// </summary>
    public sealed class PsuStatusListener : Singleton<PsuStatusListener>
    {
        private readonly Dictionary<RedundancyRank, Dictionary<RedundancyRank, ReadonlyLedAssignerFunction>> m_outputs =
            new Dictionary<RedundancyRank, Dictionary<RedundancyRank, ReadonlyLedAssignerFunction>>();

        public void Init()
        {
            foreach (RedundancyRank dsp in DspPsuStatusMessageHandler.PsuRedundancyRanks)
            {
                m_outputs[dsp] = new Dictionary<RedundancyRank, ReadonlyLedAssignerFunction>();
                foreach (RedundancyRank psu in DspPsuStatusMessageHandler.PsuRedundancyRanks)
                    m_outputs[dsp][psu] = new ReadonlyLedAssignerFunction(dsp + "Dsp" + psu + "PsuOutput", AssignerRegularity.Global, 0, 0);
            }

            DspPsuStatusMessageHandler handler = PRIRORA.AudioEngineLib.AudioEngine.Instance?.DspPsuStatusMessageHandler;
            if (handler != null)
                handler.DspPsuStatusChanged += OnDspPsuStatusChanged;
        }

        private void OnDspPsuStatusChanged(object sender, DspPsuStatusEventArgs e)
        {
            DspPsuStatus status = e.DspPsuStatus;
            if (m_outputs.TryGetValue(status.DspRedundencyRank, out var supplies) && supplies.TryGetValue(status.PsuRedundancyRank, out var output))
                output.SendLedStatusToDisplays(status.State ? LedStatus.Off : LedStatus.On);
        }
    }
}
