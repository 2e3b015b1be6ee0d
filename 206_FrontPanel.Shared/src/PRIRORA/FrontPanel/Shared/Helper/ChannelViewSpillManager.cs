using System.Collections.Generic;
using PRIRORA.GraphicsAssignerLib;

namespace PRIRORA.FrontPanel.Shared.Helper
{
    /// <summary>
    /// The channel views' spills: how many strips a channel view bank holds and, for each channel view, the bank and
    /// its strips' spill switch function whose spills it reports.
    /// </summary>
    public class ChannelViewSpillManager
    {
        private readonly Dictionary<int, KeyValuePair<GuiBankGroupAssigner, string>> banks = new Dictionary<int, KeyValuePair<GuiBankGroupAssigner, string>>();

        public int StripsPerBank { get; private set; }

        public int ChannelViews { get; private set; }

        public void Initialise(int stripsPerBank, int channelViews)
        {
            StripsPerBank = stripsPerBank;
            ChannelViews = channelViews;
        }

        public void CreateReportingFunctionsForBank(GuiBankGroupAssigner bank, string spillSwitchFunctionName, int numStrips, int channelView)
        {
            UtilsLib.PriroraAssert.Assert(numStrips == StripsPerBank, "A channel view bank holds " + StripsPerBank + " strips");
            banks[channelView] = new KeyValuePair<GuiBankGroupAssigner, string>(bank, spillSwitchFunctionName);
        }
    }
}
