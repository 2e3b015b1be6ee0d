using PRIRORA.BulkIO;
using PRIRORA.Madi;
using PRIRORA.NetworkTypes;
using System.Text;

namespace Madi
{
    /// <summary>
    /// Port names are built fresh on each call and no state is kept between calls.
    /// </summary>
    internal class RegistryTypePaneEditor : IMadiPortEnvironment
    {
        #region IMadiPortEnvironment Members

        /// <summary>
        /// Returns a string that is assigned to each port of the specified MADI buffer card
        /// </summary>
        /// <param name="indexOnHost">The index of the port on the Host.</param>
        /// <param name="hostName">The Host Name.</param>
        /// <param name="grouped">Flag whether the port is on a grouped port card or not.</param>
        /// <param name="hostGroupedIndex">Index of the host within the card, only if the card is grouped</param>
        /// <returns>
        /// A string containing the host name and the port index.
        /// </returns>
        public string GetPortName(int indexOnHost, string hostName, bool grouped, int hostGroupedIndex)
        {
            StringBuilder sb = new StringBuilder();
            if (!grouped)
            {
                // With a null or empty host name the result is only "Port n", with no leading
                // space.
                if (!string.IsNullOrEmpty(hostName))
                {
                    sb.Append(hostName)
                        .Append(" ");
                }

                // Port numbers are shown 1-based: indexOnHost 0 gives "Port 1".
                sb.Append("Port ")
                    .Append(indexOnHost + 1);
            }
            else
            {
                // Grouped cards take their name from the group host, not from hostName, so the
                // hostName argument is ignored on this path.
                string host = GroupedMadiBufferCardHelper.GetHostName(GroupedMadiBufferCardHelper.PerMadiCardToGroupCardNumber(AssignerRegularityHelper.ToRegular(AssignerRegularity.BulkIO, hostGroupedIndex)));
                if (!string.IsNullOrEmpty(host))
                {
                    sb.Append(host)
                        .Append(" ");
                }
                sb.Append("Port ");
                // The displayed number is the port's position within the whole group, so it can
                // differ from indexOnHost.
                int sent = GroupedMadiBufferCardHelper.GetGroupedPortIndex(hostGroupedIndex, indexOnHost);
                sb.Append(sent + 1);
            }
            return sb.ToString();
        }

        #endregion
    }
}
