using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkSetupFunctions
{
    /// <summary>
    /// The network setup screen's adapters: for each adapter it lists, a "NetworkSetup.Address" function (regular: the
    /// adapter's position in the list) that shows the adapter's IP address, or nothing while the role has no adapter.
    /// </summary>
    public class NetworkSetup
    {
        private readonly List<TextAssignerFunction> addresses = new List<TextAssignerFunction>();

        public NetworkSetup(NetAdapterId[] adaptersToShowInGui)
        {
            for (int regular = 0; regular < adaptersToShowInGui.Length; regular++)
            {
                var adapter = UtilsLib.Singleton<NetworkAdapters>.Instance.GetAdapterConfig(adaptersToShowInGui[regular]);
                string address = adapter?.CurrentIpSettings?.IpAddr ?? string.Empty;
                addresses.Add(new TextAssignerFunction("NetworkSetup.Address", AssignerRegularity.Global, regular, 0, new TextValueEventArgs(address)));
            }
        }
    }
}
