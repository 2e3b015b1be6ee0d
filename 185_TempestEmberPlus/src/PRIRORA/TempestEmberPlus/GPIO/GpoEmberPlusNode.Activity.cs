// The rest of GpoEmberPlusNode (partial): the handler its constructor hooks to the GPO's signal line, which no file
// of the first commit holds. Written here from that constructor and its comments.
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes.GpioLib;

namespace PRIRORA.TempestEmberPlus.GPIO
{
    public partial class GpoEmberPlusNode
    {
        /// <summary>
        /// Routing activity on the GPO's line sets its status parameter: On is true, Off false; other states leave it.
        /// </summary>
        private void ResolveStream(object sender, GpiInputEventArgs e)
        {
            foreach (Gpi gpi in ((GpiCollection)e.Data).GpiList)
            {
                if (gpi.Number == 1 && (gpi.Status == Gpi.State.On || gpi.Status == Gpi.State.Off))
                {
                    statusParameter.RequestSetValue(gpi.Status == Gpi.State.On);
                }
            }
        }
    }
}
